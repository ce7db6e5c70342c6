/*
 * Builds and runs a panel for editing the company's prestige value and password protection, then
 * saves the changes to the server. ShowPanel asks PanelManager to open the panel and passes
 * CreatePanel as its setup callback. CreatePanel reads the current details from Company and wires
 * up the inputs. For a company that already has a password, it also fetches the stored hash before
 * the change-password button can be used. Save compares the fields with the stored values and
 * chains the server calls, prestige first and then the password, so the panel closes only after
 * the last call succeeds.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CompanyRequirements : Singleton<CompanyRequirements>
{
    private TMP_InputField prestige;
    private Toggle passwordToggle;
    private TMP_InputField password;
    private TMP_InputField confirmPassword;
    private GameObject error;
    private GameObject save;
    /// <summary>
    /// Prestige read when the panel was built; Save compares the parsed field against it to decide
    /// whether to send a prestige update.
    /// </summary>
    private int actualPrestige;

    #region Panel creation

    public void ShowPanel()
    {
        Singleton<PanelManager>.Instance.ShowPanel(gameObject, string.Empty, Background.MediumOrange,
                Panel.CompanyRequirements, false, null, CreatePanel,
                null, null, null, null, false, false);
    }

    private void CreatePanel(GameObject panel)
    {
        actualPrestige = Singleton<Company>.Instance.companyDetails.prestige;

        prestige = panel.transform.Find("Prestige InputField").GetComponent<TMP_InputField>();
        prestige.text = actualPrestige.ToString();

        GameObject passwordObject = panel.transform.Find("Password container").gameObject;
        passwordToggle = passwordObject.transform.Find("Password Toggle").GetComponent<Toggle>();
        passwordToggle.isOn = Singleton<Company>.Instance.companyDetails.password_protected;

        GameObject addPasswordContainer = passwordObject.transform.Find("Add password container").gameObject;

        Button changePasswordButton = passwordObject.transform.Find("Change password").GetComponent<Button>();
        // The password fields and their end-edit listeners are set up only when the company has no
        // password yet; otherwise the add-password container is hidden.
        if (!Singleton<Company>.Instance.companyDetails.password_protected)
        {
            password = addPasswordContainer.transform.Find("Password InputField").GetComponent<TMP_InputField>();
            confirmPassword = addPasswordContainer.transform.Find("Confirm password InputField")
                    .GetComponent<TMP_InputField>();
            password.onEndEdit.AddListener(OnEndEditOfPassword);
            confirmPassword.onEndEdit.AddListener(OnEndEditOfPassword);
        }
        else
        {
            changePasswordButton.gameObject.SetActive(true);
            // The button stays disabled until the hash arrives, so CompanyPasswordChange already
            // holds oldPasswordHash when it opens.
            changePasswordButton.interactable = false;
            changePasswordButton.onClick.AddListener(() =>
            {
                Singleton<PanelManager>.Instance.TryToClosePanel(Panel.CompanyRequirements);
                Singleton<CompanyPasswordChange>.Instance.ShowPanel();
            });
            Singleton<ApiManager>.Instance.GetCompanyPasswordHash(Singleton<Company>.Instance.companyDetails.company_name,
                    (passwordHash) =>
                    {
                        // The response token is written back out as compact JSON and deserialized
                        // into PasswordHash so that password_hash can be read.
                        var passwordHashResult = JsonConvert.DeserializeObject<PasswordHash>(
                                                         passwordHash.ToString(Formatting.None));
                        Singleton<CompanyPasswordChange>.Instance.oldPasswordHash =
                                passwordHashResult.password_hash;
                        changePasswordButton.interactable = true;
                    }, OnNoInternetConnection, () =>
                    {
                        // If the hash cannot be fetched, this panel is closed before the
                        // server-problem panel is shown.
                        Singleton<PanelManager>.Instance.TryToClosePanel(Panel.CompanyRequirements);
                        OnServerError();
                    }
            );
            addPasswordContainer.SetActive(false);
        }

        error = panel.transform.Find("Error").gameObject;
        error.SetActive(false);

        save = panel.transform.Find("Save").gameObject;
        save.GetComponent<Button>().onClick.AddListener(Save);
    }

    #endregion

    /// <summary>
    /// Sends the SHA-512 hash of the entered password when containsPasswordHash is true, or an
    /// empty string to remove protection. On success it runs action and then records the new
    /// protection flag locally.
    /// </summary>
    private void AddOrRemovePassword(UnityAction action, bool containsPasswordHash)
    {
        Singleton<ApiManager>.Instance.SetCompanyPasswordHash(
                containsPasswordHash
                        ? Singleton<Company>.Instance.GenerateSHA512Hash(password.text)
                        : string.Empty,
                () =>
                {
                    action();
                    Singleton<Company>.Instance.companyDetails.password_protected = containsPasswordHash;
                }, OnNoInternetConnection, OnServerError);
    }

    #region SAVE BUTTON METHODS

    private void Save()
    {
        // If parsing fails, newPrestige is 0, so non-numeric text counts as a change. For example,
        // a stored prestige of 5 with text "abc" becomes a change to 0.
        int.TryParse(prestige.text, out var newPrestige);

        bool prestigeChanged = actualPrestige != newPrestige;
        // Adding a password needs an unprotected company, matching non-empty entries and the
        // toggle on. Removing one needs a protected company with the toggle off.
        bool savePasswordHash = !Singleton<Company>.Instance.companyDetails.password_protected &&
                HavePasswordsBeenEnteredCorrectly() && passwordToggle.isOn;
        bool disablePasswordHash = Singleton<Company>.Instance.companyDetails.password_protected &&
                !passwordToggle.isOn;
        bool passwordChanged = savePasswordHash || disablePasswordHash;
        UnityAction onSaved = () => Singleton<PanelManager>.Instance.TryToClosePanel(Panel.Hidden);

        if (prestigeChanged || passwordChanged)
        {
            // The panel is closed but its background stays visible while the requests are pending.
            Singleton<PanelManager>.Instance.ShowOnlyBackgroundForPanel(gameObject);
            Singleton<PanelManager>.Instance.TryToClosePanel(Panel.CompanyRequirements);
        }

        // The password request is sent only from the prestige success callback, so a failed
        // prestige call also skips the password change.
        if (prestigeChanged)
        {
            Singleton<ApiManager>.Instance.SetCompanyPrestige(newPrestige,
                    () =>
                    {
                        Singleton<Company>.Instance.companyDetails.prestige = newPrestige;
                        if (passwordChanged)
                        {
                            AddOrRemovePassword(onSaved, savePasswordHash);
                        }
                        else
                        {
                            onSaved();
                        }
                    }, OnNoInternetConnection, OnServerError
            );
        }
        else if (passwordChanged)
        {
            AddOrRemovePassword(onSaved, savePasswordHash);
        }
        else
        {
            // Nothing differs from the stored values, so the panel simply closes.
            Singleton<PanelManager>.Instance.TryToClosePanel(Panel.CompanyRequirements);
        }
    }

    #endregion

    #region Save password

    private void OnEndEditOfPassword(string text)
    {
        bool isEqual = password.text == confirmPassword.text;
        bool passwordsEntered = password.text.Length > 0 && confirmPassword.text.Length > 0;
        // Typing matching non-empty passwords switches the toggle on automatically; this handler
        // never switches it off.
        if (!passwordToggle.isOn && HavePasswordsBeenEnteredCorrectly())
        {
            passwordToggle.isOn = true;
        }

        // The error shows only when both fields are filled and differ, and the Save button is
        // hidden while the error is visible.
        error.SetActive(passwordsEntered && !isEqual);
        save.SetActive(!error.activeInHierarchy);
    }

    private bool HavePasswordsBeenEnteredCorrectly()
    {
        return password.text == confirmPassword.text && password.text.Length > 0;
    }

    #endregion

    #region ProblemWithServer

    public void OnServerError()
    {
        Singleton<ProblemWithServer>.Instance.TryToShowPanel();
    }

    #endregion

    #region NoInternet

    public void OnNoInternetConnection()
    {
        // Both company panels are closed before the shared no-internet handling runs.
        Singleton<PanelManager>.Instance.TryToClosePanel(Panel.CompanyOptions);
        Singleton<PanelManager>.Instance.TryToClosePanel(Panel.CompanyRequirements);
        Singleton<NoInternetConnection>.Instance.OnNoInternetConnection();
    }

    #endregion
}
