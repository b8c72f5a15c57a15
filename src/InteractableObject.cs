/*
 * Turns a collider into a one-shot trigger that sends out game events. Touching it with the
 * Player-tagged object, or calling OnInteract with this GameObject, runs each configured effect in
 * turn: lights, object toggle, door locks, house layout, monster action and audio. Most effects
 * check IsUsed, so they act only on the first interaction, because IsUsed is set only after they
 * all run. The layout change and the monster action repeat on every call. Start also appends every
 * Waypoint-tagged position to the GameManager list that IntroOutro later sends to the monsters.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class InteractableObject : MonoBehaviour
{
    public INTERACTABLE_OBJECT_TYPE Type;
    public int ObjectID;

    public bool HighlightOnMouseOver;
    public bool InteractOnTouch;

    public bool IsCheckpoint;
    public Transform PlayerRespawnPoint;

    // Toggle Gameobject Setting
    public bool ToggleGameObjectActivity;
    public bool ListenCustomEvent;
    public EVENT CustomEvent;
    public List<GameObject> GameObjectsToBeToggled;

    // Door Setting
    public bool CanToggleDoorLock;
    public List<Door> DoorsToBeToggled;

    // Monster Setting
    public bool IsUsed;
    public bool DoMonsterAction;
    public MONSTER_ACTION MonsterAction;
    public MONSTERS Monsters;
    public GameObject MonsterLocation;
    public Vector3 MonsterRotation;
    public bool IsMonsterInIdleState;

    // Proc Gen Setting
    public bool CanChangeLayout;
    public List<string> RoomsToBeLoaded;
    public List<string> RoomsToBeUnloaded;

    // Light Switch
    public bool WillToggleLights;
    public List<GameObject> MonsterSpawnPoints;

    // Items
    public List<GameObject> Notes;
    public List<GameObject> Keys;

    // Audio
    public bool CanPlayAudioEvent;
    public bool StopOtherAmbienceTracks;
    [FMODUnity.EventRef]
    public string EventPath;

    /// <summary>
    /// Whether the listener is added depends on ListenCustomEvent at enable time. Keep the flag
    /// unchanged while the object is enabled, so OnDisable removes the same listener it added.
    /// </summary>
    private void OnEnable()
    {
        if (ListenCustomEvent)
        {
            EventManager.AddListener(CustomEvent, OnToggleGameObjects);
        }
    }

    private void OnDisable()
    {
        if (ListenCustomEvent)
        {
            EventManager.RemoveListener(CustomEvent, OnToggleGameObjects);
        }
    }

    protected virtual void Start()
    {
        GameObject[] objectInScene = GameObject.FindGameObjectsWithTag("Waypoint");

        for (int i = 0; i < objectInScene.Length; i++)
        {
            Singleton<GameManager>.Instance.Waypoints.Add(objectInScene[i].transform.position);
        }
    }

    protected void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            // Passing this object's own GameObject makes the target check in OnInteract pass.
            OnInteract(gameObject);
        }
    }

    public virtual void OnInteract(GameObject target)
    {
        // Calls aimed at another object return here, before any effect runs or IsUsed is updated.
        if (target != gameObject)
            return;

        ToggleLights();
        OnToggleGameObjects();
        ToggleDoorLockState();
        ChangeLayout();

        if (DoMonsterAction)
        {
            TriggerMonsterAction();
        }

        if (CanPlayAudioEvent)
        {
            // Audio plays only on the first interaction. With StopOtherAmbienceTracks set, the
            // named ambience track is stopped before the new event starts.
            if (EventPath != null && !IsUsed)
            {
                // remove effects
                if(StopOtherAmbienceTracks)
                {
                    EventManager.TriggerEvent<string>(EVENT.STOP_AUDIO, "SEARCHING_THE_HOUSE");
                }

                EventManager.TriggerEvent<string, bool>(EVENT.PLAY_AUDIO, EventPath, false);
            }
        }

        // This must stay after the helper calls. They return early when IsUsed is true, so moving
        // this line up would stop even the first interaction from doing anything.
        IsUsed = true;
    }

    #region Functions

    private void OnToggleGameObjects()
    {
        // This method is also the handler for CustomEvent, so an event that arrives after a
        // physical interaction is ignored too.
        if (IsUsed)
            return;

        if (ToggleGameObjectActivity)
        {
            EventManager.TriggerEvent<string, bool>(EVENT.PLAY_AUDIO, "event:/SFX/Environment/HOUSE_CHANGE", true);

            Debug.Log("Toggle gameobjects");
            for (int i = 0; i < GameObjectsToBeToggled.Count; i++)
            {
                // activeInHierarchy is read here, so an object hidden only by an inactive parent
                // counts as off and is set active. Its first child, if any, is then set to match.
                if (GameObjectsToBeToggled[i].activeInHierarchy)
                {
                    GameObjectsToBeToggled[i].SetActive(false);

                    if(GameObjectsToBeToggled[i].transform.childCount != 0)
                    {
                        GameObjectsToBeToggled[i].transform.GetChild(0).gameObject.SetActive(false);
                    }
                }
                else
                {
                    GameObjectsToBeToggled[i].SetActive(true);

                    if (GameObjectsToBeToggled[i].transform.childCount != 0)
                    {
                        GameObjectsToBeToggled[i].transform.GetChild(0).gameObject.SetActive(true);
                    }
                }
            }
        }
    }

    private void ToggleDoorLockState()
    {
        if (IsUsed)
            return;

        if (CanToggleDoorLock)
        {
            // Each listed door gets one ToggleLockState call, and only on the first interaction.
            for (int i = 0; i < DoorsToBeToggled.Count; i++)
            {
                DoorsToBeToggled[i].ToggleLockState();
            }
        }
    }

    private void ChangeLayout()
    {
        if (CanChangeLayout)
        {
            // There is no IsUsed check here, so the same load and unload lists are sent on every
            // interaction.
            EventManager.TriggerEvent<List<string>, List<string>>(EVENT.CHANGE_HOUSE_LAYOUT, RoomsToBeLoaded, RoomsToBeUnloaded);
        }
    }

    private void TriggerMonsterAction()
    {
        // After first use, a DISABLE action takes the full constructor path, which reads
        // MonsterLocation, unless no location is set.
        if ((!IsUsed || MonsterLocation == null) && MonsterAction == MONSTER_ACTION.DISABLE)
        {
            EventManager.TriggerEvent<MonsterActionParameters>(EVENT.MONSTER_ACTION, new MonsterActionParameters(MonsterAction, Monsters));
        }
        else
            EventManager.TriggerEvent<MonsterActionParameters>(EVENT.MONSTER_ACTION, new MonsterActionParameters(MonsterAction, Monsters, MonsterLocation.transform.position, MonsterRotation, IsMonsterInIdleState));

    }

    private void ToggleLights()
    {
        if (WillToggleLights == false || IsUsed)
            return;

        EventManager.TriggerEvent(EVENT.TOGGLE_LIGHTS);
    }

    #endregion
}
