/*
 * Enforces a cooldown on rejoining a company after leaving one. While the saved rejoin time is in
 * the future, the company menu button is disabled and a countdown text is refreshed once a minute.
 * A second coroutine waits out the remaining time, then re-enables the button, stops the refresh
 * and clears the text. Start checks the saved time once on load, and a successful leave request
 * sets a new one-hour cooldown through the same path.
 */
using System.Collections;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LeaveCompany : Singleton<LeaveCompany> {
  LeaveCompanyData leaveCompanyData;
  Button companyButton;

  const float showUITimeStep = 1f;
  /// <summary>
  /// Interval in seconds between countdown text refreshes.
  /// </summary>
  const float showUITimeWhenMoreThanMinute = 60f;

  /// <summary>
  /// Set by ShowPanel and read later by the button setup and LeavingCompany, so ShowPanel must run
  /// first.
  /// </summary>
  bool playerCanLeave;

  void Start() {
    leaveCompanyData = Singleton<Player>.Instance.leaveCompanyData;
    companyButton = Singleton<Menu>.Instance.leftMenuButtons.FirstOrDefault(button => button.name == "Company button").GetComponent<Button>();

    if (!CanJoinCompany()) OnCantJoinCompany();
  }

  public bool CanJoinCompany() => System.DateTime.UtcNow >= leaveCompanyData.timeWhenPlayerCanJoinCompany;

  void OnCantJoinCompany() {
    companyButton.interactable = false;
    Coroutine updateUICoroutine = StartCoroutine(UpdateTimeWhenPlayerCanJoinCompanyUI());
    // The delay is the remaining cooldown, so a rejoin time 90 seconds away re-enables the button
    // after 90 seconds.
    StartCoroutine(StopUICoroutine((float)(leaveCompanyData.timeWhenPlayerCanJoinCompany - System.DateTime.UtcNow).TotalSeconds, updateUICoroutine));
  }

  IEnumerator StopUICoroutine(float delay, Coroutine updateUICoroutine) {
    yield return new WaitForSeconds(delay);
    companyButton.interactable = true;
    StopCoroutine(updateUICoroutine);
    Singleton<Company>.Instance.numberOfUnseenMessagesTextOrTimeWhenCantJoinCompany.text = string.Empty;
  }

  IEnumerator UpdateTimeWhenPlayerCanJoinCompanyUI() {
    while (true) {
      Singleton<Company>.Instance.numberOfUnseenMessagesTextOrTimeWhenCantJoinCompany.text = DisplayedLeftTime.WithoutSquareBracketsAndWithoutZerosOnlyMinutes((float)(leaveCompanyData.timeWhenPlayerCanJoinCompany - System.DateTime.UtcNow).TotalSeconds);
      yield return new WaitForSeconds(showUITimeWhenMoreThanMinute);
    }
  }

  public void ShowPanel() {
    // Only the rank "Prezes" gets the cannot-leave panel; every other rank may leave.
    playerCanLeave = Singleton<Company>.Instance.player.rank != "Prezes";

    Singleton<PanelManager>.Instance.ShowPanel
    (
      gameObject,
      string.Empty,
      Background.MediumOrange,
      playerCanLeave ? Panel.LeaveCompany : Panel.CantLeaveCompany,
      false,
      null,
      AddListenersToButtons,
      null,
      null,
      null,
      null,
      false,
      false
    );
  }

  void AddListenersToButtons(GameObject panel) {
    if (playerCanLeave) panel.transform.Find("Leave").GetComponent<Button>().onClick.AddListener(LeavingCompany);
    else panel.transform.Find("Close").GetComponent<Button>().onClick.AddListener(() => Singleton<PanelManager>.Instance.TryToClosePanel(Panel.CantLeaveCompany));
  }

  void LeavingCompany() {
    Singleton<PanelManager>.Instance.ShowOnlyBackgroundForPanel(gameObject);
    Singleton<PanelManager>.Instance.TryToClosePanel(playerCanLeave ? Panel.LeaveCompany : Panel.CantLeaveCompany);
    // The callbacks handle success, no connection (closing company options first) and a server
    // problem.
    Singleton<ApiManager>.Instance.LeaveCompany(OnCompanyWasDissolvedOrLeftCompany, () => { Singleton<PanelManager>.Instance.TryToClosePanel(Panel.CompanyOptions); Singleton<NoInternetConnection>.Instance.OnNoInternetConnection(); }, () => Singleton<ProblemWithServer>.Instance.TryToShowPanel());
  }

  void OnCompanyWasDissolvedOrLeftCompany() {
    Singleton<PanelManager>.Instance.TryToClosePanel(Panel.Hidden);
    Singleton<CompanyOptions>.Instance.OnCompanyWasDissolvedOrLeftCompany();

    // The rejoin time is saved in UTC before the cooldown starts, so a reload's Start check
    // resumes it.
    leaveCompanyData.timeWhenPlayerCanJoinCompany = System.DateTime.UtcNow.AddHours(1d);
    Singleton<Player>.Instance.SaveLeaveCompany(leaveCompanyData);
    OnCantJoinCompany();
  }
}
