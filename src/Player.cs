/*
 * Moves a capsule-shaped first-person body by hand instead of through the physics engine. Input
 * events store movement, stance and camera-spin state, and Update turns that state each frame into
 * velocity, collision handling, footsteps, head bobbing, camera and flashlight aim, and door
 * interaction. Collisions come from an overlap test of the capsule at next frame's position.
 * GetCollisionNormals turns the overlaps into push-out directions, which decide grounding and
 * blocked stand-up, and which ClampVectorOnCollisions uses to trim velocity. Health changes
 * through an event, regenerates slowly, raises death and game-over events at zero, and drives the
 * camera's damage effect.
 */
using System.Collections.Generic;
using UnityEngine;
/*
 * Player uses Unity CharacterController movement.
 * For more information see: https://docs.unity3d.com/ScriptReference/CharacterController.html
*/

public class Player : MonoBehaviour {
    /// <summary>
    /// Fraction of velocity removed once per frame in GetAccelerationFromInput. With acceleration
    /// a, speed settles where a equals speed times this value; for walking that is 1 / 0.15, about
    /// 6.7.
    /// </summary>
    [Range(0, 1f)]
    public float MovementDeceleration = .15f;

    [Header("Walking")]
    public float WalkAcceleration = 1f;

    /// <summary>
    /// Sent with each walking footstep's ATTRACT_MONSTERS event.
    /// </summary>
    public float WalkNoiseMultiplier = 1f;

    /// <summary>
    /// At steady walking speed a / MovementDeceleration, walkCycle grows by speed *
    /// (MovementDeceleration / a) * 1.5, which is 1.5 per second, so this is steps per second.
    /// </summary>
    public float WalkStepFrequency = 1.5f;

    [Header("Sprinting")]
    public float SprintAcceleration = 1.5f;
    public float SprintNoiseMultiplier = 2;
    public float SprintStepFrequency = 2f;
    public float StaminaDuration = 3f;
    public float StaminaRecoveryDuration = 5f;

    [Header("Crouching")]
    public float CrouchAcceleration = 0.5f;
    public float CrouchNoiseMultiplier = 0.5f;
    public float CrouchStepFrequency = 1f;
    /// <summary>
    /// Lerp factor toward the target capsule height, applied each grounded frame. At 0.5, going
    /// from 2 to 1 gives 1.5, then 1.25, then 1.125.
    /// </summary>
    public float StanceChangeSpeed = 0.5f;

    [Header("Camera")]
    public float CameraAcceleration = 1f;
    [Range(0, 1)]
    public float CameraDeceleration = 0.2f;
    public float VerticalHeadBobbing = 0.2f;
    public float HorizontalHeadBobbing = 0.1f;
    /// <summary>
    /// Per-frame Lerp factor from the flashlight's current rotation toward its aim.
    /// </summary>
    public float FlashlightRotateSpeed = 0.2f;

    [Header("Interaction")]
    [Range(.5f, 5f)]
    public float interactionDistance = 3f;

    /// <summary>
    /// Makes Update skip its whole body on the first frame that is not paused.
    /// </summary>
    private bool firstUpdate = true;
    private Vector3 cameraAngularVelocity = Vector3.zero;
    private Vector3 linearVelocity = Vector3.zero;
    private Vector2 lookingVector = Vector2.zero;
    private Vector2 movingVector = Vector2.zero;
    private Vector3 flashlightOffset;
    private float normalHeight;
    private CapsuleCollider collider;
    private Transform flashlightTransform;
    private Transform cameraTransform;
    private PlayerDamageEffect damageEffect;
    /// <summary>
    /// Rebuilt at the start of each Update and then used for grounding, the stand-up check and
    /// velocity clamping.
    /// </summary>
    private List<Vector3> collisionNormals;
    private GameObject lookTarget;
    /// <summary>
    /// The door grabbed on an interact press. While it is set, InteractWithObject keeps driving
    /// that door until the key is released, even after the player looks away.
    /// </summary>
    private GameObject currentInteractableObject;
    /// <summary>
    /// Step phase. It rises from 0 and is reset to 0 once it reaches 1, which produces one
    /// footstep.
    /// </summary>
    private float walkCycle = 0;
    private float stamina = 1f;
    private float health = 100f;

    private bool cameraBobbingSide = false;
    private bool isSprinting = false;
    private bool isCrouching = false;
    private bool isGrounded = false;
    private bool isInTightPlace = false;

    Inventory inventory;
    Ray ray;

    /// <summary>
    /// Creates the inventory here because OnEnable, which runs after Awake, calls
    /// inventory.OnEnable.
    /// </summary>
    void Awake() {
        if (inventory == null) {
            inventory = new Inventory();
        }
    }

    void OnEnable() {
        EventManager.AddListener<Vector2>(EVENT.ROTATE_PLAYER_CAMERA, OnRotateCamera);
        EventManager.AddListener<Vector2, bool, bool>(EVENT.MOVE_PLAYER, OnMove);
		EventManager.AddListener(EVENT.TOGGLE_PLAYER_FLASHLIGHT, OnToggleFlashlight);
        EventManager.AddListener<float>(EVENT.CHANGE_PLAYER_HEALTH, OnChangeHealth);
        EventManager.AddListener<Transform>(EVENT.RESPAWN_PLAYER, OnRespawn);

        inventory.OnEnable();
    }

    void OnDisable() {
        EventManager.RemoveListener<Vector2>(EVENT.ROTATE_PLAYER_CAMERA, OnRotateCamera);
        EventManager.RemoveListener<Vector2, bool, bool>(EVENT.MOVE_PLAYER, OnMove);
		EventManager.RemoveListener(EVENT.TOGGLE_PLAYER_FLASHLIGHT, OnToggleFlashlight);
        EventManager.RemoveListener<float>(EVENT.CHANGE_PLAYER_HEALTH, OnChangeHealth);
        EventManager.RemoveListener<Transform>(EVENT.RESPAWN_PLAYER, OnRespawn);

        inventory.OnDisable();
    }

    void Start() {
        // Cached references that Update and the handlers read. GetComponentInChildren takes the
        // first Light and the first Camera it finds.
        collider = GetComponent<CapsuleCollider>();
        flashlightTransform = GetComponentInChildren<Light>().transform;
        cameraTransform = GetComponentInChildren<Camera>().transform;
        damageEffect = cameraTransform.GetComponent<PlayerDamageEffect>();
        // Saved so Update can pin the flashlight back to this local position every frame.
        flashlightOffset = flashlightTransform.localPosition;
        normalHeight = collider.height;
    }

    void Update() {
        // While paused, nothing moves, regenerates or raises events.
        if (Time.timeScale == 0) {
            return;
        }
        if (firstUpdate) {
            firstUpdate = false;
            return;
        }
        collisionNormals = GetCollisionNormals();
        // Only a contact pushing up (within 60 degrees of straight up) is ground; a wall is not.
        isGrounded = collisionNormals.Exists(normal => normal.y > 0.5f);
        // Stamina recovers only when nearly still (speed under about 0.32), filling in 5 s. It
        // drains only while sprinting (not crouched) and moving, emptying in 3 s.
        if (linearVelocity.sqrMagnitude < 0.1f) {
            stamina += 1 / StaminaRecoveryDuration * Time.deltaTime;
        }
        else if (isSprinting && !isCrouching && !isInTightPlace) {
            stamina -= 1 / StaminaDuration * Time.deltaTime;
        }

        stamina = Mathf.Clamp01(stamina);
        if (isGrounded) {
            // Crouching targets half the standing height.
            float newHeight = isCrouching ? normalHeight / 2f : normalHeight;
            float oldHeight = collider.height;
            
            // if player stands, check for collision normals that would indicate
            // an object above the player
            bool checkedIsInTightPlace = false;
            // The overhead test runs only when the target is standing. Any contact normal pointing
            // mostly downward means something is above the head.
            if (!isCrouching) {
                foreach (Vector3 normal in collisionNormals) {
                    if (normal.y < -0.5f) {
                        checkedIsInTightPlace = true;
                    }
                }
            }
            // if there is collision above, do not stand up
            if (checkedIsInTightPlace) {
                print("Ouch");
                isInTightPlace = true;
            }
            // if there is no collision above, stand up
            else {
                isInTightPlace = false;
                // Shrinking the capsule from 2 to 1.5 moves it down by 0.25, so its bottom stays
                // where it was.
                collider.height = Mathf.Lerp(collider.height, newHeight, StanceChangeSpeed);
                // compensate for the change in Y, so that player does not hover
                transform.Translate(Vector3.up * (collider.height - oldHeight) * .5f);
            }
            
            // Input acceleration applies only on the ground. In the air, only gravity and
            // collision clamping change velocity.
            linearVelocity += GetAccelerationFromInput(movingVector);
        }
        // Gravity is scaled by Time.deltaTime, unlike the per-frame input acceleration.
        linearVelocity += Vector3.down * 9.8f * Time.deltaTime;
        linearVelocity = ClampVectorOnCollisions(linearVelocity, collisionNormals);
        // Translate moves along the player's local axes.
        transform.Translate(linearVelocity * Time.deltaTime);
        
        // Steps and their noise follow the gait GetAccelerationFromInput moved with.
        bool isSprintGait = isSprinting && stamina != 0 && !isCrouching && !isInTightPlace;
        if (isGrounded) {
            if (isSprintGait) {
                walkCycle += linearVelocity.magnitude * (MovementDeceleration / SprintAcceleration) * SprintStepFrequency * Time.deltaTime;
            }
            else if (isCrouching || isInTightPlace) {
                walkCycle += linearVelocity.magnitude * (MovementDeceleration / CrouchAcceleration) * CrouchStepFrequency * Time.deltaTime;
            }
            else {
                walkCycle += linearVelocity.magnitude * (MovementDeceleration / WalkAcceleration) * WalkStepFrequency * Time.deltaTime;
            }
        }

        // A step plays a sound and attracts monsters with the noise level of the current gait.
        if (walkCycle >= 1) {
            EventManager.TriggerEvent<string, bool>(EVENT.PLAY_AUDIO,
                                                    "event:/SFX/Player/Footsteps/FOOTSTEP_WOOD",
                                                    true);

            if (isSprintGait) {
                EventManager.TriggerEvent<Vector3, float>(EVENT.ATTRACT_MONSTERS, transform.position, SprintNoiseMultiplier);
            }
            else if (isCrouching) {
                EventManager.TriggerEvent<Vector3, float>(EVENT.ATTRACT_MONSTERS, transform.position, CrouchNoiseMultiplier);
            }
            else {
                EventManager.TriggerEvent<Vector3, float>(EVENT.ATTRACT_MONSTERS, transform.position, WalkNoiseMultiplier);
            }

            // Flips which side the next step's horizontal bob sways to.
            cameraBobbingSide = !cameraBobbingSide;
            walkCycle = 0;
        }
        
        Vector3 headBobbing = CameraBobbing();
        // Puts the camera near the top of the capsule. With height 2 and radius 0.5 it sits 0.5
        // above the centre, and crouching to height 1 brings it to 0.
        Vector3 crouchOffset = Vector3.up * (collider.height / 2f - collider.radius);
        // Lerp with 0.1 keeps 90% of the new target and 10% of the old position, which gives
        // slight smoothing.
        cameraTransform.localPosition = Vector3.Lerp(headBobbing + crouchOffset, cameraTransform.localPosition, .1f);

        // Angular velocity decays before it is added to the Euler angles. ConstrictCameraAngle
        // then limits the pitch.
        cameraAngularVelocity -= cameraAngularVelocity * CameraDeceleration;
        Vector3 camAngle = cameraTransform.localEulerAngles + cameraAngularVelocity;
        cameraTransform.localEulerAngles = ConstrictCameraAngle(camAngle);

        flashlightTransform.localPosition = flashlightOffset;

        ray = new Ray(cameraTransform.position, cameraTransform.forward);

        // The raycast has no distance limit, so far hits still aim the flashlight even when they
        // are beyond interactionDistance.
        if (Physics.Raycast(ray, out RaycastHit hit)) {

            if (hit.distance < interactionDistance) {
                lookTarget = hit.transform.gameObject;
                EventManager.TriggerEvent<GameObject>(EVENT.PLAYER_LOOK_TARGET, lookTarget);
            } else {
                lookTarget = null;
                EventManager.TriggerEvent<GameObject>(EVENT.PLAYER_LOOK_TARGET, lookTarget);
            }

            Quaternion oldRotation = flashlightTransform.rotation;
            // Aims at the hit point, minus the bob offset, so the beam sways against the head
            // bobbing.
            Quaternion newRotation = Quaternion.LookRotation((hit.point - flashlightTransform.position).normalized - headBobbing);
            flashlightTransform.rotation = Quaternion.Lerp(oldRotation, newRotation, FlashlightRotateSpeed);

        } else {
            // With no hit, lookTarget is kept while interact is held. This branch raises no
            // PLAYER_LOOK_TARGET event.
            if (lookTarget && !InputManager.Instance.KeyDown(KEY.INTERACT)) {
                lookTarget = null;
            }

            Quaternion oldRotation = flashlightTransform.rotation;
            Quaternion newRotation = Quaternion.LookRotation(cameraTransform.forward - headBobbing);
            flashlightTransform.rotation = Quaternion.Lerp(oldRotation, newRotation, FlashlightRotateSpeed);
        }

        InteractWithObject();

        // Adds 0.01 per frame, not per second, while health is above 0 and at most 100.
        if (health > 0 && health <= 100) {
            health += 0.01f;
        }

        // These events are raised on every frame that health stays at or below zero.
        if (health <= 0) {
            EventManager.TriggerEvent(EVENT.PLAYER_DEATH);
            EventManager.TriggerEvent(EVENT.CHANGE_GAMESTATE, GAME_STATE.GAME_OVER);
        }
        // Health 100 gives no effect. Health 25 gives DamageAmount 0.75.
        damageEffect.DamageAmount = 1f - (health / 100f);
    }

    void OnDrawGizmosSelected() {

        Gizmos.color = Color.red;

        // Looks up the camera here because Start may not have run in the editor.
        cameraTransform = GetComponentInChildren<Camera>().transform;
        ray = new Ray(cameraTransform.position, cameraTransform.forward);

        Gizmos.DrawLine(ray.origin, ray.origin + ray.direction * interactionDistance);
    }

    /// <summary>
    /// Turns look input into a signed push on a door. A press grabs a door or tries to unlock it,
    /// holding the key keeps pushing, and releasing lets go.
    /// </summary>
    void InteractWithObject() {

        float dot = 0f;

        if (lookTarget) {
            // The sign shows whether the flat camera forward points along the door's forward or
            // against it.
            dot = Vector3.Dot(Vector3.ProjectOnPlane(cameraTransform.forward, Vector3.up), lookTarget.transform.forward);
        }

        // LookAxis (0.3, -0.4) has magnitude 0.5, giving 5. Looking down makes it -5, and facing
        // against the door flips it back to 5.
        float lookForce = InputManager.Instance.LookAxis.magnitude * 10f;

        if (InputManager.Instance.LookAxis.y < 0) {
            lookForce *= -1;
        }

        if (dot < 0) {
            lookForce *= -1;
        }

        if (lookTarget && lookTarget.tag == "Door" && !currentInteractableObject) {
            // The Door component sits two parents above the object the ray hit.
            Door door = lookTarget.transform.parent.parent.GetComponent<Door>();

            // PRESS KEY TO INTERACT
            if (InputManager.Instance.KeyPressed(KEY.INTERACT)) {

                currentInteractableObject = door.gameObject;

                // A locked door only gets an unlock attempt with the inventory's key IDs. It is
                // still held until the key is released.
                if (door.IsLocked) {
                    door.UnlockDoorWithKey(inventory.keyIDs);
                    return;
                }

                door.Interact(lookForce);
                return;
            }
            // END PRESS KEY TO INTERACT
        }
        // TILL KEY RELEASED
        else if (currentInteractableObject) {
            Door door = currentInteractableObject.GetComponent<Door>();

            if (InputManager.Instance.KeyDown(KEY.INTERACT)) {
                door.Interact(lookForce);
            }

            if (InputManager.Instance.KeyReleased(KEY.INTERACT)) {
                door.Release();
                currentInteractableObject = null;
            }
        }
        // END TILL KEY RELEASED
    }

    /// <summary>
    /// Returns this frame's velocity change: the input pushes along the camera's heading and the
    /// deceleration term pulls against the current velocity. Standing still with full forward walk
    /// input gives 1. At speed 6.67 it gives 0.
    /// </summary>
    Vector3 GetAccelerationFromInput(Vector2 input) {
        // Stops diagonal input, such as (1, 1), from giving more than full strength.
        input = Vector3.ClampMagnitude(input, 1);

        // The camera direction is flattened onto the ground plane and renormalized, so looking up
        // or down does not slow walking.
        Vector3 vector =
            Vector3.ProjectOnPlane(
                cameraTransform.TransformDirection(
                    new Vector3(input.x, 0, input.y)),
                Vector3.up).normalized *
            input.magnitude;

        // Crouching and tight places come first, so sprint cannot override them.
        if (isCrouching || isInTightPlace) {
            vector *= CrouchAcceleration;
        }
        else if (isSprinting && stamina != 0) {
            vector *= SprintAcceleration;
        }
        else {
            vector *= WalkAcceleration;
        }

        vector -= linearVelocity * MovementDeceleration;
        return vector;
    }

    Vector3 CameraBobbing() {
        // Over a walkCycle running from 0 to 1, sin gives one hump per step. The sign flip sends
        // alternate steps to opposite sides.
        float horizontalCurve = Mathf.Sin((cameraBobbingSide ? walkCycle : -walkCycle) * Mathf.PI);
        float verticalCurve = Mathf.Sin(walkCycle * Mathf.PI);
        // this ensures the camera bobbing only happens while moving
        float walkMultiplier = Mathf.Clamp01(linearVelocity.magnitude * (MovementDeceleration / WalkAcceleration));
        Vector3 headBobbing =
            (cameraTransform.right * horizontalCurve * HorizontalHeadBobbing +
            Vector3.up * verticalCurve * VerticalHeadBobbing) *
            walkMultiplier;
        return headBobbing;
    }

    Vector3 ConstrictCameraAngle(Vector3 angle) {
        // Euler x runs from 0 to 360, with looking down at small values and looking up near 360.
        // Pitch is limited to 89 down and 271 (89 up), split at 180: 95 becomes 89, and 265
        // becomes 271.
        if (angle.x < 271 && angle.x > 180) {
            angle.x = 271;
        }
        else if (angle.x < 180 && angle.x > 89) {
            angle.x = 89;
        }
        return angle;
    }

    /// <summary>
    /// Tests the capsule where this frame's velocity would take it, ignoring the Player layer and
    /// triggers. For each solid overlap, it estimates a normal pointing from the other collider's
    /// surface toward this one. No overlaps give an empty list, so the player is not grounded.
    /// </summary>
    List<Vector3> GetCollisionNormals() {
        Vector3 futurePosition = transform.position + linearVelocity * Time.deltaTime;
        float offset = collider.height * .5f - collider.radius;
        Vector3 point1 = futurePosition + Vector3.down * offset;
        Vector3 point2 = futurePosition + Vector3.up * offset;
        Collider[] overlaps = Physics.OverlapCapsule(point1, point2, collider.radius, ~LayerMask.GetMask("Player"));
        List<Vector3> normals = new List<Vector3>();
        foreach (Collider overlap in overlaps) {
            if (!overlap.isTrigger) {
                Vector3 collisionPointHit = transform.position;
                Vector3 collisionPointCollider = overlap.transform.position;
                // Finds the point on this capsule nearest the other object's pivot, nudged 0.1
                // toward the player's centre, and then the nearest point on the other collider to
                // it.
                collisionPointHit = collider.ClosestPoint(collisionPointCollider) + (collisionPointHit - collisionPointCollider).normalized * 0.1f;
                collisionPointCollider = overlap.ClosestPoint(collisionPointHit);
                Vector3 normal = (collisionPointHit - collisionPointCollider).normalized;
                normals.Add(normal);
            }
        }
        return normals;
    }

    /// <summary>
    /// Removes the parts of velocity that point into contact surfaces. When two surfaces form a
    /// crease, it keeps only the motion along the crease line.
    /// </summary>
    Vector3 ClampVectorOnCollisions(Vector3 vector, List<Vector3> collisionNormals) {
        foreach (Vector3 ownNormal in collisionNormals) {
            // Motion almost straight into a surface stops entirely. Motion partly into it keeps
            // only the sliding part.
            if (Vector3.Dot(vector.normalized, ownNormal) < -0.99f) {
                vector = Vector3.zero;
            }
            else if (Vector3.Dot(vector.normalized, ownNormal) < 0) {
                vector = Vector3.ProjectOnPlane(vector, ownNormal);
            }
            foreach (Vector3 otherNormal in collisionNormals) {
                float normalDot = Vector3.Dot(ownNormal, otherNormal);
                float ownDot = Vector3.Dot(vector, ownNormal);
                float otherDot = Vector3.Dot(vector, otherNormal);
                // Identical normals (dot 1) and exactly opposite ones (dot -1, zero cross product)
                // are skipped. Normals between 90 and 180 degrees apart form a crease.
                if (normalDot < 0 && normalDot > -1) {
                    if (ownDot < 0 || otherDot < 0) {
                        vector = Vector3.Project(vector, Vector3.Cross(ownNormal, otherNormal));
                    }
                }
            }
        }
        return vector;
    }

    /// <summary>
    /// Stores the latest input. Update reads it on its next run.
    /// </summary>
    void OnMove(Vector2 moveInput, bool sprintInput, bool crouchInput) {
        movingVector = moveInput;
        isCrouching = crouchInput;
        isSprinting = sprintInput;
    }

    void OnRotateCamera(Vector2 input) {
        // Input y drives pitch with its sign inverted, and x drives yaw. The input changes angular
        // velocity, not the angle.
        cameraAngularVelocity += new Vector3(-input.y, input.x, 0) * CameraAcceleration;
    }

	void OnToggleFlashlight() {
        // Toggles the Light cached in Start and plays a sound.
        Light flashlight = flashlightTransform.GetComponent<Light>();
        flashlight.enabled = !flashlight.enabled;
		EventManager.TriggerEvent<string, bool>(EVENT.PLAY_AUDIO, "event:/SFX/Player/Interaction/FLASHLIGHT", true);
	}

    void OnChangeHealth(float healthChange) {
        print(healthChange);
        // Negative values damage. Update handles regeneration and death.
        health += healthChange;
    }

    void OnRespawn(Transform spawnPoint) {
        // Raises the capsule by half its height so its bottom rests on the spawn point, and
        // restores full health.
        transform.position = spawnPoint.position + Vector3.up * collider.height / 2;
        health = 100f;
    }
}
