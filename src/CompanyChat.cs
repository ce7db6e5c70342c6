/*
 * Shows the company chat tab and counts the messages the player hasn't seen yet. ShowTab shows an
 * empty tab and asks the server for the messages. When they arrive, it shows the panel that
 * InformationInTab fills with one copy of the message template per message. A failed request
 * closes the tab and shows either the no-connection panel or the server-problem panel. Opening the
 * tab marks every fetched message as seen and saves that count through Player. While the player is
 * in a company, UpdateNumberOfMessages polls the server's message count and
 * ShowNumberOfUnseenMessages writes the difference on the menu and tab texts.
 */
using System.Collections;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class CompanyChat : Singleton<CompanyChat>
{
    protected CompanyChat() {}

    /// <summary>
    /// Count of seen messages, taken from Player in Start, or new when Player has none.
    /// </summary>
    [HideInInspector] public CompanyChatData data;
    [HideInInspector] public TextMeshProUGUI companyTabTitleText;

    /// <summary>
    /// Seconds between two polls of the server's message count.
    /// </summary>
    const float numberOfMessagesRefreshFrequency = 30f;

    /// <summary>
    /// Messages from the last ShowTab answer, which InformationInTab lays out.
    /// </summary>
    JArray messages;
    /// <summary>
    /// Latest total from the server: the length of the fetched list or the polled count; it is
    /// compared with data.numberOfSeenMessages.
    /// </summary>
    int numberOfMessages;
    /// <summary>
    /// Set while the polling loop runs, so a second UpdateNumberOfMessages call ends at once
    /// instead of starting another loop.
    /// </summary>
    bool isUpdatingNumberOfMessages;

    void Start()
    {
        data = Singleton<Player>.Instance.companyChatData ?? new CompanyChatData();
        // Polling starts only for a player who is already in a company.
        if (Singleton<Company>.Instance.PlayerIsInCompany())
            StartCoroutine(UpdateNumberOfMessages());
    }

    public void ShowTab()
    {
        Singleton<Company>.Instance.selectedTab = CompanyTabs.Chat;
        Singleton<PanelManager>.Instance.ShowEmptyTab(Panel.CompanyChat);
        Singleton<ApiManager>.Instance.GetCompanyChatMessages(response =>
        {
            // With no "messages" field the list is empty, and the tab shows no messages.
            messages = (JArray)response["messages"] ?? new JArray();
            numberOfMessages = messages.Count;
            // Closes the empty tab shown during loading before the filled panel takes its place.
            Singleton<PanelManager>.Instance.TryToClosePanel(Panel.CompanyChat);
            Singleton<PanelManager>.Instance.ShowPanel(gameObject, "Spółka", Background.LargeWithTabs, Panel.CompanyChat, false, null, InformationInTab,
                tab =>
                {
                    // This callback closes the panel and calls ShowTab again, which fetches the
                    // messages anew.
                    Singleton<PanelManager>.Instance.TryToClosePanel(Panel.CompanyChat);
                    ShowTab();
                }, null, null, null, false, false);
            Singleton<Company>.Instance.tabIsLoadingInformation = false;
        },
        () => { Singleton<PanelManager>.Instance.TryToClosePanel(Panel.CompanyChat); Singleton<NoInternetConnection>.Instance.OnNoInternetConnection(); },
        () => { Singleton<PanelManager>.Instance.TryToClosePanel(Panel.CompanyChat); Singleton<ProblemWithServer>.Instance.TryToShowPanel(); });
    }

    void InformationInTab(GameObject tab)
    {
        ScrollRect scrollRect = tab.transform.Find("Messages container/Scroll rect").GetComponent<ScrollRect>();
        GameObject messageContainer = scrollRect.transform.Find("Mask/Content/Message container").gameObject;
        foreach (JToken message in messages)
        {
            // One copy of the template row per message, under the template's parent, in the
            // server's order.
            GameObject container = Instantiate(messageContainer, messageContainer.transform.parent);
            // A message counts as the player's when its nick equals Player's nick; only those rows
            // show the Background.
            bool ourPlayer = (string)message["nick"] == Singleton<Player>.Instance.nick;
            container.transform.Find("Background").gameObject.SetActive(ourPlayer);
            container.transform.Find("Nick").GetComponent<Text>().text = (string)message["nick"];
            container.transform.Find("Message").GetComponent<TextMeshProUGUI>().text = (string)message["message"];
        }
        // The template is destroyed after copying, so it never shows as an empty row.
        Destroy(messageContainer);
        StartCoroutine(Singleton<PanelManager>.Instance.SetScrollRect(scrollRect, 0f));

        TMP_InputField input = tab.transform.Find("Message InputField").GetComponent<TMP_InputField>();
        // The listener reads input.text at click time, not when the tab is filled.
        tab.transform.Find("Send").GetComponent<Button>().onClick.AddListener(() => SendChatMessage(input.text));

        // Every fetched message now counts as seen, and the count is saved at once, so the unseen
        // badge stays cleared.
        data.numberOfSeenMessages = numberOfMessages;
        Singleton<Player>.Instance.SaveCompanyChat(data);
        ShowNumberOfUnseenMessages();
    }

    void SendChatMessage(string message)
    {
        // Empty or whitespace-only input sends nothing; other text is sent trimmed, and on success
        // the chat panel is refreshed.
        if (string.IsNullOrWhiteSpace(message))
            return;

        Singleton<ApiManager>.Instance.SaveCompanyChatMessage(message.Trim(), () => Singleton<PanelManager>.Instance.TryToRefreshPanel(Panel.CompanyChat),
            Singleton<NoInternetConnection>.Instance.OnNoInternetConnection, Singleton<ProblemWithServer>.Instance.TryToShowPanel);
    }

    // While the player is in a company, the number of messages not yet seen shows on the menu's company button and on the chat tab
    public IEnumerator UpdateNumberOfMessages()
    {
        if (isUpdatingNumberOfMessages)
            yield break;

        isUpdatingNumberOfMessages = true;
        yield return null;
        // The check runs before each poll, so leaving a company stops polling after at most one
        // more wait; the flag is then cleared so a later call can poll again.
        while (Singleton<Company>.Instance.PlayerIsInCompany())
        {
            Singleton<ApiManager>.Instance.GetNumberOfChatMessages(response =>
            {
                // Only the total changes here; data.numberOfSeenMessages stays the same until the
                // tab is opened.
                numberOfMessages = (int)response["count"];
                ShowNumberOfUnseenMessages();
            });
            yield return new WaitForSeconds(numberOfMessagesRefreshFrequency);
        }
        isUpdatingNumberOfMessages = false;
    }

    void ShowNumberOfUnseenMessages()
    {
        // Clamped at 0: 12 on the server with 15 seen gives 0, not -3; 15 with 12 seen gives 3,
        // shown as "3" on the menu and as the translated "Czat" followed by " (3)" in the title.
        int unseen = Mathf.Max(0, numberOfMessages - data.numberOfSeenMessages);
        TextMeshProUGUI menuText = Singleton<Company>.Instance.numberOfUnseenMessagesTextOrTimeWhenCantJoinCompany;
        // Either text may be unset, so each is written only when present; zero unseen clears the
        // menu text.
        if (menuText != null)
            menuText.text = unseen > 0 ? unseen.ToString() : string.Empty;
        if (companyTabTitleText != null)
            companyTabTitleText.text = LocalizationManager.GetTextTranslation("Czat") + (unseen > 0 ? " (" + unseen + ")" : string.Empty);
    }
}
