/*
 * Slides two UI panels together by writing the same anchored position to both RectTransforms on
 * every frame of a coroutine, then runs an optional callback. Animation does the work. Each
 * numbered variant passes its arguments to it and returns its enumerator, so the caller must start
 * the result with StartCoroutine. distance and speed set the path length and pace for all of them.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;

public class PanelAnimation : Singleton<PanelAnimation>
{
    /// <summary>
    /// Horizontal slide length in anchored units. Vertical slides use half of it, so 1200 gives
    /// 600.
    /// </summary>
    public float distance = 1200;
    /// <summary>
    /// Fraction of the tween covered per second. At 2.3 a slide takes about 1 / 2.3 ≈ 0.43 s,
    /// whatever the frame rate.
    /// </summary>
    public float speed = 2.3f;

    // panelA - gideceği panel, panelB - geleceği panel, direction - bir yönden gelir, onCompleted - animasyon sonrası işlem
    public IEnumerator Animation(GameObject panelA, GameObject panelB, Direction? direction, UnityAction onCompleted = null)
    {
        var panelARect = panelA.GetComponent<RectTransform>();
        var panelBRect = panelB.GetComponent<RectTransform>();

        // A null direction, or any value other than Left or Right, fails both tests and takes the
        // vertical path, rising from below.
        bool isLeftOrRight = direction == Direction.Left || direction == Direction.Right;
        float travelDistance = distance;

        if (!isLeftOrRight) travelDistance /= 2;

        // Both panels jump to the start point before the first frame and keep panelB's coordinate
        // on the other axis. For example, Left puts x at -1200 and Right puts it at 1200.
        if (isLeftOrRight) panelARect.anchoredPosition = panelBRect.anchoredPosition = new Vector2((direction == Direction.Left ? -1 : 1) * travelDistance, panelBRect.anchoredPosition.y);
        else panelARect.anchoredPosition = panelBRect.anchoredPosition = new Vector2(panelBRect.anchoredPosition.x, -travelDistance);

        Vector2 beginPoint = panelBRect.anchoredPosition;
        // The added offset cancels the start offset, so the slide ends at zero on the moving axis:
        // -1200 + 1200 = 0 for Left, and -600 + 600 = 0 vertically.
        Vector2 endPoint = panelBRect.anchoredPosition + ((isLeftOrRight) ? new Vector2((direction == Direction.Left ? 1 : -1) * travelDistance, 0) : new Vector2(0, travelDistance));

        float timeIndex = 0;

        while (timeIndex <= 1)
        {
            panelARect.anchoredPosition = panelBRect.anchoredPosition = Vector2.Lerp(beginPoint, endPoint, timeIndex);
            // Scaling by frame time ties the duration to seconds rather than frames.
            timeIndex += Time.deltaTime * speed;
            
            // Yielding null resumes the loop on the next frame.
            yield return null;
        }

        // The loop ends once timeIndex passes 1, and its last drawn frame used a value at or below
        // 1. This snap therefore puts both panels exactly on endPoint before the callback runs.
        panelARect.anchoredPosition = panelBRect.anchoredPosition = endPoint;
        if (onCompleted != null) onCompleted();
    }

    public IEnumerator AnimationVariant1(GameObject panelA, GameObject panelB, Direction? direction, UnityAction onCompleted = null)
    {
        return Animation(panelA, panelB, direction, onCompleted);
    }

    public IEnumerator AnimationVariant2(GameObject panelA, GameObject panelB, Direction? direction, UnityAction onCompleted = null)
    {
        return Animation(panelA, panelB, direction, onCompleted);
    }

    public IEnumerator AnimationVariant3(GameObject panelA, GameObject panelB, Direction? direction, UnityAction onCompleted = null)
    {
        return Animation(panelA, panelB, direction, onCompleted);
    }

    public IEnumerator AnimationVariant4(GameObject panelA, GameObject panelB, Direction? direction, UnityAction onCompleted = null)
    {
        return Animation(panelA, panelB, direction, onCompleted);
    }

    public IEnumerator AnimationVariant5(GameObject panelA, GameObject panelB, Direction? direction, UnityAction onCompleted = null)
    {
        return Animation(panelA, panelB, direction, onCompleted);
    }

    public IEnumerator AnimationVariant6(GameObject panelA, GameObject panelB, Direction? direction, UnityAction onCompleted = null)
    {
        return Animation(panelA, panelB, direction, onCompleted);
    }

    public IEnumerator AnimationVariant7(GameObject panelA, GameObject panelB, Direction? direction, UnityAction onCompleted = null)
    {
        return Animation(panelA, panelB, direction, onCompleted);
    }

    public IEnumerator AnimationVariant8(GameObject panelA, GameObject panelB, Direction? direction, UnityAction onCompleted = null)
    {
        return Animation(panelA, panelB, direction, onCompleted);
    }

    public IEnumerator AnimationVariant9(GameObject panelA, GameObject panelB, Direction? direction, UnityAction onCompleted = null)
    {
        return Animation(panelA, panelB, direction, onCompleted);
    }

    public IEnumerator AnimationVariant10(GameObject panelA, GameObject panelB, Direction? direction, UnityAction onCompleted = null)
    {
        return Animation(panelA, panelB, direction, onCompleted);
    }

    public IEnumerator AnimationVariant11(GameObject panelA, GameObject panelB, Direction? direction, UnityAction onCompleted = null)
    {
        return Animation(panelA, panelB, direction, onCompleted);
    }

    public IEnumerator AnimationVariant12(GameObject panelA, GameObject panelB, Direction? direction, UnityAction onCompleted = null)
    {
        return Animation(panelA, panelB, direction, onCompleted);
    }

    public IEnumerator AnimationVariant13(GameObject panelA, GameObject panelB, Direction? direction, UnityAction onCompleted = null)
    {
        return Animation(panelA, panelB, direction, onCompleted);
    }

    /// <summary>
    /// Like every variant, this returns the enumerator without starting it, so calling it alone
    /// moves nothing.
    /// </summary>
    public IEnumerator AnimationVariant14(GameObject panelA, GameObject panelB, Direction? direction, UnityAction onCompleted = null)
    {
        return Animation(panelA, panelB, direction, onCompleted);
    }
}
