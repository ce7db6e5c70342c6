using System.Collections;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LeaveCompany : Singleton<LeaveCompany> {
  LeaveCompanyData leaveCompanyData;
  Button companyButton;

  const float showUITimeStep = 1f;
  const float showUITimeWhenMoreThanMinute = 60f;

  bool isPlayerCompanyOwner;

  void Start() {
    leaveCompanyData = Singleton<Player>.Instance.leaveCompanyData;
    companyButton = Singleton<Menu>.Instance.leftMenuButtons.FirstOrDefault(A => A.name == "Company button").GetComponent<Button>();

    if (!CanJoinCompany()) OnCantJoinCompany();
  }

  public bool CanJoinCompany() => System.DateTime.UtcNow >= leaveCompanyData.timeWhenPlayerCanJoinCompany;

  void OnCantJoinCompany() {
    companyButton.interactable = false;
    Coroutine A = StartCoroutine(UpdateTimeWhenPlayerCanJoinCompanyUI());
    StartCoroutine(StopUICouroutine((float)(leaveCompanyData.timeWhenPlayerCanJoinCompany - System.DateTime.UtcNow).TotalSeconds, A));
  }

  IEnumerator StopUICouroutine(float A, Coroutine B) {
    yield return new WaitForSeconds(A);
    companyButton.interactable = true;
    StopCoroutine(B);
    Singleton<Company>.Instance.numberOfUnseenMessagesTextOrTimeWhenCantJoinCompany.text = string.Empty;
  }

  IEnumerator UpdateTimeWhenPlayerCanJoinCompanyUI() {
    while (true) {
      Singleton<Company>.Instance.numberOfUnseenMessagesTextOrTimeWhenCantJoinCompany.text = DisplayedLeftTime.WithoutSquareBracketsAndWithoutZerosOnlyMinutes((float)(leaveCompanyData.timeWhenPlayerCanJoinCompany - System.DateTime.UtcNow).TotalSeconds);
      yield return new WaitForSeconds(showUITimeWhenMoreThanMinute);
    }
  }

  public void ShowPanel() {
    isPlayerCompanyOwner = Singleton<Company>.Instance.player.rank != "Prezes";

    Singleton<PanelManager>.Instance.ShowPanel
    (
      gameObject,
      string.Empty,
      Background.MediumOrange,
      isPlayerCompanyOwner ? Panel.LeaveCompany : Panel.CantLeaveCompany,
      false,
      null,
      AddListenersForGameSyncedEvents,
      null,
      null,
      null,
      null,
      false,
      false
    );
  }

  void AddListenersForGameSyncedEvents(GameObject A) {
    if (isPlayerCompanyOwner) A.transform.Find("Leave").GetComponent<Button>().onClick.AddListener(LeavingCompany);
    else A.transform.Find("Close").GetComponent<Button>().onClick.AddListener(() => Singleton<PanelManager>.Instance.TryToClosePanel(Panel.CantLeaveCompany));
  }

  void LeavingCompany() {
    Singleton<PanelManager>.Instance.ShowOnlyBackgroundForPanel(gameObject);
    Singleton<PanelManager>.Instance.TryToClosePanel(isPlayerCompanyOwner ? Panel.LeaveCompany : Panel.CantLeaveCompany);
    Singleton<ApiManager>.Instance.LeaveCompany(OnCompanyWasDissolvedOrLeftCompany, () => { Singleton<PanelManager>.Instance.TryToClosePanel(Panel.CompanyOptions); Singleton<NoInternetConnection>.Instance.OnNoInternetConnection(); }, () => Singleton<ProblemWithServer>.Instance.TryToShowPanel());
  }

  void OnCompanyWasDissolvedOrLeftCompany() {
    Singleton<PanelManager>.Instance.TryToClosePanel(Panel.Hidden);
    Singleton<CompanyOptions>.Instance.OnCompanyWasDissolvedOrLeftCompany();

    leaveCompanyData.timeWhenPlayerCanJoinCompany = System.DateTime.UtcNow.AddHours(1d);
    Singleton<Player>.Instance.SaveLeaveCompany(leaveCompanyData);
    OnCantJoinCompany();
  }
}
