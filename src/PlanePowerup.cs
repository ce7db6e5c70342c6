/*
 * A plane powerup that enters at a random screen edge, flies in a straight line to a random point
 * on the opposite edge, and then hides. SetRandomPosition chooses the edge, the start point and
 * the target, and flips and tilts the sprite to match the path. WaitToHide then moves the plane to
 * that target each frame, at the speed set in Awake. Activating the bonus pays the player and
 * queues the next powerup.
 */
using System.Collections;
using UnityEngine;

public class PlanePowerup : DefaultPowerup
{
    private void RotateVertically(float fromX, float toX, bool fromTopSide = false)
    {
        // The tilt is a fixed base of ±46 degrees plus the angle of a line covering the full
        // 15-unit height over the horizontal distance. For example, going from x -5 to x 5 gives
        // -46 + atan2(15, 10) ≈ -46 + 56.3 = 10.3 degrees.
        bool isAscending = toX >= fromX;
        float minY = -8;
        float maxY = 7;

        float degreeSign = isAscending ? -46 : 46;
        float heightSign = isAscending ? ( fromTopSide ? -1 : 1 ) : ( fromTopSide ? 1 : -1 );
        
        Vector3 angle = transform.eulerAngles;
        angle.z = (float) (degreeSign + heightSign * System.Math.Atan2(System.Math.Abs(maxY - minY), System.Math.Abs(toX - fromX)) * 180 / System.Math.PI);

        transform.rotation = Quaternion.Euler(angle);
    }

    private void RotateHorizontally(float fromY, float toY, bool fromRightSide = false)
    {
        // The fixed 22-unit width is used as the run. For example, flying from the left edge at y
        // -5 to y 3 gives -40 + atan2(8, 22) ≈ -40 + 20 = -20 degrees.
        bool isAscending = toY >= fromY;
        float minX = -11;
        float maxX = 11;

        float degreeSign = fromRightSide ? 40 : -40;
        float heightSign = isAscending ? ( fromRightSide ? -1 : 1 ) : ( fromRightSide ? 1 : -1 );
        
        Vector3 angle = transform.eulerAngles;
        angle.z = (float) (degreeSign + heightSign * System.Math.Atan2(System.Math.Abs(toY - fromY), System.Math.Abs(maxX - minX)) * 180 / System.Math.PI);

        transform.rotation = Quaternion.Euler(angle);
    }

    private void FlipHorizontally()
    {
        SpriteRenderer renderer = powerupPrefabObj.GetComponent<SpriteRenderer>();
        renderer.flipX = true;
        renderer.flipY = false;
    }

    private void ResetFlip()
    {
        SpriteRenderer renderer = powerupPrefabObj.GetComponent<SpriteRenderer>();
        renderer.flipX = false;
        renderer.flipY = false;
    }

    private const float SlowSpeed = 5f;
    private const float FastSpeed = 10f;

    [SerializeField] private int _bonusMultiplier;
    [SerializeField] private bool _isFastPlane;

    private Vector3 _targetPosition;
    private float _speed;

    /// <summary>
    /// Speed and name are set once here, from the serialized flag.
    /// </summary>
    private void Awake()
    {
        powerupName = _isFastPlane ? "Fast plane" : "Plane";
        _speed = _isFastPlane ? FastSpeed : SlowSpeed;
    }

    protected override void SetRandomPosition()
    {
        // Branch 0 starts on the left edge, 2 on the right edge, and the final else on the bottom
        // edge.
        int rand = Random.Range(1, 4);
        rand = rand == 1 ? 0 : rand;

        float minX = -11f;
        float maxX = 11f;
        float minY = -8f;
        float maxY = 7f;

        float x, y, xTo, yTo;

        if (rand == 0)
        {
            x = minX;
            y = Random.Range(minY, maxY);
            xTo = maxX;

            // percentage is 0 at the top and 1 at the bottom. A start in the lower half, for
            // example y -5 giving (7+5)/15 = 0.8, aims at the upper half, so the path crosses the
            // middle.
            float percentage = (maxY - y) / (maxY - minY);
            yTo = percentage >= 0.5f ? Random.Range(0f, maxY) : Random.Range(minY, 0f);

            ResetFlip();
            RotateHorizontally(y, yTo);
        }
        else if (rand == 1)
        {
            x = Random.Range(minX, maxX);
            y = maxY;
            yTo = minY;
            
            float percentage = (maxX - x) / (maxX - minX);
            xTo = percentage >= 0.5f ? Random.Range(0f, maxX) : Random.Range(minX, 0f);
        }
        else if (rand == 2)
        {
            x = maxX;
            y = Random.Range(minY, maxY);
            xTo = minX;

            float percentage = (maxY - y) / (maxY - minY);
            yTo = percentage >= 0.5f ? Random.Range(0f, maxY) : Random.Range(minY, 0f);

            FlipHorizontally();
            RotateHorizontally(y, yTo, true);
        }
        else
        {
            x = Random.Range(minX, maxX);
            y = minY; 
            yTo = maxY;

            float percentage = (maxX - x) / (maxX - minX);

            // The sprite is mirrored when the target lies left of centre, so the nose faces the
            // direction of travel.
            if (percentage >= 0.5f)
            {
                xTo = Random.Range(0f, maxX);
                ResetFlip();
            }
            else
            {
                xTo = Random.Range(minX, 0f);
                FlipHorizontally();
            }

            RotateVertically(x, xTo);
        }

        transform.position = new Vector3(x, y);
        _targetPosition = new Vector3(xTo, yTo);
    }

    protected override IEnumerator WaitToHide()
    {
        // MoveTowards never overshoots, so the position ends exactly on the target and the loop
        // stops.
        while (transform.position != _targetPosition)
        {
            transform.position = Vector3.MoveTowards(transform.position, _targetPosition, _speed * Time.deltaTime);
            yield return null;
        }

        Hide();
        PrepareNext();
    }

    protected override void OnActivateBonus()
    {
        // The payout is the maximum price of the car currently being manufactured, multiplied by
        // _bonusMultiplier.
        long income = Singleton<Production>.Instance.currentlyManufacturedCar.MaxPrice();
        
        Player.AddMoney(income * _bonusMultiplier);

        PrepareNext();
        Singleton<Sounds>.Instance.PlaySound(SoundName.PowerUp);
    }
}
