// Money earned outside Player's setters (e.g. development paid back as coins): everything that depends on the amount checks itself again
public class Money : Singleton<Money>
{
    protected Money() {}

    public void CheckState()
    {
        EventManager.TriggerEvent("moneyAmountChanged");
    }
}
