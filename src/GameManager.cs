using UnityEngine;
using UnityEngine.SceneManagement;
using Mono.Data.Sqlite;
using System.Data;
using System.Collections.Generic;

/// <summary>
/// Owns the game state machine: per-frame input routing, menus, pausing through Time.timeScale,
/// note reading, pickups, scene swaps and monster commands.
/// </summary>
[System.Serializable]
public class GameManager : Singleton<GameManager>
{
    public GAME_STATE GameState;  // current state of the game

    public Transform PlayerPosition;    // visible to other scripts

    public bool StartIsFinished;   // to adjust the enemy upon starting a new game

    private Vector3 playerLookVector; // direction in which the player controller is looking

    private GameObject currentPlayerLookTarget;  // the object the player is looking at
    /// <summary>
    /// Compared with the current target so highlight events fire only when the looked-at object
    /// changes, not every frame.
    /// </summary>
    private GameObject previousPlayerLookTarget;  // the object the player looked at before. needed to keep track when to stop highlighting an item.

    private RoomManager roomManager;

    private NoteData m_noteData;

    private Transform playerRespawnPoint;

    public List<string> ScenesToLoadAtNewGame;
    public List<string> ScenesToUnloadAtNewGame;

    public Monsters monsters;
    public AssetBundle monstersAssetBundle;
    public List<GameObject> Doors;
    public List<Vector3> Waypoints;

    private bool isInteracting;
    /// <summary>
    /// Counted in frames, not seconds, so its length depends on frame rate.
    /// </summary>
    private int interactCooldown;

    /// <summary>
    /// Frame count, decremented once per Update while in GAME_OVER.
    /// </summary>
    private int restartTimer;  // upon player death, time until screen is restarted

    #region Awake
    private void Awake()
    {
        // Created in Awake because OnEnable below registers its ChangeRooms method and calls into
        // it.
        roomManager = new RoomManager();
    }
    #endregion

    #region OnEnable

    private void OnEnable()
    {
        // eventmanager listeners
        EventManager.AddListener(EVENT.CREATE_PLAYER, OnCreatePlayer);
        EventManager.AddListener<GAME_STATE>(EVENT.CHANGE_GAMESTATE, OnSetGameState);
        EventManager.AddListener<GameObject>(EVENT.PLAYER_LOOK_TARGET, OnPlayerLookTarget);
        EventManager.AddListener<Vector3>(EVENT.PLAYER_LOOK_VECTOR, OnPlayerLookVector);
        // The method group makes a new delegate each time; RemoveListener still matches it because
        // delegate equality compares target and method.
        EventManager.AddListener<List<string>, List<string>>(EVENT.CHANGE_HOUSE_LAYOUT, roomManager.ChangeRooms);
        EventManager.AddListener(EVENT.UPDATE_DOOR_LIST, OnUpdateDoorList);
        EventManager.AddListener<MonsterActionParameters>(EVENT.MONSTER_ACTION, OnMonsterAction);
        EventManager.AddListener<GameObject>(EVENT.TOGGLE_EVENT_OBJECTS, OnToggleEventObjects);

        roomManager.OnEnable();
    }

    #endregion OnEnable

    #region OnDisable
    private void OnDisable()
    {
        // eventmanager listeners
        EventManager.RemoveListener(EVENT.CREATE_PLAYER, OnCreatePlayer);
        EventManager.RemoveListener<GAME_STATE>(EVENT.CHANGE_GAMESTATE, OnSetGameState);
        EventManager.RemoveListener<GameObject>(EVENT.PLAYER_LOOK_TARGET, OnPlayerLookTarget);
        EventManager.RemoveListener<Vector3>(EVENT.PLAYER_LOOK_VECTOR, OnPlayerLookVector);
        EventManager.RemoveListener<List<string>, List<string>>(EVENT.CHANGE_HOUSE_LAYOUT, roomManager.ChangeRooms);
        EventManager.RemoveListener(EVENT.UPDATE_DOOR_LIST, OnUpdateDoorList);
        EventManager.RemoveListener<MonsterActionParameters>(EVENT.MONSTER_ACTION, OnMonsterAction);
        EventManager.RemoveListener<GameObject>(EVENT.TOGGLE_EVENT_OBJECTS, OnToggleEventObjects);

        roomManager.OnDisable();
    }
    #endregion OnDisable

    #region Start
    void Start()
    {
        // The "Managers" scene is treated as the menu-only scene; any other active scene starts
        // straight in gameplay.
        if(SceneManager.GetActiveScene().name == "Managers")
            SetGameState(GAME_STATE.MAIN_MENU);
        else
            SetGameState(GAME_STATE.MAIN_GAME);
    }
    #endregion Start

    #region Update
    void Update()
    {
        // Ticks every frame in every state, but NOTE_VIEW resets it to 30 each frame, so
        // interaction stays blocked for 30 frames after leaving a note.
        if(interactCooldown > 0)
        {
            interactCooldown--;
        }

        switch(GameState)
        {
            case GAME_STATE.MAIN_MENU:
                HandleInputInMainMenu();
                break;
            case GAME_STATE.PAUSE_MENU:
                HandleInputInPauseMenu();
                break;
            case GAME_STATE.MAIN_GAME:
                HandleInputInGame();
                break;
            case GAME_STATE.NOTE_VIEW:
                HandleInputInNoteView();
                break;
            case GAME_STATE.GAME_OVER:
                // Update keeps running while timeScale is 0, so this counts frames: 1000 frames
                // before returning to the main menu.
                if(restartTimer > 0)
                    restartTimer --;
                else
                    SetGameState(GAME_STATE.MAIN_MENU);
                break;
        }
    }
    #endregion Update

    #region eventmanager methods

    private void OnSetGameState(GAME_STATE newGameState)
    {
        SetGameState(newGameState);       
    }

    private void OnPlayerLookVector(Vector3 vector)
    {
        playerLookVector = vector;
    }

    private void OnUpdateDoorList()
    {
        // get the list of all doors in the scene
        Door[] doors = FindObjectsOfType<Door>();

        // loop through it and add the ones that arent already in the list
        for(int i = 0 ; i< doors.Length; i++)
        {
            // Contains prevents duplicates when the door list is refreshed after more scenes load.
            if(!Doors.Contains(doors[i].gameObject))
            {
                Doors.Add(doors[i].gameObject);
            }
        }
    }

    private void OnCreatePlayer()
    {
        try
        {
            // FindGameObjectWithTag returns null when nothing has the tag, so .transform throws
            // and the catch only logs a warning.
            PlayerPosition = GameObject.FindGameObjectWithTag("Player").transform;
        }
        catch
        {
            Debug.LogWarning("Game Manager: Couldn't find the player");
        }
    }

    private void OnPlayerLookTarget(GameObject target)
    {
        currentPlayerLookTarget = target;

        // if the player is looking at something else
        if(currentPlayerLookTarget != previousPlayerLookTarget)
        {
            // The highlight event fires only for interactables that request it; any other target,
            // including null, clears the highlight.
            if(currentPlayerLookTarget && currentPlayerLookTarget.GetComponent<InteractableObject>() && currentPlayerLookTarget.GetComponent<InteractableObject>().HighlightOnMouseOver)
            {
                // trigger highlighting the object
                EventManager.TriggerEvent(EVENT.HIGHLIGHT_OBJECT, currentPlayerLookTarget);
            }
            else
            {
                EventManager.TriggerEvent<GameObject>(EVENT.HIGHLIGHT_OBJECT, null);
            }
        }
        // Updated unconditionally so the next call compares against this frame's target.
        previousPlayerLookTarget = target;
    }

     private void OnMonsterAction(MonsterActionParameters monsterActionParameters)
    {
        // spawn a monster
        if(monsterActionParameters.Action == MONSTER_ACTION.SPAWN)
        {
            monsters.SpawnMonster(monsterActionParameters.Monster, monsterActionParameters.Location, monsterActionParameters.Rotation, monsterActionParameters.IsIdleState);
        }

        // disable a monster
        else if(monsterActionParameters.Action == MONSTER_ACTION.DISABLE)
        {
            monsters.DisableMonster(monsterActionParameters.Monster);
        }

        // move a monster to a certain place
        else if (monsterActionParameters.Action == MONSTER_ACTION.MOVE)
        {
            monsters.MoveMonster(monsterActionParameters.Monster, monsterActionParameters.Location, monsterActionParameters.Rotation, monsterActionParameters.IsIdleState);
        }
    }

    private void OnToggleEventObjects(GameObject eventObject)
    {
        // if the object is active in the hierarchy (either acyively or by being the child of an active object) disable it on the local axis for sure
        if(eventObject.activeInHierarchy)
        {
            eventObject.SetActive(false);
        }

        // if the object is not active in the hierarchy, enable it on the local level
        else
        {
            eventObject.SetActive(true);
        }
    }
    #endregion eventmanager methods


    #region Database
    /// <summary>
    /// reads the note entry with the given ID from the database
    /// </summary>
    /// <param name="textID"></param>
    /// <returns></returns>
    private NoteData GetNoteDataFromDatabase(int textID)
    {
        // Opens a new connection for each read; the file must sit under StreamingAssets/Database.
        using (IDbConnection connection = new SqliteConnection("URI=file:" + Application.streamingAssetsPath + "/Database/korpus.db"))
        {
            connection.Open();

            using IDbCommand command = connection.CreateCommand();
            string sqlQuery = "SELECT * FROM Notes WHERE ID=@id";

            command.CommandText = sqlQuery;

            IDbDataParameter idParameter = command.CreateParameter();
            idParameter.ParameterName = "@id";
            idParameter.Value = textID;
            command.Parameters.Add(idParameter);

            // If no row has this ID, the loop never runs and a default NoteData is returned.
            using IDataReader reader = command.ExecuteReader();

            NoteData noteData = new NoteData();

            while (reader.Read())
            {

                // Columns are read by position, so this depends on the column order of the Notes
                // table; a NULL column makes GetString throw, and the usings still dispose the
                // reader and command.
                noteData.ID = reader.GetInt32(0);
                noteData.Act = reader.GetInt32(1);
                noteData.Name = reader.GetString(2);
                noteData.TextColor = reader.GetString(3);
                noteData.TextFont = reader.GetString(4);
                noteData.HighlightWord = reader.GetString(5);
                noteData.HighlightColor = reader.GetString(6);
                noteData.TextEng = reader.GetString(7);

            }

            connection.Close();

            return noteData;
        }
    }
    #endregion


    #region inputhandling
    private void HandleInputInMainMenu()
    {
        if (InputManager.Instance.KeyPressed(KEY.ESC))
        {
            EventManager.TriggerEvent(EVENT.OPEN_UI, "ConfirmExit");
        }
        
    }

    private void HandleInputInPauseMenu()
    {
        if(InputManager.Instance.KeyPressed(KEY.ESC))
        {
            SetGameState(GAME_STATE.MAIN_GAME);
        }
    }

    private void HandleInputInNoteView()
    {
        // Set every frame while a note is open, so the cooldown starts counting down only after
        // returning to the game.
        interactCooldown = 30;
        if(InputManager.Instance.KeyPressed(KEY.ESC))
        {
            SetGameState(GAME_STATE.MAIN_GAME);
        }
    }

    private void HandleInputInGame()
    {
        // the player is moving ------------------------------------------------------------------------
        if (InputManager.Instance.KeyPressed(KEY.MOVE) || InputManager.Instance.KeyDown(KEY.MOVE) || InputManager.Instance.KeyReleased(KEY.MOVE)
            || InputManager.Instance.KeyPressed(KEY.CROUCH) || InputManager.Instance.KeyDown(KEY.CROUCH) || InputManager.Instance.KeyReleased(KEY.CROUCH))
        {
            if(!isInteracting)
            {
                EventManager.TriggerEvent(EVENT.MOVE_PLAYER, InputManager.Instance.MoveAxis, InputManager.Instance.KeyDown(KEY.SPRINT), InputManager.Instance.KeyDown(KEY.CROUCH));
            }
            else
            {
                // don't move but still make a zero movement vector, so the animation is played right. also, don't run. and crouch is deactivated
                EventManager.TriggerEvent(EVENT.MOVE_PLAYER, Vector2.zero, false, false);
            }
        }

        // the player is interacting with an object
        if (InputManager.Instance.KeyPressed(KEY.INTERACT) || InputManager.Instance.KeyDown(KEY.INTERACT))
        {
            if (currentPlayerLookTarget != null)
            {
                // check if the target is interactable, or a door, which has a panel in its children with the interactable object component
                if (currentPlayerLookTarget.GetComponent<InteractableObject>() != null || (currentPlayerLookTarget.transform.parent != null && currentPlayerLookTarget.transform.parent.parent != null && currentPlayerLookTarget.transform.parent.parent.GetComponent<Door>() != null))
                {
                    // if it does, interact with the target object
                    InteractableObject targetComponent = currentPlayerLookTarget.GetComponent<InteractableObject>();

                    if (!isInteracting)
                    {
                        isInteracting = true;
                    }

                    // isInteracting is set before the cooldown return so movement stays frozen
                    // while the button is held during the cooldown.
                    if (interactCooldown > 0)
                    {
                        return;
                    }

                    // A door panel without its own InteractableObject is swung by the player alone.
                    if (targetComponent != null && targetComponent.Type != INTERACTABLE_OBJECT_TYPE.DOOR)
                    {
                        InteractWithObject(targetComponent);
                    }

                }

                // if the currenlty viewed object is not an interactable object, set isinteracting back to false
                else
                {
                    isInteracting = false;
                }
            }

            else
            {
                isInteracting = false;
            }
        }

        else
        {
            // since the player isnt interacting, set the flag to false for the next time
            isInteracting = false;
        }

        // the player is looking around ----------------------------------------------------------------
        if ((InputManager.Instance.KeyDown(KEY.LOOK) || InputManager.Instance.KeyPressed(KEY.LOOK)) && !isInteracting)
        {
            EventManager.TriggerEvent(EVENT.ROTATE_PLAYER_CAMERA, InputManager.Instance.LookAxis);
        }

        // the player is toggling his flashlight -------------------------------------------------------
        if (InputManager.Instance.KeyPressed(KEY.FLASHLIGHT))
        {
            EventManager.TriggerEvent(EVENT.TOGGLE_PLAYER_FLASHLIGHT);
        }

        //pausemenu is opened
        if(InputManager.Instance.KeyPressed(KEY.ESC))
        {
            SetGameState(GAME_STATE.PAUSE_MENU);
        }
    }

    /// <summary>
    /// method that is triggered if the player interacts with an object. it sends the necessary signals to update the UI or whatever needs it.
    /// </summary>
    /// <param name="interactableObject"></param>
    private void InteractWithObject(InteractableObject interactableObject)
    {
        // A checkpoint records its respawn point before the object's own interaction runs.
        if(interactableObject.IsCheckpoint)
        {
            playerRespawnPoint = interactableObject.PlayerRespawnPoint;
        }
        
        // Runs before the note or key handling below, which may then open the note view or
        // deactivate this object.
        interactableObject.OnInteract(interactableObject.gameObject);

        if (interactableObject.Type == INTERACTABLE_OBJECT_TYPE.NOTE)
        {
            // read the note data from the database
            NoteData noteData = GetNoteDataFromDatabase(interactableObject.ObjectID);

            // pass the note data on
            EventManager.TriggerEvent(EVENT.LOAD_NOTE_DATA, noteData);

            // set note render target
            EventManager.TriggerEvent(EVENT.SET_UI_NOTE_RENDER_OBJECT, interactableObject.gameObject);

            // open note ui
            SetGameState(GAME_STATE.NOTE_VIEW);
        }

        else if (interactableObject.Type == INTERACTABLE_OBJECT_TYPE.KEY)
        {
            // add to inventory
            EventManager.TriggerEvent(EVENT.ADD_TO_INVENTORY, interactableObject.ObjectID);
            // remove in scene
            interactableObject.gameObject.SetActive(false);
        }
    }
    #endregion inputhandling

    #region setGameState
    /// <summary>
    /// take action upon changing the state of the game. all the necessary signals to keep score will be called here.
    /// </summary>
    /// <param name="newGameState"></param>
    private void SetGameState(GAME_STATE newGameState)
    {
        // Assigned before the switch so listeners triggered by the UI events already see the new
        // state.
        GameState = newGameState;     

        switch (GameState)
        {
            case GAME_STATE.MAIN_MENU:

                // Pausing the game does not stop Update, so menu input and the frame counters keep
                // running.
                Time.timeScale = 0;

                // get the scene and all root objects currently in it

                Scene currentScene = SceneManager.GetActiveScene();

                GameObject[] sceneObjects;

                sceneObjects = currentScene.GetRootGameObjects();

                // iterate them

                foreach (GameObject g in sceneObjects)
                {

                    // set the camera that was in the default scene to active
                    if (g.name == "MenuCamera")
                    {
                        g.SetActive(true);
                    }


                    // delete the monsters
                    else if (g.GetComponent<Outsider>())
                    {
                        Destroy(g);
                    }

                    else if (g.GetComponent<OldLady>())
                    {
                        Destroy(g);
                    }
                }

                // delete the doors that were stored
                Doors.Clear();
                // Cleared with doors and monsters so nothing from the previous run stays
                // referenced when a new game starts.
                Singleton<AudioManager>.Instance.audioInstances.Clear();

                 // unload the scenes

                roomManager.ChangeRooms(ScenesToUnloadAtNewGame, ScenesToLoadAtNewGame);

                // Every state closes all UI before opening its own screen, so only one screen is
                // shown at a time.
                EventManager.TriggerEvent(EVENT.CLOSE_UI);
                EventManager.TriggerEvent(EVENT.OPEN_UI, "MainMenu");
          

                break;

            case GAME_STATE.PAUSE_MENU:

                Time.timeScale = 0;
                
                EventManager.TriggerEvent(EVENT.CLOSE_UI);
                EventManager.TriggerEvent(EVENT.OPEN_UI, "PauseMenu");
                
                break;

            case GAME_STATE.MAIN_GAME:
                Time.timeScale = 1;

                EventManager.TriggerEvent(EVENT.CLOSE_UI);
                EventManager.TriggerEvent(EVENT.OPEN_UI, "HUD");
                
                break;

            case GAME_STATE.GAME_OVER:

                Time.timeScale = 0;
                // About 1000 frames, for example roughly 17 seconds at 60 fps.
                restartTimer = 1000;

                EventManager.TriggerEvent(EVENT.CLOSE_UI);
                EventManager.TriggerEvent(EVENT.OPEN_UI, "DeathScreen");
                
                break;

            case GAME_STATE.NOTE_VIEW:

                Time.timeScale = 0;
                EventManager.TriggerEvent(EVENT.CLOSE_UI);
                EventManager.TriggerEvent(EVENT.OPEN_UI, "NoteView");
                EventManager.TriggerEvent<string, bool>(EVENT.PLAY_AUDIO, "event:/SFX/Player/Interaction/NOTE_PICKUP", true);
                break;

            case GAME_STATE.CUTSCENE:
                Time.timeScale = 1;

                break;

            case GAME_STATE.NEW_GAME:

                Time.timeScale = 0;
                // Health is reset before the scene swap so the player begins at 100.
                EventManager.TriggerEvent(EVENT.CHANGE_PLAYER_HEALTH, 100f);
                // unload the current scene
                roomManager.ChangeRooms(ScenesToLoadAtNewGame, ScenesToUnloadAtNewGame);

                // close the main menu ui
                EventManager.TriggerEvent(EVENT.CLOSE_UI);

                // Changed directly, not through SetGameState, so the CUTSCENE branch does not run
                // here and timeScale stays 0.
                GameState = GAME_STATE.CUTSCENE;

                // load the assetbundle for the monsters
                if (monstersAssetBundle == null)
                {
                    // Loaded only once and kept, since a second LoadFromFile of the same bundle
                    // fails while the first is still loaded.
                    monstersAssetBundle = AssetBundle.LoadFromFile(Application.streamingAssetsPath + "\\AssetBundles\\monsters");
                }

                EventManager.TriggerEvent(EVENT.PLAY_AUDIO, "event:/Ambience/INTRO", false);
               

                break;
        }
    }
    #endregion
}
