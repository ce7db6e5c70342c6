/*
 * Gives the object a random starting rotation around its Z axis.
 */
using UnityEngine;

public class StartingRotation : MonoBehaviour
{
    void Start()
    {
        transform.localEulerAngles = new Vector3(0, 0, Random.Range(0f, 360));
    }
}
