public enum AchievementType
{
	Tap, Money, Fans, Crystals, Achievement, Prestige, HOURLY_GIFT, Task, SellCar, PowerUp, JoinCompany,
	SEND_MESSAGE_IN_CHAT, UPGRADE_WORKER_TO_EXCELLENT, IdealCar, FIRE_WORKER, HAVE_WORKERS, ProductionLine,
	BuildCar, Storehouse, Stand, Parking, CompanyTask, TRANING_COMPLETED, Days, SPENT_ON_SALARY
}
