/*
 * Scales the grid's cell width once on start by CameraSettings.GetAspectRange() and keeps the cell
 * height unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(GridLayoutGroup))]
public class ChangeCellSizeInGridLayout : MonoBehaviour
{
    void Start()
    {
        GridLayoutGroup gridLayout = GetComponent<GridLayoutGroup>();
        float width = gridLayout.cellSize.x * CameraSettings.GetAspectRange();
        GetComponent<GridLayoutGroup>().cellSize = new Vector2(width, gridLayout.cellSize.y);
    }
}
