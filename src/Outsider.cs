/*
 * Drives a monster that roams waypoints, chases the player on sight and deals with doors on its
 * navigation path. Each Update, unless time is stopped, it casts a sight line to choose between
 * attack and roam, checks the off-mesh link it is on for a door, and applies contact damage. It
 * then acts on whichever Idle, Roam or Attack flag the current state set. Start waits for
 * waypoints to load before entering the first state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

using FMODUnity;
using FMOD.Studio;

public class Outsider : Monster
{
    /// <summary>
    /// Doors matching doorIds that GetDoorsFromCurrentRoom found closed; entries accumulate, as
    /// nothing here removes them.
    /// </summary>
    List<GameObject> closedDoors = new List<GameObject>();
    private EventInstance eventInstance;
    private int previousTimeScale;

    private void OnEnable()
    {
        EventManager.AddListener<List<Vector3>>(EVENT.UPDATE_MONSTER_WAYPOINTS, OnUpdateMonsterWaypoints);
        EventManager.AddListener<List<int>, int>(EVENT.UPDATE_DOORS_ID, OnUpdateDoorsID);
        EventManager.AddListener(EVENT.CHECK_FOR_MONSTER_DEATH_ROOM, OnCheckForMonsterDeathRoom);
    }

    void OnDisable()
    {
        EventManager.RemoveListener<List<Vector3>>(EVENT.UPDATE_MONSTER_WAYPOINTS, OnUpdateMonsterWaypoints);
        EventManager.RemoveListener<List<int>, int>(EVENT.UPDATE_DOORS_ID, OnUpdateDoorsID);
        EventManager.RemoveListener(EVENT.CHECK_FOR_MONSTER_DEATH_ROOM, OnCheckForMonsterDeathRoom);
    }

    public override void Start()
    {
        base.Start();

        StartCoroutine(WaitForLoadedWaypoints());
    }

    void Update()
    {
        // While time is stopped, the walk animation is zeroed and every other step is skipped.
        if(Time.timeScale == 0)
        {
            animator.SetFloat("Speed", 0);
            return;
        }

        if (stateMachine.CurrentState != null)
        {
            seeingAngle = Vector3.Angle(player.position - transform.position, transform.forward);

            // The sight line starts half a unit above the pivot; its hit stays stored and is used
            // by the damage and attack checks later in the frame.
            if (Physics.Linecast(new Vector3(transform.position.x, transform.position.y + 0.5f, transform.position.z), player.position, out hit))
            {
                if(hit.collider != null)
                {
                    if (hit.collider.CompareTag("Player") && seeingAngle < fieldOfView)
                    {
                        // playerDistance here still holds the value from the previous frame, since
                        // it is only refreshed further down.
                        if (playerDistance <= seeingDistance && stateMachine.CurrentState != attackState)
                        {
                            stateMachine.SetState(attackState, this);
                            EventManager.TriggerEvent(EVENT.TOGGLE_OFFMESHLINK_ACTIVE);

                            // Starts the chase track as a stored instance, then fetches it from
                            // AudioManager by key and seeks its timeline.
                            EventManager.TriggerEvent<string, bool>(EVENT.PLAY_AUDIO, "event:/Ambience/OUTSIDER_CHASING", false);
                            foreach (KeyValuePair<string, EventInstance> audioInstance in Singleton<AudioManager>.Instance.audioInstances)
                            {
                                if (audioInstance.Key == "OUTSIDER_CHASING")
                                {
                                    eventInstance = audioInstance.Value;
                                }
                            }
                            EventManager.TriggerEvent<EventInstance, string, float>(EVENT.SET_AUDIO_PARAMETER, eventInstance, "setTimelinePosition", 16144);
                        }

                        else if (playerDistance > seeingDistance && stateMachine.CurrentState != roamState)
                        {
                            stateMachine.SetState(roamState, this);
                        }
                    }

                    else if (!hit.collider.CompareTag("Player") && !Searching && stateMachine.CurrentState != roamState)
                    {
                        stateMachine.SetState(roamState, this);
                    }
                }
            }

            Vector3 linkStart = navMeshAgent.nextOffMeshLinkData.startPos;
            Vector3 linkEnd = navMeshAgent.nextOffMeshLinkData.endPos;
            Debug.DrawLine(linkStart, linkEnd);

            if (navMeshAgent.isOnOffMeshLink)
            {
                RaycastHit linkHit;

                // A link counts as passing a door when the linecast between its ends hits an
                // object whose grandparent holds a Door component.
                if (Physics.Linecast(navMeshAgent.currentOffMeshLinkData.startPos, navMeshAgent.currentOffMeshLinkData.endPos, out linkHit) && linkHit.transform.parent != null && linkHit.transform.parent.parent != null)
                {
                    // Both branches act only while checkedPathObstacle is false; it is set once a
                    // crossing coroutine has been started for the link.
                    if (linkHit.transform.parent.parent.GetComponent<Door>() != null && linkHit.transform.parent.parent.GetComponent<Door>().IsClosed == true && checkedPathObstacle == false)
                    {
                        navMeshAgent.isStopped = true;

                        // At a closed door the agent halts and steps its waypoint index back by
                        // one; at index 0 there is no earlier waypoint, so the room's doors are
                        // examined instead.
                        if (waypointIndex != 0)
                        {
                            waypointIndex -= 1;
                        }
                        else
                        {
                            GetDoorsFromCurrentRoom();
                            return;
                        }
                    }
                    else if (linkHit.transform.parent.parent.GetComponent<Door>() != null && linkHit.transform.parent.parent.GetComponent<Door>().IsClosed == false && checkedPathObstacle == false)
                    {
                        StartCoroutine(MoveAcrossOffMeshLink());
                        checkedPathObstacle = true;
                    }
                }
            }

            if (navMeshAgent.isOnOffMeshLink)
            {
                if (!Physics.Linecast(navMeshAgent.currentOffMeshLinkData.startPos, navMeshAgent.currentOffMeshLinkData.endPos, out _))
                {
                    if (checkedPathObstacle == false)
                    {
                        StartCoroutine(MoveAcrossOffMeshLink());
                        checkedPathObstacle = true;
                    }
                }
            }

            playerDistance = Vector3.Distance(transform.position, player.position);

            if (playerDistance <= damageDistance)
            {
                // Damage needs both proximity and the stored sight hit landing on the player, so
                // contact through a wall does no harm; it is applied on every frame the condition
                // holds.
                if (hit.collider != null && hit.collider.CompareTag("Player"))
                {
                    EventManager.TriggerEvent<float>(EVENT.CHANGE_PLAYER_HEALTH, damageAmount);
                }
            }

            if (Idle == true)
            {
                if (navMeshAgent.isStopped == false)
                {
                    navMeshAgent.isStopped = true;
                    animator.SetFloat("Speed", 0);
                    animator.speed = 1;
                    return;
                }
            }
            else if (Roam == true)
            {
                if (checkDestination == true)
                {
                    CheckDestinationReached();
                }

                if (rotate == true)
                {
                    Rotate();
                    return;
                }
            }
            else if (Attack == true)
            {
                // Within 1.5 units the agent halts but keeps chasing the player's position; at 3
                // units Speed is 1 and it moves.
                if (playerDistance > 1.5f)
                {
                    navMeshAgent.isStopped = false;
                    animator.SetFloat("Speed", 1);
                }
                else if (playerDistance <= 1.5f)
                {
                    navMeshAgent.isStopped = true;
                    animator.SetFloat("Speed", 0);
                }

                destination = player.position;
                Move(destination, false);

                if (hit.collider != null)
                {
                    if (!hit.collider.CompareTag("Player") && playerDistance > seeingDistance)
                    {
                        Searching = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Polls each frame until waypoints are loaded, then caches the player, starts at the last
    /// waypoint, doubles the animation speed and enters the state chosen by currentState.
    /// </summary>
    IEnumerator WaitForLoadedWaypoints()
    {
        while (waypointsLoaded == false)
        {
            yield return null;
        }

        player = Singleton<GameManager>.Instance.PlayerPosition;
        waypointIndex = waypoints.Count - 1;

        animator.SetFloat("Speed", 1);
        animator.speed = 2;

        if (currentState == MONSTER_STATE.IDLE)
        {
            stateMachine.SetState(idleState, this);
        }
        else if (currentState == MONSTER_STATE.ROAM)
        {
            stateMachine.SetState(roamState, this);
        }

        yield return null;
    }

    /// <summary>
    /// Runs when a closed door blocks the agent at waypoint index 0. It sorts the doors listed in
    /// doorIds into open and closed; with no open door it steps back and goes idle, otherwise it
    /// disables the current link, steps back and moves on according to the next link.
    /// </summary>
    void GetDoorsFromCurrentRoom()
    {
        List<GameObject> openDoors = new List<GameObject>();

        for (int i = 0; i < Singleton<GameManager>.Instance.Doors.Count; ++i)
        {
            GameObject door = Singleton<GameManager>.Instance.Doors[i].gameObject;

            for (int j = 0; j < doorIds.Count; j++)
            {
                // Each door is compared with every ID, and continue only moves on to the next ID,
                // so a door whose ID is listed twice is added twice.
                if (doorIds[j] == door.GetComponent<Door>().ObjectID && door.GetComponent<Door>().IsClosed == true)
                {
                    closedDoors.Add(door);
                    continue;
                }
                else if (doorIds[j] == door.GetComponent<Door>().ObjectID && door.GetComponent<Door>().IsClosed == false)
                {
                    openDoors.Add(door);
                    continue;
                }
            }
        }

        if (openDoors.Count == 0)
        {
            Vector3 position = transform.position - transform.forward;
            navMeshAgent.Warp(position);
            stateMachine.SetState(idleState, this);
            return;
        }
        else if (openDoors.Count != 0)
        {
            // Deactivates the OffMeshLink components on the current link's start and end
            // transforms, so pathfinding stops using them while they stay off.
            OffMeshLink startOffMeshLink = navMeshAgent.currentOffMeshLinkData.offMeshLink.startTransform.GetComponent<OffMeshLink>();
            OffMeshLink endOffMeshLink = navMeshAgent.currentOffMeshLinkData.offMeshLink.endTransform.GetComponent<OffMeshLink>();
            startOffMeshLink.activated = false;
            endOffMeshLink.activated = false;

            Vector3 position = transform.position - transform.forward;
            navMeshAgent.Warp(position);
            // Lets the agent recompute its path after the warp; only the clear-link branch below
            // turns it off again.
            navMeshAgent.autoRepath = true;

            if (stateMachine.CurrentState == attackState)
            {
                destination = player.position;
            }

            Vector3 linkStart = navMeshAgent.nextOffMeshLinkData.startPos;
            Vector3 linkEnd = navMeshAgent.nextOffMeshLinkData.endPos;

            RaycastHit hit;

            // An open door between the next link's ends calls Move with true, and an unobstructed
            // link calls Move with false; a link blocked by anything else issues no move.
            if (Physics.Linecast(linkStart, linkEnd, out hit))
            {
                if(hit.transform.parent != null && hit.transform.parent.parent != null && hit.transform.parent.parent.GetComponent<Door>() != null && hit.transform.parent.parent.GetComponent<Door>().IsClosed == false)
                {
                    Move(destination, true);
                }
            }
            else if (!Physics.Linecast(linkStart, linkEnd, out hit))
            {
                Move(destination, false);
                navMeshAgent.autoRepath = false;
            }
        }
    }
}
