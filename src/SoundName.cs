/// <summary>
/// Names of the game's sounds, from congratulations and power-ups to task, company and offline
/// income events.
/// </summary>
public enum SoundName
{
	CongratulationsAndAchievement, PowerUp, TaskFailed, TaskCompleted, PrestigeOffer, PrestigeAccepted,
	MaterialBought, MaterialSold, Bankrupt, BuildingOrUpgradingStarted,
	DisabledButtonPressed, Shopping, Exit, Merchant, BuildingOrUpgradingFinished, FansBattleResults,
	ButtonPressed, CompanyTaskError, CompanyTaskTimeIsOut, LastSecondsOfCompanyTask, CarSold, PlanePowerUp,
	GnomePowerup, OfflineIncomeCounting
}
