/*
 * Maps a world-space position to a UI rectangle position by normalizing it within a world
 * rectangle and scaling it into a UI rectangle. Start computes both rectangles once from the
 * screen aspect ratio. It interpolates each left edge between fixed values at CameraSettings'
 * minimum and maximum aspects, and each rectangle is symmetric about zero.
 * GetRectTransformPosition relies on Start having run first, because before then the widths are
 * zero.
 */
using UnityEngine;

public class TransformWorldPositionToRectTransformPosition : Singleton<TransformWorldPositionToRectTransformPosition>
{
    [HideInInspector]
    public float aspectDiffrence;

	private float worldMinY;
private float worldHeight;
private float worldMinX;
private float worldWidth;
private float rectMinX;
private float rectWidth;
private float rectMinY;
private float rectHeight;

void Start()
    {        
        float currentAspectRatio = (float)Screen.width / (float)Screen.height;

        float worldMinXAtMinAspect = -6.7f;
        float worldMinXAtMaxAspect = -8.9f;
        float worldMinXChange = worldMinXAtMaxAspect - worldMinXAtMinAspect;

        var aspectRange = CameraSettings.maxScreenAspect - CameraSettings.minScreenAspect;
        // This is 0 at the minimum aspect and 1 at the maximum. A screen outside that range gives
        // a value outside 0..1, so the edges below extrapolate.
        aspectDiffrence = (currentAspectRatio - CameraSettings.minScreenAspect) / aspectRange;

        worldMinX = worldMinXAtMinAspect + aspectDiffrence * worldMinXChange;
        worldWidth = Mathf.Abs(worldMinX) * 2f;

        worldMinY = -5f;
        worldHeight = Mathf.Abs(worldMinY) * 2f;

        float rectMinXAtMinAspect = -332f;
        float rectMinXAtMaxAspect = -465f;
        float rectMinXChange = rectMinXAtMaxAspect - rectMinXAtMinAspect;
        // Example: at aspectDiffrence 0.5, worldMinX = -6.7 + 0.5 × -2.2 = -7.8 (width 15.6) and
        // rectMinX = -332 + 0.5 × -133 = -398.5 (width 797). World x 0 then maps to 0.5, which
        // gives rect x 0.
        rectMinX = rectMinXAtMinAspect + aspectDiffrence * rectMinXChange;
        rectWidth = Mathf.Abs(rectMinX) * 2f;

        rectMinY = -281f;
        rectHeight = Mathf.Abs(rectMinY) * 2f;
    }

    public Vector3 GetRectTransformPosition(Vector3 worldPosition)
    {
        // GetX and GetY return 0 at the world minimum edge and 1 at the maximum edge, so x and y
        // are linear remaps.
        float x = rectMinX + GetX(worldPosition) * rectWidth;
        float y = rectMinY + GetY(worldPosition) * rectHeight;

        return new Vector3(x, y, 0);
    }

    float GetX(Vector3 worldPosition)
    {
        return (worldPosition.x - worldMinX) / worldWidth;
    }

    float GetY(Vector3 worldPosition)
    {
        return (worldPosition.y - worldMinY) / worldHeight;
    }
}
