// Messages for the player (company news, finished or failed tasks...), newest first; kept in Player's "mailbox"
public class Mailbox : Singleton<Mailbox>
{
    protected Mailbox() {}

    private const int maxNumberOfMessages = 50;

    public void AddMessage(string message)
    {
        MailboxData data = Singleton<Player>.Instance.mailboxData;
        data.messages.Insert(0, new Mail(message, Player.DateTimeUtcNow()));
        if (data.messages.Count > maxNumberOfMessages)
            data.messages.RemoveAt(maxNumberOfMessages);

        Singleton<Player>.Instance.SaveMailbox(data);
        Singleton<PanelManager>.Instance.TryToRefreshPanel(Panel.Mailbox);
    }
}
