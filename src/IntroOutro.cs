/*
 * Runs the transitions around the intro and outro. Start, which acts only in the CUTSCENE state,
 * launches SkipIntro; that coroutine waits for Space, jumps the IntroFade animation near its end
 * and moves the INTRO audio's timeline. SetNewGameActive unloads the Intro room, hides the menu
 * camera, opens the HUD and sets MAIN_GAME. It then creates the player, spawns and disables both
 * monsters and sends them the shared waypoint list. GoToMainMenu does the reverse for the outro:
 * it unloads Outro, turns the camera back on, opens the main menu and sets MAIN_MENU.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IntroOutro : MonoBehaviour
{
    /// <summary>
    /// Holds the INTRO audio instance found in SkipIntro and is only used there.
    /// </summary>
    private FMOD.Studio.EventInstance eventInstance;

    private void Start()
    {
        // Only the intro can be skipped: the game is in CUTSCENE while it runs, in MAIN_GAME at the outro.
        if (Singleton<GameManager>.Instance.GameState == GAME_STATE.CUTSCENE)
        {
            StartCoroutine(SkipIntro());
        }
    }

    public void SetNewGameActive()
    {
        // This list stays empty, because the layout event is used here only to unload.
        List<string> roomsToBeLoaded = new List<string>();
        List<string> roomsToBeUnloaded = new List<string>();

        roomsToBeUnloaded.Add("Intro");

        UnityEngine.SceneManagement.Scene scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
        GameObject[] roots = scene.GetRootGameObjects();

        for (int i = 0; i < roots.Length; i++)
        {
            // Only the root objects of the active scene are searched, so a camera with this name
            // nested under another object stays on.
            if (roots[i].name == "MenuCamera")
            {
                roots[i].gameObject.SetActive(false);
            }
        }

        // Unload the intro room
        EventManager.TriggerEvent<List<string>, List<string>>(EVENT.CHANGE_HOUSE_LAYOUT, roomsToBeLoaded, roomsToBeUnloaded);

        EventManager.TriggerEvent(EVENT.CLOSE_UI);
        EventManager.TriggerEvent<string>(EVENT.OPEN_UI, "HUD");

        // The assignment runs first, so GameManager holds MAIN_GAME before any listener sees the
        // event.
        EventManager.TriggerEvent<GAME_STATE>(EVENT.CHANGE_GAMESTATE, Singleton<GameManager>.Instance.GameState = GAME_STATE.MAIN_GAME);

        // The player and the door list are set up after the state change, so their listeners
        // already see MAIN_GAME.
        EventManager.TriggerEvent(EVENT.CREATE_PLAYER);
        EventManager.TriggerEvent(EVENT.UPDATE_DOOR_LIST);

        // Spawning monsters
        EventManager.TriggerEvent<MonsterActionParameters>(EVENT.MONSTER_ACTION, new MonsterActionParameters(MONSTER_ACTION.SPAWN, MONSTERS.OUTSIDER, new Vector3(10, 0, 0), Vector3.zero, true));
        EventManager.TriggerEvent<MonsterActionParameters>(EVENT.MONSTER_ACTION, new MonsterActionParameters(MONSTER_ACTION.SPAWN, MONSTERS.OLD_LADY, new Vector3(12.5f, 0, -5), new Vector3(0, 180, 0), true));

        EventManager.TriggerEvent<List<Vector3>>(EVENT.UPDATE_MONSTER_WAYPOINTS, Singleton<GameManager>.Instance.Waypoints);

        EventManager.TriggerEvent<MonsterActionParameters>(EVENT.MONSTER_ACTION, new MonsterActionParameters(MONSTER_ACTION.DISABLE, MONSTERS.OUTSIDER));
        EventManager.TriggerEvent<MonsterActionParameters>(EVENT.MONSTER_ACTION, new MonsterActionParameters(MONSTER_ACTION.DISABLE, MONSTERS.OLD_LADY));

        // Any time scale other than 1, such as 0, is reset so the game runs at normal speed.
        if (Time.timeScale != 1)
        {
            Time.timeScale = 1.0f;
        }
    }

    /// <summary>
    /// Started as a coroutine by Start in the intro; it polls once per frame until Space is pressed.
    /// </summary>
    public IEnumerator SkipIntro()
    {
        while (!Input.GetKeyDown(KeyCode.Space))
        {
            yield return null;
        }

        var anim = gameObject.GetComponent<Animator>();

        anim.speed = 0; // Pause the animation

        // Jump to the frame needed
        anim.Play("IntroFade", 0, 0.97f);
        anim.speed = 1; // Resume the animation

        // Takes the instance stored under the INTRO key in AudioManager's audioInstances.
        foreach (KeyValuePair<string, FMOD.Studio.EventInstance> audioInstance in Singleton<AudioManager>.Instance.audioInstances)
        {
            if (audioInstance.Key == "INTRO")
            {
                eventInstance = audioInstance.Value;
            }
        }

        EventManager.TriggerEvent<FMOD.Studio.EventInstance, string, float>(EVENT.SET_AUDIO_PARAMETER, eventInstance, "setTimelinePosition", 32000);
    }

    public void GoToMainMenu()
    {
        List<string> roomsToBeLoaded = new List<string>();
        List<string> roomsToBeUnloaded = new List<string>();

        roomsToBeUnloaded.Add("Outro");

        UnityEngine.SceneManagement.Scene scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
        GameObject[] roots = scene.GetRootGameObjects();

        for(int i = 0; i<roots.Length; i++)
        {
            // Uses the same root-only search as SetNewGameActive, here to turn the Camera object
            // back on.
            if(roots[i].name == "Camera")
            {
                roots[i].gameObject.SetActive(true);
            }
        }

        // Unload the outro room
        EventManager.TriggerEvent<List<string>, List<string>>(EVENT.CHANGE_HOUSE_LAYOUT, roomsToBeLoaded, roomsToBeUnloaded);

        EventManager.TriggerEvent(EVENT.CLOSE_UI);
        EventManager.TriggerEvent<string>(EVENT.OPEN_UI, "MainMenu");

        EventManager.TriggerEvent<GAME_STATE>(EVENT.CHANGE_GAMESTATE, Singleton<GameManager>.Instance.GameState = GAME_STATE.MAIN_MENU);
    }

}
