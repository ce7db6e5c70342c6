/*
 * Manages the player's membership in a company on the client. It decides between the company panel
 * and the company list, joins through ApiManager and clears saved company state when the player
 * leaves, is kicked out or the company is dissolved. Player.company is the shared state: a
 * non-empty value means the player is in a company, so it must be written before ShowPanel runs
 * and cleared only after anything that still needs the name has read it. UpdatePanelBackground
 * wires the five tab buttons, which close the current tab through HideTab and open the next one
 * while the tabIsLoadingInformation flag blocks further clicks.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using I2.Loc;
using UnityEngine.UI;
using Buildings;

public class Company : Singleton<Company>
{
    /// <summary>
    /// Filled from the server response in ShowCompanyPanel; UpdatePanelBackground reads its
    /// fans_count for the header.
    /// </summary>
    [HideInInspector] public CompanyDetails companyDetails = new CompanyDetails();
    [HideInInspector] public const string president = "Prezes";
    [HideInInspector] public const string company = "Spółka";
    public TextMeshProUGUI numberOfUnseenMessagesTextOrTimeWhenCantJoinCompany;
    [HideInInspector] public CompanyTabs selectedTab;
    [HideInInspector] public bool tabIsLoadingInformation;
    [HideInInspector] public Member player;
    Sprite selectedTabBackgroundSprite;
    Sprite deselectedTabBackgroundSprite;

    public void ShowPanel()
    {
        // Routes on Player.company alone: a non-empty name opens the company panel, otherwise the
        // list of companies is shown.
        if (PlayerIsInCompany())
        {
            ShowCompanyPanel();
        }
        else
        {
            Singleton<ListOfCompanies>.Instance.ShowPanel(false, null);
        }
    }

    void Start()
    {
        // At startup a saved membership is checked against the server, because the company may
        // have been dissolved while the player was away.
        if (PlayerIsInCompany())
        {
            CheckIfCompanyWasDissolved();
        }
    }

    void ShowCompanyPanel()
    {
        // The background is shown before the request, so the panel frame appears while the details
        // are still loading.
        Singleton<PanelManager>.Instance.ShowOnlyBackgroundForPanel(gameObject);
        ApiManager.Instance.GetCompanyDetails(Singleton<Player>.Instance.company, (JObject response) =>
        {
            // The response is parsed with JsonUtility, so only fields that CompanyDetails declares
            // are filled.
            companyDetails = JsonUtility.FromJson<CompanyDetails>(response.ToString());
            Singleton<CompanyMembers>.Instance.ShowTab(true);
        }, () => Singleton<NoInternetConnection>.Instance.OnNoInternetConnection(), () =>
        {
            Singleton<ProblemWithServer>.Instance.TryToShowPanel();
        });
    }

    #region Messages
    public void OnCreatedOrJoinedCompany(string companyName, string rank)
    {
        Singleton<Player>.Instance.company = companyName;
        SaveGame.SaveString("company", companyName, false);
        Singleton<Achievements>.Instance.AddAmountToAchievement(1L, AchievementType.JoinCompany);
    }

    public void CompanyWasDissolvedNotByMe()
    {
        Singleton<Mailbox>.Instance.AddMessage(LocalizationManager.GetTextTranslation("Spółka /1/ została rozwiązana.").Replace("/1/", Singleton<Player>.Instance.company));
        string companyName = Singleton<Player>.Instance.company;
        // The name is copied into a local first because OnLeavingCompany, called next, clears
        // Player.company before this callback runs.
        Singleton<ListOfCompanies>.Instance.ShowPanel(false, () => Singleton<LeavingCompanyPanel>.Instance.ShowPanel(LeavingCompanyInformation.CompanyWasDissolved, companyName));
        OnLeavingCompany();
    }

    public void OnBeingKickedOutFromCompany()
    {
        Singleton<Mailbox>.Instance.AddMessage(LocalizationManager.GetTextTranslation("Zostałeś wyrzucony ze spółki."));
        Singleton<ListOfCompanies>.Instance.ShowPanel(false, () => Singleton<LeavingCompanyPanel>.Instance.ShowPanel(LeavingCompanyInformation.KickedOutFromCompany, string.Empty));
        OnLeavingCompany();
    }
    #endregion Messages

    #region Leaving company
    /// <summary>
    /// Leaves no trace of the company: it clears the name in memory and in the save, removes the
    /// three saved keys, replaces the members, chat and takeover data with fresh objects and resets
    /// upgrade levels.
    /// </summary>
    public void OnLeavingCompany()
    {
        Singleton<Player>.Instance.company = string.Empty;
        SaveGame.SaveString("company", string.Empty, false);
        Singleton<SaveGame>.Instance.Remove("companyMembers");
        Singleton<SaveGame>.Instance.Remove("companyChat");
        Singleton<SaveGame>.Instance.Remove("takingOverCompany");
        Singleton<CompanyMembers>.Instance.data = new CompanyMembersData();
        Singleton<CompanyChat>.Instance.data = new CompanyChatData();
        Singleton<TakingOverCompany>.Instance.data = new TakingOverCompanyData();
        Singleton<CompanyUpgrades>.Instance.ResetLevelsOfUpgrades();
    }
    #endregion Leaving company

    #region Checking if company was dissolved
    void CheckIfCompanyWasDissolved()
    {
        // Both failure callbacks are null, so a network or server error leaves the membership as
        // it is; only a successful reply with zero members counts as dissolution.
        ApiManager.Instance.GetCompanyMembers((JObject response) =>
        {
            Members members = JsonUtility.FromJson<Members>(response.ToString());
            if (members.company_members.Length == 0)
            {
                CompanyWasDissolvedNotByMe();
            }
        }, null, null);
    }
    #endregion Checking if company was dissolved

    #region Joining company
    public void OnJoinedCompany(string companyName, string password, bool isPresident, UnityAction onWrongPassword = null)
    {
        Singleton<PanelManager>.Instance.ShowOnlyBackgroundForPanel(gameObject);
        // If the caller passes no onWrongPassword handler, that failure path shows the server
        // problem panel instead.
        ApiManager.Instance.JoinCompany(companyName, password, () => JoiningCompanyComplete(companyName, isPresident), () => Singleton<NoInternetConnection>.Instance.OnNoInternetConnection(), onWrongPassword ?? (() => Singleton<ProblemWithServer>.Instance.TryToShowPanel()));
        // The message counter coroutine starts at once and does not wait for the join request to
        // finish.
        StartCoroutine(Singleton<CompanyChat>.Instance.UpdateNumberOfMessages());
    }

    void JoiningCompanyComplete(string companyName, bool isPresident)
    {
        // The company is stored before ShowPanel so that PlayerIsInCompany returns true and the
        // company panel opens rather than the list. Non-presidents are given the literal rank
        // "Zwykla".
        OnCreatedOrJoinedCompany(companyName, isPresident ? president : "Zwykla");
        ShowPanel();
    }
    #endregion Joining company

    /// <summary>
    /// Turns each byte into two uppercase hex digits, so 10 becomes "0A" and 255 becomes "FF"; a
    /// 64-byte SHA-512 digest gives a 128-character string.
    /// </summary>
    string GetStringBasedOnHash(byte[] data)
    {
        StringBuilder stringBuilder = new StringBuilder();

        for (int i = 0; i < data.Length; ++i)
        {
            stringBuilder.Append(data[i].ToString("X2"));
        }

        return stringBuilder.ToString();
    }

    public string GenerateSHA512Hash(string value)
    {
        SHA512 sha512 = SHA512.Create();

        // The input is encoded as UTF-8 before hashing, so the same text gives the same hash on
        // every device.
        byte[] valueBytes = Encoding.UTF8.GetBytes(value);
        byte[] hashValueBytes = sha512.ComputeHash(valueBytes);

        return GetStringBasedOnHash(hashValueBytes);
    }

    public bool PlayerIsInCompany()
    {
        return !string.IsNullOrEmpty(Singleton<Player>.Instance.company);
    }

    public List<Panel> GetCompanyPanels()
    {
        return new List<Panel>
        {
            Panel.CompanyMembers, Panel.CompanyChat, Panel.CompanyTasks, Panel.CompanyUpgrades, Panel.CompanyOptions
        };
    }

    public bool IsPanelVisible()
    {
        List<Panel> panels = GetCompanyPanels();
        // True if PanelManager reports any of the five company panels as visible.
        return panels.Any(panel => Singleton<PanelManager>.Instance.IsPanelVisible(panel));
    }

    #region Update panel background
    public void UpdatePanelBackground()
    {
        GameObject background = Singleton<PanelManager>.Instance.GetCompanyPanelBackground();
        background.transform.Find("Fans").GetComponent<TextMeshProUGUI>().text = Sprites.fansSprite + " " + DisplayedAmount.GetDisplayedAmount(companyDetails.fans_count);

        GameObject tabsGameObject = background.transform.Find("Tabs").gameObject;
        // Both sprites are read from the Members and Chat images before UpdateTabButtons
        // overwrites the images; running these two lines after that call would capture the
        // rewritten sprites.
        selectedTabBackgroundSprite = tabsGameObject.transform.Find("Members").GetComponent<Image>().sprite;
        deselectedTabBackgroundSprite = tabsGameObject.transform.Find("Chat").GetComponent<Image>().sprite;

        UpdateTabButtons(tabsGameObject);
        tabsGameObject.transform.Find("Members").GetComponent<Button>().onClick.AddListener(() =>
        {
            // Each tab listener sets the flag before it hides and opens a tab, so later clicks are
            // ignored while the flag stays true.
            if (tabIsLoadingInformation == false)
            {
                tabIsLoadingInformation = true;
                HideTab();
                Singleton<CompanyMembers>.Instance.ShowTab(false);
            }
        });

        tabsGameObject.transform.Find("Chat").GetComponent<Button>().onClick.AddListener(() =>
        {
            if (tabIsLoadingInformation == false)
            {
                tabIsLoadingInformation = true;
                HideTab();
                Singleton<CompanyChat>.Instance.ShowTab();
            }
        });

        // CompanyChat receives the Chat tab label so that it can update the tab title itself.
        Singleton<CompanyChat>.Instance.companyTabTitleText = tabsGameObject.transform.Find("Chat/Text").GetComponent<TextMeshProUGUI>();

        tabsGameObject.transform.Find("Tasks").GetComponent<Button>().onClick.AddListener(() =>
        {
            if (tabIsLoadingInformation == false)
            {
                tabIsLoadingInformation = true;
                HideTab();
                Singleton<CompanyTasks>.Instance.ShowTab();
            }
        });
        tabsGameObject.transform.Find("Upgrades").GetComponent<Button>().onClick.AddListener(() =>
        {
            if (tabIsLoadingInformation == false)
            {
                tabIsLoadingInformation = true;
                HideTab();
                Singleton<CompanyUpgradesTab>.Instance.ShowTab(null);
            }
        });
        tabsGameObject.transform.Find("Options").GetComponent<Button>().onClick.AddListener(() =>
        {
            if (tabIsLoadingInformation == false)
            {
                tabIsLoadingInformation = true;
                HideTab();
                Singleton<CompanyOptions>.Instance.ShowTab();
            }
        });

        background.transform.Find("Company name").GetComponent<Text>().text = Singleton<Player>.Instance.company;

        StartCoroutine(Singleton<CompanyChat>.Instance.UpdateNumberOfMessages());
    }
    #endregion Update panel background

    void UpdateTabButtons(GameObject tabsGameObject)
    {
        float offsetForSelectedTab = 7.5f;
        // A tab counts as selected when its GameObject name matches selectedTab.ToString(); for
        // example, CompanyTabs.Chat matches the child named "Chat".
        foreach (Transform tabGameObject in tabsGameObject.transform)
        {
            bool isSelectedTab = tabGameObject.gameObject.name == selectedTab.ToString();
            // The selected tab cannot be clicked, uses the selected sprite and navy text, and is
            // raised by offsetMax.y = 7.5; every other tab gets orange text and an offset of 0.
            tabGameObject.GetComponent<Button>().interactable = !isSelectedTab;
            tabGameObject.GetComponent<Image>().sprite = isSelectedTab ? selectedTabBackgroundSprite : deselectedTabBackgroundSprite;
            // Tab labels may use either a legacy Text or a TextMeshProUGUI component, so the
            // legacy type is tried first.
            if (tabGameObject.transform.Find("Text").GetComponent<Text>() != null)
            {
                tabGameObject.transform.Find("Text").GetComponent<Text>().color = isSelectedTab ? SharedData.NAVY_BLUE : SharedData.ORANGE;
            }
            else
            {
                tabGameObject.transform.Find("Text").GetComponent<TextMeshProUGUI>().color = isSelectedTab ? SharedData.NAVY_BLUE : SharedData.ORANGE;
            }
            tabGameObject.GetComponent<RectTransform>().offsetMax = new Vector2(0, isSelectedTab ? offsetForSelectedTab : 0);
        }
    }

    void HideTab()
    {
        // Each CompanyTabs value maps to the Panel of the same name; a selectedTab value outside
        // these five closes nothing.
        if (selectedTab == CompanyTabs.Members)
        {
            Singleton<PanelManager>.Instance.TryToClosePanel(Panel.CompanyMembers);
        }
        else if (selectedTab == CompanyTabs.Chat)
        {
            Singleton<PanelManager>.Instance.TryToClosePanel(Panel.CompanyChat);
        }
        else if (selectedTab == CompanyTabs.Tasks)
        {
            Singleton<PanelManager>.Instance.TryToClosePanel(Panel.CompanyTasks);
        }
        else if (selectedTab == CompanyTabs.Upgrades)
        {
            Singleton<PanelManager>.Instance.TryToClosePanel(Panel.CompanyUpgrades);
        }
        else if (selectedTab == CompanyTabs.Options)
        {
            Singleton<PanelManager>.Instance.TryToClosePanel(Panel.CompanyOptions);
        }
    }
}
