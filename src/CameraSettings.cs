/*
 * Drives the main orthographic camera through five zoom notches and keeps its local position
 * inside bounds that depend on the screen aspect and the current notch. Start records the camera's
 * starting size and depth, builds the per-notch horizontal limits, and shifts the camera's parent
 * sideways on screens wider than maxScreenAspect. Each frame, while canScroll is set and the
 * camera is zoomed in, arrow keys in the Windows editor or a one-finger drag move the camera, and
 * StopCamera then pulls it back inside the limits. ZoomIn and ZoomOut step the size and zoomLevel
 * together, and reaching level 0 recenters the camera.
 */
using UnityEngine;

public class CameraSettings : Singleton<CameraSettings>
{
    /// <summary>
    /// Set true in Start; while false, ScrollScreen ignores all input.
    /// </summary>
    public static bool canScroll;

    private float screenAspect;
    private float originCameraSize;
    private Vector3 lastMousePosition;

    private float minZoomDistance = 0.5f;
    private float minDragDistance = 2.5f;

    private float minMoveDistance = 0.01f;
    private float verticalMargin = 0.7f;

    /// <summary>
    /// Level 0 is the original size, and each notch subtracts minZoomDistance, so level n has size
    /// originCameraSize - 0.5n.
    /// </summary>
    private int zoomLevel;
    private int maxZoomLevel = 5;
    private float originCameraZ;
    /// <summary>
    /// Indexed by zoomLevel - 1, so it only covers levels 1 to maxZoomLevel, and StopCamera must
    /// not run at level 0.
    /// </summary>
    private float[] maxPositionX;

    public static float newMaxScreenAspect = 2.1111f;
    public static float maxScreenAspect = 1.7778f;
    public static float minScreenAspect = 1.3333f;

    private Camera gameCamera
    {
        get
        {
            return Camera.main;
        }
    }
    private void TryToMoveCamera()
    {
        if (screenAspect > maxScreenAspect)
        {
            float maxHorizontalShift = -1.5445f;

            // k is 0 at maxScreenAspect and 1 at newMaxScreenAspect, and it is not clamped above
            // 1. For example, aspect 1.9444 gives k of about 0.5 and a shift of about -0.772.
            float k = (screenAspect - maxScreenAspect) / (newMaxScreenAspect - maxScreenAspect);

            // The parent is moved rather than the camera, so the local-position limits in
            // StopCamera stay centred on the shifted origin.
            gameCamera.transform.parent.position += new Vector3(maxHorizontalShift * k, 0, 0);
        }
    }
    private void StopCamera()
    {
        //Camera out of position limit =============================================================
        if (gameCamera.transform.localPosition.x <= 0)
        {
            float max = maxPositionX[zoomLevel - 1] * -1;
            if (gameCamera.transform.localPosition.x < max)
            {
                ReturnCamera(max, gameCamera.transform.localPosition.y);
            }
        }
        if (gameCamera.transform.localPosition.x > 0)
        {
            float max = maxPositionX[zoomLevel - 1];
            if (gameCamera.transform.localPosition.x > max)
            {
                ReturnCamera(max, gameCamera.transform.localPosition.y);
            }
        }
        if (gameCamera.transform.localPosition.y < 0)
        {
            // The vertical bound widens as size shrinks: two notches in (size reduced by 1.0), y
            // may range from -1.7 to 1.7.
            float min = (originCameraSize - gameCamera.orthographicSize) * -1 - verticalMargin;
            if (gameCamera.transform.localPosition.y < min)
            {
                ReturnCamera(gameCamera.transform.localPosition.x, min);
            }
        }
        if (gameCamera.transform.localPosition.y > 0)
        {
            float max = originCameraSize - gameCamera.orthographicSize + verticalMargin;
            if (gameCamera.transform.localPosition.y > max)
            {
                ReturnCamera(gameCamera.transform.localPosition.x, max);
            }
        }
    }
    private void ReturnCamera(float X, float Y)
    {
        // Reuses the Z captured in Start so clamping never changes the camera's depth.
        gameCamera.transform.localPosition = new Vector3(X, Y, originCameraZ);
    }
    private void CenterCamera()
    {
        gameCamera.transform.localPosition = new Vector3(0, 0, originCameraZ);
    }

    private void SetMaxPositionX()
    {
        float zeroZoomMaxX = 4.5f;
        float zeroZoomMinX = 0.9f;
        float maxZoomMaxX = 5.6f;
        float maxZoomMinX = 0.675f;

        screenAspect = (float)Screen.width / (float)Screen.height;
        float aspectRange = maxScreenAspect - minScreenAspect;
        float aspectAboveMin = screenAspect - minScreenAspect;
        // zProgress is 1 at minScreenAspect and 0 at maxScreenAspect. For example, aspect 1.5555
        // gives 0.5, so MaxX = 5.05 and MinX = 0.7875. Aspects outside that range give values
        // outside 0 to 1.
        float zProgress = 1 - aspectAboveMin / aspectRange;

        float MaxX = zeroZoomMaxX + zProgress * (maxZoomMaxX - zeroZoomMaxX);
        float MinX = zeroZoomMinX - zProgress * (zeroZoomMinX - maxZoomMinX);

        maxPositionX = new float[maxZoomLevel];
        for (int i = 0; i < maxZoomLevel; i++)
        {
            // Filled from the top down: the last slot (level 5) gets MaxX and slot 0 (level 1)
            // gets MaxX - 4·MinX. At zProgress 0, level 5 allows 4.5 and level 1 allows 0.9.
            maxPositionX[maxZoomLevel - i - 1] = MaxX - MinX * i;
        }
    }
    public static float GetAspectRange()
    {
        // Returns 1 when the screen matches maxScreenAspect and more than 1 for wider screens.
        return (float)Screen.width / (float)Screen.height / maxScreenAspect;
    }

    private void Update()
    {
        ScrollScreen();
    }
    private void Start()
    {
        // Stored for StopCamera's vertical bounds and for ScrollScreen's check of whether the
        // camera is zoomed in.
        originCameraSize = gameCamera.orthographicSize;
        originCameraZ = gameCamera.transform.localPosition.z;
        canScroll = true;

        SetMaxPositionX();
        TryToMoveCamera();
    }

    //==============================================================================================
    public void ZoomOut()//Camera Zoom OUT
    {
        if (zoomLevel > 0)
        {
            gameCamera.orthographicSize += minZoomDistance;

            zoomLevel--;

            if (zoomLevel == 0)
            {
                CenterCamera();
            }
            else
            {
                // A wider view has tighter limits, so the current position is re-clamped.
                StopCamera();
            }
        }
    }
    public void ZoomIn()//Camera Zoom IN
    {
        if (zoomLevel < maxZoomLevel)
        {
            gameCamera.orthographicSize -= minZoomDistance;

            zoomLevel++;

            // Only the first notch clamps. Deeper notches loosen the vertical bound, and they also
            // loosen the horizontal limit while MinX is positive.
            if (zoomLevel == 1)//First Notch
            {
                StopCamera();
            }
        }
    }

    private void ScrollScreen()
    {
        if (canScroll && gameCamera.orthographicSize != originCameraSize)
        {
            //PC
            if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                // Moves 0.05 units per frame. Only one arrow key counts per frame, checked in the
                // order up, right, down, left.
                float keyboardSpeed = 5f;

                if (Input.GetKey(KeyCode.UpArrow))
                {
                    gameCamera.transform.localPosition += new Vector3(0, keyboardSpeed * minMoveDistance, 0);
                }
                else if (Input.GetKey(KeyCode.RightArrow))
                {
                    gameCamera.transform.localPosition += new Vector3(keyboardSpeed * minMoveDistance, 0, 0);
                }
                else if (Input.GetKey(KeyCode.DownArrow))
                {
                    gameCamera.transform.localPosition += new Vector3(0, keyboardSpeed * minMoveDistance, 0) * -1;
                }
                else if (Input.GetKey(KeyCode.LeftArrow))
                {
                    gameCamera.transform.localPosition += new Vector3(keyboardSpeed * minMoveDistance, 0, 0) * -1;
                }

                StopCamera();
            }
            // Only the first touch is read.
            if (Input.touchCount > 0)
            {
                Touch touch = Input.touches[0];
                if (touch.phase == TouchPhase.Moved)//手指移動
                {
                    //Up and down movement
                    float verticalDistance = (new Vector3(0, touch.position.y, 0) - new Vector3(0, lastMousePosition.y, 0)).magnitude;//move distance
                    // Per-frame drags of 2.5 pixels or less are ignored on this axis.
                    if (verticalDistance > minDragDistance)
                    {
                        float ud = Mathf.Sign(touch.position.y - lastMousePosition.y); //moving direction (1 up, -1 down)
                        if (ud != 0)
                        {
                            // The camera moves against the finger so the scene follows it. The
                            // step is pixels × 0.01, so a 10-pixel drag moves 0.1 units.
                            gameCamera.transform.localPosition += new Vector3(0, verticalDistance * minMoveDistance, 0) * (ud > 0 ? -1 :
                                1); // move
                        }
                    }
                    //Left and right movement
                    float horizontalDistance = (new Vector3(touch.position.x, 0, 0) - new Vector3(lastMousePosition.x, 0, 0)).magnitude;//move distance
                    if (horizontalDistance > minDragDistance)
                    {
                        float lr = Mathf.Sign(touch.position.x - lastMousePosition.x);//moving direction (1 right, -1 left)
                        if (lr != 0)
                        {
                            gameCamera.transform.localPosition += new Vector3(horizontalDistance * minMoveDistance, 0, 0) * (lr > 0 ? -1
                                : 1); //移動
                        }
                    }
                    StopCamera();
                }
                // Updated in every touch phase, so the next Moved frame measures its delta from
                // this frame's position.
                lastMousePosition = touch.position;
            }
        }
    }
}
