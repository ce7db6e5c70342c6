/*
 * Scales the RectTransform's sizeDelta width by CameraSettings.GetAspectRange() one frame after
 * start and keeps its height.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class ChangeRectTransformSize : MonoBehaviour
{
    void Start()
    {
        StartCoroutine(TryToChangeWidth());
    }

    IEnumerator TryToChangeWidth()
    {
        // Resumes on the next frame, so sizeDelta is read and scaled only after the first frame
        // has run.
        yield return null;
        RectTransform rectTransform = GetComponent<RectTransform>();
        float width = rectTransform.sizeDelta.x * CameraSettings.GetAspectRange();
        rectTransform.sizeDelta = new Vector2(width, rectTransform.sizeDelta.y);        
    }
}
