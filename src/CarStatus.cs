/// <summary>
/// Stages of a car, from too low prestige to developed.
/// </summary>
public enum CarStatus
{
    TooLowPrestige, CanBeDeveloped, DevelopmentInProgress, Developed
}
