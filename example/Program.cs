/*
 * Reads commands from the console, applies each one to the scene's UI objects, then runs frames
 * until no coroutine is pending and prints what changed. After each frame, PrintChanges compares a
 * new snapshot of every shown object against the screen dictionary and then replaces that
 * dictionary. Load must run before any Execute, because Scene.Load creates the Root that every
 * lookup walks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The engine's part: loads the scene, runs the frames, passes typed commands to the UI and
/// prints what changed on screen after each frame.
/// </summary>
public static class Program
{
    /// <summary>
    /// Printed at start, for an unknown command, and when a command is missing a word.
    /// </summary>
    private const string Usage = "commands: click Class.Method [argument] | toggle NAME on|off | slide NAME value | type NAME text | back";
    /// <summary>
    /// Object path to its description as last printed; the pseudo-entry AudioListener.volume is
    /// kept here too.
    /// </summary>
    private static Dictionary<string, string> screen = new Dictionary<string, string>();

    public static void Main()
    {
        Load();
        Console.WriteLine(Usage);
        string line;
        // ReadLine gives null at the end of input, which ends the loop.
        while ((line = Console.ReadLine()) != null)
            Execute(line);
    }

    public static void Load()
    {
        // With an empty snapshot, the first frames after a reload print every shown object again.
        screen.Clear();
        Scene.Load();
        RunFrames();
    }

    public static void Execute(string line)
    {
        // At most three words, so the third keeps its spaces: "type amountInput 12 50" gives
        // ["type", "amountInput", "12 50"]. An empty line gives no words, so FirstOrDefault is
        // null and falls to default.
        string[] words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words.FirstOrDefault())
            {
                case "click":
                    // "click CommonFunctions.SetVolumePref 0.5" gives target ["CommonFunctions",
                    // "SetVolumePref"] and argument "0.5"; a target without a dot makes target[1]
                    // throw IndexOutOfRangeException, which prints the usage.
                    Click(words[1].Split('.'), words.Length > 2 ? words[2] : null);
                    break;
                case "toggle":
                    // Any word other than "on" switches the toggle off.
                    Scene.Find<Toggle>(words[1]).isOn = words[2] == "on";
                    break;
                case "slide":
                    // With the invariant culture, "0.5" reads the same in every locale.
                    Scene.Find<Slider>(words[1]).value = float.Parse(words[2], CultureInfo.InvariantCulture);
                    break;
                case "type":
                    TMP_InputField input = Scene.Find<TMP_InputField>(words[1]);
                    input.text = words.Length > 2 ? words[2] : string.Empty;
                    // Listeners such as the withdraw amount handler run as if editing had ended.
                    input.onEndEdit.Invoke(input.text);
                    break;
                case "back":
                    // UIController.Update sees the key during the RunFrames at the end of Execute.
                    Input.PressKey(KeyCode.Escape);
                    break;
                default:
                    Console.WriteLine(Usage);
                    // An unknown command returns before RunFrames, so no frame runs.
                    return;
            }
        }
        catch (IndexOutOfRangeException)
        {
            Console.WriteLine(Usage);
        }
        catch (Exception e)
        {
            // Method.Invoke wraps an exception from the called method, so the inner message is the
            // one printed.
            Console.WriteLine("error: " + (e.InnerException ?? e).Message);
        }
        // This runs after a failed command too, so any partial changes still get printed.
        RunFrames();
    }

    /// <summary>
    /// Calls a public method as its button would; a missing argument is passed as its default.
    /// </summary>
    private static void Click(string[] target, string argument)
    {
        MonoBehaviour script = Scene.Script(target[0]);
        // GetMethod by name alone throws AmbiguousMatchException for an overloaded name, which
        // prints as an error.
        MethodInfo method = script.GetType().GetMethod(target[1]) ?? throw new ArgumentException("no public method " + string.Join(".", target));
        // Only the first parameter gets the converted argument ("0.5" becomes 0.5f for a float).
        // Every other parameter gets null, which Invoke turns into the default for a value type.
        object[] arguments = method.GetParameters().Select(p => argument != null && p.Position == 0 ? Convert.ChangeType(argument, p.ParameterType, CultureInfo.InvariantCulture) : null).ToArray();
        method.Invoke(script, arguments);
    }

    private static void RunFrames()
    {
        // At least one frame runs. Frames then continue while a coroutine, such as a pending
        // network call, is still registered.
        do
        {
            Engine.RunFrame();
            PrintChanges();
        }
        while (Engine.Pending);
    }

    private static void PrintChanges()
    {
        Dictionary<string, string> now = new Dictionary<string, string> { ["AudioListener.volume"] = AudioListener.volume.ToString() };
        // Root itself is skipped, and so are objects that are inactive or sit under an inactive
        // parent.
        foreach (GameObject shown in Scene.Objects(Scene.Root).Where(o => o != Scene.Root && o.activeInHierarchy))
            now[Path(shown)] = Describe(shown);
        foreach (KeyValuePair<string, string> item in now.Where(item => !screen.TryGetValue(item.Key, out string was) || was != item.Value))
            Console.WriteLine($"{item.Key}: {item.Value}");
        // A vanished entry is reported only if it is top-level or its parent is still shown.
        // Hiding AlertWindow drops "AlertWindow" and "AlertWindow/titleText", but prints just
        // "AlertWindow: hidden".
        foreach (string hidden in screen.Keys.Except(now.Keys).Where(k => !k.Contains('/') || now.ContainsKey(k.Substring(0, k.LastIndexOf('/')))))
            Console.WriteLine($"{hidden}: hidden");
        screen = now;
    }

    private static string Path(GameObject shown)
    {
        // Builds the path from the child of Root down, e.g. "WithdrawHandeler/amountInput".
        return shown.parent == Scene.Root ? shown.name : Path(shown.parent) + "/" + shown.name;
    }

    private static string Describe(GameObject shown)
    {
        // Gives one phrase per recognised component, in the order the components were added; an
        // image without a sprite and any other component give null and are dropped.
        List<string> parts = shown.Components.Select(c => c switch
        {
            TMP_Text text => $"\"{text.text}\"",
            TMP_InputField input => $"input \"{input.text}\"",
            Toggle toggle => toggle.isOn ? "on" : "off",
            Slider slider => "slider " + slider.value,
            Button button => button.interactable ? "can be pressed" : "cannot be pressed",
            Image image => image.sprite ? "image " + image.sprite.name : null,
            RectTransform rect => $"at {rect.anchoredPosition}, offsets {rect.offsetMin} {rect.offsetMax}",
            _ => null
        }).Where(p => p != null).ToList();
        // "shown" marks an object that has no component worth describing.
        return parts.Count > 0 ? string.Join(", ", parts) : "shown";
    }
}
