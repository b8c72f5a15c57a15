/*
 * Raises HitEvent with the tag of each collider this body collides with. Nothing happens when no
 * handler is subscribed.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(Collider))]
public class PhysicsObject : MonoBehaviour
{
    public delegate void HitEventHandler(string tag);
    public event HitEventHandler HitEvent;

    private void OnCollisionEnter(Collision collision)
    {
        if (HitEvent != null)
        {
            HitEvent(collision.collider.tag);
        }
    }
}
