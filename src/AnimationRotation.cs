/*
 * Turns the object -1.25 degrees about local z each frame.
 */
using UnityEngine;
public class AnimationRotation : MonoBehaviour
{

    void Update()
    {
        transform.localEulerAngles += new Vector3(0, 0, -1.25f);
    }
}
