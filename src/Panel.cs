/// <summary>
/// Every panel that PanelManager can show, close or refresh, named by one of these values, as
/// CompanyChat names the chat tab and CompanyUpgrades the upgrades tab; Hidden comes first, so it
/// is the default value.
/// </summary>
public enum Panel
{
    Hidden, LoadSaveFromCloudQuestion, RawMaterials, Mailbox, Map, AllWorkers, ExplanationOfPerks,
    RecruitmentDepartment, Dismiss, Transfer, Training, ListOfCompanies, CompanyRegistration, JoiningCompany,
    PasswordPanel, CompanyMembers, CompanyChat, CompanyTasks, YesterdaysTasks, Minigame, MinigameResult,
    CompanyUpgrades, CompanyOptions, DissolveCompanyQuestion, DissolveCompanyConfirmation, CompanyDescription,
    LeaveCompany, CantLeaveCompany, PlayersRank, CompanyRequirements, CompanyPasswordChange,
    KickPlayerOutOfCompany, OnLeavingCompany, Results, Voting, AllCars, UpgradesOfCar, SelectTask, TaskSelected,
    WaitingForNewTask, DailyLogin, Achievements, ChoosingCountry, Ranking, FansBattle, Bonuses, BuyingCrystals,
    PrestigeState, PrestigeOffer, BuildStand, UpgradeStand, UpgradeParking, UpgradeStorehouse, Settings,
    Bankruptcy, ReportProblem, ReportProblemResult, SaveGameCloudInformation, LeavingGame, NoInternetConnection,
    ProblemWithServer, PowerupInfo, Merchant, Congratulations, OfflineIncome, SceneLoading,
    WaitingForServerResponse
}
