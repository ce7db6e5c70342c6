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

        float maxX = -6.7f;
        float minY = -8.9f;
        float maxY = minY - maxX;

        var aspectDff = CameraSettings.maxScreenAspect - CameraSettings.minScreenAspect;
        aspectDiffrence = (currentAspectRatio - CameraSettings.minScreenAspect) / aspectDff;

        worldMinX = maxX + aspectDiffrence * maxY;
        worldWidth = Mathf.Abs(worldMinX) * 2f;

        worldMinY = -5f;
        worldHeight = Mathf.Abs(worldMinY) * 2f;

        float minX2 = -332f;
        float maxX2 = -465f;
        float minY2 = maxX2 - minX2;
        rectMinX = minX2 + aspectDiffrence * minY2;
        rectWidth = Mathf.Abs(rectMinX) * 2f;

        rectMinY = -281f;
        rectHeight = Mathf.Abs(rectMinY) * 2f;
    }

    public Vector3 GetRectTransformPosition(Vector3 worldPosition)
    {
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
