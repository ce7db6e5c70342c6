/*
 * Runs a panel where the user changes the company password by typing the old one and the new one
 * twice. ShowPanel opens the panel through PanelManager and, once it is built, finds the input
 * fields and buttons by child name and attaches their listeners. Each finished edit re-checks the
 * form by hashing the typed old password and comparing it with oldPasswordHash. Saving closes the
 * panel, hashes the new text and sends it to ApiManager, whose success callback stores it as the
 * new old hash; failures go to CompanyRequirements.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CompanyPasswordChange : Singleton<CompanyPasswordChange>
{
	/// <summary>
	/// Holds the SHA-512 hash that the typed old password must hash to, and is replaced after a
	/// successful save.
	/// </summary>
	[HideInInspector]
	public string oldPasswordHash;

	private TMP_InputField oldPasswordInputField;

	private TMP_InputField newPasswordInputField;

	private TMP_InputField repeatPasswordInputField;

	private GameObject errorMessageLabel;

	private Button saveButton;

	/// <summary>
	/// All three fields share this handler, so the argument is ignored and every field is read. An
	/// empty field hides the error and disables Save; with all filled, a wrong old password or
	/// "abc" versus "abd" shows the error.
	/// </summary>
	private void OnEndEditOfNewPassword(string value)
	{
		bool passwordsMatch = newPasswordInputField.text == repeatPasswordInputField.text;
		bool allFieldsFilled = oldPasswordInputField.text.Length > 0 && newPasswordInputField.text.Length > 0 && repeatPasswordInputField.text.Length > 0;
		bool oldPasswordIsCorrect = Singleton<Company>.Instance.GenerateSHA512Hash(oldPasswordInputField.text) == oldPasswordHash;
		errorMessageLabel.SetActive(allFieldsFilled && (!passwordsMatch || !oldPasswordIsCorrect));
		saveButton.interactable = allFieldsFilled && oldPasswordIsCorrect && passwordsMatch;
	}

	public void ShowPanel()
	{
		// The fields are only assigned inside this callback, once the panel object exists.
		Singleton<PanelManager>.Instance.ShowPanel(base.gameObject, string.Empty, Background.CharacterCreation, Panel.CompanyPasswordChange, false, null, delegate(GameObject obj)
		{
			GameObject passwordContainer = obj.transform.Find("Password container").gameObject;
			oldPasswordInputField = passwordContainer.transform.Find("Old password InputField").GetComponent<TMP_InputField>();
			newPasswordInputField = passwordContainer.transform.Find("New password InputField").GetComponent<TMP_InputField>();
			repeatPasswordInputField = passwordContainer.transform.Find("Confirm new password InputField").GetComponent<TMP_InputField>();
			oldPasswordInputField.onEndEdit.AddListener(OnEndEditOfNewPassword);
			newPasswordInputField.onEndEdit.AddListener(OnEndEditOfNewPassword);
			repeatPasswordInputField.onEndEdit.AddListener(OnEndEditOfNewPassword);
			errorMessageLabel = obj.transform.Find("Error").gameObject;
			saveButton = obj.transform.Find("Save").GetComponent<Button>();
			saveButton.onClick.AddListener(SaveChangedPassword);
			obj.transform.Find("Cancel").GetComponent<Button>().onClick.AddListener(delegate
			{
				Singleton<PanelManager>.Instance.TryToClosePanel(Panel.CompanyPasswordChange);
			});
		}, null, null, null, ShowRequirementsPanel);
	}

	private void SaveChangedPassword()
	{
		Singleton<PanelManager>.Instance.TryToClosePanel(Panel.CompanyPasswordChange);
		string newHash = Singleton<Company>.Instance.GenerateSHA512Hash(newPasswordInputField.text);
		Singleton<ApiManager>.Instance.SetCompanyPasswordHash(newHash, delegate
		{
			// Keeps later checks in step with the password the server now has.
			oldPasswordHash = newHash;
		}, HandleNoInternetConnection, HandleServerError);
	}

	private static void HandleServerError()
	{
		Singleton<CompanyRequirements>.Instance.OnServerError();
	}

	private static void HandleNoInternetConnection()
	{
		Singleton<CompanyRequirements>.Instance.OnNoInternetConnection();
	}

	private static void ShowRequirementsPanel()
	{
		Singleton<CompanyRequirements>.Instance.ShowPanel();
	}
}
