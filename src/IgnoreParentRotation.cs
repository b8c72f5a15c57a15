/*
 * Holds the world rotation captured in Awake, reapplying it after each frame's updates.
 */
using UnityEngine;

public class IgnoreParentRotation : MonoBehaviour
{
    private Quaternion rotation;

    private void Awake()
    {
        rotation = transform.rotation;
    }

    private void LateUpdate()
    {
        transform.rotation = rotation;
    }
}
