// Does Unity's part for the game: the two scenes, their prefabs and their art are not in the repo, so this
// builds them in code from plain placeholder parts on the engine stand-in. Scene 0 is the menu, which holds
// the GameManager; scene 1 is the school, which holds the SceneData.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

/// <summary>
/// Builds both scenes in code. Register maps scene index 0 to BuildMenu and 1 to BuildSchool.
/// BuildMenu creates the shared prefabs on its first run after Register and hands them to the
/// GameManager.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// BuildMenu copies this into the GameManager, so it must be set before scene 0 loads.
    /// </summary>
    public static bool touchDisplay;
    /// <summary>
    /// Null until BuildPrefabs runs; Register sets it back to null, so the next menu build makes
    /// fresh prefabs.
    /// </summary>
    static Transform prefabs;
    /// <summary>
    /// The student first, then the four predators, in the order they are handed to
    /// GameManager.people.
    /// </summary>
    static GameObject[] people;
    static GameObject apple;
    static GameObject crumbledPaper;

    /// <summary>
    /// Each person's placeholder mesh gets one blend-shape frame for every name here (31 in all),
    /// so a lookup by any of these names finds a shape.
    /// </summary>
    static readonly string[] BlendShapes = { "Eyes_Closed", "Talk", "Amused", "Pleased", "Unpleased", "Mouth_Open", "Burp", "Mouth_Full",
        "Tongue_Out", "Tongue_Up", "Bulge", "Bulge_Lower", "Full", "Imprint", "Struggle_Up", "Struggle_Down", "Struggle_Right", "Struggle_Left",
        "Struggle_Back", "Bump_Up", "Bump_Down", "Bump_Right", "Bump_Left", "Imprints_Digestion", "Imprints_Digestion+", "Full_Lower",
        "Good_Fat", "Fat", "Other_Squeezed", "Thighs_Squeezed", "F" };

    // Floors as SceneData.RoomLockedSetup keeps them; the rooms stand along one hallway, two to each slot.
    static readonly (Item.ItemIndex room, int floor)[] Rooms =
    {
        (Item.ItemIndex.Classroom1, 0), (Item.ItemIndex.Classroom2, 0), (Item.ItemIndex.Classroom3, 0), (Item.ItemIndex.Classroom4, 0),
        (Item.ItemIndex.Classroom5, 0), (Item.ItemIndex.SecurityRoom, 0), (Item.ItemIndex.StorageRoom, 0), (Item.ItemIndex.TheatreRoom, 0),
        (Item.ItemIndex.Restroom1, 0), (Item.ItemIndex.Classroom6, 2), (Item.ItemIndex.Classroom7, 2), (Item.ItemIndex.Classroom8, 2),
        (Item.ItemIndex.PrincipleOffice, 2), (Item.ItemIndex.NurseOffice, 2), (Item.ItemIndex.Library, 2), (Item.ItemIndex.Restroom2, 2),
        (Item.ItemIndex.Kitchen, -1), (Item.ItemIndex.PowerRoom, -1), (Item.ItemIndex.JanitorRoom, -1), (Item.ItemIndex.RestroomB, -1)
    };

    /// <summary>
    /// Each room takes 8 m along the hallway, and the hallway spans z from -3 to 3.
    /// </summary>
    const float RoomWidth = 8;
    const float HallHalfWidth = 3;
    /// <summary>
    /// With 20 rooms this is 20 / 2 * 8 = 80 m. The integer division means an odd room count would
    /// leave the last room beyond this length.
    /// </summary>
    static float HallLength => Rooms.Length / 2 * RoomWidth;

    public static void Register()
    {
        Engine.scenes[0] = BuildMenu;
        Engine.scenes[1] = BuildSchool;
        // Clearing this forces the prefabs to be rebuilt on the next menu load.
        prefabs = null;
    }

    static GameObject Make(string name, Transform parent, Vector3 localPosition, int layer = 0)
    {
        GameObject gameObject = new GameObject(name) { layer = layer };
        // Setting the parent without keeping the world position makes the next line's position
        // relative to the parent. A null parent puts the object at the scene root.
        gameObject.transform.SetParent(parent, false);
        gameObject.transform.localPosition = localPosition;
        return gameObject;
    }

    /// <summary>
    /// 4410 samples at 44100 Hz make a 0.1 s silent clip.
    /// </summary>
    static AudioClip Blank() => AudioClip.Create("Blank", 4410, 1, 44100, false);
    /// <summary>
    /// The int array only supplies the count; each element gets its own clip.
    /// </summary>
    static AudioClip[] Blanks(int count) => System.Array.ConvertAll(new int[count], _ => Blank());
    static Sprite[] Sprites(int count) => System.Array.ConvertAll(new int[count], _ => new Sprite());

    static void Box(string name, Transform parent, Vector3 center, Vector3 size)
    {
        GameObject wall = Make(name, parent, center);
        // The size is the collider's full extent, centred on the object's position.
        wall.AddComponent<BoxCollider>().size = size;
        wall.AddComponent<MeshRenderer>();
    }

    // Prefabs live, as assets do, outside every scene: under an inactive holder that no scene load destroys.
    static void BuildPrefabs()
    {
        // The holder is inactive, so the objects below it stay inactive until they are copied out.
        GameObject holder = new GameObject("Prefabs");
        holder.SetActive(false);
        Object.DontDestroyOnLoad(holder);
        prefabs = holder.transform;
        people = new[]
        {
            MakePerson("Student", Person.PersonName.Person, false),
            MakePerson("Bella", Person.PersonName.Bella, true),
            MakePerson("Tulpy", Person.PersonName.Tulpy, true),
            MakePerson("Satie", Person.PersonName.Satie, true),
            MakePerson("Ligeska", Person.PersonName.Ligeska, true)
        };
        // Food has capacity 8 and no room index. The Item's name is set to the same text as the
        // object's name.
        apple = MakeItem("Apple", Item.ItemType.Food, Item.ItemIndex.Null, prefabs, Vector3.zero, 8).gameObject;
        apple.GetComponent<Item>().name = "Apple";
        crumbledPaper = MakeItem("Crumbled Paper", Item.ItemType.Paper, Item.ItemIndex.Null, prefabs, Vector3.zero, 1).gameObject;
        crumbledPaper.GetComponent<Item>().name = "Crumbled Paper";
    }

    static Mesh PlaceholderMesh(params string[] names)
    {
        Mesh mesh = new Mesh();
        foreach (string name in names)
        {
            // Each frame has weight 100 and no vertex deltas, so shapes can be found by name but
            // move nothing.
            mesh.AddBlendShapeFrame(name, 100, null, null, null);
        }
        return mesh;
    }

    static Item MakeItem(string name, Item.ItemType type, Item.ItemIndex index, Transform parent, Vector3 position, int capacity)
    {
        // Layer 7, tag "Item". Food gets a small sphere and a skinned mesh with an "Eaten" shape;
        // every other type gets a box and a plain renderer.
        GameObject gameObject = Make(name, parent, position, 7);
        gameObject.tag = "Item";
        if (type == Item.ItemType.Food)
        {
            gameObject.AddComponent<SphereCollider>().radius = 0.08f;
            gameObject.AddComponent<SkinnedMeshRenderer>().sharedMesh = PlaceholderMesh("Eaten");
        }
        else
        {
            gameObject.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.1f, 0.3f);
            gameObject.AddComponent<MeshRenderer>();
        }
        Rigidbody body = gameObject.AddComponent<Rigidbody>();
        body.mass = 0.2f;
        gameObject.AddComponent<AudioSource>();
        Item item = gameObject.AddComponent<Item>();
        item.itemtype = type;
        item.itemIndex = index;
        item.capacity = capacity;
        // Food gets four sprites, other types one.
        item.image = Sprites(type == Item.ItemType.Food ? 4 : 1);
        item.audio.impacts = Blanks(1);
        gameObject.AddComponent<ItemSounds>();
        return item;
    }

    static GameObject MakePerson(string name, Person.PersonName personName, bool predator)
    {
        // People use layer 6. The 1.8 m capsule is centred at 0.9 m, so its bottom sits at the
        // root, at floor level.
        GameObject root = Make(name, prefabs, Vector3.zero, 6);
        CapsuleCollider capsule = root.AddComponent<CapsuleCollider>();
        capsule.radius = 0.3f;
        capsule.height = 1.8f;
        capsule.center = new Vector3(0, 0.9f, 0);
        root.AddComponent<Rigidbody>().mass = 60;
        Animator animator = root.AddComponent<Animator>();
        // Each clip fires one event at half its length: Walk calls NewEventMove(0) at 0.3 s, Run
        // calls NewEventMove(1) at 0.2 s, Crouch calls NewEventMove(-1) at 0.4 s, and Regurgitate
        // calls NewEventNext(-2) at 1 s.
        animator.clips = new[]
        {
            Clip("Walk", 0.6f, "NewEventMove", 0),
            Clip("Run", 0.4f, "NewEventMove", 1),
            Clip("Crouch", 0.8f, "NewEventMove", -1),
            Clip("Regurgitate", 2, "NewEventNext", -2)
        };
        root.AddComponent<AudioSource>();
        root.AddComponent<NavMeshAgent>();
        root.AddComponent<NavMeshObstacle>();
        Person person = root.AddComponent<Person>();
        person.personName = personName;
        person.predator = predator;
        Person.Body body = person.body;

        Mesh mesh = PlaceholderMesh(BlendShapes);
        Make("Model", root.transform, Vector3.zero).AddComponent<SkinnedMeshRenderer>().sharedMesh = mesh;
        // The neck sits at 1.45 m and the head 0.15 m above it. The view point is 0.05 m higher
        // and 0.1 m forward, at about 1.65 m.
        GameObject neck = Make("Neck", root.transform, new Vector3(0, 1.45f, 0));
        GameObject head = Make("Head", neck.transform, new Vector3(0, 0.15f, 0));
        head.AddComponent<AudioSource>();
        body.headTransform = head.transform;
        body.view = Make("View", head.transform, new Vector3(0, 0.05f, 0.1f)).transform;
        // Index 0 is the right hand and index 1 the left, both 1 m up and 0.3 m forward.
        body.handTransform = new[] { Make("Hand.R", root.transform, new Vector3(0.35f, 1, 0.3f)).transform, Make("Hand.L", root.transform, new Vector3(-0.35f, 1, 0.3f)).transform };
        // The student gets one uniform and each named character two. All of them share the body's
        // mesh, so they carry every blend shape too.
        int uniforms = personName == Person.PersonName.Person ? 1 : 2;
        body.uniform = new Transform[uniforms];
        for (int i = 0; i < uniforms; i++)
        {
            GameObject uniform = Make("Uniform" + i, root.transform, Vector3.zero);
            uniform.AddComponent<SkinnedMeshRenderer>().sharedMesh = mesh;
            body.uniform[i] = uniform.transform;
        }
        // The skeleton starts inactive, so its bone item is absent until something activates it.
        GameObject skeleton = Make("Skeleton", root.transform, new Vector3(0, 0.1f, 0));
        skeleton.tag = "Bone";
        skeleton.SetActive(false);
        // The bone has no Rigidbody of its own: its collider joins its person's, so remains lie on the floor.
        GameObject bone = Make("Bone", skeleton.transform, Vector3.zero, 7);
        bone.tag = "Item";
        bone.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.2f, 0.5f);
        bone.AddComponent<MeshRenderer>();
        bone.AddComponent<AudioSource>();
        body.bone = bone.AddComponent<Item>();
        body.bone.itemtype = Item.ItemType.Bone;
        body.bone.interactable = false;
        body.bone.audio.impacts = Blanks(1);
        // Only predators get a belly. It is on layer 8, holds capacity 120 and has a 3x belly
        // capacity multiplier, and its sphere collider is nearly zero in size.
        if (predator)
        {
            GameObject belly = Make("Belly", root.transform, new Vector3(0, 1, 0.25f), 8);
            belly.AddComponent<AudioSource>();
            belly.AddComponent<SphereCollider>().radius = 0.0001f;
            belly.AddComponent<MagicaCloth2.MagicaCloth>();
            Make("DigestEffect", belly.transform, Vector3.zero).AddComponent<ParticleSystem>();
            body.belly.transform = belly.transform;
            body.belly.capacity = 120;
            body.predatorData.capacityBellyMultiplier = 3;
        }
        if (personName == Person.PersonName.Ligeska)
        {
            PersonAnimationExtras extras = root.AddComponent<PersonAnimationExtras>();
            // Two ear objects on the head, animated with a 20 degree swing about z.
            extras.animateObject = new[] { Make("Ear.R", head.transform, new Vector3(0.1f, 0.1f, 0)), Make("Ear.L", head.transform, new Vector3(-0.1f, 0.1f, 0)) };
            extras.rotationAngles = new Vector3(0, 0, 20);
            person.effectTimerSet = 8;
        }
        // Every public field of Person.Audios receives a new one-clip array, so each of those
        // fields must accept an AudioClip[], or SetValue throws.
        foreach (System.Reflection.FieldInfo field in typeof(Person.Audios).GetFields())
        {
            field.SetValue(person.audios, Blanks(1));
        }
        return root;
    }

    static AnimationClip Clip(string name, float length, string functionName, int value)
    {
        return new AnimationClip
        {
            name = name,
            length = length,
            events = new[] { new AnimationEvent { functionName = functionName, intParameter = value, time = length * 0.5f } }
        };
    }

    static T UI<T>(string name, Transform parent) where T : Component => Make(name, parent, Vector3.zero).AddComponent<T>();

    /// <summary>
    /// Fillers are empty children named after the panel: Panel("Paused", canvas, 3) adds "Paused 0"
    /// to "Paused 2".
    /// </summary>
    static Transform Panel(string name, Transform parent, int fillers = 0)
    {
        Transform panel = Make(name, parent, Vector3.zero).transform;
        for (int i = 0; i < fillers; i++)
        {
            Make(name + " " + i, panel, Vector3.zero);
        }
        return panel;
    }

    static void BuildMenu()
    {
        // Only the first menu load after Register builds the prefabs; later loads reuse them from
        // the holder that survives scene loads.
        if (prefabs == null)
        {
            BuildPrefabs();
        }
        GameObject root = new GameObject("GameManager");
        root.AddComponent<AudioSource>();
        Transform canvas = UI<Canvas>("Canvas", root.transform).transform;

        Image game = UI<Image>("Game", canvas);
        Transform slots = Panel("Slots", game.transform);
        // Two hand slots, each with a name text and a picture, then the stomach slot with its fill
        // and hunger text.
        for (int i = 0; i < 2; i++)
        {
            Image slot = UI<Image>("Hand " + i, slots);
            UI<TextMeshProUGUI>("Name", slot.transform);
            UI<Image>("Picture", slot.transform);
        }
        Image stomach = UI<Image>("Stomach", slots);
        UI<Image>("Fill", stomach.transform);
        UI<TextMeshProUGUI>("Hunger", Panel("Label", stomach.transform));
        UI<Image>("Fill", Panel("Trapped", game.transform));
        Panel("Dead", game.transform);
        UI<TextMeshProUGUI>("Gameplay Text", game.transform);
        Transform touch = Panel("Touch", game.transform);
        UI<Joystick>("Joystick Move", touch);
        UI<Joystick>("Joystick Look", touch);
        for (int i = 0; i < 4; i++)
        {
            UI<Image>("Button " + i, touch);
        }
        // Touch controls start hidden; whether they are used is decided by the touchDisplay value
        // given to the GameManager below.
        touch.gameObject.SetActive(false);

        Transform paused = Panel("Paused", canvas, 3);
        // The pause panel holds three fillers, a settings panel with seven fillers and a
        // sensitivity slider, and the tip and counter texts.
        paused.gameObject.SetActive(false);
        Transform settings = Panel("Settings", paused, 7);
        UI<Slider>("Sensitivity", Panel("Sensitivity", settings));
        Transform tips = Panel("Tips", paused);
        UI<TextMeshProUGUI>("Tip", Panel("Tip", tips));
        UI<TextMeshProUGUI>("Counter", Panel("Counter", tips));
        UI<TextMeshProUGUI>("Text", Panel("Display Screen", canvas));

        GameManager gameManager = root.AddComponent<GameManager>();
        gameManager.people = people;
        gameManager.apple = apple;
        gameManager.crumbledPaper = crumbledPaper;
        gameManager.touchDisplay = touchDisplay;
        gameManager.audioExtras.bell = Blanks(1);
        gameManager.audioExtras.doorSounds = Blanks(3);
        gameManager.audioExtras.escapedSound = Blanks(1);
        gameManager.audioExtras.hardModeAmbience = Blanks(1);
    }

    // Where room k of Rooms stands: its centre, and +1 north of the hallway or -1 south of it.
    static (Vector3 center, int side) RoomPlace(int k)
    {
        // Even k is on the north side and odd k on the south, so k and k+1 share one slot. For k=0
        // this gives side 1 and centre (4, 0, 7); for k=3 it gives side -1 and centre (12, 0, -7).
        int side = k % 2 == 0 ? 1 : -1;
        return (new Vector3((k / 2 + 0.5f) * RoomWidth, 0, side * (HallHalfWidth + RoomWidth / 2)), side);
    }

    static void BuildSchool()
    {
        Transform level = new GameObject("School").transform;
        float length = HallLength;
        // The floor's top face is at y=0. It reaches 20 m past each end of the 80 m hall and is 60
        // m deep.
        Box("Floor", level, new Vector3(length / 2, -0.5f, 0), new Vector3(length + 40, 1, 60));
        // The outer walls stand at z=±11: the 3 m half hallway plus one 8 m room depth.
        float wallDepth = HallHalfWidth + RoomWidth;
        for (int side = -1; side <= 1; side += 2)
        {
            Box("Outer Wall", level, new Vector3(length / 2, 1.5f, side * wallDepth), new Vector3(length, 3, 0.2f));
            // The loop runs slot ≤ 10, so it makes 11 dividers per side, at x=0, 8, …, 80. Each
            // divider spans z from 3 to 11, closing both ends of the row.
            for (int slot = 0; slot <= Rooms.Length / 2; slot++)
            {
                Box("Room Wall", level, new Vector3(slot * RoomWidth, 1.5f, side * (HallHalfWidth + RoomWidth / 2)), new Vector3(0.2f, 3, RoomWidth));
            }
        }
        // These two 2 m walls cover z from 1 to 3 and from -3 to -1, leaving a 2 m opening at x=0
        // where the entrance door hangs.
        Box("Entrance Wall", level, new Vector3(0, 1.5f, -2), new Vector3(0.2f, 3, 2));
        Box("Entrance Wall", level, new Vector3(0, 1.5f, 2), new Vector3(0.2f, 3, 2));
        Box("End Wall", level, new Vector3(length, 1.5f, 0), new Vector3(0.2f, 3, HallHalfWidth * 2));
        // The stairs between the floors: a wall across the hallway, passed on one side.
        Box("Stairs Wall", level, new Vector3(5 * RoomWidth, 1.5f, -1), new Vector3(0.2f, 3, 4));
        // The first stairs wall, at x=40, covers z from -3 to 1, so the pass is on the north side.
        // The second, at x=64, covers z from -1 to 3, so the pass is on the south.
        Box("Stairs Wall", level, new Vector3(8 * RoomWidth, 1.5f, 1), new Vector3(0.2f, 3, 4));

        GameObject camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();

        GameObject sceneObject = new GameObject("SceneData");
        Make("Lights", sceneObject.transform, Vector3.zero);
        GameObject keyMarker = Make("Key Marker", sceneObject.transform, Vector3.zero);
        keyMarker.AddComponent<MeshRenderer>();
        keyMarker.SetActive(false);

        Transform items = new GameObject("Items").transform;
        // The Papers group is left empty.
        Transform keys = Panel("Keys", items);
        Transform food = Panel("Food", items);
        Transform books = Panel("Books", items);
        Panel("Papers", items);
        Transform doors = Panel("Doors", items);

        List<SceneData.ItemFloorsSorted> locations = new List<SceneData.ItemFloorsSorted>();
        List<PatrolPath> hallPaths = new List<PatrolPath>();
        for (int k = 0; k < Rooms.Length; k++)
        {
            (Vector3 center, int side) = RoomPlace(k);
            Item.ItemIndex room = Rooms[k].room;
            // The two door walls cover x from centre-4 to centre-1 and from centre+1 to centre+4.
            // This leaves a 2 m gap, which the door hinged at centre-0.8 fills from centre-0.8 to
            // centre+0.8.
            Box("Door Wall", level, new Vector3(center.x - 2.5f, 1.5f, side * HallHalfWidth), new Vector3(3, 3, 0.2f));
            Box("Door Wall", level, new Vector3(center.x + 2.5f, 1.5f, side * HallHalfWidth), new Vector3(3, 3, 0.2f));
            MakeDoor(room, doors, new Vector3(center.x - 0.8f, 0, side * HallHalfWidth), 0, side > 0);
            // Each room gets a key carrying the room's index, placed at the origin of the Keys
            // group.
            MakeItem(room + " Key", Item.ItemType.Key, room, keys, Vector3.zero, 2);
            locations.Add(Places(room, Rooms[k].floor, center, 4, 1.5f));
            // North rooms (even k) each add one hallway path at the slot's x. The south room that
            // follows in the same slot links to that same hallway path, so both rooms of a slot
            // join one hallway node.
            PatrolPath roomPath = MakePath(room, center, 6);
            if (side > 0)
            {
                hallPaths.Add(MakePath(Item.ItemIndex.Null, new Vector3(center.x, 0, 0), 4));
            }
            Link(roomPath, hallPaths[hallPaths.Count - 1]);
        }
        for (int i = 0; i < hallPaths.Count; i++)
        {
            // The modulo closes the chain into a ring: the tenth hallway path links back to the
            // first.
            Link(hallPaths[i], hallPaths[(i + 1) % hallPaths.Count]);
        }
        MakeDoor(Item.ItemIndex.Entrance, doors, new Vector3(0, 0, -0.8f), -90, false);
        MakeItem("Entrance Key", Item.ItemType.Key, Item.ItemIndex.Entrance, keys, Vector3.zero, 2);
        MakeItem("Apple", Item.ItemType.Food, Item.ItemIndex.Kitchen, food, Vector3.zero, 8).name = "Apple";
        MakeItem("Book", Item.ItemType.Book, Item.ItemIndex.Library, books, Vector3.zero, 12);
        // One group of hallway places per floor: 0 at x=16, 2 at x=44 and -1 at x=68, with 10
        // places each.
        locations.Add(Places(Item.ItemIndex.Null, 0, new Vector3(length * 0.2f, 0, 0), 10, 2));
        locations.Add(Places(Item.ItemIndex.Null, 2, new Vector3(length * 0.55f, 0, 0), 10, 2));
        locations.Add(Places(Item.ItemIndex.Null, -1, new Vector3(length * 0.85f, 0, 0), 10, 2));

        // The finish zone lies just outside the entrance, at x=-3, and is 4 by 2 by 6 in size.
        GameObject finish = Make("Finish", level, new Vector3(-3, 1, 0));
        finish.tag = "Finish";
        finish.transform.localScale = new Vector3(4, 2, 6);
        // Students spawn near the entrance and predators near the far end. Each spawn area is
        // scaled to 8 by 4.
        Transform students = Make("Spawn Students", level, new Vector3(6, 0, 0)).transform;
        students.localScale = new Vector3(8, 4, 1);
        Transform predators = Make("Spawn Predators", level, new Vector3(length - 8, 0, 0)).transform;
        predators.localScale = new Vector3(8, 4, 1);

        SceneData sceneData = sceneObject.AddComponent<SceneData>();
        sceneData.spawnPersons = new[] { students, predators };
        sceneData.itemLocations = locations.ToArray();
        sceneData.doorsToUnlockForKey = 3;
    }

    static void MakeDoor(Item.ItemIndex room, Transform parent, Vector3 hinge, float yaw, bool negativeRotation)
    {
        GameObject door = Make(room + " Door", parent, hinge, 3);
        door.tag = "Door";
        // An x rotation of 270 turns the door's local z to world up. The collider, 2.2 along z and
        // centred 1.1 along it, therefore stands 2.2 m tall from the floor, is 1.6 m wide and 0.1
        // m thick. Yaw then turns the door's width to face along x, or for -90 across the
        // entrance.
        door.transform.localRotation = Quaternion.Euler(270, yaw, 0);
        BoxCollider collider = door.AddComponent<BoxCollider>();
        collider.center = new Vector3(0.8f, 0, 1.1f);
        collider.size = new Vector3(1.6f, 0.1f, 2.2f);
        door.AddComponent<MeshRenderer>();
        // The door is kinematic, so physics never moves it; only its own code turns it.
        door.AddComponent<Rigidbody>().isKinematic = true;
        door.AddComponent<AudioSource>();
        // The handle sits 1.4 m along the width from the hinge, 1 m above the floor.
        Transform handle = Make("Handle", door.transform, new Vector3(1.4f, 0, 1)).transform;
        Make("Handle Base", handle, Vector3.zero);
        Make("Handle Lever", handle, Vector3.zero);
        Item item = door.AddComponent<Item>();
        item.itemtype = Item.ItemType.Door;
        item.itemIndex = room;
        item.negativeRotation = negativeRotation;
        item.audio.impacts = Blanks(1);
        door.AddComponent<ItemSounds>();
    }

    static SceneData.ItemFloorsSorted Places(Item.ItemIndex room, int floor, Vector3 center, int count, float spread)
    {
        Transform group = Make(room + " Places", null, center).transform;
        for (int i = 0; i < count; i++)
        {
            // Places are spread evenly around an ellipse, with the x radius doubled on odd i. With
            // count 4 and spread 1.5: i=0 is at (1.5, 0.4, 0) and i=1 at about (0, 0.4, 1.2).
            float angle = i * Mathf.Deg2Rad * 360f / count;
            Make("Place " + i, group, new Vector3(System.MathF.Cos(angle) * spread * (1 + i % 2), 0.4f, System.MathF.Sin(angle) * spread * 0.8f));
        }
        return new SceneData.ItemFloorsSorted { transform = group, floor = floor, itemIndex = room };
    }

    static PatrolPath MakePath(Item.ItemIndex room, Vector3 center, float size)
    {
        GameObject area = Make(room + " Path", null, center);
        // The path area is turned to lie flat, scaled to a size-by-size square, and kept
        // invisible.
        area.transform.localRotation = Quaternion.Euler(90, 0, 0);
        area.transform.localScale = new Vector3(size, size, 1);
        area.AddComponent<MeshRenderer>().enabled = false;
        PatrolPath path = area.AddComponent<PatrolPath>();
        path.room = room;
        return path;
    }

    static void Link(PatrolPath a, PatrolPath b)
    {
        // Each call appends both ways into fresh arrays, so linking the same pair twice lists each
        // path twice. Both pathsLinked arrays must be non-null.
        a.pathsLinked = new List<PatrolPath>(a.pathsLinked) { b }.ToArray();
        b.pathsLinked = new List<PatrolPath>(b.pathsLinked) { a }.ToArray();
    }
}
