/*
 * Spawns a burst of sprites at a given world position and slides each one to a fixed top-bar slot
 * for money, crystals or fans, destroying it on arrival. Start computes those slot positions once.
 * Show(Vector3) wraps the position in a temporary GameObject and starts the coroutine overload,
 * which creates sprites one by one and starts Move for each. TopBarOnTop and PanelsOnTop reorder
 * the top bar, panels and menu among their siblings.
 */
using UnityEngine;
using System.Collections;

public class TopBarPaymentAnimation : Singleton<TopBarPaymentAnimation>
{
    public GameObject topBar;
    public GameObject panels;
    public GameObject menu;

    public int numberOfSprites = 10;
    public float timeBetweenInstances = 0.1f;

    public float speed = 0.5f;

    Vector2 moneyPosition, crystalsPosition;
    Vector2 fansPosition;

    void Start()
    {
        float yPosition = 565.0f / 2.0f;
        moneyPosition = new Vector3(-474.5f, yPosition);
        crystalsPosition = new Vector3(-331.5f, yPosition);
        fansPosition = new Vector3(-133f, yPosition);

        float moneyScale = 229.0f / 2.0f;
        float crystalScale = 150.0f / 2.0f;
        float fanScale = 76.5f / 2.0f;

        // Each slot's base x is shifted by half its width times (1 - aspectDiffrence); with
        // aspectDiffrence 0.5 the money slot moves from -474.5 to -417.25.
        moneyPosition += new Vector2(moneyScale * (1.0f - Singleton<TransformWorldPositionToRectTransformPosition>.Instance.aspectDiffrence), 0.0f);
        crystalsPosition += new Vector2(crystalScale * (1.0f - Singleton<TransformWorldPositionToRectTransformPosition>.Instance.aspectDiffrence), 0.0f);
        fansPosition += new Vector2(fanScale * (1.0f - Singleton<TransformWorldPositionToRectTransformPosition>.Instance.aspectDiffrence), 0.0f);
    }

    public void TopBarOnTop()
    {
        topBar.transform.SetAsLastSibling();
        panels.transform.SetAsFirstSibling();
        menu.transform.SetAsFirstSibling();
    }

    public void PanelsOnTop()
    {
        topBar.transform.SetAsFirstSibling();
        panels.transform.SetAsLastSibling();
        // Sets the menu's sibling index to one less than the panels' index.
        menu.transform.SetSiblingIndex(panels.transform.GetSiblingIndex() - 1);
    }

    public void Show(Vector3 position, AnimationSprite type)
    {
        GameObject startObject = new GameObject();
        startObject.transform.position = position;
        StartCoroutine(Show(startObject, type, true, true));
    }

    public IEnumerator Show(GameObject imageInstance, AnimationSprite type, bool destroyTargetObject, bool moveToInstance)
    {
        // While the offline income panel is visible no sprites spawn, but a flagged target object
        // is still destroyed.
        if (Singleton<PanelManager>.Instance.IsPanelVisible(Panel.OfflineIncome) == false)
        {
            for (int i = 0; i < numberOfSprites; i++)
            {
                var animationSprite = ((GameObject)Instantiate(Resources.Load("Sprites/" + type.ToString() + " sprite"), transform)).GetComponent<RectTransform>();
                animationSprite.anchoredPosition = Singleton<TransformWorldPositionToRectTransformPosition>.Instance.GetRectTransformPosition(imageInstance.transform.position);

                Vector2 targetPos = moneyPosition;
                if (type == AnimationSprite.Crystals)
                    targetPos = crystalsPosition;
                else if (type == AnimationSprite.Fans)
                    targetPos = fansPosition;

                StartCoroutine(Move(animationSprite, targetPos));

                // Move's first step runs before this reparent, capturing the start position; later
                // frames set anchoredPosition relative to the new parent.
                animationSprite.transform.SetParent(transform.parent);
                int myIndex = panels.transform.GetSiblingIndex() + 1;
                // Later siblings draw on top, so index 0 puts the sprite behind everything else.
                animationSprite.transform.SetSiblingIndex(moveToInstance ? myIndex : 0);

                yield return new WaitForSeconds(timeBetweenInstances);
            }
        }

        if (destroyTargetObject)
            Destroy(imageInstance);
    }

    IEnumerator Move(RectTransform moving, Vector2 targetPosition)
    {
        Vector2 startingPosition = moving.anchoredPosition;

        float time = 0f;
        // time rises by speed per second, so speed 0.5 gives about two seconds of travel before
        // the sprite is destroyed.
        while (time <= 1f)
        {
            moving.anchoredPosition = Vector2.Lerp(startingPosition, targetPosition, time);
            yield return null;
            time += Time.deltaTime * speed;
        }

        Destroy(moving.gameObject);
    }
}
