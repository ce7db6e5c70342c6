/*
 * Lets the player choose another company member from a dropdown and ask the server to remove them.
 * ShowPanel passes PanelManager a setup callback that fills the dropdown and wires both the
 * selection handler and the Kick button. Choosing a member stores the nick and enables the button.
 * Pressing the button closes the panel and sends the request, with separate callbacks for success,
 * lost connection and server problems.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using UnityEngine.UI;

public class KickPlayerOutOfCompany : Singleton<KickPlayerOutOfCompany>
{
    [SerializeField] Button kickButton;
    /// <summary>
    /// Written only by OnPlayerToKickWasSelected and read by KickingPlayerOutOfCompany.
    /// </summary>
    string whichPlayerWillBeKickedOut;

    public void ShowPanel()
    {
        UnityAction<GameObject> options = (panel) =>
        {
            Dropdown kickingPlayerPlayersDropdown = panel.transform.Find("Player").GetComponent<Dropdown>();

            foreach (var member in Singleton<CompanyMembers>.Instance.companyMembers.company_members)
            {
                if (member.nick != Player.Instance.nick)
                {
                    // A right-hand man sees neither the president nor other right-hand men; any
                    // other player sees every member except themselves.
                    if (!Company.Instance.player.IsRightHandMan() || (!member.IsPresident() && !member.IsRightHandMan()))
                    {
                        kickingPlayerPlayersDropdown.options.Add(new Dropdown.OptionData(member.nick));
                    }
                }
            }

            kickingPlayerPlayersDropdown.onValueChanged.AddListener(index =>
            {
                OnPlayerToKickWasSelected(kickingPlayerPlayersDropdown.options[kickingPlayerPlayersDropdown.value].text);
            });

            kickButton = panel.transform.Find("Kick").GetComponent<Button>();
            kickButton.onClick.AddListener(() =>
            {
                KickingPlayerOutOfCompany();
            });
        };

        PanelManager.Instance.ShowPanel(gameObject, string.Empty, Background.MediumOrange, Panel.KickPlayerOutOfCompany, false, null, options);
    }

    void KickingPlayerOutOfCompany()
    {
        PanelManager.Instance.ShowOnlyBackgroundForPanel(gameObject);

        PanelManager.Instance.TryToClosePanel(Panel.KickPlayerOutOfCompany);

        // On success, the member list is told which nick left; on lost connection, the company
        // options panel is closed as well.
        ApiManager.Instance.KickPlayerOutOfCompany(whichPlayerWillBeKickedOut, () =>
        {
            PanelManager.Instance.TryToClosePanel(Panel.Hidden);
            Singleton<CompanyMembers>.Instance.OnPlayerWasKickedOut(whichPlayerWillBeKickedOut);
        },
        () =>
        {
            PanelManager.Instance.TryToClosePanel(Panel.CompanyOptions);
            Singleton<NoInternetConnection>.Instance.OnNoInternetConnection();
        },
        () => Singleton<ProblemWithServer>.Instance.TryToShowPanel());
    }

    void OnPlayerToKickWasSelected(string text)
    {
        kickButton.interactable = true;
        whichPlayerWillBeKickedOut = text;
    }
}
