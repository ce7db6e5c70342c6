/*
 * Shows a panel asking whether to join a company, fills it from the stored company information,
 * and carries out the join. ShowPanel(CompanyInformation) must run first, because it stores the
 * information that InformationInPanel and both Join overloads read. The panel's Join button calls
 * the parameterless Join. That either opens the password panel or joins directly, and then closes
 * the joining and company-list panels.
 */
using System;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class JoiningCompany : Singleton<JoiningCompany>
{
    private CompanyInformation companyInformation;

    private void InformationInPanel(GameObject panel)
    {
        // The translated template's "/1/" placeholder is replaced with the company name before " ?
        // " is appended.
        panel.transform.Find("Question").GetComponent<Text>().text = LocalizationManager.GetTextTranslation("Czy chcesz dołączyć do /1/").Replace("/1/", this.companyInformation.details.company_name) + " ? ";
        panel.transform.Find("Description").GetComponent<Text>().text = this.companyInformation.details.description;
        panel.transform.Find("Members").GetComponent<TextMeshProUGUI>().text = LocalizationManager.GetTextTranslation("Członkowie") + ": " + this.companyInformation.GetMembersInformation();
        panel.transform.Find("Fans").GetComponent<TextMeshProUGUI>().text = Sprites.fansSprite + " " + DisplayedAmount.GetDisplayedAmount(this.companyInformation.details.fans_count);
        Button joinButton = panel.transform.Find("Join").GetComponent<Button>();
        joinButton.onClick.AddListener(new UnityEngine.Events.UnityAction(this.Join));
    }

    public void ShowPanel(CompanyInformation companyInformation)
    {
        this.companyInformation = companyInformation;
        this.ShowPanel();
    }

    private void ShowPanel()
    {
        Singleton<PanelManager>.Instance.ShowPanel(base.gameObject, "", Background.MediumOrange, Panel.JoiningCompany, false, null, delegate(GameObject panel)
        {
            this.InformationInPanel(panel);
        }, null, null, null, null, false, false);
    }

    public void Join(string passwordHash, UnityEngine.Events.UnityAction onWrongPassword = null)
    {
        // The flag is true only when the company currently has zero members.
        Singleton<Company>.Instance.OnJoinedCompany(this.companyInformation.details.company_name, passwordHash, this.companyInformation.details.members_count == 0, onWrongPassword);
        Singleton<PanelManager>.Instance.TryToClosePanel(Panel.JoiningCompany);
        Singleton<PanelManager>.Instance.TryToClosePanel(Panel.ListOfCompanies);
    }

    private void Join()
    {
        // Protected companies defer to the password panel. Unprotected ones join at once with an
        // empty hash.
        if (this.companyInformation.details.password_protected)
        {
            Singleton<PasswordPanel>.Instance.ShowPanel();
            return;
        }
        this.Join("");
    }
}
