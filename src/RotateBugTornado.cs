/*
 * Spins the object about one chosen local axis at twice rotateSpeed degrees per second; the none
 * option leaves it still.
 */
using UnityEngine;

public class RotateBugTornado : MonoBehaviour
{
    public enum axisList { none, x, y, z };
    public axisList rotateAxis;
    public float rotateSpeed;

    // Update is called once per frame
    void Update()
    {
        if (rotateAxis == axisList.x)
        {
            // Scaled by deltaTime, so a rotateSpeed of 45 gives 90 degrees per second whatever the
            // frame rate.
            transform.Rotate(2 * rotateSpeed * Time.deltaTime, 0, 0);
        }

        if (rotateAxis == axisList.y)
        {
            transform.Rotate(0, 2 * rotateSpeed * Time.deltaTime, 0);
        }

        if (rotateAxis == axisList.z)
        {
            transform.Rotate(0, 0, 2 * rotateSpeed * Time.deltaTime);
        }
    }
}
