/*
 * Drives the host through the game's scene flow by typing commands, then checks the printed state:
 * main menu to intro cutscene, intro to play, outro back to the menu, and pause to quit. Each test
 * starts a new host process, so no state carries from one test to the next. After cuts the output
 * down to what one command printed, and its occurrence argument picks the nth repeat of the same
 * command text.
 */
using Xunit;

public class FlowTests
{
    [Fact]
    public void NewGameLoadsTheScenesOneAfterAnotherIntoTheCutscene()
    {
        // Each show is one frame apart, so the three snapshots check that one more scene is loaded
        // per frame: Intro first, then House, then Cellar.
        string output = Host.Run("click UIManager/Canvas/MainMenu/Buttons/Play; show; frames 1; show; frames 1; show; inspect GameManager; inspect AudioManager(Singleton)");
        Assert.Contains("FMOD start event:/Ambience/INTRO", output.After("click UIManager/Canvas/MainMenu/Buttons/Play"));
        // The cutscene keeps time stopped and the cursor locked and hidden while it plays, and the
        // main menu must already be closed.
        Assert.Contains("scenes: Managers, Intro\nstate: CUTSCENE, timeScale: 0, cursor: Locked hidden", output.After("show"));
        Assert.DoesNotContain("open: MainMenu", output.After("show"));
        Assert.Contains("scenes: Managers, Intro, House\n", output.After("show", 2));
        Assert.Contains("scenes: Managers, Intro, House, Cellar\n", output.After("show", 3));
        Assert.Contains("monstersAssetBundle=monsters (AssetBundle)", output.After("inspect GameManager"));
        Assert.Contains("\"INTRO\": event:/Ambience/INTRO playing", output.After("inspect AudioManager(Singleton)"));
    }

    [Fact]
    public void SpaceSkipsTheIntroAndItsEndStartsTheGame()
    {
        // Five frames into the intro, Space jumps its fade to near the end. The intro's end is
        // then simulated by sending SetNewGameActive, followed by three frames to settle.
        string output = Host.Run("click UIManager/Canvas/MainMenu/Buttons/Play; frames 5; key Space; frames 1; inspect Intro; " +
            "send Intro SetNewGameActive; frames 3; show; inspect MenuCamera; inspect GameManager; inspect CH_Outsider(Clone); inspect CH_OldLady(Clone)");
        string intro = output.After("inspect Intro");
        Assert.Contains("state=\"IntroFade\" normalizedTime=0.97", intro);
        Assert.Contains("event:/Ambience/INTRO playing volume=1.00 timeline=32000", intro);
        // Intro is unloaded while House and Cellar stay. The game runs at time scale 1 with the
        // HUD as the open panel, and the menu camera is switched off.
        Assert.Contains("scenes: Managers, House, Cellar\nstate: MAIN_GAME, timeScale: 1, cursor: Locked hidden\nopen: HUD", output.After("show"));
        Assert.Contains("active False", output.After("inspect MenuCamera"));
        string game = output.After("inspect GameManager");
        Assert.Contains("PlayerPosition=Player(Transform)", game);
        Assert.Contains("Doors=[LockedDoor, HallDoor]", game);
        string outsider = output.After("inspect CH_Outsider(Clone)");
        Assert.Contains("active False", outsider);
        // The outsider is spawned inactive but already holds its three waypoints. The roaming test
        // later expects it to stop at the first one, (0, 0, 14).
        Assert.Contains("waypoints=[(0.00, 0.00, 14.00), (0.00, 0.00, 5.00), (4.00, 0.00, 20.00)]", outsider);
        Assert.Contains("waypointsLoaded=True", outsider);
        Assert.Contains("active False", output.After("inspect CH_OldLady(Clone)"));
    }

    [Fact]
    public void OutroEndGoesBackToTheMainMenu()
    {
        // Reaches the outro by the locked door route: the door is pushed open and the player walks
        // 60 frames through it. The first show then finds Managers and Outro as the only loaded
        // scenes.
        string output = Host.Run(Play.ToLockedDoor + Play.Interact + Play.PushDoor + Play.Walk(60) + "show; key Space; frames 1; inspect Outro; inspect AudioManager(Singleton); send Outro GoToMainMenu; frames 3; show");
        Assert.Contains("scenes: Managers, Outro\n", output.After("show"));
        // Space skips the intro alone.
        Assert.Contains("state=\"OutroFade\" normalizedTime=0\n", output.After("inspect Outro"));
        // The outro plays the INTRO event too, and timeline 0 confirms that the ignored Space did
        // not move it.
        Assert.Contains("INTRO playing volume=1.00 timeline=0 ", output.After("inspect AudioManager(Singleton)"));
        Assert.Contains("scenes: Managers\nstate: MAIN_MENU, timeScale: 0, cursor: None visible\nopen: MainMenu", output.After("show", 2));
    }

    [Fact]
    public void PauseHalvesTheSoundsAndQuitToMainMenuClearsTheGame()
    {
        // Esc is simulated by holding the Cancel axis for two frames, releasing it, and giving the
        // menu one frame to react.
        const string esc = "axis Cancel 1; frames 2; axis Cancel 0; frames 1; ";
        string output = Host.Run(Play.NewGame + esc + "show; inspect AudioManager(Singleton); click UIManager/Canvas/PauseMenu/Buttons/Resume; frames 2; show; " +
            "inspect AudioManager(Singleton); " + esc + "click UIManager/Canvas/PauseMenu/Buttons/Options; show; click UIManager/Canvas/Options/Buttons/Back; show; " +
            "click UIManager/Canvas/PauseMenu/Buttons/QuitToMainMenu; frames 5; show; inspect GameManager; inspect AudioManager(Singleton); inspect CH_Outsider(Clone)");
        Assert.Contains("state: PAUSE_MENU, timeScale: 0, cursor: None visible\nopen: PauseMenu", output.After("show"));
        // Pausing halves the ambience volume from 1.00 to 0.50, and after Resume the volume is
        // back at 1.00.
        Assert.Contains("SEARCHING_THE_HOUSE playing volume=0.50", output.After("inspect AudioManager(Singleton)"));
        Assert.Contains("state: MAIN_GAME, timeScale: 1", output.After("show", 2));
        Assert.Contains("SEARCHING_THE_HOUSE playing volume=1.00", output.After("inspect AudioManager(Singleton)", 2));
        Assert.Contains("open: Options", output.After("show", 3));
        Assert.Contains("open: PauseMenu", output.After("show", 4));
        // Quit to main menu unloads every scene but Managers and reopens the main menu with time
        // stopped and the cursor free.
        Assert.Contains("scenes: Managers\nstate: MAIN_MENU, timeScale: 0, cursor: None visible\nopen: MainMenu", output.After("show", 5));
        // The quit must also empty the door list and the audio instances and destroy the spawned
        // outsider, which the host reports as no object.
        Assert.Contains("Doors=[]", output.After("inspect GameManager"));
        Assert.Contains("audioInstances={}", output.After("inspect AudioManager(Singleton)", 3));
        Assert.Contains("host: no object CH_Outsider(Clone)", output.After("inspect CH_Outsider(Clone)"));
    }
}
