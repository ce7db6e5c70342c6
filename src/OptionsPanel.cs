public class OptionsPanel : Singleton<OptionsPanel>
{
	protected OptionsPanel() {}

	// A request to the server failed: tell the player whether the connection or the server is at fault
	public void ShowConnectionPanel()
	{
		// Which panel appears depends only on the connection result passed to the callback.
		InternetConnectionChecker.RecheckConnection(delegate(bool isConnected)
		{
			if (isConnected)
			{
				Singleton<ProblemWithServer>.Instance.TryToShowPanel();
			}
			else
			{
				Singleton<NoInternetConnection>.Instance.OnNoInternetConnection();
			}
		});
	}
}
