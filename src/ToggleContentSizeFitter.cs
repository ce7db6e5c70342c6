/*
 * Turns the content size fitter on only when the grid's children, stacked by cell height, reach
 * the parent's height.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
[RequireComponent(typeof(RectTransform), typeof(GridLayoutGroup), typeof(ContentSizeFitter))]
public class ToggleContentSizeFitter : MonoBehaviour
{
    /// <summary>
    /// Checked once at start: five children of cell height 40 total 200, at least a 180-high
    /// parent, so the fitter is enabled.
    /// </summary>
    void Start() => GetComponent<ContentSizeFitter>().enabled = GetComponent<GridLayoutGroup>().cellSize.y * transform.childCount >= Mathf.Abs(transform.parent.GetComponent<RectTransform>().rect.height);
}
