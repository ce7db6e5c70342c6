/*
 * Shows a panel listing companies from the API, filtered by a search phrase, from which the player
 * can join a company or open company registration. ShowPanel requests the list and, on success,
 * has PanelManager open the panel and fills it through InformationInPanel. InformationInPanel
 * turns each JSON object into a CompanyInformation, clones a template row for each one and wires
 * up the buttons. The search field and the Refresh button call ShowPanel again with addInformation
 * true, which keeps the current phrase and closes the open panel before reopening it without
 * animation. Request failures go to the no-connection or server-problem handlers.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.UI;
using I2.Loc;

public class ListOfCompanies : Singleton<ListOfCompanies>
{
    #region Const

    /// <summary>
    /// A non-empty phrase shorter than this shows the error object instead of querying.
    /// </summary>
    private int inputfieldMinLength = 3;
    #endregion

    #region Private fields

    /// <summary>
    /// Assigned only in InformationInPanel, so TryToRefreshPanel relies on the panel having been
    /// filled at least once.
    /// </summary>
    private GameObject noResult;
    private List<CompanyInformation> companyInformation = new List<CompanyInformation>();
    /// <summary>
    /// Phrase sent to the API: reset to empty on a fresh open and kept across refreshes.
    /// </summary>
    private string actualPhrase;
    #endregion

    #region Public methods

    /// <summary>
    /// When addInformation is true, this is a refresh of an already open panel, so the panel is
    /// reopened without animation and actualPhrase is left unchanged.
    /// </summary>
    public void ShowPanel (bool addInformation, UnityEngine.Events.UnityAction onSuccessAnyway = null)
    {
        bool showAnimation = !addInformation;

        if (!addInformation)
        {
            actualPhrase = string.Empty;
            Singleton<PanelManager>.Instance.ShowOnlyBackgroundForPanel(gameObject);
        }

        // The second argument is true when no phrase is set. The three callbacks handle success
        // with a JArray, no internet connection and a server problem.
        Singleton<ApiManager>.Instance.GetListOfCompanies(actualPhrase, string.IsNullOrEmpty(actualPhrase),
            list =>
            {
                if (addInformation)
                {
                    // On a refresh, the panel already on screen is closed first, so the new list
                    // replaces it instead of being stacked on top of it.
                    Singleton<PanelManager>.Instance.TryToClosePanel(Panel.ListOfCompanies);
                }

                Singleton<PanelManager>.Instance.ShowPanel(gameObject, "Spółka", Background.Large, Panel.ListOfCompanies, showAnimation, Direction.Left,
                (go) =>
                {
                    StartCoroutine(Singleton<PanelManager>.Instance.SetScrollRect(Panel.ListOfCompanies, go.transform.Find("Scroll rect").GetComponent<ScrollRect>(), true, true));
                    InformationInPanel(go, list);
                },
                    null, null, onSuccessAnyway,
                    () =>
                    {
                        Singleton<Tutorial>.Instance.TryToHide(TutorialStep.Company);
                    },
                    false, false);
                // The Company tutorial step is shown after the panel is requested and hidden by
                // the panel's close callback.
                Singleton<Tutorial>.Instance.TryToShow(TutorialStep.Company, null, 0f);
            },
            () =>
            {
                if (addInformation)
                {
                    Singleton<PanelManager>.Instance.TryToClosePanel(Panel.ListOfCompanies);
                }

                Singleton<NoInternetConnection>.Instance.OnNoInternetConnection();
            },
            () =>
            {
                if (addInformation)
                {
                    Singleton<PanelManager>.Instance.TryToClosePanel(Panel.ListOfCompanies);
                }
                Singleton<ProblemWithServer>.Instance.TryToShowPanel();
            });
    }

    #endregion

    #region Private methods

    private void InformationInPanel(GameObject panel, JArray companiesJson)
    {
        // Cleared so that a refresh does not add to the previous results.
        companyInformation.Clear();

        foreach (JObject companyJson in companiesJson)
        {
            // Each object is serialized back to a string and deserialized as CompanyDetails.
            companyInformation.Add(new CompanyInformation(JsonConvert.DeserializeObject<CompanyDetails>(companyJson.ToString())));
        }

        // The "Company container" row under Content is a template: it is cloned once per company
        // and destroyed afterwards.
        GameObject container = panel.transform.Find("Scroll rect/Mask/Content").gameObject;
        GameObject companyContainer = container.transform.Find("Company container").gameObject;

        foreach (CompanyInformation company in companyInformation)
        {
            GameObject instantiatedContainer = Instantiate(companyContainer, container.transform);

            GameObject nameText = instantiatedContainer.transform.Find("Name").gameObject;

            // Password-protected companies hide the plain name and show the padlock variant
            // instead.
            if (company.details.password_protected)
            {
                nameText.gameObject.SetActive(false);
                GameObject nameWithPadlock = instantiatedContainer.transform.Find("Name with padlock").gameObject;
                nameWithPadlock.SetActive(true);
                nameWithPadlock.GetComponent<Text>().text = company.details.company_name;
            }
            else
            {
                nameText.GetComponent<Text>().text = company.details.company_name;
            }

            instantiatedContainer.transform.Find("Members").GetComponent<Text>().text = company.GetMembersInformation();

            instantiatedContainer.transform.Find("Requirements").GetComponent<Text>().text = LocalizationManager.GetTextTranslation("Prestiż") + ": " + company.details.prestige.ToString();

            instantiatedContainer.transform.Find("Fans").GetComponent<Text>().text = DisplayedAmount.GetDisplayedAmount(company.details.fans_count);

            // Each listener closes over its own company and row, so pressing Join acts on the row
            // that was clicked.
            instantiatedContainer.transform.Find("Join").GetComponent<Button>().onClick.AddListener(
                () =>
                {
                    if (company.CanJoin())
                    {
                        Singleton<Sounds>.Instance.PlaySound(SoundName.ButtonPressed);
                        JoinCompany(company);
                    }
                    else
                    {
                        Singleton<Sounds>.Instance.PlaySound(SoundName.DisabledButtonPressed);
                        ShowWhyPlayerCantJoinCompany(instantiatedContainer, company);
                    }
                });
        }

        // Removed after cloning so the template never appears as an empty row, even when the list
        // is empty.
        Destroy(companyContainer);

        panel.transform.Find("Establish a company").GetComponent<Button>().onClick.AddListener(
            () =>
            {
                Singleton<CompanyRegistration>.Instance.ShowPanel();
            });

        panel.transform.Find("Refresh").GetComponent<Button>().onClick.AddListener(RefreshPanel);

        InputField inputField = panel.transform.Find("Search InputField").GetComponent<InputField>();

        inputField.onEndEdit.AddListener(TryToRefreshPanel);

        noResult = panel.transform.Find("Error").gameObject;
    }

    private void ShowWhyPlayerCantJoinCompany(GameObject container, CompanyInformation information)
    {
        // The two checks are independent, so a company that is full and also out of reach can
        // animate both texts.
        if (information.IsFull())
        {
            TextAnimation(container.transform.Find("Members").gameObject);
        }

        if (!information.HasEnoughPrestige())
        {
            TextAnimation(container.transform.Find("Requirements").gameObject);
        }
    }

    private void TextAnimation(GameObject textObject)
    {
        StartCoroutine(Singleton<PanelManager>.Instance.StartPulseNotLoopAnimation(textObject.GetComponent<Animator>()));
        // The red colour is never reset here and stays until the panel is rebuilt.
        textObject.GetComponent<Text>().color = Color.red;
    }

    private void TryToRefreshPanel(string value)
    {
        actualPhrase = value;
        // "ab" (length 2) shows the error, "abc" refreshes with that phrase, and an empty string
        // refreshes the full list.
        if (actualPhrase.Length > 0 && actualPhrase.Length < inputfieldMinLength)
        {
            noResult.SetActive(true);
        }
        else
        {
            noResult.SetActive(false);
            RefreshPanel();
        }
    }

    private void RefreshPanel()
    {
        // Only the background is shown before the request; ShowPanel(true) then reopens the panel
        // with actualPhrase unchanged.
        Singleton<PanelManager>.Instance.ShowOnlyBackgroundForPanel(gameObject);

        ShowPanel(true);
    }

    private void JoinCompany(CompanyInformation information)
    {
        Singleton<JoiningCompany>.Instance.ShowPanel(information);
    }

    #endregion
}
