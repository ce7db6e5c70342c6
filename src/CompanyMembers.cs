/*
 * Fetches the company's member list from the server, shows it as ranked rows in the members panel,
 * and keeps a saved list of member nicks in step with it so that departures become mailbox
 * messages. ShowTab requests the members and then either closes the panel, when the local player
 * is no longer listed, or reopens it with InformationInPanel as the callback that fills it.
 * InformationInPanel clones a template row per member, updates and saves the nick list, and then
 * destroys the template. companyMembers is shared state: ShowTab sets it, InformationInPanel reads
 * it, and OnPlayerWasKickedOut and UpdateCompanyMembers edit it locally, so those two rely on an
 * earlier ShowTab response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using TMPro;
using Buildings;

public class CompanyMembers : Singleton<CompanyMembers>
{
    /// <summary>
    /// Member list from the last server response; later kicks and rank changes edit this copy
    /// without a new request.
    /// </summary>
    [HideInInspector] public Members companyMembers;
    /// <summary>
    /// Saved nicks seen in the company, compared with each response to spot who left; assigned from
    /// Player in Start.
    /// </summary>
    public CompanyMembersData data;


    //*********************************************************************************************
    //tab Members
    //*********************************************************************************************
    public void ShowTab(bool ignoreLoading = false)
    {
        Singleton<Company>.Instance.selectedTab = CompanyTabs.Members;

        if (ignoreLoading == false)
            Singleton<PanelManager>.Instance.ShowEmptyTab(Panel.CompanyMembers);

        Singleton<ApiManager>.Instance.GetCompanyMembers(response =>
        {
            companyMembers = JsonUtility.FromJson<Members>(response.ToString());

            // An empty list is treated as the company being dissolved; a non-empty list without
            // our nick means we were removed.
            if (companyMembers.company_members.Length == 0 || !companyMembers.company_members.Any(member => member.nick == Singleton<Player>.Instance.nick))
            {
                Singleton<PanelManager>.Instance.TryToClosePanel(Panel.CompanyMembers);

                if (companyMembers.company_members.Length == 0)
                    Singleton<Company>.Instance.CompanyWasDissolvedNotByMe();
                else
                    Singleton<Company>.Instance.OnBeingKickedOutFromCompany();

                return;
            }

            // The panel is closed before ShowPanel so it is rebuilt from the fresh response.
            Singleton<PanelManager>.Instance.TryToClosePanel(Panel.CompanyMembers);

            // The lambda taking a tab sets the loading flag, closes the panel and calls ShowTab
            // again with the default loading behaviour, which refetches the members.
            Singleton<PanelManager>.Instance.ShowPanel(gameObject, "Spółka", Background.Multicolor, Panel.CompanyMembers, ignoreLoading, Direction.Left, InformationInPanel,
                tab =>
                {
                    Singleton<Company>.Instance.tabIsLoadingInformation = true;
                    Singleton<PanelManager>.Instance.TryToClosePanel(Panel.CompanyMembers);
                    ShowTab();
                },
                null,
                () => { Singleton<TakingOverCompany>.Instance.OnCompanyMembersTabWasShown(); },
                null, false, false);

            Singleton<Company>.Instance.tabIsLoadingInformation = false;

            // Only the ignoreLoading path also requests company upgrades.
            if (ignoreLoading)
                Singleton<CompanyUpgrades>.Instance.GetCompanyUpgrades();

        },
        () => { Singleton<PanelManager>.Instance.TryToClosePanel(Panel.CompanyMembers); Singleton<NoInternetConnection>.Instance.OnNoInternetConnection(); },
        () => { Singleton<PanelManager>.Instance.TryToClosePanel(Panel.CompanyMembers); Singleton<ProblemWithServer>.Instance.TryToShowPanel(); });
    }
    //*********************************************************************************************
    //*********************************************************************************************


    void InformationInPanel(GameObject gameObj)
    {
        StartCoroutine(Singleton<PanelManager>.Instance.SetScrollRect(Panel.CompanyMembers, gameObj.transform.Find("Members container/Scroll rect").GetComponent<ScrollRect>(), true, false));

        GameObject memberContainer = gameObj.transform.Find("Members container/Scroll rect/Mask/Content/Member container").gameObject;

        // Stores our own entry; the check in ShowTab has already returned when our nick is absent.
        Singleton<Company>.Instance.player = companyMembers.company_members.FirstOrDefault(member => member.nick == Singleton<Player>.Instance.nick);

        int place = 0;
        // Rows are ordered by rank index, with ties broken by nick; place is the 1-based row
        // number, so three members get 1, 2 and 3.
        foreach (var companyMember in companyMembers.company_members.OrderBy(member => member.GetRankIndex()).ThenBy(member => member.nick))
        {
            place++;
            InstantiateMemberContainer(companyMember, place, memberContainer);

            if (data.members.Contains(companyMember.nick) == false)
                data.members.Add(companyMember.nick);
        }

        // Each saved nick missing from the response produces a message and is dropped. The index
        // steps back after RemoveAt so the shifted item is checked: with [A, B, C] and B gone, B
        // is removed at 1 and i returns to 1, now C.
        for (int i = 0; i < data.members.Count; i++)
        {
            if (companyMembers.company_members.Any(member => member.nick == data.members[i]) == false)
            {
                Singleton<Mailbox>.Instance.AddMessage(LocalizationManager.GetTextTranslation("/1/ opuścił spółkę.").Replace("/1/", data.members[i]));
                data.members.RemoveAt(i);
                i -= 1;
            }
        }
        Singleton<Player>.Instance.SaveCompanyMembers(data);

        // The template row is removed once all clones exist, leaving only the real member rows.
        UnityEngine.Object.DestroyObject(memberContainer);
        ResetRectTransformOffset(gameObj);
        TryToSetCompanyDescription(gameObj);
    }

    void InstantiateMemberContainer(Member companyMember, int place, GameObject memberContainerTemplate)
    {
        // Our own row gets its background shown and its texts restyled.
        bool ourPlayer = companyMember.nick == Singleton<Player>.Instance.nick;

        GameObject memberContainer = Instantiate(memberContainerTemplate, memberContainerTemplate.transform.parent);
        memberContainer.transform.Find("Background").gameObject.SetActive(ourPlayer);

        Text ordinalNumber = memberContainer.transform.Find("Ordinal number").gameObject.GetComponent<Text>();
        ordinalNumber.text = place.ToString();

        Text nick = memberContainer.transform.Find("Nick").gameObject.GetComponent<Text>();
        nick.text = companyMember.nick;

        TextMeshProUGUI role = memberContainer.transform.Find("Role").gameObject.GetComponent<TextMeshProUGUI>();
        role.text = LocalizationManager.GetTextTranslation(companyMember.GetRank());

        Text prestige = memberContainer.transform.Find("Prestige").gameObject.GetComponent<Text>();
        prestige.text = companyMember.prestige.ToString();

        Text fans = memberContainer.transform.Find("Fans").gameObject.GetComponent<Text>();
        fans.text = DisplayedAmount.GetDisplayedAmount(companyMember.fans);

        if (ourPlayer)
            Singleton<AppearanceOfText>.Instance.ResizeAndColor(new List<Text> { ordinalNumber, nick, prestige, fans }, new List<TextMeshProUGUI> { role });
    }

    /// <summary>
    /// Removes the member both locally and from the saved nicks, so the next refresh does not also
    /// report them as having left; First throws if the nick is not listed.
    /// </summary>
    public void OnPlayerWasKickedOut(string nick)
    {
        List<Member> companyMembersList = companyMembers.company_members.ToList();
        companyMembersList.Remove(companyMembersList.First(member => member.nick == nick));

        companyMembers.company_members = companyMembersList.ToArray();

        data.members.Remove(nick);
        Singleton<Player>.Instance.SaveCompanyMembers(data);
    }

    void ResetRectTransformOffset(GameObject gameObj)
    {
        gameObj.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
        gameObj.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);
    }

    void SetCompanyDescription(GameObject gameObj)
    {
        gameObj.transform.Find("Description container/Description").GetComponent<Text>().text = Singleton<Company>.Instance.companyDetails.description;
    }

    public void TryToSetCompanyDescription(GameObject gameObj)
    {
        // The description is written only while the members panel is visible.
        if (Singleton<PanelManager>.Instance.IsPanelVisible(Panel.CompanyMembers)) SetCompanyDescription(gameObj);
    }

    void Start()
    {
        data = Singleton<Player>.Instance.companyMembersData;
    }


    /// <summary>
    /// Changes the rank in the local copy only, stored as the enum's name; First throws if the nick
    /// is absent.
    /// </summary>
    public void UpdateCompanyMembers(string nick, MemberRank rank)
    {
        companyMembers.company_members.First(member => member.nick == nick).rank = rank.ToString();
    }
}
