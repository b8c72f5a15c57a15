// The game's scenes and prefabs, built in code as the editor's scene files would hold them.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Registers a builder under each scene name and puts the Outsider and OldLady prefabs in the
    /// "monsters" bundle. Cellar and Attic each hold one box-colliding object under their level's
    /// Props group.
    /// </summary>
    public static void Register()
    {
        Runtime.RegisterScene("Managers", Managers);
        Runtime.RegisterScene("Intro", () => Cutscene("Intro", "IntroFade"));
        Runtime.RegisterScene("Outro", () => Cutscene("Outro", "OutroFade"));
        Runtime.RegisterScene("House", House);
        Runtime.RegisterScene("Cellar", () => Box(Make("CellarCrate", Props("Cellar"), new Vector3(20, 0.5f, -20)), Vector3.one));
        Runtime.RegisterScene("Attic", () => Box(Make("AtticChest", Props("Attic"), new Vector3(20, 0.5f, 20)), Vector3.one));
        AssetBundle.Register("monsters", Runtime.Asset(Outsider), Runtime.Asset(OldLady));
    }

    /// <summary>
    /// Types are added when the object is made. Parenting keeps the local transform, and the
    /// position is applied as local afterwards. A null parent leaves the object at the root.
    /// </summary>
    static GameObject Make(string name, Transform parent, Vector3 position, params Type[] types)
    {
        var go = new GameObject(name, types);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        return go;
    }

    /// <summary>A level's root with its props group.</summary>
    static Transform Props(string level) => Make("Props", Make(level, null, Vector3.zero).transform, Vector3.zero).transform;

    /// <summary>
    /// The setter runs right after AddComponent, and the component is returned so calls can nest,
    /// as with the camera that gets StaticDistortion.
    /// </summary>
    static T Add<T>(GameObject go, Action<T> set = null) where T : Component
    {
        var c = go.AddComponent<T>();
        set?.Invoke(c);
        return c;
    }

    /// <summary>
    /// Size and center are in the object's local space. Trigger defaults to false, making a solid
    /// collider.
    /// </summary>
    static GameObject Box(GameObject go, Vector3 size, bool trigger = false, Vector3 center = default)
    {
        Add<BoxCollider>(go, b => { b.size = size; b.isTrigger = trigger; b.center = center; });
        return go;
    }

    /// <summary>
    /// Each call makes its own empty mesh and its own Standard material; only the material's name
    /// tells materials apart.
    /// </summary>
    static GameObject Visible(GameObject go, string material)
    {
        Add<MeshFilter>(go, f => f.mesh = new Mesh { name = go.name + "Mesh" });
        Add<MeshRenderer>(go, r => r.material = new Material(Shader.Find("Standard")) { name = material });
        return go;
    }

    // ---------------------------------------------------------------- Managers
    static void Managers()
    {
        Add<StaticDistortion>(Add<Camera>(Make("MenuCamera", null, new Vector3(0, 10, -40))).gameObject);
        // The canvas is built under UIManager, which is the path "UIManager/Canvas" that the
        // host's show command reads.
        var ui = Add<UIManager>(Make("UIManager", null, Vector3.zero), u => u.cursor = new Texture2D { name = "Cursor" });
        Canvas(ui.transform);
        // Attic is not in the new-game list; LayoutTrigger in the house loads it and unloads
        // Cellar.
        Add<GameManager>(Make("GameManager", null, Vector3.zero), g => g.ScenesToLoadAtNewGame = new List<string> { "Intro", "House", "Cellar" });
    }

    /// <summary>
    /// Makes a RectTransform object at a local position, sized through sizeDelta, 300 by 50 by
    /// default.
    /// </summary>
    static RectTransform Panel(string name, Transform parent, float x = 0, float y = 0, float width = 300, float height = 50)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        var rect = (RectTransform)go.transform;
        rect.sizeDelta = new Vector2(width, height);
        return rect;
    }

    static Text Label(Transform parent, string name, string text, float y = 0) => Add<Text>(Panel(name, parent, 0, y).gameObject, t => t.text = text);

    /// <summary>
    /// Buttons are stacked 70 units apart from y 100 down. Four names sit at 100, 30, -40 and -110.
    /// Each button holds a Text child named "Text" that shows its name.
    /// </summary>
    static RectTransform Buttons(Transform panel, params string[] names)
    {
        var list = Panel("Buttons", panel);
        for (int i = 0; i < names.Length; i++)
        {
            var button = Panel(names[i], list, 0, 100 - 70 * i);
            Add<Button>(button.gameObject);
            Label(button, "Text", names[i]);
        }
        return list;
    }

    static void Canvas(Transform ui)
    {
        // The canvas is 1920 by 1080, centred at (960, 540).
        var canvas = Panel("Canvas", ui, 960, 540, 1920, 1080);
        // Every menu fills the canvas and starts inactive, so the host's show command lists none
        // until the game opens one.
        RectTransform Menu(string name, params string[] buttons)
        {
            var panel = Panel(name, canvas, 0, 0, 1920, 1080);
            if (buttons.Length > 0) Buttons(panel, buttons);
            panel.gameObject.SetActive(false);
            return panel;
        }
        Menu("MainMenu", "Play", "Credits", "Options", "Exit");
        Menu("PauseMenu", "Resume", "Options", "QuitToMainMenu", "Exit");
        var options = Menu("Options", "Gameplay", "Subtitles", "Back");
        // The checkbox sits 120 units left of the Subtitles button. Its Checkmark starts off.
        var checkbox = Panel("Checkbox", options.Find("Buttons/Subtitles"), -120, 0, 30, 30);
        Panel("Checkmark", checkbox).gameObject.SetActive(false);
        var gameplay = Menu("GameplaySettings", "Back");
        // Difficulty sits above Back, at 170 against Back's 100, inside the same Buttons group.
        // Its Highlight starts off.
        var difficulty = Panel("Difficulty", gameplay.Find("Buttons"), 0, 170);
        Add<Button>(difficulty.gameObject);
        Panel("Highlight", difficulty).gameObject.SetActive(false);
        var credits = Menu("Credits", "Back");
        Label(credits, "Text", "A game by the team", 300);
        Add<UITextTransparencyEffect>(credits.gameObject);
        // ConfirmExit, HUD, DeathScreen and MouseoverArrow pass no button names or only two, and
        // Menu builds a Buttons group only when names are given.
        Label(Menu("ConfirmExit", "ConfirmYes", "ConfirmNo"), "Question", "Quit the game?", 200);
        var note = Menu("NoteView", "Rotate", "Close");
        // The note's Title and Body texts start empty.
        Label(Panel("Title", note, 0, 400), "Text", "");
        Label(Panel("Body", note, 0, 250), "Text", "");
        // The note's render object sits under NoteRender, 500 units left of centre.
        Visible(Panel("RenderObject", Panel("NoteRender", note, -500, 0)).gameObject, "None");
        Label(Menu("HUD"), "Crosshair", "+");
        Label(Menu("DeathScreen"), "Text", "You died", 200);
        Label(Menu("MouseoverArrow"), "Text", ">");
    }

    // ---------------------------------------------------------------- cutscenes and monsters
    static void Cutscene(string name, string clip)
    {
        // The Animator plays the clip on layer 0 from its start.
        var go = Make(name, null, Vector3.zero);
        Add<Animator>(go, a => a.Play(clip, 0, 0));
        Add<IntroOutro>(go);
    }

    static GameObject Outsider()
    {
        var go = Make("CH_Outsider", null, Vector3.zero);
        // With autoTraverseOffMeshLink off, the agent does not cross off-mesh links such as
        // HallLink by itself.
        Add<NavMeshAgent>(go, a => { a.speed = 2f; a.autoTraverseOffMeshLink = false; });
        Add<Animator>(go);
        // A capsule 2.8 high centred at 1.4 spans from the feet at 0 to 2.8.
        Add<CapsuleCollider>(go, c => { c.height = 2.8f; c.center = new Vector3(0, 1.4f, 0); });
        Add<Rigidbody>(go, r => r.isKinematic = true);
        // seeingDistance, damageDistance and doorOpeningForce are set through Set, so the field
        // may be private and declared on a base class.
        Add<Outsider>(go, o => { o.damageAmount = -1f; Set(o, "seeingDistance", 10f); Set(o, "damageDistance", 1.5f); Set(o, "doorOpeningForce", 5f); });
        return go;
    }

    static GameObject OldLady()
    {
        var go = Make("CH_OldLady", null, Vector3.zero);
        Add<Animator>(go);
        Add<OldLady>(go, o => o.FadingOutDistance = 3f);
        return go;
    }

    /// <summary>A [SerializeField] private field, as the inspector sets it.</summary>
    static void Set(object target, string field, object value)
    {
        // DeclaredOnly hides fields declared by base types, so each level is searched in turn and
        // the most derived declaration wins. An unknown name throws with the field's name.
        for (var t = target.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
            if (f != null) { f.SetValue(target, value); return; }
        }
        throw new ArgumentException(field);
    }

    // ---------------------------------------------------------------- the house
    /// <summary>A volume made to be walked into: on the built-in Ignore Raycast layer, so the view ray passes it.</summary>
    static GameObject WalkIn(GameObject go, Vector3 size)
    {
        Box(go, size, true).layer = LayerMask.NameToLayer("Ignore Raycast");
        return go;
    }

    /// <summary>
    /// Pads default to 0.8 by 0.15 by 0.8. At y 0.075 a pad spans 0 to 0.15, sitting on the floor's
    /// top face at 0.
    /// </summary>
    static GameObject Trigger(string name, Transform parent, Vector3 position, Action<InteractableObject> set, Vector3? size = null)
    {
        var go = WalkIn(Make(name, parent, position), size ?? new Vector3(0.8f, 0.15f, 0.8f));
        Add(go, set);
        return go;
    }

    static Door Door(string name, Transform parent, Vector3 position, float yaw, int id, bool locked)
    {
        // The root's trigger box is offset 0.6 along local x, so it spans 0 to 1.2 from the hinge
        // point before the yaw turns it.
        var root = Box(Make(name, parent, position), new Vector3(1.2f, 0.3f, 0.3f), true, new Vector3(0.6f, 0.25f, 0));
        root.transform.localRotation = Quaternion.Euler(0, yaw, 0);
        root.tag = "Door";
        var door = Add<Door>(root, d => { d.ObjectID = id; d.IsLocked = locked; });
        // Relative to the hinge, the panel spans 0 to 1.2 across and 0 to 2.1 up, so the hinge
        // lies on one edge. It shares the root's ID and the Door tag.
        var panel = Visible(Box(Make("Door", Make("Hinge", root.transform, Vector3.zero).transform, new Vector3(0.6f, 1.05f, 0)), new Vector3(1.2f, 2.1f, 0.1f)), "Wood");
        panel.tag = "Door";
        // A door reporting its hits: a non-kinematic body that only its hinge moves.
        Add<Rigidbody>(panel, r => r.useGravity = false);
        Add<PhysicsObject>(panel);
        Add<InteractableObject>(panel, i => { i.Type = INTERACTABLE_OBJECT_TYPE.DOOR; i.ObjectID = id; i.HighlightOnMouseOver = true; });
        return door;
    }

    static void Link(string name, Transform parent, Vector3 from, Vector3 to)
    {
        var a = Make(name + "A", parent, from);
        var b = Make(name + "B", parent, to);
        // Each end points to the other, making the link usable both ways. Both ends also carry a
        // MonsterRoomTrigger.
        Add<OffMeshLink>(a, l => { l.startTransform = a.transform; l.endTransform = b.transform; });
        Add<OffMeshLink>(b, l => { l.startTransform = b.transform; l.endTransform = a.transform; });
        Add<MonsterRoomTrigger>(a);
        Add<MonsterRoomTrigger>(b);
    }

    static void Wall(string name, Transform parent, Vector3 center, Vector3 size)
    {
        Visible(Box(Make(name, parent, center), size), "Plaster").tag = "Environment";
    }

    /// <summary>The house as a level scene holds it: its objects grouped under House, each at least two levels down.</summary>
    static void House()
    {
        var house = Make("House", null, Vector3.zero).transform;
        Transform Group(string name) => Make(name, house, Vector3.zero).transform;
        Transform structure = Group("Structure"), doors = Group("Doors"), rooms = Group("Rooms"), props = Group("Props"), triggers = Group("Triggers"), points = Group("Points");
        // A 60 by 1 by 60 floor centred at y -0.5 has its top at 0, where the pads and walls
        // stand.
        var floor = Visible(Box(Make("Floor", structure, new Vector3(0, -0.5f, 0)), new Vector3(60, 1, 60)), "Planks");
        Add<NavMeshSourceTag>(floor);
        Add<NavMeshSourceTag>(Add<Terrain>(Make("Garden", structure, new Vector3(0, -0.5f, -40)), t => t.terrainData = new TerrainData { name = "GardenData" }).gameObject);
        // The west wall spans x -6 to -5, so its inner face is at -5. The note at -4.98, 0.04
        // thick, spans -5.0 to -4.96 against it.
        Wall("WallWest", structure, new Vector3(-5.5f, 1.5f, 0), new Vector3(1, 3, 20));
        // The north halves span x -20 to -0.6 and 0.6 to 20, leaving a 1.2-wide doorway.
        // WallNorthTop fills 2.1 to 3.0 above it, matching the 2.1-high door panel.
        Wall("WallNorthLeft", structure, new Vector3(-10.3f, 1.5f, 10), new Vector3(19.4f, 3, 0.2f));
        Wall("WallNorthRight", structure, new Vector3(10.3f, 1.5f, 10), new Vector3(19.4f, 3, 0.2f));
        // The east halves span z -10 to -0.6 and 0.6 to 10, leaving the same 1.2 gap for the
        // locked door.
        Wall("WallEastLeft", structure, new Vector3(6, 1.5f, -5.3f), new Vector3(0.2f, 3, 9.4f));
        Wall("WallEastRight", structure, new Vector3(6, 1.5f, 5.3f), new Vector3(0.2f, 3, 9.4f));
        Wall("WallEastTop", structure, new Vector3(6, 2.55f, 0), new Vector3(0.2f, 0.9f, 1.2f));
        Wall("WallNorthTop", structure, new Vector3(0, 2.55f, 10), new Vector3(1.2f, 0.9f, 0.2f));
        // The ceiling block spans x -1.5 to 1.5, y 1.45 to 1.9 and z -7 to -3.
        Visible(Box(Make("Ceiling", structure, new Vector3(0, 1.675f, -5)), new Vector3(3, 0.45f, 4)), "Plaster");

        // The player: capsule on the floor, camera at eye height, flashlight in hand.
        var player = Make("Player", null, new Vector3(0, 1, 0));
        player.tag = "Player";
        player.layer = LayerMask.NameToLayer("Player");
        Add<CapsuleCollider>(player, c => c.radius = 0.4f);
        Add<Rigidbody>(player, r => r.isKinematic = true);
        Add<Player>(player);
        var camera = Make("Camera", player.transform, new Vector3(0, 0.5f, 0), typeof(Camera));
        Add<PlayerDamageEffect>(camera, e => { e.PDShader = Shader.Find("Hidden/PlayerDamage"); e.Magnitude = 0.3f; e.DamageTint = Color.red; });
        Make("Flashlight", camera.transform, new Vector3(0.3f, -0.2f, 0.2f), typeof(Light));

        // West: the note on the wall; east: the key, the locked door and the closet with the ending.
        var respawn = Make("RespawnPoint", points, Vector3.zero);
        Add<InteractableObject>(Visible(Box(Make("Note", props, new Vector3(-4.98f, 1.5f, 0)), new Vector3(0.04f, 0.4f, 0.3f)), "Paper"), i =>
        {
            i.Type = INTERACTABLE_OBJECT_TYPE.NOTE; i.ObjectID = 1; i.HighlightOnMouseOver = true; i.IsCheckpoint = true; i.PlayerRespawnPoint = respawn.transform;
        });
        // The key's ObjectID of 7 is the same ID given to LockedDoor below.
        Add<InteractableObject>(Visible(Box(Make("Key", props, new Vector3(3, 1.5f, 0)), new Vector3(0.3f, 0.3f, 0.3f)), "Brass"), i =>
        {
            i.Type = INTERACTABLE_OBJECT_TYPE.KEY; i.ObjectID = 7; i.HighlightOnMouseOver = true;
        });
        // A yaw of -90 turns the door's local x onto world +z, so from z -0.6 it spans -0.6 to 0.6
        // across the east gap.
        var lockedDoor = Door("LockedDoor", doors, new Vector3(6, 0, -0.6f), -90, 7, true);
        // At x 8 the ending pad lies beyond the east wall at x 6, past the locked door.
        Trigger("Ending", triggers, new Vector3(8, 0.075f, 0), i => { i.CanChangeLayout = true; i.RoomsToBeLoaded = new List<string> { "Outro" }; i.RoomsToBeUnloaded = new List<string> { "House", "Cellar", "Attic" }; }, new Vector3(0.4f, 0.15f, 2));

        // North: the hall door with its off-mesh link, the hall beyond.
        Door("HallDoor", doors, new Vector3(-0.6f, 0, 10), 0, 3, false);
        // The link's ends at z 9 and 11 sit either side of the north wall at z 10.
        Link("HallLink", rooms, new Vector3(0, 0, 9), new Vector3(0, 0, 11));
        // A cupboard beside the hall door on the hub's side, where the door swung south runs into it.
        Visible(Box(Make("Cupboard", props, new Vector3(-1, 1, 8.6f)), new Vector3(1, 2, 0.6f)), "Wood").tag = "Environment";
        // Waypoints are found by their Waypoint tag.
        foreach (var (name, position) in new[] { ("Waypoint0", new Vector3(0, 0, 14)), ("Waypoint1", new Vector3(0, 0, 5)), ("Waypoint2", new Vector3(4, 0, 20)) })
            Make(name, points, position).tag = "Waypoint";
        // The box spans x -10 to 10, z -9.9 to 9.9 and y 2.6 to 3.2, stopping short of the north
        // wall. Its door IDs are the hall door's 3 and the locked door's 7.
        Add<MonsterRoomTrigger>(Box(Make("HubRoom", rooms, new Vector3(0, 2.9f, 0)), new Vector3(20, 0.6f, 19.8f), true), r => r.DoorIdsForThisRoom = new List<int> { 3, 7 });
        // The hall is the death room three times over: each death swaps in its next room trigger.
        var hallRooms = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            // deathRoom is declared inside the loop, so each setter captures its own value of 1, 2
            // or 3.
            int deathRoom = i + 1;
            hallRooms[i] = Make("HallRoom" + deathRoom, rooms, new Vector3(0, 2.9f, 20));
            Add<MonsterRoomTrigger>(Box(hallRooms[i], new Vector3(20, 0.6f, 19.8f), true), r => { r.DoorIdsForThisRoom = new List<int> { 3 }; r.MonsterDeathRoom = deathRoom; });
            // Only HallRoom1 starts active. The three boxes share the same volume, z 10.1 to 29.9.
            hallRooms[i].SetActive(i == 0);
        }
        var blood = Make("HallBlood", props, new Vector3(2, 0.01f, 16));
        var candles = Make("HallCandles", props, new Vector3(-2, 0.01f, 16));
        blood.SetActive(false);
        candles.SetActive(false);
        // These pads sit at y 5, far above any floor the player walks, so they act through their
        // custom events.
        Trigger("HallProps1", triggers, new Vector3(10, 5, 20), i => { i.ListenCustomEvent = true; i.CustomEvent = EVENT.TOGGLE_DEATH_ROOM_I_OBJECTS; i.ToggleGameObjectActivity = true; i.GameObjectsToBeToggled = new List<GameObject> { blood, hallRooms[0], hallRooms[1] }; });
        Trigger("HallProps2", triggers, new Vector3(10, 5, 20), i => { i.ListenCustomEvent = true; i.CustomEvent = EVENT.TOGGLE_DEATH_ROOM_II_OBJECTS; i.ToggleGameObjectActivity = true; i.GameObjectsToBeToggled = new List<GameObject> { hallRooms[1], hallRooms[2] }; });
        Trigger("HallProps3", triggers, new Vector3(10, 5, 20), i => { i.ListenCustomEvent = true; i.CustomEvent = EVENT.TOGGLE_DEATH_ROOM_III_OBJECTS; i.ToggleGameObjectActivity = true; i.GameObjectsToBeToggled = new List<GameObject> { candles }; });
        var outsiderSpawn = Make("OutsiderSpawn", points, new Vector3(0, 0, 20));
        var soldier = Make("Soldier", null, new Vector3(0, 0, 40));
        // A yaw of 180 turns the soldier from +z to -z, facing back toward the house from z 40.
        soldier.transform.localRotation = Quaternion.Euler(0, 180, 0);
        Add<NavMeshAgent>(soldier, a => a.speed = 1f);
        Add<Animator>(soldier);
        Add<CapsuleCollider>(soldier, c => { c.height = 1.8f; c.center = new Vector3(0, 0.9f, 0); });
        var barrel = Make("Barrel", Make("Gun", soldier.transform, new Vector3(0.2f, 0.9f, 0.3f)).transform, Vector3.zero);
        Make("Muzzle", barrel.transform, new Vector3(0, 0, 0.5f));
        // The flash light starts disabled, half a unit ahead of the barrel, in the same place as
        // the muzzle.
        Add<Light>(Make("MuzzleFlash", barrel.transform, new Vector3(0, 0, 0.5f)), l => l.enabled = false);
        // A damageAmount of 0 and a 6-unit seeingDistance against the Outsider's 10.
        Add<Soldier>(soldier, s => { s.damageAmount = 0; Set(s, "seeingDistance", 6f); });

        // The footprint monster waits in the hall, switched off.
        var footprints = Make("FootprintMonster", null, new Vector3(0, 0.2f, 16));
        // With the body at y 0.2, the feet at -0.19 come to 0.01, just above the floor like the
        // hall blood.
        Make("RightFoot", footprints.transform, new Vector3(0.15f, -0.19f, 0));
        Make("LeftFoot", footprints.transform, new Vector3(-0.15f, -0.19f, 0));
        Visible(footprints, "Shadow");
        Add<NavMeshAgent>(footprints, a => a.speed = 1f);
        Add<FootprintMonster>(footprints, f =>
        {
            f.damageAmount = -0.5f; Set(f, "doorOpeningForce", 5f); f.EventPath = "event:/SFX/Monsters/FOOTSTEP_FM";
            // Each foot gets its own prefab, built by Footprint as an object holding a
            // SpriteRenderer.
            f.RightFootprint = Runtime.Asset(() => Footprint("FootprintRight"));
            f.LeftFootprint = Runtime.Asset(() => Footprint("FootprintLeft"));
        });
        // Starts inactive; FootprintTrigger lists it among the objects it toggles.
        footprints.SetActive(false);

        // Trigger objects, pads on the floor that the player steps on: south-west for the house's changes.
        var lights = Make("Lights", props, new Vector3(0, 2.9f, 0));
        Add<LightSwitcher>(lights);
        Make("Lamp1", lights.transform, new Vector3(-2, 0, 0), typeof(Light));
        Make("Lamp2", lights.transform, new Vector3(2, 0, 0), typeof(Light));
        Make("Switch", lights.transform, Vector3.zero);
        var vase = Make("Vase", props, new Vector3(-3, 0.5f, 3));
        Make("Flowers", vase.transform, new Vector3(0, 0.5f, 0));
        // The painting starts off while the vase is on, and ToggleTrigger lists both.
        var painting = Make("Painting", props, new Vector3(-3, 2, 3));
        painting.SetActive(false);
        // The pads step 0.7 diagonally from (-1.2, -1.2) to (-4.7, -4.7). Being 0.8 wide,
        // neighbours overlap by 0.1: -1.6 to -0.8 and -2.3 to -1.5 share -1.6 to -1.5.
        Trigger("LightsTrigger", triggers, new Vector3(-1.2f, 0.075f, -1.2f), i => i.WillToggleLights = true);
        Trigger("ToggleTrigger", triggers, new Vector3(-1.9f, 0.075f, -1.9f), i => { i.ToggleGameObjectActivity = true; i.GameObjectsToBeToggled = new List<GameObject> { vase, painting }; });
        Trigger("LockTrigger", triggers, new Vector3(-2.6f, 0.075f, -2.6f), i => { i.CanToggleDoorLock = true; i.DoorsToBeToggled = new List<Door> { lockedDoor }; });
        Trigger("LayoutTrigger", triggers, new Vector3(-3.3f, 0.075f, -3.3f), i => { i.CanChangeLayout = true; i.RoomsToBeLoaded = new List<string> { "Attic" }; i.RoomsToBeUnloaded = new List<string> { "Cellar" }; });
        Trigger("MonsterTrigger", triggers, new Vector3(-4.0f, 0.075f, -4.0f), i => { i.DoMonsterAction = true; i.MonsterAction = MONSTER_ACTION.SPAWN; i.Monsters = MONSTERS.OUTSIDER; i.MonsterLocation = outsiderSpawn; i.MonsterRotation = new Vector3(0, 180, 0); });
        Trigger("AmbienceTrigger", triggers, new Vector3(-4.7f, 0.075f, -4.7f), i => { i.CanPlayAudioEvent = true; i.StopOtherAmbienceTracks = true; i.EventPath = "event:/Ambience/HOUSE_CHANGED"; });
        // South: the old lady rings ahead; south-east: the monsters are moved and sent away.
        var oldLadySpawn = Make("OldLadySpawn", points, new Vector3(0, 0, -8));
        Trigger("OldLadyTrigger", triggers, new Vector3(0, 0.075f, -1.2f), i => { i.DoMonsterAction = true; i.MonsterAction = MONSTER_ACTION.SPAWN; i.Monsters = MONSTERS.OLD_LADY; i.MonsterLocation = oldLadySpawn; });
        var farAway = Make("FarAway", points, new Vector3(0, 0, 25));
        // FarAway at z 25 lies inside the hall rooms' volume.
        Trigger("MoveTrigger", triggers, new Vector3(1.2f, 0.075f, -1.2f), i => { i.DoMonsterAction = true; i.MonsterAction = MONSTER_ACTION.MOVE; i.Monsters = MONSTERS.OUTSIDER; i.MonsterLocation = farAway; });
        Trigger("DisableTrigger", triggers, new Vector3(1.9f, 0.075f, -1.9f), i => { i.DoMonsterAction = true; i.MonsterAction = MONSTER_ACTION.DISABLE; i.Monsters = MONSTERS.OLD_LADY; });
        // South: the footprint monster is let loose in the hall; north, off the way to the hall door: the outsider comes.
        Trigger("HallTrigger", triggers, new Vector3(-1.5f, 0.075f, 6), i => { i.DoMonsterAction = true; i.MonsterAction = MONSTER_ACTION.SPAWN; i.Monsters = MONSTERS.OUTSIDER; i.MonsterLocation = outsiderSpawn; i.MonsterRotation = new Vector3(0, 180, 0); });
        Trigger("FootprintTrigger", triggers, new Vector3(0, 0.075f, -2), i => { i.ToggleGameObjectActivity = true; i.GameObjectsToBeToggled = new List<GameObject> { footprints }; });

        // Audio zones: the house's ambience where the player starts, a one-shot creak east, its intensity west.
        Add<AudioEventTrigger>(WalkIn(Make("HouseAmbience", triggers, new Vector3(0, 0.075f, 0)), new Vector3(1.2f, 0.15f, 1.2f)), a => a.audioEventToPlay = "event:/Ambience/SEARCHING_THE_HOUSE");
        Add<AudioEventTrigger>(WalkIn(Make("Creak", triggers, new Vector3(1.6f, 0.075f, 0)), new Vector3(0.4f, 0.15f, 2)), a => { a.audioEventToPlay = "event:/SFX/Environment/FLOOR_CREAK"; a.IsOneShot = true; });
        // At x -2.2 and 0.4 wide, the zone spans x -2.4 to -2.0 and z -1 to 1.
        Add<AudioEventTrigger>(WalkIn(Make("AmbienceIntensity", triggers, new Vector3(-2.2f, 0.075f, 0)), new Vector3(0.4f, 0.15f, 2)), a =>
        {
            a.setAudioParameter = true; a.parameterEventName = "SEARCHING_THE_HOUSE"; a.audioParameter = "Intensity"; a.audioParameterValue = 1;
        });

        // The window south-east, with its broken copy.
        var broken = Runtime.Asset(BrokenWindow);
        // One broken prefab serves both sizes. The window's walk-in box spans y 1.3 to 2.3.
        Add<BreakableWindow>(Visible(WalkIn(Make("Window", triggers, new Vector3(2.8f, 1.8f, -2.8f)), new Vector3(0.8f, 1, 0.8f)), "Glass"), w => { w.BrokenMedium = broken; w.BrokenLarge = broken; });

        // The room's layouts and materials, the nav-mesh updater, the effects.
        var room = Make("Room", house, Vector3.zero);
        var layouts = new GameObject[4];
        // A layout's index matches its materials: 0 is the 90s set and 1 the Inbetweens set. Only
        // Layout90s starts active.
        foreach (var (i, name) in new[] { (0, "Layout90s"), (1, "LayoutInbetweens"), (2, "LayoutTwenties") })
        {
            layouts[i] = Make(name, room.transform, Vector3.zero);
            layouts[i].SetActive(i == 0);
        }
        Material[] Materials(string kind) => new[] { new Material(Shader.Find("Standard")) { name = kind + "90s" }, new Material(Shader.Find("Standard")) { name = kind + "Inbetweens" }, null, null };
        Add<Room>(room, r => { r.Layouts = layouts; r.CeilingMaterials = Materials("Ceiling"); r.WallMaterials = Materials("Wall"); r.FloorMaterials = Materials("Floor"); });
        // The floor tile prefab is a 2 by 0.1 by 2 box with the Planks material.
        Add<NavMeshUpdater>(Make("NavMeshUpdater", house, new Vector3(0, 0, -20)), u => u.floorTile = Runtime.Asset(() => Visible(Box(Make("FloorTile", null, Vector3.zero), new Vector3(2, 0.1f, 2)), "Planks")));
        Add<EmissiveOscillator>(Visible(Make("Lamp", props, new Vector3(3, 2.8f, 3)), "LampGlow"));
        var tornado = Make("BugTornado", props, new Vector3(-3, 1, 6));
        // The tornado turns 45 per unit of time about its y axis, and the sign above it carries
        // IgnoreParentRotation.
        Add<RotateBugTornado>(tornado, r => { r.rotateAxis = RotateBugTornado.axisList.y; r.rotateSpeed = 45; });
        Add<IgnoreParentRotation>(Make("Sign", tornado.transform, new Vector3(0, 1, 0)));
    }

    static GameObject Footprint(string name)
    {
        var go = Make(name, null, Vector3.zero);
        Add<SpriteRenderer>(go);
        return go;
    }

    static GameObject BrokenWindow()
    {
        var go = Make("WindowBroken", null, Vector3.zero);
        // Three shards sit 0.3 off centre, each with a box and a Rigidbody left at its defaults.
        foreach (var (name, offset) in new[] { ("Shard1", new Vector3(-0.3f, 0.3f, 0)), ("Shard2", new Vector3(0.3f, 0.3f, 0)), ("Shard3", new Vector3(0, -0.3f, 0)) })
        {
            var shard = Box(Make(name, go.transform, offset), new Vector3(0.2f, 0.2f, 0.02f));
            Add<Rigidbody>(shard);
        }
        Add<ParticleSystem>(Make("Bugs", go.transform, Vector3.zero));
        return go;
    }
}
