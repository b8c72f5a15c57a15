using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Base for monsters: waypoint patrol, door opening, off-mesh-link crossing and per-room death
/// checks. Subclasses overriding Start must call base.Start to get the agent and animator.
/// </summary>
public abstract class Monster : MonoBehaviour
{   
    protected Soldier soldier;
    public StateMachine stateMachine = new StateMachine();
    public MonsterState idleState;
    public MonsterState roamState;
    public MonsterState searchState;
    public MonsterState attackState;

    [HideInInspector]
    public MONSTER_STATE currentState;

    protected Animator animator;
    protected NavMeshAgent navMeshAgent;
    protected Transform player;

    protected Vector3 destination;
    protected Vector3 corner;

    /// <summary>
    /// Holds the last chosen waypoint. SetDestination advances it before use, so starting from 0
    /// the first destination is waypoints[1].
    /// </summary>
    [SerializeField]
    protected int waypointIndex = 0;
    /// <summary>
    /// To know in which room the monster is deadly
    /// </summary>
    int deathRoom;

    public float damageAmount;

    [SerializeField]
    protected float doorOpeningForce;

    protected float seeingAngle;
    protected float playerDistance;
    [SerializeField]
    protected float damageDistance = 5f;
    [SerializeField]
    protected float seeingDistance;
    [SerializeField]
    protected float fieldOfView = 90f;
    protected float turningSpeed = 150f;
    protected List<Vector3> waypoints = new List<Vector3>();
    [SerializeField]
    protected List<int> doorIds = new List<int>();

    public bool checkDestination;
    public bool Idle;
    public bool Roam;
    public bool Search;
    public bool Attack;
    public bool Searching; // we check if the monster is in search state or not
    [HideInInspector]
    public bool allowAiming; // so the monster can have a moving target that has an offset from the player position
    protected bool rotate;
    [SerializeField]
    protected bool checkedPathObstacle;
    protected bool waypointsLoaded;
    
    protected IEnumerator arrivalWait;
    protected IEnumerator moveWait;
    protected RaycastHit hit;
    protected string currentOffMeshLink;
    /// <summary>
    /// The death room expected next. The death check runs only when deathRoom equals it, and
    /// WaitDying advances it, so rooms 1, 2 and 3 are handled in that order, each once.
    /// </summary>
    private int turn = 1;

    public virtual void Start()
    {
        idleState = new IdleState();
        roamState = new RoamState();
        searchState = new SearchState();
        attackState = new AttackState();
        navMeshAgent = gameObject.GetComponent<NavMeshAgent>();
        animator = gameObject.GetComponent<Animator>();
    }

    protected void OnUpdateMonsterWaypoints(List<Vector3> waypoints)
    {
        // Kept false while the list is rebuilt. Duplicates are dropped in first-seen order, for
        // example [A,B,A,C] becomes [A,B,C].
        waypointsLoaded = false;
        this.waypoints.Clear();

        for (int i = 0; i < waypoints.Count; i++)
        {
            if (!this.waypoints.Contains(waypoints[i]))
            {
                this.waypoints.Add(waypoints[i]);
            }
        }
        waypointsLoaded = true;
    }

    /// <summary>
    /// To know from which room this doors list belong to
    /// </summary>
    /// <param name="doors"></param>
    /// <param name="monsterDeathRoom"></param>
    protected void OnUpdateDoorsID(List<int> doors, int monsterDeathRoom)
    {
        // Copies the ids, so later edits to the room trigger's list do not reach this monster.
        doorIds.Clear();

        for (int i = 0; i < doors.Count; i++)
        {
            doorIds.Add(doors[i]);
        }
        deathRoom = monsterDeathRoom;
    }

    protected void OnCheckForMonsterDeathRoom()
    {
        // we check to see which room has monster who kills
        if (deathRoom == turn) // makes sure that the event is only executed once
        {
            List<GameObject> openDoorsInOldRoom = new List<GameObject>();

            Debug.Log("Check death room");

            // Collects every GameManager door whose id belongs to this room and is still open. A
            // repeated id adds the same door twice, which is harmless because only an empty list
            // matters.
            for (int i = 0; i < Singleton<GameManager>.Instance.Doors.Count; i++)
            {
                GameObject go = Singleton<GameManager>.Instance.Doors[i].gameObject;

                for (int j = 0; j < doorIds.Count; j++)
                {

                    if (doorIds[j] == go.GetComponent<Door>().ObjectID)
                    {
                        if (!go.GetComponent<Door>().IsClosed) // must be an open door
                        {
                            openDoorsInOldRoom.Add(go); // doors which have the same ID of the old room
                        }                       
                    }
                }
            }

            // A room with no matching doors at all also gives an empty list and counts as closed.
            if (openDoorsInOldRoom.Count == 0) // no more opened doors in the old room
            {
                // disable objects from previous room
                StartCoroutine(WaitDying());
            }
        }
    }

    /// <summary>
    /// deathRoom is read after the delay, so entering another room during those 4 seconds decides
    /// which objects toggle. Values other than 1 to 3 do nothing and leave turn unchanged.
    /// </summary>
    IEnumerator WaitDying()
    {
        yield return new WaitForSeconds(4);

        if (deathRoom == 1)
        {
            turn++;
            EventManager.TriggerEvent(EVENT.TOGGLE_DEATH_ROOM_I_OBJECTS);
            Debug.Log("Trigger custom event");
            yield return null;
        }
        else if (deathRoom == 2)
        {
            turn++;
            EventManager.TriggerEvent(EVENT.TOGGLE_DEATH_ROOM_II_OBJECTS);
        }
        else if (deathRoom == 3)
        {
            turn++;
            EventManager.TriggerEvent(EVENT.TOGGLE_DEATH_ROOM_III_OBJECTS);
            EventManager.TriggerEvent<MonsterActionParameters>(EVENT.MONSTER_ACTION, new MonsterActionParameters(MONSTER_ACTION.DISABLE,MONSTERS.OUTSIDER));
            yield return null;
        }
    }

    protected virtual void CheckPathObstacles(int monster)
    {
        RaycastHit doorHit;

        // if we see a door ahead we open it
        if (Physics.Raycast(transform.position, transform.forward, out doorHit, 1.5f) && doorHit.transform.GetComponent<Door>() != null)
        {
            if (doorHit.transform.GetComponent<Door>().IsClosed)
            {
                if (monster == 1)
                {
                    EventManager.TriggerEvent<GameObject, float>(EVENT.INTERACT_WITH_DOOR, doorHit.transform.gameObject, doorOpeningForce); // opening it                    
                }
            }
        }
    }

    protected void SearchForPlayer(bool roam)
    {
        // Clearing isStopped is required, because a new destination alone does not resume a
        // stopped agent.
        if (navMeshAgent.isStopped)
        {
            navMeshAgent.isStopped = false;
        }

        Move(destination, roam);
    }

    public virtual void SetDestination(bool isFirstTime) // sets getting a new destination
    {
        // setting new waypoints
        if (waypointIndex == waypoints.Count - 1)
        {
            waypointIndex = 0;
        }
        else
        {
            waypointIndex++;
        }

        destination = waypoints[waypointIndex];

        // The first call moves at once. Later calls set rotate and turn in place first, and Rotate
        // calls Move once the heading is reached.
        if (isFirstTime)
        {
            Move(destination, true);
            return;
        }

        CalculateNavMeshPath();
    }

    protected virtual void Move(Vector3 position, bool isRoaming)
    {
        // setting the AI's agent destination
        navMeshAgent.SetDestination(position);

        // The 1-second Wait(1) delays arrival checks while the path is computed. remainingDistance
        // can read 0 while a path is still pending.
        if (isRoaming)
        {
            moveWait = Wait(1);
            StartCoroutine(moveWait);
            return;
        }

        checkDestination = true;
    }

    protected virtual void CheckDestinationReached()
    {
        float remainingDistance = navMeshAgent.remainingDistance;

        // if we reach our destination
        if (remainingDistance < 0.1f && remainingDistance >= 0f)
        {   
            // setting new paramaters 
            arrivalWait = Wait(4);
            StartCoroutine(arrivalWait);
            animator.SetFloat("Speed", 0);
            checkDestination = false;
        }
    }

    /// <summary>
    /// time also selects the mode: 4 ends an arrival pause, 1 enables arrival checks, and other
    /// values only wait.
    /// </summary>
    IEnumerator Wait(int time)
    {
        yield return new WaitForSeconds(time);

        // if we were roaming we stop after reaching the destination
        if (time == 4)
        {
            // After the pause, a monster outside roam returns to roam (only when it is the
            // soldier). A roaming one picks the next waypoint.
            if (stateMachine.CurrentState != roamState)
            {
                checkedPathObstacle = false;

                if (stateMachine.monster == soldier)
                {
                    stateMachine.SetState(roamState, soldier);
                }

                yield return null;
            }
            else
            {
                // setting new destination
                SetDestination(false);
                
                animator.SetFloat("Speed", 1);
                checkedPathObstacle = false;
                yield return null;
            }
        }
        else if (time == 1)
        {
            checkDestination = true;
            yield return null;
        }

        yield return null;
    }

    protected void CalculateNavMeshPath()
    {
        NavMeshPath navMeshPath = new NavMeshPath();

        // calculating the path we need to go through to reach the destination
        NavMesh.CalculatePath(transform.position, destination, NavMesh.AllAreas, navMeshPath);
        // corners[1] is the first point after the start position; without one the heading stays.
        // Rotate reads corner as Euler angles, so zeroing x and z leaves only the yaw toward it.
        corner = navMeshPath.corners.Length > 1 ? Quaternion.LookRotation(navMeshPath.corners[1] - transform.position).eulerAngles : transform.eulerAngles;
        corner.x = 0;
        corner.z = 0;
        rotate = true;
    }

    protected virtual void Rotate()
    {
        animator.SetFloat("Speed", 0);
        animator.SetBool("TurnLeft", true);

        float step = turningSpeed * Time.deltaTime;

        // rotating the object with a set speed
        transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.Euler(corner), step);

        // if we reached our corner we rotate the object and stop the rotation which previously occured
        if (transform.rotation == Quaternion.Euler(corner))
        {
            Move(destination, true);

            animator.SetBool("TurnLeft", false);
            animator.SetFloat("Speed", 1);

            rotate = false;
        }
    }

    /// <summary>
    /// Crosses the link by hand, one step per frame at agent speed. Adding baseOffset makes the
    /// target match the transform's height, so the loop can end.
    /// </summary>
    protected IEnumerator MoveAcrossOffMeshLink()
    {
        // getting reference for the current off mesh link
        OffMeshLinkData currentOffMeshLink = navMeshAgent.currentOffMeshLinkData;

        Vector3 offMeshLinkEndPos = currentOffMeshLink.endPos + Vector3.up * navMeshAgent.baseOffset;
        // Stops the agent from overwriting the Slerp rotation during the crossing.
        navMeshAgent.updateRotation = false;

        // moving from the off mesh link start position to the offmesh link end position
        while (navMeshAgent.transform.position != offMeshLinkEndPos)
        {
            navMeshAgent.transform.position = Vector3.MoveTowards(transform.position, offMeshLinkEndPos, navMeshAgent.speed * Time.deltaTime);           

            // LookRotation needs a non-zero direction, and the final frame lands exactly on the
            // target.
            if (offMeshLinkEndPos - transform.position != Vector3.zero)
            {
                navMeshAgent.transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(offMeshLinkEndPos - transform.position), 2.5f * Time.deltaTime);
            }           

            yield return null;
        }

        // applying the end off mesh link pos to the actual world position
        transform.position = offMeshLinkEndPos;

        // we get the doors which need to be open in the new room
        List<int> doorsIdsNewRoom = new List<int>();
        int deathRoom = 0;
        RaycastHit roomHit;

        // Casts 4 units upward from 1 unit above the feet to find the room trigger. A miss gives
        // no doors and death room 0, which never equals turn.
        if (Physics.Raycast(new Vector3(transform.position.x, transform.position.y + 1,transform.position.z), transform.up, out roomHit, 4f))
        {
            doorsIdsNewRoom = roomHit.transform.GetComponent<MonsterRoomTrigger>().DoorIdsForThisRoom;
            deathRoom = roomHit.transform.GetComponent<MonsterRoomTrigger>().MonsterDeathRoom;
        }

        OnUpdateDoorsID(doorsIdsNewRoom, deathRoom);

        // when reaching the end off mesh link
        if (transform.position == offMeshLinkEndPos)
        {
            // Hands control back to the agent. The position was just set exactly, so this
            // condition holds.
            navMeshAgent.CompleteOffMeshLink();
        }

        // resetting the monster movement parameters
        navMeshAgent.updateRotation = true;
        // Every room trigger re-activates its own off-mesh link if it had been deactivated.
        EventManager.TriggerEvent(EVENT.TOGGLE_OFFMESHLINK_ACTIVE);

        checkedPathObstacle = false;
    }
}
