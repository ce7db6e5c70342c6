public enum CarStatus
{
    TooLowPrestige, TooLowReputationLevel, CanBeDeveloped, DevelopmentInProgress, Developed, UnderConstruction,
    Production
}
