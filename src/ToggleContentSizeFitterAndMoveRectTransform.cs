/*
 * After the first frame's layout, this sums the children's heights plus spacing and compares the
 * total with the parent's height. If the content fills the parent, the ContentSizeFitter stays on;
 * otherwise it is switched off and the rect is anchored to the parent's top centre.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(ContentSizeFitter))]
[RequireComponent(typeof(VerticalLayoutGroup))]
public class ToggleContentSizeFitterAndMoveRectTransform : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(ToggleAndMove());
    }

    bool IsPageFull()
    {
        float spacing = GetComponent<VerticalLayoutGroup>().spacing;
        float spaceUsed = 0;
        foreach (Transform t in this.transform)
        {
            spaceUsed = spaceUsed + t.GetComponent<RectTransform>().sizeDelta.y;
            // Spacing is added once per child, so three 100-high children with spacing 10 total
            // 330.
            spaceUsed = spaceUsed + spacing;
        }
        // Equal heights count as full.
        if (this.transform.parent.GetComponent<RectTransform>().rect.height <= spaceUsed)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    void MoveRectTransformToTop(RectTransform rect)
    {
        Vector2 newAnchorsMin;
        Vector2 newAnchorsMax;
        Vector2 newPivot;

        // The top-centre anchors and pivot keep the top edge fixed once the fitter is off.
        newAnchorsMin = new Vector2(0.5f, 1.0f);
        newAnchorsMax = new Vector2(0.5f, 1.0f);
        newPivot = new Vector2(0.5f, 1.0f);

        rect.anchorMin = newAnchorsMin;
        rect.anchorMax = newAnchorsMax;
        rect.pivot = newPivot;

    }

    IEnumerator ToggleAndMove()
    {
        // Waiting for the end of the frame lets layout size the children before their heights are
        // read.
        yield return new WaitForEndOfFrame();
        bool setContentSizeFitterOn = IsPageFull();
        GetComponent<ContentSizeFitter>().enabled = setContentSizeFitterOn;

        if (!setContentSizeFitterOn)
        {
            MoveRectTransformToTop(GetComponent<RectTransform>());
        }

    }
}
