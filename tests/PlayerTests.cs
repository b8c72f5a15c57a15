/*
 * Drives the game through scripted input for player behaviour: walking and sprinting, crouching,
 * looking, the flashlight, notes, keys and door swings. Each test builds one command script,
 * mostly starting from Play.NewGame, and passes it to Host.Run. It then searches the returned text
 * for what the commands printed. Scripts are semicolon-separated commands that set input axes,
 * advance frames, click UI paths and print objects. The Play helpers string together recurring
 * moves, so tests that share a helper start from the same spot.
 */
using System.IO;
using Xunit;

public class PlayerTests
{
    [Fact]
    public void WalkingFollowsTheCameraAndAWallStopsIt()
    {
        // The script ends with a single inspect, so After reads the player's printed state once
        // the walk has run into the wall.
        string output = Host.Run(Play.NewGame + Play.Turn(-90) + Play.Walk(90) + "inspect Player");
        Assert.Contains("Transform: position=(-4.56, 1.00, 0.01)", output.After("inspect Player"));
        Assert.Contains("FMOD start event:/SFX/Player/Footsteps/FOOTSTEP_WOOD", output);
    }

    [Fact]
    public void SprintIsFasterAndCrouchHalvesTheCapsuleAndStaysDownUnderTheCeiling()
    {
        // The run has four inspections: after a plain walk, after an added sprint, crouched after
        // a turn and walk, and twenty frames after Crouch is released.
        string output = Host.Run(Play.NewGame + "axis Vertical 1; frames 30; inspect Player; axis Sprint 1; frames 30; inspect Player; axis Sprint 0; axis Vertical 0; frames 30; " +
            Play.Turn(180) + "axis Crouch 1; " + Play.Walk(250) + "inspect Player; axis Crouch 0; frames 20; inspect Player");
        // Parses the z coordinate from the n-th printed position; "position=(-4.56, 1.00, 0.01)"
        // gives 0.01.
        float Z(int n) => float.Parse(output.After("inspect Player", n).Split("position=(")[1].Split(')')[0].Split(", ")[2]);
        // The 30 sprinted frames must cover more than 1.5 times the 30 walked frames; a walk to z
        // 2.0 needs the sprint to pass z 5.0.
        Assert.True(Z(2) - Z(1) > 1.5f * Z(1), $"walked {Z(1)}, then sprinted {Z(2) - Z(1)}");
        Assert.Contains("height=1 ", output.After("inspect Player", 3));
        // Only text after the Crouch release is searched, so the message must come from standing
        // up under the ceiling.
        Assert.Contains("Ouch", output.Split("> axis Crouch 0")[1]);
        // The fourth inspection, taken after release, must read height 1.5 rather than the
        // crouched 1.
        Assert.Contains("height=1.5 ", output.After("inspect Player", 4));
    }

    [Fact]
    public void LookIsHeldWithin89DegreesAndTheFlashlightFollowsTheView()
    {
        // Looks up for 5 frames, then down for 10 frames at the same rate. The frames at zero let
        // the view settle before each inspect.
        string output = Host.Run(Play.NewGame + "axis Mouse Y 10; frames 5; axis Mouse Y 0; frames 30; inspect Player/Camera; axis Mouse Y -10; frames 10; axis Mouse Y 0; frames 30; inspect Player/Camera; inspect Player/Camera/Flashlight");
        // Euler angles print in 0 to 360, so a view raised 89 degrees reads 271.
        Assert.Contains("localEuler=(271.00, 0.00, 0.00)", output.After("inspect Player/Camera"));
        Assert.Contains("localEuler=(89.00, 0.00, 0.00)", output.After("inspect Player/Camera", 2));
        // It points from the hand at the floor below the eyes.
        Assert.Contains("euler=(74.9", output.After("inspect Player/Camera/Flashlight"));
    }

    [Fact]
    public void FlashlightSwitches()
    {
        string output = Host.Run(Play.NewGame + "axis Flashlight 1; frames 1; axis Flashlight 0; frames 1; inspect Player/Camera/Flashlight; axis Flashlight 1; frames 1; axis Flashlight 0; frames 1; inspect Player/Camera/Flashlight");
        Assert.Contains("Light: enabled=False", output.After("inspect Player/Camera/Flashlight"));
        Assert.Contains("Light: enabled=True", output.After("inspect Player/Camera/Flashlight", 2));
        // Each of the two presses starts the sound once. The first press turns the light off, so
        // the light starts the game on.
        Assert.Equal(2, output.Count("FMOD start event:/SFX/Player/Interaction/FLASHLIGHT"));
    }

    /// <summary>
    /// Holds Interact for two frames and releases it for one, which makes one press.
    /// </summary>
    const string ReadNote = "axis Interact 1; frames 2; axis Interact 0; frames 1; ";
    /// <summary>
    /// Uses the same turn and walk as the first test. It is static readonly rather than const
    /// because it joins Play values.
    /// </summary>
    static readonly string ToNote = Play.NewGame + Play.Turn(-90) + Play.Walk(90);

    [Fact]
    public void ANoteShowsItsRowAndBlocksInteractionAfterwards()
    {
        // Copies the whole host folder to a temporary one, so the inserted row never reaches the
        // database that the other tests read through Host.Dir.
        string dir = Path.Combine(Path.GetTempPath(), "host-" + Path.GetRandomFileName());
        foreach (string file in Directory.GetFiles(Host.Dir, "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(dir, Path.GetRelativePath(Host.Dir, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        using (var connection = new Mono.Data.Sqlite.SqliteConnection("URI=file:" + Path.Combine(dir, "StreamingAssets/Database/korpus.db")))
        {
            connection.Open();
            var command = connection.CreateCommand();
            // The values are positional, so their order must match the Notes columns. The row's id
            // and the 1 after it are not shown to mean anything here.
            command.CommandText = "INSERT INTO Notes VALUES (@id, 1, @name, 'black', 'Serif', 'night', 'red', @text)";
            command.Parameters.Add(new Mono.Data.Sqlite.SqliteParameter("@id", 1));
            command.Parameters.Add(new Mono.Data.Sqlite.SqliteParameter("@name", "Diary"));
            command.Parameters.Add(new Mono.Data.Sqlite.SqliteParameter("@text", "I heard it again last night."));
            command.ExecuteNonQuery();
        }
        // Passing dir runs the host on the copy. The note is read and rotated, then closed; it is
        // read again after one frame and once more after 30 frames.
        string output = Host.Run(ToNote + ReadNote + "show; inspect UIManager/Canvas/NoteView/NoteRender/RenderObject; click UIManager/Canvas/NoteView/Buttons/Rotate; frames 10; " +
            "inspect UIManager/Canvas/NoteView/NoteRender/RenderObject; click UIManager/Canvas/NoteView/Buttons/Close; frames 1; " + ReadNote + "show; frames 30; " + ReadNote + "show; inspect GameManager", dir);
        // The copy is deleted before the asserts, so a failing assert still removes it.
        Directory.Delete(dir, true);
        string note = output.After("show");
        // The open note pauses time (timeScale 0) and hides the cursor.
        Assert.Contains("state: NOTE_VIEW, timeScale: 0, cursor: None visible", note);
        Assert.Contains("Title/Text at (960.00, 940.00, 0.00): \"Diary\"", note);
        Assert.Contains("Body/Text at (960.00, 790.00, 0.00): \"I heard it again last night.\"", note);
        Assert.Contains("FMOD start event:/SFX/Player/Interaction/NOTE_PICKUP", output);
        Assert.Contains("mesh=NoteMesh (Mesh)", output.After("inspect UIManager/Canvas/NoteView/NoteRender/RenderObject"));
        Assert.Contains("Paper(Standard", output.After("inspect UIManager/Canvas/NoteView/NoteRender/RenderObject"));
        // The second render inspection follows the Rotate click and ten frames.
        Assert.Contains("localEuler=(-0.00, 62.76, 0.00)", output.After("inspect UIManager/Canvas/NoteView/NoteRender/RenderObject", 2));
        // The read one frame after Close leaves the game in MAIN_GAME. The read after 30 more
        // frames opens the note again.
        Assert.Contains("state: MAIN_GAME", output.After("show", 2));
        Assert.Contains("state: NOTE_VIEW", output.After("show", 3));
        Assert.Contains("playerRespawnPoint=RespawnPoint(Transform)", output.After("inspect GameManager"));
    }

    [Fact]
    public void ANoteWithoutARowOpensEmpty()
    {
        // Host.Dir's database has no row added here, so the note opens with an empty title but
        // still switches state.
        string output = Host.Run(ToNote + ReadNote + "show");
        Assert.Contains("Title/Text at (960.00, 940.00, 0.00): \"\"", output.After("show"));
        Assert.Contains("state: NOTE_VIEW", output.After("show"));
    }

    [Fact]
    public void InteractAtTheFloorThroughAPadDoesNothing()
    {
        // Looking down through the lights pad, a walk-in volume that the view ray passes.
        string output = Host.Run(Play.NewGame + "axis Mouse Y -10; frames 1; axis Mouse Y 0; frames 20; " + Play.Turn(-135) + "inspect Player; " + Play.Interact + "inspect House/Props/Lights/Lamp1; show");
        Assert.Contains("lookTarget=Floor ", output.After("inspect Player"));
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("active True", output.After("inspect House/Props/Lights/Lamp1"));
        Assert.Contains("state: MAIN_GAME", output.After("show"));
    }

    [Fact]
    public void AKeyOpensTheLockedDoorWhoseIdItHoldsAndIsTakenAway()
    {
        // Play.ToLockedDoor has already picked up the key, so the key object is inactive and id 7
        // is in the inventory before the door.
        string output = Host.Run(Play.ToLockedDoor + "inspect House/Props/Key; inspect Player; " + Play.Interact + "inspect House/Doors/LockedDoor; inspect Player");
        Assert.Contains("Key: tag Untagged, layer 0, active False", output.After("inspect House/Props/Key"));
        Assert.Contains("inventory=Inventory{keyIDs=[7]}", output.After("inspect Player"));
        Assert.Contains("IsLocked=False", output.After("inspect House/Doors/LockedDoor"));
        // Unlocking removes the id, leaving the list empty.
        Assert.Contains("inventory=Inventory{keyIDs=[]}", output.After("inspect Player", 2));
    }

    [Fact]
    public void WithoutTheKeyTheDoorStaysLocked()
    {
        // Crouching under the key leaves it where it hangs.
        string output = Host.Run(Play.NewGame + Play.Turn(90) + "axis Crouch 1; " + Play.Walk(150) + "axis Crouch 0; frames 20; " + Play.Interact + Play.PushDoor + "inspect House/Doors/LockedDoor; inspect House/Doors/LockedDoor/Hinge");
        Assert.Contains("IsLocked=True", output.After("inspect House/Doors/LockedDoor"));
        Assert.Contains("localEuler=(-0.00, 0.00, 0.00)", output.After("inspect House/Doors/LockedDoor/Hinge"));
    }

    [Fact]
    public void DoorsSwingAwayUpToNinetyDegreesStopAtThePlayerOrACupboardAndShutInsideThePeekingAngle()
    {
        // After unlocking, PushDoor swings the door open while the camera is inspected.
        string output = Host.Run(Play.ToLockedDoor + Play.Interact + Play.PushDoor + "inspect House/Doors/LockedDoor; inspect House/Doors/LockedDoor/Hinge; inspect Player/Camera");
        Assert.Contains("IsClosed=False", output.After("inspect House/Doors/LockedDoor"));
        Assert.Contains("localEuler=(-0.00, 87.00, 0.00)", output.After("inspect House/Doors/LockedDoor/Hinge"));
        // The view holds still while the door is dragged.
        Assert.Contains("localEuler=(340.00, 90.00, 0.00)", output.After("inspect Player/Camera"));

        // Pulled toward the player a step back and let go, it swings on until it hits him.
        const string pullAndLetGo = "axis Interact 1; frames 2; axis Mouse Y 0.3; frames 16; axis Mouse Y 0; axis Interact 0; frames 60; ";
        // Stepping back ten frames first puts the player in the door's way.
        output = Host.Run(Play.ToLockedDoor + Play.Interact + Play.Walk(10, "Vertical", -1) + pullAndLetGo + "inspect House/Doors/LockedDoor/Hinge");
        Assert.Contains("localEuler=(-0.00, 288.00, 0.00)", output.After("inspect House/Doors/LockedDoor/Hinge"));
        // The hall door pulled the same way swings on into the cupboard beside it.
        output = Host.Run(Play.ToHallDoor + pullAndLetGo + "inspect House/Doors/HallDoor/Hinge");
        // The same pull on the hall door stops at 66 degrees instead.
        Assert.Contains("localEuler=(-0.00, 66.00, 0.00)", output.After("inspect House/Doors/HallDoor/Hinge"));

        // Let go within 30 degrees, it shuts itself.
        output = Host.Run(Play.ToLockedDoor + Play.Interact + "axis Interact 1; frames 2; axis Mouse Y -0.3; frames 5; axis Mouse Y 0; axis Interact 0; frames 60; inspect House/Doors/LockedDoor; inspect House/Doors/LockedDoor/Hinge");
        Assert.Contains("FMOD start event:/SFX/Environment/DOOR_CLOSING_3", output);
        Assert.Contains("IsClosed=True", output.After("inspect House/Doors/LockedDoor"));
        Assert.Contains("localEuler=(-0.00, 0.00, 0.00)", output.After("inspect House/Doors/LockedDoor/Hinge"));

        // Near a minute into the game, it still swings shut a degree a frame rather than snapping.
        output = Host.Run(Play.ToLockedDoor + Play.Interact + "frames 3000; axis Interact 1; frames 2; axis Mouse Y -0.3; frames 5; axis Mouse Y 0; frames 1; axis Interact 0; frames 3; inspect House/Doors/LockedDoor/Hinge");
        Assert.Contains("localEuler=(-0.00, 13.00, 0.00)", output.After("inspect House/Doors/LockedDoor/Hinge"));
    }
}
