/*
 * Puts each monster in front of the player and checks its behaviour through inspected fields, FMOD
 * start and stop lines, and player health. Routes are built from the shared Play sequences: the
 * outsider and its chase around the hall door, the death room door cycle, the soldier's aim, shots
 * and hearing, the footprint monster that moves only when unseen, and the old lady's bell and
 * fade. Frame counts are tuned to these routes, so moving any scene object shifts what the later
 * inspects see.
 */
using Xunit;

public class MonsterTests
{
    /// <summary>The outsider, spawned roaming in the hall, has been stopped by the closed hall door; the door is then pushed open.</summary>
    static readonly string OutsiderSeesThePlayer = Play.ToHallDoor + "frames 450; " + Play.PushDoor;

    [Fact]
    public void DamageShowsOnTheCameraAndDeathEndsInTheMainMenu()
    {
        // After the outsider sees the player, health is read at 60 frames. The game is over 120
        // frames later, the death screen is still shown after 940 more, and the main menu appears
        // within the next 10.
        string output = Host.Run(OutsiderSeesThePlayer + "frames 60; inspect Player; inspect Player/Camera; frames 120; show; frames 940; show; frames 10; show");
        float health = output.After("inspect Player").Number("health");
        Assert.InRange(health, 1, 99);
        string camera = output.After("inspect Player/Camera");
        float damage = camera.Number("DamageAmount");
        // Damage is 1 minus health over 100: for example, health 60 gives 0.4, which this
        // assertion checks to two decimal places.
        Assert.Equal(1 - health / 100, damage, 2);
        Assert.Equal(0.3f * damage, camera.Number("_Magnitude"), 3);
        // The tint's green and blue drop by the damage: with damage 0.4 the expected text is
        // RGBA(1.000, 0.600, 0.600, 1.000), and the magnitude is 0.3 × 0.4 = 0.12.
        Assert.Contains($"_Tint=RGBA(1.000, {1 - damage:F3}, {1 - damage:F3}, 1.000)", camera);
        // Dying stops time and opens the death screen, with the cursor still locked.
        Assert.Contains("state: GAME_OVER, timeScale: 0, cursor: Locked hidden\nopen: DeathScreen", output.After("show"));
        Assert.Contains("open: DeathScreen", output.After("show", 2));
        Assert.Contains("state: MAIN_MENU, timeScale: 0, cursor: None visible\nopen: MainMenu", output.After("show", 3));
    }

    [Fact]
    public void OutsiderRoamsWaitsAtEachWaypointAndAClosedDoorOnItsLinkStopsIt()
    {
        // Inspects at 0, 60, 240, 280 and 540 frames after reaching the hall door, to catch the
        // outsider roaming, waiting, still waiting, leaving, and stopped.
        string output = Host.Run(Play.ToHallDoor + "inspect CH_Outsider(Clone); frames 60; inspect CH_Outsider(Clone); frames 180; inspect CH_Outsider(Clone); frames 40; inspect CH_Outsider(Clone); frames 260; inspect CH_Outsider(Clone)");
        Assert.Contains("Roam=True", output.After("inspect CH_Outsider(Clone)"));
        // Arrived at the first waypoint, it waits there.
        string waiting = output.After("inspect CH_Outsider(Clone)", 2);
        Assert.Contains("position=(0.00, 0.00, 14.00)", waiting);
        Assert.Contains("floats={\"Speed\": 0}", waiting);
        // Still at (0, 0, 14) after 180 more frames, so the wait lasts longer than that.
        Assert.Contains("position=(0.00, 0.00, 14.00)", output.After("inspect CH_Outsider(Clone)", 3));
        // Already facing the next waypoint, south, it keeps its heading and walks on.
        Assert.Contains("position=(0.00, 0.00, 13.23) euler=(-0.00, 180.00, 0.00)", output.After("inspect CH_Outsider(Clone)", 4));
        // On its way to the next one, the shut door on the link sends it a step back, idle.
        string stopped = output.After("inspect CH_Outsider(Clone)", 5);
        // The stop is at z 12, between the first waypoint and the second.
        Assert.Contains("position=(0.00, 0.00, 12.00)", stopped);
        Assert.Contains("isStopped=True", stopped);
        Assert.Contains("Idle=True", stopped);
    }

    [Fact]
    public void OutsiderSeeingThePlayerChasesThroughTheOpenDoorAndStopsCloseToHim()
    {
        // Backs away for 40 frames so the outsider follows through the pushed-open door. After 150
        // more frames it must be within 1.5 units, and an Interact while looking at it must throw
        // nothing.
        string output = Host.Run(OutsiderSeesThePlayer + "inspect CH_Outsider(Clone); axis Vertical -1; frames 40; axis Vertical 0; frames 60; inspect CH_Outsider(Clone); frames 90; inspect CH_Outsider(Clone); inspect Player; " + Play.Interact);
        string seen = output.After("inspect CH_Outsider(Clone)");
        Assert.Contains("FMOD start event:/Ambience/OUTSIDER_CHASING", output);
        Assert.Contains("Attack=True", seen);
        Assert.Contains("eventInstance=event:/Ambience/OUTSIDER_CHASING playing volume=1.00 timeline=16144", seen);
        // Across the link, the hub's room trigger gave it the hub's doors.
        string crossed = output.After("inspect CH_Outsider(Clone)", 2);
        // The two door ids and death room 0 come from the room it entered across the link.
        Assert.Contains("doorIds=[3, 7]", crossed);
        Assert.Contains("deathRoom=0", crossed);
        string close = output.After("inspect CH_Outsider(Clone)", 3);
        Assert.InRange(close.Number("playerDistance"), 0, 1.5f);
        Assert.Contains("isStopped=True", close);
        // Interact while looking at it, an object with no parent: nothing happens.
        Assert.Contains("lookTarget=CH_Outsider(Clone)", output.After("inspect Player"));
        Assert.DoesNotContain("Exception", output);
    }

    [Fact]
    public void OutsiderRegainingSightRestartsTheChaseSoundInPlaceOfTheOldOne()
    {
        // Backing away for 150 frames loses the outsider's sight and lets it regain it.
        string output = Host.Run(OutsiderSeesThePlayer + "axis Vertical -1; frames 150; axis Vertical 0; frames 30; inspect AudioManager(Singleton)");
        // Two starts with one stop mean the first chase sound was stopped before the second began,
        // and the audio manager keeps only the new one under the same key.
        Assert.Equal(2, output.Count("FMOD start event:/Ambience/OUTSIDER_CHASING"));
        Assert.Equal(1, output.Count("FMOD stop event:/Ambience/OUTSIDER_CHASING"));
        Assert.Contains("\"OUTSIDER_CHASING\": event:/Ambience/OUTSIDER_CHASING playing volume=1.00 timeline=16144", output.After("inspect AudioManager(Singleton)"));
    }

    [Fact]
    public void ShuttingTheDeathRoomDoorTogglesItsObjectsAfterFourSecondsAndTheThirdTimeSendsTheOutsiderAway()
    {
        // The door is pushed past the peeking angle, pulled back and let go: it shuts itself.
        const string cycle = "axis Interact 1; frames 2; axis Mouse Y -0.3; frames 14; inspect House/Doors/HallDoor; axis Mouse Y 0.3; frames 14; axis Mouse Y 0; axis Interact 0; frames 60; inspect House/Doors/HallDoor; ";
        // The first cycle is followed by 170 frames and then 10 more. Counting from the pull-back,
        // which logs the check, that gives under 14 + 60 + 170 = 244 frames and then up to 254,
        // bracketing four seconds, which is 240 frames at the 24-frames-per-0.4-second rate the
        // soldier test uses.
        string output = Host.Run(Play.ToHallDoor + "frames 450; axis Mouse Y 5; frames 1; axis Mouse Y 0; frames 20; " + cycle + "frames 170; inspect House/Props/HallBlood; frames 10; inspect House/Props/HallBlood; frames 2; inspect CH_Outsider(Clone); " +
            cycle + "frames 250; " + cycle + "frames 250; inspect House/Props/HallCandles; inspect CH_Outsider(Clone)");
        Assert.Contains("IsClosed=False", output.After("inspect House/Doors/HallDoor"));
        Assert.Contains("IsClosed=True", output.After("inspect House/Doors/HallDoor", 2));
        // The second frames 14 is the pull-back inside the first cycle, and the death room check
        // is logged there.
        Assert.Contains("Check death room", output.After("frames 14", 2));
        Assert.Contains("active False", output.After("inspect House/Props/HallBlood"));
        Assert.Contains("Trigger custom event", output.After("frames 10"));
        Assert.Contains("active True", output.After("inspect House/Props/HallBlood", 2));
        // The hall's next room trigger came in with the blood: the outsider is now in death room 2.
        Assert.Contains("deathRoom=2 ", output.After("inspect CH_Outsider(Clone)"));
        Assert.Contains("turn=2", output.After("inspect CH_Outsider(Clone)"));
        // Three cycles give three checks. Only after the third are the candles switched on and the
        // outsider turned off.
        Assert.Equal(3, output.Count("Check death room"));
        Assert.Contains("active True", output.After("inspect House/Props/HallCandles"));
        Assert.Contains("active False", output.After("inspect CH_Outsider(Clone)", 2));
    }

    /// <summary>
    /// Walks north to the hall door, pushes it open and steps 25 frames into the hall, where the
    /// soldier stands.
    /// </summary>
    static readonly string IntoTheHall = Play.NewGame + Play.Walk(90) + Play.PushDoor + Play.Walk(25);

    [Fact]
    public void SoldierSeeingThePlayerCloseStopsAimsAndFiresShotsUntilHeDies()
    {
        // Each of the 18 repeats waits 3 frames and inspects the muzzle flash, which is 54 frames
        // between the two soldier inspects, and then 120 frames pass before the last show.
        string output = Host.Run(IntoTheHall + "inspect Soldier/Gun; frames 1220; inspect Soldier; " + "frames 3; inspect Soldier/Gun/Barrel/MuzzleFlash; ".Repeat(18) + "inspect Soldier; frames 120; show");
        // The gun's local pitch is close to 90 degrees before the soldier sees the player.
        Assert.Contains("localEuler=(89.98, -0.00, 0.00)", output.After("inspect Soldier/Gun"));
        string aiming = output.After("inspect Soldier");
        Assert.Contains("Attack=True", aiming);
        Assert.InRange(aiming.Number("playerDistance"), 4, 5);
        // Everything after frames 1220 must show the muzzle light both on and off at some inspect.
        Assert.Contains("Light: enabled=True", output.Split("> frames 1220")[1]);
        Assert.Contains("Light: enabled=False", output.Split("> frames 1220")[1]);
        // A shot every 0.4 s (24 frames), each hit -50.
        Assert.Equal(aiming.Number("bulletAmount") - 2, output.After("inspect Soldier", 2).Number("bulletAmount"));
        // Each hit prints -50 on its own line, and two of them are enough to reach the death
        // screen.
        Assert.True(output.Count("\n-50\n") >= 2);
        Assert.Contains("open: DeathScreen", output.After("show"));
    }

    [Fact]
    public void SoldierHearingAStepBehindTheDoorSearchesWhereItCameFrom()
    {
        // After 1500 frames beside the door, a sprinted 40-frame sidestep to the left must turn
        // the soldier from roaming to searching.
        string output = Host.Run(Play.NewGame + Play.Walk(90) + "frames 1500; inspect Soldier; axis Sprint 1; " + Play.Walk(40, "Horizontal", -1) + "inspect Soldier; inspect Player");
        Assert.Contains("Roam=True", output.After("inspect Soldier"));
        string searching = output.After("inspect Soldier", 2);
        Assert.Contains("Search=True", searching);
        // The search destination's x and z are near the player's crouched end point in the second
        // run, (-4.60, 9.46).
        Assert.Contains("destination=(-4.53, 1.00, 9.46)", searching);

        // Crouched, holding sprint makes a crouched step, too quiet for him.
        output = Host.Run(Play.NewGame + Play.Walk(90) + "frames 1500; axis Crouch 1; axis Sprint 1; " + Play.Walk(90, "Horizontal", -1) + "inspect Soldier; inspect Player");
        Assert.Contains("Roam=True", output.After("inspect Soldier"));
        // Sprint is held while crouched and the player walks 90 frames, ending at half height,
        // 0.50, yet the soldier keeps roaming.
        Assert.Contains("position=(-4.60, 0.50, 9.46)", output.After("inspect Player"));
    }

    [Fact]
    public void FootprintMonsterFreezesBehindTheShutDoorAndInSightAndWalksUnseenThroughTheOpenOne()
    {
        // Turns round to watch the footprint monster behind the shut door, walks back north and
        // pushes the door open, then turns away and waits 300 frames so it moves while unseen.
        string output = Host.Run(Play.NewGame + Play.Turn(180) + Play.Walk(40) + Play.Turn(180) + "frames 60; inspect FootprintMonster; " + Play.Walk(120) + Play.PushDoor +
            "inspect FootprintMonster; " + Play.Turn(180) + Play.Walk(40) + "frames 300; inspect FootprintMonster; inspect FootprintRight(Clone); frames 240; inspect Player");
        // On screen behind the shut hall door, its sight line meets the door's panel.
        Assert.DoesNotContain("Exception", output);
        string behindTheDoor = output.After("inspect FootprintMonster");
        Assert.Contains("isStopped=True", behindTheDoor);
        Assert.Contains("AllowMovement=False", behindTheDoor);
        // With the door pushed open but the monster still on screen, movement stays off.
        Assert.Contains("AllowMovement=False", output.After("inspect FootprintMonster", 2));
        // Unseen, it crossed the open door's link and went on after the player.
        string walking = output.After("inspect FootprintMonster", 3);
        // It has come through the doorway to x near 0, y 0.20 and z below 9.
        Assert.Matches(@"position=\(-?0\.0\d, 0\.20, [0-8]\.\d\d\)", walking);
        // Exactly twelve "(Clone)" names appear in the third inspect of the monster.
        Assert.Equal(12, walking.Count("(Clone)"));
        Assert.Contains("FMOD start event:/SFX/Monsters/FOOTSTEP_FM", output);
        Assert.Contains("color=RGBA(0.000, 0.000, 0.000, 0.200)", output.After("inspect FootprintRight(Clone)"));
        // Health must be between 1 and 99 after 240 more frames: the player is hurt but alive.
        Assert.InRange(output.After("inspect Player").Number("health"), 1, 99);
    }

    [Fact]
    public void FootprintMonsterWalksOnWhenItsSightMeetsTheDoorHeldOpen()
    {
        // Interact is never released, so the door stays held open while the monster's sight line
        // is tested against it.
        string output = Host.Run(Play.NewGame + Play.Turn(180) + Play.Walk(40) + Play.Turn(180) + "frames 60; " + Play.Walk(120) +
            "axis Mouse Y 5; frames 1; axis Mouse Y 0; frames 20; axis Interact 1; frames 2; axis Mouse Y -0.3; frames 16; axis Mouse Y 0; frames 30; inspect House/Doors/HallDoor; inspect FootprintMonster");
        Assert.Contains("IsClosed=False", output.After("inspect House/Doors/HallDoor"));
        Assert.Contains("AllowMovement=True", output.After("inspect FootprintMonster"));
    }

    [Fact]
    public void FootprintMonsterBangsTheClosedDoorAheadUntilItIsLetGo()
    {
        // CheckDoor False is sent directly 190 frames after the player walks away, instead of
        // getting there through play.
        string output = Host.Run(Play.NewGame + Play.Turn(180) + Play.Walk(40) + "frames 190; send FootprintMonster CheckDoor False; frames 60; inspect FootprintMonster; send FootprintMonster RestoreMovement; frames 1; inspect FootprintMonster");
        // Banging the shut door plays the closing sound within 60 frames.
        Assert.Contains("FMOD start event:/SFX/Environment/DOOR_CLOSING_3", output.After("frames 60"));
        string stopped = output.After("inspect FootprintMonster");
        Assert.Contains("isStopped=True", stopped);
        // While banging, the monster stops and stops checking visibility. A single frame after
        // RestoreMovement, visibility checking is back on.
        Assert.Contains("checkVisibility=False", stopped);
        Assert.Contains("checkVisibility=True", output.After("inspect FootprintMonster", 2));
    }

    [Fact]
    public void OldLadyIsSpawnedIdleThenRingingAndFadesAwayNearThePlayer()
    {
        // The old lady is inspected at spawn, after the player turns round and walks 40 frames,
        // and after 100 crouched frames toward her.
        string output = Host.Run(Play.NewGame + "inspect CH_OldLady(Clone); " + Play.Turn(180) + Play.Walk(40) + "inspect CH_OldLady(Clone); axis Crouch 1; " + Play.Walk(100) + "inspect CH_OldLady(Clone)");
        Assert.Contains("bools={\"RingBell\": False}", output.After("inspect CH_OldLady(Clone)"));
        string ringing = output.After("inspect CH_OldLady(Clone)", 2);
        Assert.Contains("active True", ringing);
        Assert.Contains("bools={\"RingBell\": True}", ringing);
        Assert.Contains("FMOD start event:/SFX/Monsters/Ghost Lady/FADING_AWAY", output);
        // Once close, the fade sound starts and she ends up inactive.
        Assert.Contains("active False", output.After("inspect CH_OldLady(Clone)", 3));
    }
}
