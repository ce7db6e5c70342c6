/*
 * Prompts for a password in a panel and sends it on to join. Showing the panel finds its text,
 * input field and Join button; clicking Join hashes the input, closes the panel and passes the
 * hash to the join call, whose callback reopens the panel with a red translated message.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PasswordPanel : Singleton<PasswordPanel>
{
	private TextMeshProUGUI informationText;

	private InputField passwordInput;

	/// <summary>
	/// Children are found by exact name, so renaming one in the panel breaks this lookup.
	/// </summary>
	private void InformationInPanel(GameObject panel)
	{
		informationText = panel.transform.Find("Enter the company password").GetComponent<TextMeshProUGUI>();
		passwordInput = panel.transform.Find("InputField").GetComponent<InputField>();
		panel.transform.Find("Join").GetComponent<Button>().onClick.AddListener(OnJoinClicked);
	}

	private void OnPanelShown(GameObject panel)
	{
		InformationInPanel(panel);
	}

	public PasswordPanel()
	{
	}

	private void OnJoinClicked()
	{
		// The input is hashed before the panel is closed.
		string passwordHash = Singleton<Company>.Instance.GenerateSHA512Hash(passwordInput.text);
		Singleton<PanelManager>.Instance.TryToClosePanel(Panel.PasswordPanel);
		Singleton<JoiningCompany>.Instance.Join(passwordHash, delegate
		{
			ShowPanel();
			informationText.text = LocalizationManager.GetTextTranslation("Podano nieprawidłowe hasło.");
			informationText.color = Color.red;
		});
	}

	public void ShowPanel()
	{
		// OnPanelShown is passed as the show callback.
		Singleton<PanelManager>.Instance.ShowPanel(base.gameObject, string.Empty, Background.SmallRectangular, Panel.PasswordPanel, false, default(Direction?), OnPanelShown, null, null, null, null, false, false);
	}
}
