/*
 * Opens the mailbox panel and fills it with one row per stored message. Show hands
 * InformationInPanel to PanelManager as the builder of the panel's content. It also passes a
 * callback that closes the mailbox panel and shows it again without animation. The builder clones
 * a template row for each message, marks unread ones, then sets every message read and saves the
 * mailbox.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MailboxPanel : Singleton<MailboxPanel>
{
    protected MailboxPanel() {}

    public void Show(bool playAnimation)
    {
        Singleton<PanelManager>.Instance.ShowPanel(gameObject, "Poczta", Background.Large, Panel.Mailbox, playAnimation, Direction.Right, InformationInPanel,
            panel =>
            {
                Singleton<PanelManager>.Instance.TryToClosePanel(Panel.Mailbox);
                Show(false);
            }, null, null, null, false, false);
    }

    private void InformationInPanel(GameObject panel)
    {
        ScrollRect scrollRect = panel.transform.Find("Messages container/Scroll rect").GetComponent<ScrollRect>();
        GameObject messageContainer = scrollRect.transform.Find("Mask/Content/Message container").gameObject;

        foreach (Mail mail in Singleton<Player>.Instance.mailboxData.messages)
        {
            GameObject container = Instantiate(messageContainer, messageContainer.transform.parent);
            container.transform.Find("Message").GetComponent<TextMeshProUGUI>().text = mail.message;
            container.transform.Find("Date").GetComponent<Text>().text = mail.date.ToLocalTime().ToString("dd.MM.yyyy HH:mm");
            // The marker reflects the flag from before this opening, because the flag is set only
            // on the next line.
            container.transform.Find("Unread").gameObject.SetActive(!mail.read);
            mail.read = true;
        }
        Singleton<Player>.Instance.SaveMailbox(Singleton<Player>.Instance.mailboxData);

        panel.transform.Find("No messages").gameObject.SetActive(Singleton<Player>.Instance.mailboxData.messages.Count == 0);
        // The template is destroyed only after all clones are made; left in place, it would show
        // as an extra empty row.
        Destroy(messageContainer);
        StartCoroutine(Singleton<PanelManager>.Instance.SetScrollRect(Panel.Mailbox, scrollRect, true, true));
    }
}
