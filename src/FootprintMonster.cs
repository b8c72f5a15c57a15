/*
 * Chases the player on the NavMesh, leaving alternating right and left footprint sprites. It
 * freezes while it is on screen with a clear line to the player. Each Update it applies damage
 * within one unit, ticks the footprint timer, checks visibility and line of sight, then steers
 * toward the player. The flags runFootprintTimer, AllowMovement and checkVisibility, together with
 * navMeshAgent.isStopped, carry state between these steps. CheckDoor starts a delayed probe that
 * can halt the monster at a door and raise a bang event, and RestoreMovement re-enables
 * everything.
 */
using Calratia.MonsterAI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class FootprintMonster : Monster
{
    public GameObject LeftFootprint;
    public GameObject RightFootprint;

    /// <summary>
    /// Oldest print first. When the count reaches 12, index 0 is destroyed before the next print is
    /// added, so the list stays at most 12.
    /// </summary>
    public List<GameObject> footprintList = new List<GameObject>();

    NavMeshPath navMeshPath;

    private Renderer monsterRenderer;

    private Vector3 rotation; // get footprint rotation
    private Vector3 rightLocation;
    private Vector3 leftLocation;
    /// <summary>
    /// Accumulates Time.deltaTime and is reset to 0 whenever a print is placed, giving one print
    /// every 0.5 s while the timer runs.
    /// </summary>
    public float spawnTime; // time that ticks for respawning left and right footprints
    private Quaternion rotationQ; // get footprint rotation
    private Vector3 movePosition;
    private bool checkVisibility;
    public bool AllowMovement;
    private bool runFootprintTimer;

    /// <summary>
    /// Chooses the next foot: false places a right print, true places a left one, and each
    /// placement flips it.
    /// </summary>
    private bool hasRightSpawned;

    /// <summary>
    /// Set true by RemoveFromList and never cleared in this class.
    /// </summary>
    public bool HasObjectRemoved;

    [FMODUnity.EventRef]
    public string EventPath;
    
    public override void Start()
    {
        // All of the setup below depends on this reference; the flags stay false until it is
        // found.
        player = Singleton<GameManager>.Instance.PlayerPosition;

        // When the game has no player yet, all setup is skipped, including base.Start.
        if (player != null)
        {
            base.Start();
            monsterRenderer = gameObject.GetComponent<Renderer>();
            // Child 0 is the right-foot anchor and child 1 the left. Both are re-read at every
            // spawn, so these first values are only initial.
            rightLocation = this.gameObject.transform.GetChild(0).position;
            leftLocation = this.gameObject.transform.GetChild(1).position;
            rotation = new Vector3(transform.eulerAngles.x - 90f, transform.eulerAngles.y, transform.eulerAngles.z);
            checkVisibility = true;
            runFootprintTimer = true;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The damage event is raised on every frame the distance is at most 1, not once per
        // contact.
        playerDistance = Vector3.Distance(transform.position, player.position);

        if (playerDistance <= 1f)
        {
            EventManager.TriggerEvent<float>(EVENT.CHANGE_PLAYER_HEALTH, damageAmount);
        }

        rotationQ = transform.rotation;

        if (runFootprintTimer == true)
        {
            TimerForSpawningFootprints();
        }

        // Stays false after DoorBanging until RestoreMovement. Until then, neither visibility nor
        // line of sight changes the flags.
        if (checkVisibility == true)
        {
            // On screen, the line of sight decides. Off screen, the monster always resumes moving
            // and printing.
            if (monsterRenderer.isVisible == true)
            {
                CheckFMLineOfSight();
            }
            else
            {
                AllowMovement = true;
                navMeshAgent.isStopped = false;
                runFootprintTimer = true;
            }
        }

        // The destination is refreshed each frame while allowed. When halted, the agent is also
        // stopped, so it does not keep drifting along its old path.
        if (AllowMovement == true)
        {
            Movement();
        }
    }

    /// <summary>
    /// A player hit freezes the monster, and a closed door root lets it move. A door panel freezes
    /// it if the door is closed and lets it move if open. Any other collider lets it move. An open
    /// door root, or no hit at all, leaves the flags as they were.
    /// </summary>
    private void CheckFMLineOfSight()
    {
        RaycastHit hit;

        // The start point is offset 0.45 along world z, not along the monster's facing.
        if (Physics.Linecast(new Vector3(transform.position.x, transform.position.y, transform.position.z + 0.45f), player.position, out hit))
        {
            if (hit.transform.CompareTag("Player"))
            {
                navMeshAgent.isStopped = true;
                AllowMovement = false;
                runFootprintTimer = false;

                return;
            }
            else if (hit.transform.CompareTag("Door"))
            {
                // The door root carries the Door. A hit without it is the panel under the hinge, so
                // the Door is read two levels up.
                if (hit.transform.GetComponent<Door>() != null)
                {
                    if(hit.transform.GetComponent<Door>().IsClosed) // raycast hits the actual door
                    {
                        navMeshAgent.isStopped = false;
                        AllowMovement = true;
                        runFootprintTimer = true;
                        return;
                    }
                }
                else // raycast hits the slide door of the actual door which we can see from the front
                {
                    if (hit.transform.parent.parent.GetComponent<Door>().IsClosed)
                    {
                        navMeshAgent.isStopped = true;
                        AllowMovement = false;
                        runFootprintTimer = false;
                        return;
                    }
                    else if (!hit.transform.parent.parent.GetComponent<Door>().IsClosed)
                    {
                        navMeshAgent.isStopped = false;
                        AllowMovement = true;
                        runFootprintTimer = true;
                        return;
                    }
                }
                
            }
            else
            {
                navMeshAgent.isStopped = false;
                AllowMovement = true;
                runFootprintTimer = true;
            }
        }
    }

    /// <summary>
    /// Places prints on alternating feet, one every 0.5 s, each with a footstep sound at the
    /// monster's position.
    /// </summary>
    private void TimerForSpawningFootprints()
    {
        spawnTime += Time.deltaTime;

        // Example: with spawnTime 0.49 and a frame of 0.02, it reaches 0.51, a right print is
        // placed, and spawnTime is set to 0, dropping the 0.01 excess.
        if (spawnTime >= 0.5f && hasRightSpawned == false)
        {
            if (footprintList.Count >= 12)
            {
                RemoveFromList();
            }

            rightLocation = this.gameObject.transform.GetChild(0).position;
            // RotationQ was copied from transform.rotation earlier this frame, so its z matches
            // the transform's.
            rotation = new Vector3(transform.eulerAngles.x - 90f, transform.eulerAngles.y, rotationQ.eulerAngles.z); // spawn footprints here

            GameObject footPrintObjectRight = Instantiate(RightFootprint, rightLocation, Quaternion.Euler(rotation));
            footprintList.Add(footPrintObjectRight);

            // Runs after the add, so the new print counts toward the more-than-6 threshold.
            FadeOutFootprints();

            if (EventPath != null)
            {
                // A fresh instance per step. Releasing right after start lets FMOD free it once
                // playback ends.
                var instance = FMODUnity.RuntimeManager.CreateInstance(EventPath);
                instance.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(transform.position));
                instance.start();
                instance.release();
            }

            spawnTime = 0;
            hasRightSpawned = true;
        }
        else if (spawnTime >= 0.5f && hasRightSpawned == true)
        {
            if (footprintList.Count >= 12)
            {
                RemoveFromList();
            }

            leftLocation = this.gameObject.transform.GetChild(1).position;
            rotation = new Vector3(transform.eulerAngles.x - 90f, transform.eulerAngles.y, rotationQ.eulerAngles.z); // spawn left footprint

            GameObject footPrintObjectLeft = Instantiate(LeftFootprint, leftLocation, Quaternion.Euler(rotation));
            footprintList.Add(footPrintObjectLeft);

            FadeOutFootprints();

            if (EventPath != null)
            {
                var instance = FMODUnity.RuntimeManager.CreateInstance(EventPath);
                instance.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(transform.position));
                instance.start();
                instance.release();
            }

            spawnTime = 0;
            hasRightSpawned = false;
        }
    }

    /// <summary>
    /// Only when more than 6 prints exist, the eight oldest slots are set to black in pairs with
    /// alpha 0.2, 0.4, 0.6 and 0.7. Newer slots keep their own colour; with 12 prints, indices 8 to
    /// 11 are untouched.
    /// </summary>
    public void FadeOutFootprints()
    {
        SpriteRenderer footprintRenderer;

        if (footprintList.Count > 6)
        {
            for (int i = 0; i < footprintList.Count; i++)
            {
                if (i == 0 || i == 1)
                {
                    footprintRenderer = footprintList[i].GetComponent<SpriteRenderer>();
                    footprintRenderer.color = new Color(0, 0, 0, 0.2f);
                }
                else if (i == 2 || i == 3)
                {
                    footprintRenderer = footprintList[i].GetComponent<SpriteRenderer>();
                    footprintRenderer.color = new Color(0, 0, 0, 0.4f);
                }
                else if (i == 4 || i == 5)
                {
                    footprintRenderer = footprintList[i].GetComponent<SpriteRenderer>();
                    footprintRenderer.color = new Color(0, 0, 0, 0.6f);
                }
                else if (i == 6 || i == 7)
                {
                    footprintRenderer = footprintList[i].GetComponent<SpriteRenderer>();
                    footprintRenderer.color = new Color(0, 0, 0, 0.7f);
                }               
            }
        }
    }

    /// <summary>
    /// Expects a non-empty list; callers reach it only at a count of 12 or more. RemoveAll also
    /// drops entries whose objects were already destroyed, so the count can fall below 11.
    /// </summary>
    public void RemoveFromList()
    {

        Destroy(footprintList[0]);
        footprintList.RemoveAt(0);
        footprintList.RemoveAll(footprint => footprint == null);
        HasObjectRemoved = true;
    }

    private void Movement()
    {
        movePosition = new Vector3(player.transform.position.x, player.transform.position.y, player.transform.position.z);

        navMeshAgent.SetDestination(movePosition);
    }

    /// <summary>
    /// Only a closed result, false, starts the delayed door probe.
    /// </summary>
    public void CheckDoor(bool open)
    {
        if(open == false)
        {
            StartCoroutine(DoorBanging());
        }
    }

    /// <summary>
    /// Waits 0.8 s, then casts 1.5 units forward. A Door-tagged hit stops prints, visibility checks
    /// and the agent until RestoreMovement is called.
    /// </summary>
    IEnumerator DoorBanging()
    {
        yield return new WaitForSeconds(0.8f);
        RaycastHit hit;

        if (Physics.Raycast(transform.position, transform.forward, out hit, 1.5f))
        {
            if (hit.collider.tag == "Door")
            {
                runFootprintTimer = false;
                checkVisibility = false;

                navMeshAgent.isStopped = true;

                // The bang event needs both an InteractableObject on the hit and its Door still
                // closed. The && skips the Door check when the first test fails.
                if (hit.transform.GetComponent<InteractableObject>() != null && hit.transform.GetComponent<Door>().IsClosed == true)
                {
                    EventManager.TriggerEvent<GameObject, float>(EVENT.BANG_DOOR, hit.transform.gameObject, doorOpeningForce);
                }
            }
        }

        yield return null;
    }

    /// <summary>
    /// Clears the halt from DoorBanging. It sets AllowMovement directly, so movement resumes next
    /// Update even while the monster is visible.
    /// </summary>
    public void RestoreMovement()
    {
        runFootprintTimer = true;
        checkVisibility = true;
        AllowMovement = true;
        navMeshAgent.isStopped = false;
    }
}
