/*
 * Carries monster commands and keeps the live monster instances. GameManager's MONSTER_ACTION
 * listener receives a MonsterActionParameters and, by its Action, calls SpawnMonster,
 * DisableMonster or MoveMonster on its Monsters field. Monsters keeps one reference per monster
 * kind, filled by Init as instances are created. A spawn instantiates from GameManager's monster
 * asset bundle the first time and later reactivates and repositions the stored instance, so a
 * monster must be spawned before it is moved or disabled. Spawn, disable and move act only on
 * OUTSIDER and OLD_LADY.
 */
using UnityEngine;
using UnityEngine.AI;

public struct MonsterActionParameters
{
    public MONSTER_ACTION Action;
    public MONSTERS Monster;
    public Vector3 Location;
    /// <summary>
    /// Euler angles in degrees, turned into a Quaternion by Quaternion.Euler wherever the struct is
    /// consumed.
    /// </summary>
    public Vector3 Rotation;

    public bool IsIdleState;

    public MonsterActionParameters(MONSTER_ACTION action, MONSTERS monster, Vector3 location, Vector3 rotation, bool isIdleState)
    {
        this.Action = action;
        this.Monster = monster;
        this.Location = location;
        this.Rotation = rotation;
        this.IsIdleState = isIdleState;
    }

    /// <summary>
    /// For actions that need no placement, such as DISABLE: location and rotation are zero and the
    /// idle flag is true.
    /// </summary>
    public MonsterActionParameters(MONSTER_ACTION action, MONSTERS monster)
    {
        this.Action = action;
        this.Monster = monster;
        this.Location = Vector3.zero;
        this.Rotation = Vector3.zero;
        this.IsIdleState = true;
    }
}
/// <summary>
/// Because this is a struct, Init and SpawnMonster change only the copy they run on; calling them
/// through a field such as GameManager.monsters changes the stored value, but calling them on a
/// local copy would lose the new references.
/// </summary>
public struct Monsters
{
    public Outsider Outsider;
    public FootprintMonster FootprintMonster;
    public Soldier Soldier;
    public GameObject Old_Lady;

    /// <summary>
    /// Init(Monster[]) does not write this array; it only fills the named fields.
    /// </summary>
    public Monster[] monsters;

    #region Init
    /// <summary>
    /// make an entry in the struct with the given monster
    /// </summary>
    public void Init(Monster monster)
    {
        // Exact type comparison, so an instance of a subclass of Outsider, FootprintMonster or
        // Soldier matches no branch and is not stored.
        if (monster.GetType() == typeof(Outsider))
        {
            this.Outsider = monster as Outsider;
        }
        else if (monster.GetType() == typeof(FootprintMonster))
        {
            this.FootprintMonster = monster as FootprintMonster;
        }
        else if (monster.GetType() == typeof(Soldier))
        {
            this.Soldier = monster as Soldier;
        }

    }
    /// <summary>
    /// make an entry in the struct with the given monster
    /// </summary>
    public void Init(GameObject monster)
    {
        if(monster.GetComponent<OldLady>() != null)
        {
            Old_Lady = monster;
        }
    }

    /// <summary>
    /// make an entry in the struct with the given list of monsters
    /// </summary>
    public void Init(Monster[] monsters)
    {
        for (int i = 0; i < monsters.Length; i++)
        {
            Init(monsters[i]);
        }
    }


    #endregion Init

    #region MoveMonsters

    /// <summary>
    /// spawn a monster in the given place
    /// </summary>
    public void SpawnMonster(MONSTERS monster, Vector3 target, Vector3 rotation, bool isIdleState)
    {
        if(monster == MONSTERS.OUTSIDER)
        {
            // if outsider has not been initialized, instantiate it
            if (this.Outsider == null)
            {
                // Needs GameManager.monstersAssetBundle, which is loaded when the game state
                // becomes NEW_GAME; before that the bundle is null.
                GameObject instantiatedOutsider =
                    GameObject.Instantiate(GameManager.Instance.monstersAssetBundle.LoadAsset("CH_Outsider") as GameObject, target, Quaternion.Euler(rotation));

                Monster instantiatedEntry = instantiatedOutsider.GetComponent<Outsider>();

                Init(instantiatedEntry);

                if(isIdleState)
                {
                    this.Outsider.currentState = MONSTER_STATE.IDLE;
                }
                else
                {
                    this.Outsider.currentState = MONSTER_STATE.ROAM;
                }
            }

            else
            {

                this.Outsider.gameObject.SetActive(true);
                // Warp moves the NavMeshAgent straight to the target; setting the transform
                // position alone would leave the agent at its old place on the NavMesh.
                this.Outsider.gameObject.GetComponent<NavMeshAgent>().Warp(target);
                this.Outsider.gameObject.GetComponent<NavMeshAgent>().transform.rotation = Quaternion.Euler(rotation);

                if(isIdleState)
                {
                    this.Outsider.currentState = MONSTER_STATE.IDLE;
                }
                else
                {
                    this.Outsider.currentState = MONSTER_STATE.ROAM;
                }
            }
        }
        
        // A plain if rather than else if, but the two monster values cannot both match.
        if(monster == MONSTERS.OLD_LADY)
        {
            // if the old lady has not been instantiated yet, instantiate it
            if(this.Old_Lady == null)
            {
                GameObject instantiatedOldLady =
                    GameObject.Instantiate(GameManager.Instance.monstersAssetBundle.LoadAsset("CH_OldLady") as GameObject, target, Quaternion.Euler(rotation));

                instantiatedOldLady.GetComponent<OldLady>().SetState(isIdleState);
                
                Init(instantiatedOldLady);
            }

            // if the old lady already exists, enable and move her
            else
            {
                this.Old_Lady.SetActive(true);
                this.Old_Lady.transform.position = target;
                this.Old_Lady.transform.rotation = Quaternion.Euler(rotation);

                Old_Lady.GetComponent<OldLady>().SetState(isIdleState);
            }
        }
    }

    /// <summary>
    /// disable a monster
    /// </summary>
    public void DisableMonster(MONSTERS monster)
    {
        if(monster == MONSTERS.OUTSIDER)
        {
            // The object is only deactivated, so the reference stays set and the next SpawnMonster
            // for this monster takes the reactivation branch instead of instantiating again.
            this.Outsider.gameObject.SetActive(false);
        }

        else if(monster == MONSTERS.OLD_LADY)
        {
            Old_Lady.SetActive(false);
        }
    }

    /// <summary>
    /// move a monster
    /// </summary>
    public void MoveMonster(MONSTERS monster, Vector3 target, Vector3 rotation, bool isIdleState)
    {
        // Unlike SpawnMonster this neither activates the object nor checks for null, so the
        // monster must already have been spawned.
        if(monster == MONSTERS.OUTSIDER)
        {
            this.Outsider.gameObject.GetComponent<NavMeshAgent>().Warp(target);
            this.Outsider.gameObject.GetComponent<NavMeshAgent>().transform.rotation = Quaternion.Euler(rotation);

            if(isIdleState)
            {
                this.Outsider.currentState = MONSTER_STATE.IDLE;
            }
            else
            {
                this.Outsider.currentState = MONSTER_STATE.ROAM;
            }
        }
        if(monster == MONSTERS.OLD_LADY)
        {
            // Old_Lady is moved through the transform, then set idle or ringing as asked.
            this.Old_Lady.transform.position = target;
            this.Old_Lady.transform.rotation = Quaternion.Euler(rotation);
            this.Old_Lady.GetComponent<OldLady>().SetState(isIdleState);
        }
    }
    #endregion MoveMonsters
}
