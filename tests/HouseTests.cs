/*
 * Walks the player over the house's trigger objects and checks what each one changes: scene loads,
 * props switched on or off, a door unlocked, monsters toggled, ambience started, stopped or given
 * a parameter, and a window broken. One-time effects are proven to fire once by counting their
 * FMOD start lines across the whole output, even though the routes cross their triggers twice.
 */
using Xunit;

public class HouseTests
{
    [Fact]
    public void TriggerPadsChangeTheHouseAndTheirOneTimeEffectsFireOnce()
    {
        // South-west over the pads, then back over them.
        string output = Host.Run(Play.NewGame + Play.Turn(-135) + Play.Walk(120) + Play.Turn(180) + Play.Walk(100) +
            "show; inspect House/Props/Lights/Lamp1; inspect House/Props/Lights/Switch; inspect House/Props/Vase/Flowers; inspect House/Props/Painting; inspect House/Doors/LockedDoor; inspect CH_Outsider(Clone); inspect AudioManager(Singleton)");
        // Crossing the pads loads Attic after House, and the newline right after Attic shows that
        // Cellar is no longer loaded.
        Assert.Contains("scenes: Managers, House, Attic\n", output.After("show"));
        Assert.Contains("active False", output.After("inspect House/Props/Lights/Lamp1"));
        Assert.Contains("active True", output.After("inspect House/Props/Lights/Switch"));
        Assert.Contains("active False", output.After("inspect House/Props/Vase/Flowers"));
        Assert.Contains("active True", output.After("inspect House/Props/Painting"));
        // The same pads unlock the locked door and activate the outsider, already in its ROAM
        // state.
        Assert.Contains("IsLocked=False", output.After("inspect House/Doors/LockedDoor"));
        Assert.Contains("active True", output.After("inspect CH_Outsider(Clone)"));
        Assert.Contains("currentState=ROAM", output.After("inspect CH_Outsider(Clone)"));
        // The stopped ambience is released and no longer kept.
        Assert.Contains("FMOD stop event:/Ambience/SEARCHING_THE_HOUSE", output);
        Assert.DoesNotContain("\"SEARCHING_THE_HOUSE\":", output.After("inspect AudioManager(Singleton)"));
        Assert.Contains("\"HOUSE_CHANGED\": event:/Ambience/HOUSE_CHANGED playing", output.After("inspect AudioManager(Singleton)"));
        // The route crosses the pads twice, yet the change sound and the changed ambience must
        // each start exactly once.
        Assert.Equal(1, output.Count("FMOD start event:/SFX/Environment/HOUSE_CHANGE\n"));
        Assert.Equal(1, output.Count("FMOD start event:/Ambience/HOUSE_CHANGED"));
    }

    [Fact]
    public void ADisablePadWithoutALocationSendsTheOldLadyAwayEachTime()
    {
        // South-east over the disable pad, back over the old lady's pad beside the way, and over the disable pad again.
        string output = Host.Run(Play.NewGame + Play.Turn(135) + Play.Walk(25) + Play.Walk(15, "Vertical", -1) + "inspect CH_OldLady(Clone); " + Play.Walk(15) + "inspect CH_OldLady(Clone)");
        // The old lady is active after the walk back over her pad. The second pass over the
        // disable pad turns her off again, and no exception is thrown even though that pad has no
        // location.
        Assert.Contains("active True", output.After("inspect CH_OldLady(Clone)"));
        Assert.Contains("active False", output.After("inspect CH_OldLady(Clone)", 2));
        Assert.DoesNotContain("Exception", output);
    }

    [Fact]
    public void AudioZonesPlayOrSetAParameterOnceWhenThePlayerEnters()
    {
        // HouseAmbience fires during NewGame's last three frames and is switched off. The westward
        // walk then crosses AmbienceIntensity and a creak zone, and the return walk crosses them
        // again.
        string output = Host.Run(Play.NewGame + "inspect House/Triggers/HouseAmbience; " + Play.Turn(-90) + Play.Walk(40) + "inspect AudioManager(Singleton); inspect House/Triggers/AmbienceIntensity; " +
            Play.Turn(180) + Play.Walk(90) + "inspect AudioManager(Singleton)");
        Assert.Contains("FMOD start event:/Ambience/SEARCHING_THE_HOUSE", output.After("frames 3"));
        Assert.Contains("active False", output.After("inspect House/Triggers/HouseAmbience"));
        // Entering the intensity zone sets the Intensity parameter of the running ambience to 1.00
        // instead of starting a new event.
        Assert.Contains("SEARCHING_THE_HOUSE playing volume=1.00 timeline=0 at=(0.00, 0.00, 0.00) Intensity=1.00", output.After("inspect AudioManager(Singleton)"));
        Assert.Contains("active False", output.After("inspect House/Triggers/AmbienceIntensity"));
        // The creak starts only once over both crossings and is not kept among the audio manager's
        // instances.
        Assert.Equal(1, output.Count("FMOD start event:/SFX/Environment/FLOOR_CREAK"));
        Assert.DoesNotContain("FLOOR_CREAK\":", output.After("inspect AudioManager(Singleton)", 2));
    }

    [Fact]
    public void WalkingIntoTheWindowBreaksIt()
    {
        // Walks 50 frames south-east into the window and inspects after one idle frame, without
        // the 30 settle frames that Walk would add.
        string output = Host.Run(Play.NewGame + Play.Turn(135) + "axis Vertical 1; frames 50; axis Vertical 0; frames 1; " +
            "inspect House/Triggers/Window; inspect WindowBroken(Clone); inspect WindowBroken(Clone)/Shard2; inspect WindowBroken(Clone)/Bugs");
        string window = output.After("inspect House/Triggers/Window");
        Assert.Contains("triggering", output);
        // Breaking turns off the intact window's collider and renderer and activates the broken
        // window clone.
        Assert.Contains("BoxCollider: enabled=False", window);
        Assert.Contains("MeshRenderer: enabled=False", window);
        Assert.Contains("active True", output.After("inspect WindowBroken(Clone)"));
        // The blast point is 1.8 above and 0.3 behind the window: the upper right shard flies down, right and forward.
        string shard = output.After("inspect WindowBroken(Clone)/Shard2").Split("velocity=(")[1];
        // The pattern requires a positive x below 1, a negative y and a positive z below 1.
        Assert.Matches(@"^0\.\d\d, -\d+\.\d\d, 0\.\d\d\)", shard);
        Assert.Contains("isPlaying=False", output.After("inspect WindowBroken(Clone)/Bugs"));
    }
}
