/*
 * Checks world objects: room layouts and material swaps, tagged mesh and terrain collection with
 * the T tile spawn, screen and prop effects, and gizmos. These run through Host.Run scripts. The
 * last test calls DataHandler directly to write, read and list JSON save files in a temporary
 * folder. Messages sent with send name a member and its arguments, and each assert reads the text
 * printed after the matching inspect or send.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

public class WorldTests
{
    [Fact]
    public void RoomShowsOneLayoutAndRematerialsCeilingsWallsAndFloors()
    {
        // Switches the layout twice and fills the TWENTIES wall slot before switching materials to
        // TWENTIES, then to INBETWEENS. The key is inspected to show that props keep their own
        // material.
        string output = Host.Run(Play.NewGame + "send House/Room ChangeLayout INBETWEENS; inspect House/Room/Layout90s; inspect House/Room/LayoutInbetweens; send House/Room ChangeLayout HALLUCINATION_0; inspect House/Room/LayoutInbetweens; " +
            "send House/Room UpdateMaterialArray WallMaterials TWENTIES WallTwenties; send House/Room ChangeCurrentMaterial TWENTIES; inspect House/Structure/WallWest; inspect House/Structure/Floor; " +
            "send House/Room ChangeCurrentMaterial INBETWEENS; inspect House/Structure/WallNorthTop; inspect House/Structure/Floor; inspect House/Structure/Ceiling; inspect House/Props/Key");
        Assert.Contains("active False", output.After("inspect House/Room/Layout90s"));
        Assert.Contains("active True", output.After("inspect House/Room/LayoutInbetweens"));
        // An empty slot leaves the layout as it is.
        Assert.Contains("active True", output.After("inspect House/Room/LayoutInbetweens", 2));
        Assert.Contains("material=WallTwenties(", output.After("inspect House/Structure/WallWest"));
        // No floor material for that layout: the floor keeps its own.
        Assert.Contains("material=Planks(", output.After("inspect House/Structure/Floor"));
        Assert.Contains("material=WallInbetweens(", output.After("inspect House/Structure/WallNorthTop"));
        Assert.Contains("material=FloorInbetweens(", output.After("inspect House/Structure/Floor", 2));
        Assert.Contains("material=CeilingInbetweens(", output.After("inspect House/Structure/Ceiling"));
        Assert.Contains("material=Brass(", output.After("inspect House/Props/Key"));
    }

    [Fact]
    public void TaggedMeshesAndTerrainsAreCollectedAndTSpawnsATaggedTile()
    {
        // Collects sources before and after T spawns a tile, so the second list must include the
        // new tile.
        string output = Host.Run(Play.NewGame + "send House/Structure/Floor Collect sources; key T; frames 1; inspect FloorTile(Clone); send House/Structure/Floor Collect sources");
        Assert.Contains("sources = [Mesh FloorMesh TRS((0.00, -0.50, 0.00), (-0.00, 0.00, 0.00), (1.00, 1.00, 1.00)), Terrain GardenData TRS((0.00, -0.50, -40.00)", output.After("send House/Structure/Floor Collect sources"));
        Assert.Contains("position=(20.00, 0.00, -20.00)", output.After("inspect FloorTile(Clone)"));
        // The spawned tile is added to the floor's mesh list next to the original floor.
        Assert.Contains("m_Meshes=[Floor(MeshFilter), FloorTile(Clone)(MeshFilter)]", output.After("inspect FloorTile(Clone)"));
        Assert.Contains("Mesh FloorTileMesh TRS((20.00, 0.00, -20.00)", output.After("send House/Structure/Floor Collect sources", 2));
    }

    [Fact]
    public void EffectsOscillateBlitSpinKeepRotationAndFadeIn()
    {
        // The menu camera is inspected before the credits open. The credits are shown after 100
        // frames, then closed, and the game starts. The lamp and tornado are each inspected twice,
        // 30 frames apart.
        string output = Host.Run("inspect MenuCamera; click UIManager/Canvas/MainMenu/Buttons/Credits; frames 100; show; click UIManager/Canvas/Credits/Buttons/Back; " + Play.NewGame +
            "inspect House/Props/Lamp; inspect House/Props/BugTornado; frames 30; inspect House/Props/Lamp; inspect House/Props/BugTornado; inspect House/Props/BugTornado/Sign; send Player OnDrawGizmosSelected; send House/Triggers/Window OnDrawGizmosSelected");
        string menu = output.After("inspect MenuCamera");
        // The static distortion blits twice: from the frame into a temporary texture (pass 0),
        // then from that texture to the screen.
        Assert.Contains("screen=Screen 1920x1080 blit from Temporary with Hidden/StaticDistortion(Hidden/StaticDistortion: _ColorDrift=(1.00, ", menu);
        // The second pass combines the distorted temporary with the frame.
        Assert.Contains("_SourceTex=Frame, _VerticalJump=(1.00, 0.02, 0.00, 0.00)) pass 1", menu);
        Assert.Contains("textures=[Temporary 1920x1080 blit from Frame with Hidden/StaticDistortion", menu);
        Assert.Contains("_Distance=5, _HorizontalShake=10, _ScanLineJitter=(0.01, 1.00, 0.00, 0.00), _SourceTex=Frame", menu);
        // The temporary texture is released after the second pass.
        Assert.Contains("pass 0 released", menu);
        Assert.Contains("Text at (960.00, 840.00, 0.00): \"A game by the team\" alpha 0.010", output.After("show"));
        // Half a period of two seconds apart, the emission's sine and cosine parts add up to one.
        float Red(string printed) => float.Parse(printed.Split("emissive=RGBA(")[1].Split(',')[0]);
        // Each red value is centred on 0.5. If one reads 0.9, a is 0.4, so b squared must be 0.09
        // and the other red must read 0.8 or 0.2.
        float a = Red(output.After("inspect House/Props/Lamp")) - 0.5f, b = Red(output.After("inspect House/Props/Lamp", 2)) - 0.5f;
        // The precision 2 compares to two decimal places.
        Assert.Equal(0.25f, a * a + b * b, 2);
        Assert.Contains("_Emission=RGBA(", output.After("inspect House/Props/Lamp"));
        // Twice 45 degrees a second: 45 in half a second; the sign under it keeps its rotation.
        float Yaw(string printed) => float.Parse(printed.Split("localEuler=(")[1].Split(", ")[1]);
        float before = Yaw(output.After("inspect House/Props/BugTornado")), after = Yaw(output.After("inspect House/Props/BugTornado", 2));
        // Adding 360 before the modulo handles the wrap: before 340 and after 25 gives (25 − 340 +
        // 360) % 360 = 45.
        Assert.Equal(45f, (after - before + 360) % 360, 1);
        // The sign's local yaw cancels its parent's, so it reads 360 minus the parent's yaw and
        // its world rotation stays zero; a parent at 25 prints 335.00.
        Assert.Contains($"euler=(-0.00, 0.00, 0.00) localEuler=(-0.00, {360 - after:F2}, 0.00)", output.After("inspect House/Props/BugTornado/Sign"));
        // The Player and Window messages draw these selected-object gizmos.
        Assert.Contains("gizmo line (0.00, 1.60, 0.00) -> (0.00, 1.60, 3.00) RGBA(1.000, 0.000, 0.000, 1.000)", output);
        Assert.Contains("gizmo wire sphere (2.80, 3.60, -3.10) r=3.00", output);
    }

    [Fact]
    public async System.Threading.Tasks.Task SavesAreWrittenReadBackAndListed()
    {
        string dir = Path.Combine(Path.GetTempPath(), "saves-" + Path.GetRandomFileName());
        // The folder does not exist beforehand, so the write must create it.
        await DataHandler.WriteToJson(new SaveData { KeysInInventory = new List<int> { 7, 3 } }, dir, "slot1.json");
        // The file must hold compact JSON with only the list field.
        Assert.Equal("{\"KeysInInventory\":[7,3]}", File.ReadAllText(Path.Combine(dir, "slot1.json")));
        Assert.Equal(new List<int> { 7, 3 }, (await DataHandler.LoadObjectFromJson<SaveData>(Path.Combine(dir, "slot1.json"))).KeysInInventory);
        // A missing file still returns an object, and only its list is null.
        Assert.Null((await DataHandler.LoadObjectFromJson<SaveData>(Path.Combine(dir, "missing.json"))).KeysInInventory);
        // Listing returns names without the .json extension.
        Assert.Equal(new List<string> { "slot1" }, DataHandler.GetFileNamesFromLocation(dir, "*.json"));
        // Sets the folder's attributes to Normal so a read-only flag cannot make the recursive
        // delete fail.
        new DirectoryInfo(dir).Attributes = FileAttributes.Normal;
        Directory.Delete(dir, true);
    }
}
