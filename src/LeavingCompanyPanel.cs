/*
 * Shows the leaving-company panel through PanelManager: ShowPanel packs the reason and company
 * name into a PanelSetup, whose SetUp callback fills the panel's Information text and hooks its
 * Close button to close the OnLeavingCompany panel.
 */
using System;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LeavingCompanyPanel : Singleton<LeavingCompanyPanel>
{
	public LeavingCompanyPanel()
	{
	}

	/// <summary>
	/// companyName only matters when information is CompanyWasDissolved; other reasons ignore it.
	/// </summary>
	public void ShowPanel(LeavingCompanyInformation information, string companyName = "")
	{
		LeavingCompanyPanel.PanelSetup setup = new LeavingCompanyPanel.PanelSetup();
		setup.Information = information;
		setup.CompanyName = companyName;
		Singleton<PanelManager>.Instance.ShowPanel(base.gameObject, string.Empty, Background.MediumOrange, Panel.OnLeavingCompany, false, null, new UnityAction<GameObject>(setup.SetUp), null, null, null, null, false, false);
	}

	private sealed class PanelSetup
	{
		public LeavingCompanyInformation Information;
		public string CompanyName;
		private static UnityAction closeAction;

		public PanelSetup()
		{
		}

		public void SetUp(GameObject panel)
		{
			// Only CompanyWasDissolved gets the dissolution message, with its /1/ placeholder
			// replaced by CompanyName; every other reason gets the fixed message.
			panel.transform.Find("Information").GetComponent<TextMeshProUGUI>().text = ((this.Information != LeavingCompanyInformation.CompanyWasDissolved) ? LocalizationManager.GetTextTranslation("Zostałeś wyrzucony ze spółki.") : LocalizationManager.GetTextTranslation("Spółka /1/ została rozwiązana.").Replace("/1/", this.CompanyName));
			Button.ButtonClickedEvent onClick = panel.transform.Find("Close").GetComponent<Button>().onClick;
			// The static delegate is created once and then shared by all PanelSetup instances.
			if (LeavingCompanyPanel.PanelSetup.closeAction == null)
			{
				LeavingCompanyPanel.PanelSetup.closeAction = new UnityAction(() => {
					Singleton<PanelManager>.Instance.TryToClosePanel(Panel.OnLeavingCompany);
				});
			}
			onClick.AddListener(LeavingCompanyPanel.PanelSetup.closeAction);
		}
	}
}
