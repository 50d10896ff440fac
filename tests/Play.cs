// Starts the example's game for a test, with its own save folder, and places people as a player could have walked.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Shared helpers for the tests. The assembly attribute above turns off parallel runs, because
/// saveFolder and the GameManager statics set here are shared by every test.
/// </summary>
static class Play
{
    /// <summary>
    /// Replaced on every Start, so it always names the folder of the latest game.
    /// </summary>
    public static string saveFolder;

    public static string SaveFile => Path.Combine(saveFolder, "game_data.dat");

    public static Game Start(int seed = 1, bool touch = false, params string[] save)
    {
        // A new GUID folder per start, so no save written by an earlier test is ever seen by a
        // later one.
        saveFolder = Path.Combine(Path.GetTempPath(), "stomach-hunters-" + Guid.NewGuid().ToString("N"));
        // Set before the Game is built below, so anything it reads at startup finds this test's
        // folder.
        Environment.SetEnvironmentVariable("STOMACH_HUNTERS_DATA", saveFolder);
        // With no save lines the folder is not even created; WithoutASaveTheDefaultsStand relies
        // on no file existing.
        if (save.Length > 0)
        {
            Directory.CreateDirectory(saveFolder);
            File.WriteAllLines(SaveFile, save);
        }
        // These statics outlive a game in the same process, so each start puts them back first.
        GameManager.hard = false;
        GameManager.textPointer = 0;
        return new Game(seed, touch);
    }

    /// <summary>
    /// Each setting is a "name value" pair, e.g. "predatorIndex 2" is sent as "set predatorIndex
    /// 2". They go in before the scene is loaded.
    /// </summary>
    public static Game Round(int seed = 1, params string[] settings)
    {
        Game game = Start(seed);
        foreach (string setting in settings)
        {
            game.Command("set " + setting);
        }
        game.Command("click LoadSceneClick 1");
        game.Wait(0.5f);
        return game;
    }

    public static SceneData Scene => GameManager.instance.sceneData;
    public static Person Player => Game.Player;
    public static Person Predator => Scene.predators[0];

    /// <summary>
    /// A name found on no type in the chain leaves Find returning null, so this throws a
    /// NullReferenceException.
    /// </summary>
    public static T Field<T>(object target, string name)
    {
        return (T)Find(target.GetType(), name).GetValue(target);
    }

    public static void Set(object target, string name, object value)
    {
        Find(target.GetType(), name).SetValue(target, value);
    }

    /// <summary>
    /// Walks up from the runtime type, because GetField with NonPublic does not return private
    /// fields declared on a base class.
    /// </summary>
    static FieldInfo Find(Type type, string name)
    {
        for (; type != null; type = type.BaseType)
        {
            FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (field != null)
            {
                return field;
            }
        }
        return null;
    }

    // Puts a person at a place, facing a point, with the view pitched down by the given angle.
    public static void Place(Person person, Vector3 position, Vector3 facing, float pitch = 0)
    {
        Vector3 direction = facing - position;
        // Yaw in degrees with +z as 0 and +x as 90, e.g. facing from (0,0,0) to (1,0,0) gives 90.
        // Height difference is ignored, and facing equal to position gives 0.
        float heading = System.MathF.Atan2(direction.x, direction.z) * Mathf.Rad2Deg;
        person.transform.position = position;
        person.transform.rotation = Quaternion.Euler(0, heading, 0);
        // Pitch is used only here, so it has no effect on anyone but the player.
        if (person.player)
        {
            Set(person, "inputRotate", new Vector2(heading, pitch));
        }
    }

    public static Item Door(Item.ItemIndex room) => UnityEngine.Object.FindObjectsByType<Item>(FindObjectsSortMode.None).First(item => item.itemtype == Item.ItemType.Door && item.itemIndex == room);

    public static bool Shown(Game game, string text) => game.output.Any(line => line.EndsWith(text));

    // Walks the player up to an item: in front of a door on the hallway side, or just west of anything else,
    // looking down at it.
    public static void Approach(Game game, Item item)
    {
        Vector3 target = item.transform.position;
        if (item.itemtype == Item.ItemType.Door)
        {
            // The collider centre, flattened to the floor, is used rather than the transform
            // position.
            Vector3 middle = item.GetComponent<Collider>().bounds.center;
            target = new Vector3(middle.x, 0, middle.z);
            // The Entrance is approached from +x. Other doors are approached toward z = 0: a door
            // at z = 3 gets (0,0,-1), one at z = -3 gets (0,0,1). A door with z between -1 and 1
            // gets a shorter offset.
            Vector3 side = item.itemIndex == Item.ItemIndex.Entrance ? Vector3.right : Vector3.back * Mathf.Clamp(target.z, -1, 1);
            Place(Player, target + side * 1.1f, target);
        }
        else
        {
            target.y = 0;
            // The first of four directions with nothing within 1.5 on mask 9, one metre up. If all
            // four are blocked, First throws.
            Vector3 side = new[] { Vector3.left, Vector3.right, Vector3.back, Vector3.forward }.First(way => !Physics.Raycast(target + Vector3.up, way, 1.5f, 9));
            Place(Player, target + side * 0.7f, target, 45);
        }
        // Callers interact right after this, so a short wait runs with the new pose first.
        game.Wait(0.3f);
    }

    public static Item Lying(Item.ItemType type) => UnityEngine.Object.FindObjectsByType<Item>(FindObjectsSortMode.None)
        .First(item => item.itemtype == type && item.holder == null && item.transform.position.y < 0.3f
            && (item.inroomIndex == Item.ItemIndex.Null ? Mathf.Abs(item.transform.position.z) < 2.7f : !Scene.roomsLocked[item.inroomIndex].locked));

    // Keys of locked rooms that lie where a player can walk: in the hallway or in an open room.
    public static Item[] UsefulKeys() => UnityEngine.Object.FindObjectsByType<Item>(FindObjectsSortMode.None)
        .Where(item => item.itemtype == Item.ItemType.Key && item.holder == null && Scene.roomsLocked[item.itemIndex].locked
            && !Scene.roomsLocked[item.inroomIndex].locked && item.transform.position.y < 0.3f).ToArray();

    // Fetches the key of a locked room and unlocks its door with it.
    public static Item.ItemIndex Unlock(Game game, Item key)
    {
        // The first Interact picks up the key and the second is used at the door the key opens.
        // The wait gives the unlock time to finish.
        Approach(game, key);
        game.Command("Interact 1 0.1");
        Approach(game, Door(key.itemIndex));
        game.Command("Interact 1 0.1");
        game.Wait(1.5f);
        return key.itemIndex;
    }

    // What the scripts last set on an item's material under that property name.
    public static object MaterialValue(Item item, string property) => Field<System.Collections.Generic.Dictionary<string, object>>(item.GetComponent<Renderer>().material, "values")[property];

    // Unlocks doors until the exit key can be reached, then takes it and unlocks the Entrance.
    public static void OpenExit(Game game)
    {
        Item exitKey = Field<Item>(Scene, "keyExit");
        // The loop runs until the exit key is active and lies in an open room. The key for the
        // room holding it is preferred. With no reachable key, keys[0] throws and the loop ends.
        while (!exitKey.gameObject.activeInHierarchy || Scene.roomsLocked[exitKey.inroomIndex].locked)
        {
            Item[] keys = UsefulKeys();
            Unlock(game, keys.FirstOrDefault(key => key.itemIndex == exitKey.inroomIndex) ?? keys[0]);
        }
        Unlock(game, exitKey);
    }

    // Lets the round run until the predator has caught the player.
    public static void Caught(Game game)
    {
        // Caps the wait at 120 seconds of game time, which is 6000 frames at a step of 0.02.
        for (int frame = 0; frame < 120 / Engine.step && Player.state != Person.State.Trapped; frame++)
        {
            game.Frame();
        }
        Assert.Equal(Person.State.Trapped, Player.state);
    }

    // Plays on until the condition holds, the player walking off behind the stairs whenever the predator comes near:
    // to the furthest place the predator can't see, or else the furthest.
    public static void Survive(Game game, System.Func<bool> until)
    {
        Vector3[] hides = { new Vector3(4, 0, 2), new Vector3(44, 0, -2), new Vector3(76, 0, 2) };
        Engine.step = 0.05f;
        // Stops after 1500 seconds of game time. If the time runs out, the assertion below fails.
        while (!until() && Time.time < 1500)
        {
            game.Wait(0.5f);
            if (Vector3.Distance(Predator.transform.position, Player.transform.position) < 30 || Predator.state == Person.State.Chase)
            {
                // Places whose line from the predator's head is blocked sort first, then the one
                // furthest from the predator.
                Place(Player, hides.OrderBy(hide => Physics.Raycast(Predator.HeadPosition, hide + Vector3.up - Predator.HeadPosition, Vector3.Distance(hide, Predator.transform.position), 9) ? 0 : 1)
                    .ThenBy(hide => -Vector3.Distance(hide, Predator.transform.position)).First(), Vector3.zero);
            }
        }
        Engine.step = 0.02f;
        Assert.True(until());
    }
}
