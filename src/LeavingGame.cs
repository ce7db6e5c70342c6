/*
 * Escape opens a leave-game confirmation panel through the shared PanelManager unless it is
 * already showing; its Yes button calls ANAMusic.OnApplicationPause(true) and then quits, and No
 * asks the manager to close it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LeavingGame : MonoBehaviour
{
    public void ShowPanel()
    {
        Singleton<PanelManager>.Instance.ShowPanel(gameObject, string.Empty, Background.Dark, Panel.LeavingGame, true, Direction.Right, delegate (GameObject panelObject)
        {
            // Buttons are found by child name on the panel object passed to this callback.
            panelObject.transform.Find("Yes").GetComponent<Button>().onClick.AddListener(QuitGame);
            panelObject.transform.Find("No").GetComponent<Button>().onClick.AddListener(Close);
        }, null, null, null, null, false, false);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && !Singleton<PanelManager>.Instance.IsPanelVisible(Panel.LeavingGame))
        {
            ShowPanel();
        }
    }

    private static void QuitGame()
    {
        ANAMusic.OnApplicationPause(true);
        Application.Quit();
    }

    private static void Close()
    {
        Singleton<PanelManager>.Instance.TryToClosePanel(Panel.LeavingGame);
    }
}
