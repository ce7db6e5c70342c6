public enum CongratulationsType
{
	Congratulations, AllStandsBuilt
}
