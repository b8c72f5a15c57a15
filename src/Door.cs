/*
 * Drives a hinged door: callers set a per-tick spin around the hinge's Y axis, and FixedUpdate
 * applies it within a 90-degree swing on whichever side it first moved toward. A door that is let
 * go within peekingAngle of shut swings closed and plays a sound. Update derives IsClosed from the
 * hinge angle and raises CHECK_FOR_MONSTER_DEATH_ROOM when the door shuts. Locking freezes all
 * movement and a matching key id unlocks it; player or environment hits stop the swing, and a
 * BANG_DOOR event starts one.
 */
using System.Collections.Generic;
using UnityEngine;

public class Door : InteractableObject
{
    public bool IsClosed = true;
    public bool IsLocked;
    [SerializeField]
    private float peekingAngle = 30f;

    /// <summary>
    /// Holds +1 or -1 once the swing side is known, and 0 while shut and not yet moved.
    /// </summary>
    private float direction;
    /// <summary>
    /// Degrees added to the hinge each fixed tick; only y is ever set.
    /// </summary>
    private Vector3 angularVelocity;
    private Transform hingeTransform;
    private Transform doorTransform;

    private bool isBeingInteractWith;

    private void Awake()
    {
        Type = INTERACTABLE_OBJECT_TYPE.DOOR;
    }

    private void OnEnable()
    {
        EventManager.AddListener<GameObject, float>(EVENT.BANG_DOOR, OnBangDoor);
    }

    private void OnDisable()
    {
        EventManager.RemoveListener<GameObject, float>(EVENT.BANG_DOOR, OnBangDoor);
    }

    protected override void Start()
    {
        base.Start();
        // The first child must be the hinge, holding a child named "Door" with a PhysicsObject.
        hingeTransform = transform.GetChild(0);
        hingeTransform.localRotation = Quaternion.identity;

        doorTransform = hingeTransform.Find("Door");
        doorTransform.gameObject.GetComponent<PhysicsObject>().HitEvent += DoorHit;
    }

    void FixedUpdate()
    {
        if (!IsLocked)
        {
            Quaternion nextFrameRotation = hingeTransform.localRotation * Quaternion.Euler(angularVelocity);
            // The side is chosen once per opening. A yaw ending between 0 and 90 gives +1, and one
            // between 270 and 360 gives -1, since eulerAngles reports negative turns near 360.
            if (direction == 0f && angularVelocity.y != 0)
            {
                if (nextFrameRotation.eulerAngles.y + angularVelocity.y > 0f && nextFrameRotation.eulerAngles.y + angularVelocity.y < 90f)
                {
                    direction = 1f;
                }
                else if (nextFrameRotation.eulerAngles.y + angularVelocity.y < 360f && nextFrameRotation.eulerAngles.y + angularVelocity.y > 270f)
                {
                    direction = -1f;
                }
            }
            float currentRotationAngle = Quaternion.Angle(Quaternion.identity, hingeTransform.localRotation);
            float nextFrameRotationAngle = Quaternion.Angle(Quaternion.identity, nextFrameRotation);

            // Past 90 degrees, or back under 1 degree, on the positive side the spin is dropped,
            // so the door halts at either end of its swing.
            if (direction == 1f)
            {
                if (nextFrameRotation.eulerAngles.y > 90f || nextFrameRotation.eulerAngles.y < 1f)
                {
                    angularVelocity = Vector3.zero;
                }
            }
            else if (direction == -1f)
            {
                if (nextFrameRotation.eulerAngles.y > 360f || nextFrameRotation.eulerAngles.y < 270f)
                {
                    angularVelocity = Vector3.zero;
                }
            }

            // A released door within peekingAngle of shut (30 by default) is pulled closed instead
            // of spinning. At a 0.02 s tick that is 1.2 degrees a step.
            if (!isBeingInteractWith && currentRotationAngle <= peekingAngle && hingeTransform.localRotation != Quaternion.identity)
            {
                if (angularVelocity != Vector3.zero)
                {
                    angularVelocity = Vector3.zero;
                }
                // Pulls shut at 60 degrees a second, a step each fixed tick.
                hingeTransform.localRotation = Quaternion.RotateTowards(hingeTransform.localRotation, Quaternion.identity, Time.fixedDeltaTime * 60f);
                // Under one degree off, the door snaps fully shut and the side is cleared, so the
                // next push chooses the side again.
                if (currentRotationAngle <= 1f)
                {
                    hingeTransform.localRotation = Quaternion.identity;
                    direction = 0f;
                    EventManager.TriggerEvent(EVENT.PLAY_3D_AUDIO, "event:/SFX/Environment/DOOR_CLOSING_3", transform.position, true);
                }
            }
            else
            {
                hingeTransform.Rotate(angularVelocity);
            }

            if (!isBeingInteractWith && currentRotationAngle <= 1 && direction != 0f)
            {
                direction = 0f;
                EventManager.TriggerEvent(EVENT.PLAY_3D_AUDIO, "event:/SFX/Environment/DOOR_CLOSING_3", transform.position, true);
            }
        }
    }

    void Update()
    {
        // Yaw reads 0 to 360, so near shut means within peekingAngle of 0 or of 360; with 30, that
        // is 0-30 or 330-360. The event fires only on the change from open to shut.
        if ((!IsClosed && hingeTransform.localRotation.eulerAngles.y <= peekingAngle) || (!IsClosed && hingeTransform.localRotation.eulerAngles.y >= 360f - peekingAngle))
        {
            IsClosed = true;
            EventManager.TriggerEvent(EVENT.CHECK_FOR_MONSTER_DEATH_ROOM);
        }
        else if (IsClosed)
        {
            if (hingeTransform.localRotation.eulerAngles.y > peekingAngle)
            {
                if (hingeTransform.localRotation.eulerAngles.y < 360f - peekingAngle)
                {
                    IsClosed = false;
                }
            }
        }
    }

    public void Interact(float force)
    {
        // OnInteract runs even on a locked door. The hold flag stays set until Release, which
        // keeps the auto-close from running.
        OnInteract(gameObject);

        if (!isBeingInteractWith)
        {
            isBeingInteractWith = true;
        }

        if (IsLocked)
        {
            return;
        }

        angularVelocity = Vector3.up * force;
    }
    public void UnlockDoorWithKey(List<int> keyIDs)
    {
        if (!IsLocked)
        {
            return;
        }

        // A matching id unlocks the door and asks the inventory to drop that key.
        for (int i = 0; i < keyIDs.Count; i++)
        {
            if (ObjectID == keyIDs[i])
            {
                IsLocked = false;
                EventManager.TriggerEvent(EVENT.REMOVE_FROM_INVENTORY, keyIDs[i]);
            }
        }
    }

    void DoorHit(string tag)
    {
        if (tag == "Player" || tag == "Environment")
        {
            angularVelocity = Vector3.zero;
        }
    }

    public void Release()
    {
        isBeingInteractWith = false;
    }

    void OnBangDoor(GameObject door, float force = 0f)
    {
        // Only the banged door takes the push, and a locked one holds as in Interact.
        if (door != gameObject || IsLocked)
            return;

        angularVelocity = Vector3.up * force;
    }

    public void ToggleLockState()
    {
        if (IsLocked)
        {
            IsLocked = false;
        }
        else
        {
            // Locking also snaps the door shut and stops any swing.
            angularVelocity = Vector3.zero;
            hingeTransform.localRotation = Quaternion.identity;
            IsLocked = true;
        }
    }
}
