/// <summary>
/// Two kinds of congratulations: all stands built, or general.
/// </summary>
public enum CongratulationsType
{
	AllStandsBuilt, Congratulations
}
