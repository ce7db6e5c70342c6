using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LeavingGame : MonoBehaviour
{
    public void ShowPanel()
    {
        PanelManager instance = Singleton<PanelManager>.Instance;
        GameObject gameObject = base.gameObject;
        string titleString = string.Empty;
        Background background = Background.Dark;
        Panel panel = Panel.LeavingGame;
        bool showBackButton = true;
        Direction? backButtonDirection = new Direction?(Direction.Right);
        UnityAction<GameObject> onAwakeShow = delegate (GameObject panelObject)
        {
            panelObject.transform.Find("Yes").GetComponent<Button>().onClick.AddListener(new UnityAction(QuitGame));
            panelObject.transform.Find("No").GetComponent<Button>().onClick.AddListener(new UnityAction(Close));
        };
        instance.ShowPanel(gameObject, titleString, background, panel, showBackButton, backButtonDirection, onAwakeShow, null, null, null, null, false, false);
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
