using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

// The host's part of the stand-in engine: sets the data folder and the screen, builds the content and registers
// the scenes, loads the first scene, feeds a finger's touches and keys, presses the UI buttons on screen, shows the
// screen in text, and runs the frames (60 per second).
public static class Host
{
    public const string DataFolderVariable = "SKEWIT_DATA";

    /// <summary>
    /// The environment variable wins when set; otherwise the data lives in a ".skewit" folder under
    /// the user's profile.
    /// </summary>
    public static string DefaultDataFolder =>
        Environment.GetEnvironmentVariable(DataFolderVariable) ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".skewit");

    public static void Boot(string dataFolder, int seed)
    {
        // Reset comes first, so that a second Boot starts from an empty engine and not on top of
        // the last one.
        Engine.Reset();
        // Seeded before anything is built, so that any random draw made while building already
        // follows the seed.
        UnityEngine.Random.InitState(seed);
        Screen.width = 1080;
        Screen.height = 1920;
        // The folder is made before it becomes persistentDataPath, so the first save finds it
        // there.
        Directory.CreateDirectory(dataFolder);
        Application.persistentDataPath = dataFolder;
        Prefabs.Build();
        Content.Build();
        Scenes.Register();
    }

    public static void Load(string scene) => Engine.LoadSceneNow(scene);

    /// <summary>
    /// Each input event is followed by exactly one frame, so the scene sees the touch or key on
    /// that frame.
    /// </summary>
    public static void Down(int finger, Vector2 position) { Input.TouchDown(finger, position); Engine.Frame(); }
    public static void Move(int finger, Vector2 position) { Input.TouchMove(finger, position); Engine.Frame(); }
    public static void Up(int finger) { Input.TouchUp(finger); Engine.Frame(); }
    public static void Key(KeyCode key) { Input.PressKey(key); Engine.Frame(); }
    public static void Wait(float seconds) => Engine.Run(seconds);

    /// <summary>Clicks the UI button of that name if it is on screen (active in the hierarchy), then runs a frame.</summary>
    public static bool Press(string name)
    {
        // FindObjectsOfType skips inactive objects, so a hidden button counts as not on screen.
        // With two buttons of one name, the first found is pressed.
        Button button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == name);
        if (button == null) return false;
        // A failing handler is logged and not rethrown, so the frame still runs and the press
        // still returns true.
        try { button.onClick.Invoke(); }
        catch (Exception e) { Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace); }   // as the event system logs a handler's exception
        Engine.Frame();
        return true;
    }

    /// <summary>The renderer's plain stand-in: each active text with its object's name, then the buttons on screen.</summary>
    public static void Show()
    {
        foreach (TMP_Text text in UnityEngine.Object.FindObjectsOfType<TMP_Text>())
            if (text.enabled) Engine.log(text.name + ": " + text.text);
        Engine.log("Buttons: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<Button>().Select(b => b.name)));
    }

    /// <summary>One input line: down F X Y, move F X Y, up F, key K, wait S, press NAME, show. False when it is not
    /// understood.</summary>
    public static bool Command(string line)
    {
        // Null separators split on any whitespace, and runs of spaces leave no empty words. Blank
        // lines and lines starting with "#" are accepted and do nothing.
        string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0 || w[0].StartsWith("#")) return true;
        try
        {
            switch (w[0])
            {
                case "down": Down(int.Parse(w[1]), new Vector2(Number(w[2]), Number(w[3]))); return true;
                case "move": Move(int.Parse(w[1]), new Vector2(Number(w[2]), Number(w[3]))); return true;
                case "up": Up(int.Parse(w[1])); return true;
                case "key": Key((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true)); return true;
                case "wait": Wait(Number(w[1])); return true;
                case "press": if (!Press(w[1])) Engine.log(w[1] + " is not on screen"); return true;
                case "show": Show(); return true;
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException) { }
        return false;
    }

    /// <summary>
    /// Invariant culture, so "0.5" reads the same whatever the machine's locale.
    /// </summary>
    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);
}
