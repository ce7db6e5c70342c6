/*
 * Shows the problem-report result panel through PanelManager, displaying either a thank-you or an
 * error message depending on positive; a later callback also closes the ReportProblem panel when
 * the result was positive.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ReportProblemResultPanel : Singleton<ReportProblemResultPanel>
{
    public void ShowPanel(bool positive)
    {
        PanelManager.Instance.ShowPanel(
            gameObject,
            string.Empty,
            Background.MediumOrange,
            Panel.ReportProblemResult,
            false,
            null,
            delegate (GameObject p)
            {
                // Exactly one of the two messages ends up active, because they get opposite values
                // of positive.
                p.transform.Find("Thank you information").gameObject.SetActive(positive);
                p.transform.Find("Something went wrong information").gameObject.SetActive(!positive);

                Button closeButton = p.transform.Find("Close").GetComponent<Button>();
                closeButton.onClick.AddListener(delegate () { PanelManager.Instance.TryToClosePanel(Panel.ReportProblemResult); });
            },
            null,
            null,
            null,
            delegate ()
            {
                // On a negative result the ReportProblem panel is left open.
                if (positive)
                {
                    PanelManager.Instance.TryToClosePanel(Panel.ReportProblem);
                }
            },
            false,
            false);
    }
}
