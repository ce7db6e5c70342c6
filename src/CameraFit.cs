/*
 * Sets an orthographic camera's size so that a chosen number of world units spans the screen
 * width, then stores nine points around the edges and centre of the view. Awake does the sizing
 * only for an orthographic camera and logs any exception. OnDrawGizmos draws the stored points and
 * a green outline, so the points stay at their default values until Awake has computed them.
 */
using UnityEngine;

[ExecuteInEditMode, RequireComponent(typeof(Camera))]
public sealed class CameraFit : MonoBehaviour
{
    private float width;
    private float height;
    private Vector3 bottomLeft;
    private Vector3 bottomCenter;
    private Vector3 bottomRight;
    private Vector3 middleLeft;
    private Vector3 middleCenter;
    private Vector3 middleRight;
    private Vector3 topLeft;
    private Vector3 topCenter;
    private Vector3 topRight;
    /// <summary>
    /// World units the visible width must cover. It is read only from Awake, so a change takes
    /// effect on the next Awake.
    /// </summary>
    public float UnitsForWidth = 1f;

    private void Update()
    {
    }

    private void OnDrawGizmos()
    {
        // Perspective cameras get no gizmos, matching Awake, which computes no points for them.
        if (this.GetComponent<Camera>().orthographic)
        {
            this.DrawGizmos();
        }
    }

    private void DrawGizmos()
    {
        Gizmos.DrawIcon(this.bottomLeft, "point.png", false);
        Gizmos.DrawIcon(this.bottomCenter, "point.png", false);
        Gizmos.DrawIcon(this.bottomRight, "point.png", false);
        Gizmos.DrawIcon(this.middleLeft, "point.png", false);
        Gizmos.DrawIcon(this.middleCenter, "point.png", false);
        Gizmos.DrawIcon(this.middleRight, "point.png", false);
        Gizmos.DrawIcon(this.topLeft, "point.png", false);
        Gizmos.DrawIcon(this.topCenter, "point.png", false);
        Gizmos.DrawIcon(this.topRight, "point.png", false);
        Gizmos.color = Color.green;
        Gizmos.DrawLine(this.bottomLeft, this.bottomRight);
        Gizmos.DrawLine(this.bottomRight, this.topRight);
        Gizmos.DrawLine(this.topRight, this.topLeft);
        Gizmos.DrawLine(this.topLeft, this.bottomLeft);
    }

    private void Awake()
    {
        try
        {
            // A non-orthographic camera keeps its size, and its points stay unset.
            if (this.GetComponent<Camera>() && this.GetComponent<Camera>().orthographic)
            {
                this.ComputeResolution();
            }
        }
        catch ( System.Exception ex )
        {
            Debug.LogException(ex, this);
        }
    }

    private void ComputeResolution()
    {
        // Width equals aspect times twice orthographicSize, so size is units / aspect / 2. For
        // example, 10 units at aspect 2 gives size 2.5, height 5 and width 10.
        this.GetComponent<Camera>().orthographicSize = this.UnitsForWidth / this.GetComponent<Camera>().aspect / 2f;
        this.height = 2f * this.GetComponent<Camera>().orthographicSize;
        this.width = this.height * this.GetComponent<Camera>().aspect;

        // compute useful coordinates to avoid writing them for each element
        float cameraX = this.GetComponent<Camera>().transform.position.x;
        float cameraY = this.GetComponent<Camera>().transform.position.y;

        // Each edge lies half the span from the camera's x or y position. The z of every point is
        // fixed at 0, not the camera's depth.
        float xLeft = cameraX - this.width / 2;
        float xRight = cameraX + this.width / 2;

        float yBottom = cameraY - this.height / 2;
        float yTop = cameraY + this.height / 2;

        this.bottomLeft = new Vector3(xLeft, yBottom, 0f);
        this.bottomCenter = new Vector3(cameraX, yBottom, 0f);
        this.bottomRight = new Vector3(xRight, yBottom, 0f);

        this.middleLeft = new Vector3(xLeft, cameraY, 0f);
        this.middleCenter = new Vector3(cameraX, cameraY, 0f);
        this.middleRight = new Vector3(xRight, cameraY, 0f);

        this.topLeft = new Vector3(xLeft, yTop, 0f);
        this.topCenter = new Vector3(cameraX, yTop, 0f);
        this.topRight = new Vector3(xRight, yTop, 0f);
    }
}
