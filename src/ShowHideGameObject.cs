/*
 * Hides a UI object by attaching a CanvasGroup with zero alpha, and shows it again by destroying
 * that CanvasGroup.
 */
#pragma warning disable
using UnityEngine;
using UnityEngine.SceneManagement;


public class ShowHideGameObject : Singleton<ShowHideGameObject>
{
    public void ShowGameObject(UnityEngine.GameObject target)
    {
        // Destroy takes effect at the end of the frame and removes whichever CanvasGroup
        // GetComponent finds first, which may not be the one HideGameObject added.
        UnityEngine.Object.Destroy(target.GetComponent<UnityEngine.CanvasGroup>());
    }

    public void HideGameObject(UnityEngine.GameObject target)
    {
        UnityEngine.CanvasGroup canvasGroup = target.AddComponent<UnityEngine.CanvasGroup>();
        // Zero alpha fades only the UI graphics under this object; the object stays active.
        canvasGroup.alpha = 0f;
    }

    public ShowHideGameObject()
    {
    }
}
