/*
 * Drives an armed monster that roams waypoints, searches toward noises and the player's position,
 * and shoots when close. Update uses a sight linecast to move between the roam, search and attack
 * states, then acts on whichever Roam, Search or Attack flag is set. Noises can switch it to
 * searching and re-arm a one-time search move. In range, Aim eases the gun into place and starts a
 * repeating Shoot that fires a fixed burst.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class Soldier : Monster
{
    [SerializeField] GameObject gun;
    [SerializeField] GameObject bulletPrefab;
    [SerializeField] Transform bulletSpawnPoint;
    [SerializeField] float gunDamage = -50;
    [SerializeField] int bulletAmount = 8;
    [SerializeField] float hearingDistance = 4;

    private Quaternion targetRotation;
    private Light muzzleFlash;
    /// <summary>
    /// True from the moment Aim starts a burst until Shoot fires its last bullet; meanwhile it
    /// blocks both chasing and the fall back to searching.
    /// </summary>
    [SerializeField] private bool isShooting;

    void OnEnable()
    {
        EventManager.AddListener<Vector3, float>(EVENT.ATTRACT_MONSTERS, OnAttractMonsters);
        EventManager.AddListener<List<Vector3>>(EVENT.UPDATE_MONSTER_WAYPOINTS, OnUpdateMonsterWaypoints);
    }

    void OnDisable()
    {
        EventManager.RemoveListener<Vector3, float>(EVENT.ATTRACT_MONSTERS, OnAttractMonsters);
        EventManager.RemoveListener<List<Vector3>>(EVENT.UPDATE_MONSTER_WAYPOINTS, OnUpdateMonsterWaypoints);
    }

    public override void Start()
    {
        base.Start();

        soldier = this;

        // The gun must be child 0, with the bullet spawn point and the muzzle-flash light as
        // children 0 and 1 of the gun's first child.
        gun = this.gameObject.transform.GetChild(0).gameObject;
        bulletSpawnPoint = this.gameObject.transform.GetChild(0).GetChild(0).GetChild(0);
        muzzleFlash = this.gameObject.transform.GetChild(0).GetChild(0).GetChild(1).GetComponent<Light>();
        targetRotation = gun.transform.localRotation;
        // The aim target is the identity local rotation, replacing the value read just before.
        targetRotation = Quaternion.identity;

        StartCoroutine(WaitForLoadedWaypoints());
    }

    void Update()
    {
        if (Time.timeScale == 0)
        {
            return;
        }

        if (stateMachine.CurrentState != null)
        {
            seeingAngle = Vector3.Angle(player.position - transform.position, transform.forward);

            // Here the field-of-view test is part of the sight condition, so no state change
            // happens while the player is behind the soldier.
            if (Physics.Linecast(new Vector3(transform.position.x, transform.position.y + 0.5f, transform.position.z), player.position, out hit) && seeingAngle < fieldOfView)
            {
                if (hit.collider.CompareTag("Player") && playerDistance < seeingDistance && stateMachine.CurrentState != attackState)
                {
                    if (arrivalWait != null && moveWait != null)
                    {
                        StopCoroutine(arrivalWait);
                        StopCoroutine(moveWait);
                    }

                    stateMachine.SetState(attackState, this);
                }
                else if (!hit.collider.CompareTag("Player") && stateMachine.CurrentState == attackState && !isShooting)
                {
                    stateMachine.SetState(searchState, this);
                }
            }

            playerDistance = Vector3.Distance(transform.position, player.position);

            if (playerDistance <= damageDistance)
            {
                if (hit.collider != null && hit.collider.CompareTag("Player"))
                {
                    EventManager.TriggerEvent<float>(EVENT.CHANGE_PLAYER_HEALTH, damageAmount);
                }
            }

            if (Roam == true)
            {
                if (checkDestination == true)
                {
                    CheckDestinationReached();
                }

                if (rotate == true)
                {
                    Rotate();
                }

                navMeshAgent.isStopped = false;
                // While roaming, the gun eases toward a 90 degree local X rotation; Aim later
                // eases it back to identity.
                gun.transform.localRotation = Quaternion.Lerp(gun.transform.localRotation, Quaternion.Euler(90, 0, 0), 5 * Time.deltaTime);
            }
            else if (Search == true)
            {
                // Searching acts as a one-time trigger: the move toward the player's position is
                // issued once and Searching is cleared, until a new noise sets it again.
                if (Searching == true)
                {
                    if (arrivalWait != null && moveWait != null)
                    {
                        StopCoroutine(arrivalWait);
                        StopCoroutine(moveWait);
                    }

                    destination = player.position;
                    SearchForPlayer(false);
                    Searching = false;
                }

                if (checkDestination == true)
                {
                    CheckDestinationReached();
                }
            }
            else if (Attack == true)
            {
                if (hit.collider != null && hit.collider.CompareTag("Player"))
                {
                    // Between 5 units and seeingDistance the soldier closes in; at 5 units or less
                    // it stops, turns and aims; farther away it does neither.
                    if (playerDistance > 5f && playerDistance < seeingDistance && !isShooting)
                    {
                        navMeshAgent.isStopped = false;

                        destination = player.position;
                        Move(destination, false);
                    }
                    else if (playerDistance <= 5f)
                    {
                        navMeshAgent.isStopped = true;

                        TurnTowardsTarget();

                        if (allowAiming == true)
                        {
                            Aim();
                        }
                    }
                }

                if (checkDestination == true)
                {
                    CheckDestinationReached();
                }
            }
        }
    }

    IEnumerator WaitForLoadedWaypoints()
    {
        while (waypointsLoaded == false)
        {
            yield return null;
        }

        player = Singleton<GameManager>.Instance.PlayerPosition;
        waypointIndex = waypoints.Count - 1;
        stateMachine.SetState(roamState, this);

        yield return null;
    }

    /// <summary>
    /// Ignores noise while the player is in sight; otherwise a linecast hit within range on
    /// something not tagged Player starts searching. For example, hearingDistance 4 with multiplier
    /// 2 gives an 8 unit range.
    /// </summary>
    void OnAttractMonsters(Vector3 source, float noiseMultiplier)
    {
        // Before the first sight ray the stored hit has no collider.
        if (hit.collider != null && hit.collider.CompareTag("Player") && seeingAngle < fieldOfView)
        {
            return;
        }

        float hearingRange = hearingDistance * noiseMultiplier;
        float distance = Vector3.Distance(transform.position, source);

        RaycastHit noiseHit;

        if (Physics.Linecast(transform.position, source, out noiseHit))
        {
            // Switching here exits roam and enters search first, so the Roam and Search checks
            // below already see the new flags within the same call.
            if (!noiseHit.collider.CompareTag("Player") && distance <= hearingRange && stateMachine.CurrentState != searchState)
            {
                stateMachine.SetState(searchState, this);
            }

            if (Roam == true)
            {
                if (noiseHit.collider.CompareTag("Player") && distance <= hearingRange)
                {
                    TurnTowardsTarget();
                }
            }
            else if (Search == true)
            {
                if (noiseHit.collider.CompareTag("Player") && distance <= hearingRange)
                {
                    TurnTowardsTarget();
                    return;
                }
                else if (!noiseHit.collider.CompareTag("Player") && distance <= hearingRange && stateMachine.CurrentState == searchState)
                {
                    Searching = true;
                }
            }
        }
    }

    void TurnTowardsTarget()
    {
        Quaternion lookRotation = Quaternion.LookRotation(player.position - transform.position);
        transform.rotation = Quaternion.Lerp(transform.rotation, lookRotation, 5 * Time.deltaTime);
    }

    void Aim()
    {
        gun.transform.localRotation = Quaternion.Lerp(gun.transform.localRotation, targetRotation, 5 * Time.deltaTime);

        // Unity's quaternion equality is approximate, so this passes once the lerp brings the gun
        // close enough to identity; clearing allowAiming keeps the burst from being started again.
        if (gun.transform.localRotation == Quaternion.identity)
        {
            isShooting = true;
            InvokeRepeating("Shoot", 0.4f, 0.4f);
            allowAiming = false;
        }
    }

    void Shoot()
    {
        // The ray runs 10 units along the soldier's forward direction from the spawn point; the
        // flash shows only when it hits something, and damage only when that has a Player
        // component.
        if (Physics.Raycast(bulletSpawnPoint.position, transform.forward, out RaycastHit hit, 10))
        {
            muzzleFlash.enabled = true;

            if (hit.collider.GetComponent<Player>() != null)
            {
                EventManager.TriggerEvent<float>(EVENT.CHANGE_PLAYER_HEALTH, gunDamage);
            }

            StartCoroutine(HideMuzzleFlash(0.1f));
        }

        // A bullet is spent on every call, hit or not; 8 bullets at 0.4 second intervals make a
        // 3.2 second burst before aiming resumes.
        bulletAmount -= 1;

        if (bulletAmount == 0)
        {
            CancelInvoke("Shoot");
            bulletAmount = 8;
            allowAiming = true;
            isShooting = false;
        }
    }

    public IEnumerator HideMuzzleFlash(float time)
    {
        yield return new WaitForSeconds(time);
        muzzleFlash.enabled = false;

        yield return null;
    }
}
