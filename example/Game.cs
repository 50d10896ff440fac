// The host's part of the example: starts the player on the engine stand-in, feeds the input a player types,
// and reports what the screen would show: every change of a HUD text and every message the stand-in logged.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;

/// <summary>
/// Drives the game one engine frame at a time from text commands and prints, each with the game
/// time, every HUD text change and every logged message.
/// </summary>
public class Game
{
    /// <summary>
    /// Every printed line in order, each also written to the console.
    /// </summary>
    public readonly List<string> output = new List<string>();
    /// <summary>
    /// Last text printed for each HUD label, so that Report prints only changes.
    /// </summary>
    readonly Dictionary<string, string> shown = new Dictionary<string, string>();

    public Game(int? seed = null, bool touch = false)
    {
        // Seeding comes before the scene load, so random draws made while scene 0 is built already
        // follow the seed.
        Engine.Reset();
        if (seed.HasValue)
        {
            UnityEngine.Random.InitState(seed.Value);
        }
        // Only the first line of a message is kept, trimmed: "Oops\n  at Foo()" prints as "log:
        // Oops".
        Engine.logged += (message, error) => Print((error ? "error: " : "log: ") + message.Split('\n')[0].Trim());
        // This must be set before LoadScene, because the scene-0 builder copies it into the
        // GameManager.
        Scenes.touchDisplay = touch;
        Scenes.Register();
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        // One frame runs at once, so the menu's first texts are reported before any command.
        Frame();
    }

    public static GameManager Manager => GameManager.instance;
    public static Person Player => Manager.personUserInterface;

    void Print(string line)
    {
        // The time is padded to seven characters with two decimals: 3.5 s gives "[   3.50] ".
        string text = $"[{Time.time,7:F2}] {line}";
        output.Add(text);
        Console.WriteLine(text);
    }

    public void Frame()
    {
        Engine.Frame();
        GameManager.UIData ui = GameManager.userInterfaceData;
        Report("screen", ui.displayScreenText);
        Report("prompt", ui.gameplayText);
        for (int i = 0; i < ui.itemUIText.Length; i++)
        {
            // Indices 0 and 1 are the two hand slots; any later index is reported under the label
            // "stomach".
            Report(i < 2 ? "hand " + i : "stomach", ui.itemUIText[i]);
        }
        Report("tip", ui.tipText);
    }

    void Report(string label, TextMeshProUGUI text)
    {
        if (text == null)
        {
            return;
        }
        // A text whose object is inactive in the hierarchy counts as empty.
        string now = text.gameObject.activeInHierarchy ? text.text : "";
        // A label not yet seen prints only if its text is non-empty; after that it prints only
        // when the text differs from the last one printed. A null text prints nothing.
        if (shown.TryGetValue(label, out string before) ? before != now : now != "")
        {
            shown[label] = now;
            Print($"{label}: {now}");
        }
    }

    public void Wait(float seconds)
    {
        // The frame count is rounded from the seconds: with a step of 0.02, "wait 1" runs 50
        // frames. Zero or negative seconds run none.
        for (int frames = Mathf.RoundToInt(seconds / Engine.step); frames > 0; frames--)
        {
            Frame();
        }
    }

    public void Command(string line)
    {
        // Lines split on spaces; blank lines and lines starting with # are skipped.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
        {
            return;
        }
        switch (words[0])
        {
            case "wait":
                Wait(Number(words[1]));
                break;
            case "look":
                Look();
                break;
            case "set":
                // "set NAME VALUE" writes a public static field of GameManager, with VALUE
                // converted to the field's type.
                FieldInfo setting = typeof(GameManager).GetField(words[1], BindingFlags.Public | BindingFlags.Static);
                setting.SetValue(null, Convert.ChangeType(words[2], setting.FieldType, CultureInfo.InvariantCulture));
                break;
            case "click":
                MethodInfo method = typeof(GameManager).GetMethod(words[1]);
                ParameterInfo[] parameters = method.GetParameters();
                // "click METHOD ARGS": each word after the method name is converted to the
                // matching parameter's type. Parameters left without a word take their default
                // value, and words beyond the parameter count are ignored.
                object[] arguments = parameters.Select((p, i) => i + 2 < words.Length ? Convert.ChangeType(words[i + 2], p.ParameterType, CultureInfo.InvariantCulture) : p.DefaultValue).ToArray();
                method.Invoke(Manager, arguments);
                Frame();
                break;
            case "joystick":
                // "joystick INDEX H V [SECONDS]".
                Joystick joystick = GameManager.joystick[int.Parse(words[1])];
                joystick.Horizontal = Number(words[2]);
                joystick.Vertical = Number(words[3]);
                // Without SECONDS the stick stays held until the next line for it, while other commands run.
                if (words.Length > 4)
                {
                    Wait(Number(words[4]));
                    joystick.Horizontal = 0;
                    joystick.Vertical = 0;
                }
                break;
            default:
                // AXIS VALUE [AXIS VALUE ...] SECONDS: holds the axes together, then lets them go.
                List<string> held = new List<string>();
                string axis = "";
                // The last word is excluded because it is the seconds. Words are joined until a
                // number, so "Mouse X 0.5 Vertical 1 2" holds "Mouse X" at 0.5 and "Vertical" at 1
                // for 2 s. A trailing name without a number is dropped.
                foreach (string word in words.Take(words.Length - 1))
                {
                    if (float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
                    {
                        Input.SetAxis(axis, value);
                        held.Add(axis);
                        axis = "";
                    }
                    else
                    {
                        axis = axis == "" ? word : axis + " " + word;
                    }
                }
                Wait(Number(words[words.Length - 1]));
                held.ForEach(name => Input.SetAxis(name, 0));
                break;
        }
    }

    /// <summary>
    /// Invariant culture, so "0.5" parses the same under any locale.
    /// </summary>
    static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    void Look()
    {
        // Game time prints as 0 while no SceneData exists.
        Print($"look: scene {UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex}, game time {(Manager.sceneData ? Manager.sceneData.gameTime : 0):F1}");
        Person player = Player;
        if (!player)
        {
            return;
        }
        Print($"  you: {player.state} at {player.transform.position}, heading {player.transform.eulerAngles.y:F0}");
        Print($"  hands: {Describe(player.inventory[0])} | {Describe(player.inventory[1])}");
        foreach (Item item in UnityEngine.Object.FindObjectsByType<Item>(FindObjectsSortMode.None))
        {
            float distance = Vector3.Distance(item.transform.position, player.transform.position);
            // The listing includes items within 6 m that are not held, and other people within 24
            // m.
            if (distance <= 6 && item != player.inventory[0] && item != player.inventory[1])
            {
                Print($"  item: {Describe(item)} ({item.itemtype}) at {item.transform.position}, {distance:F1} m");
            }
        }
        foreach (Person person in UnityEngine.Object.FindObjectsByType<Person>(FindObjectsSortMode.None))
        {
            float distance = Vector3.Distance(person.transform.position, player.transform.position);
            if (person != player && distance <= 24)
            {
                Print($"  person: {person.name} ({person.personName}) {person.state} at {person.transform.position}, {distance:F1} m");
            }
        }
    }

    static string Describe(Item item) => item == null ? "empty" : item.name;
}
