// The start: does the Unity engine's part for the scripts in src/. It builds the scene, sets the
// serialized fields as Unity's loader would, calls Awake, then runs a frame for each typed line and
// prints the screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public class Program
{
    /// <summary>
    /// The tests read content's sizeDelta and depthMovie's renderer texture directly.
    /// </summary>
    public readonly RectTransform content;
    public readonly GameObject depthMovie;
    /// <summary>
    /// Set only by the Application.quitting listener registered in the constructor.
    /// </summary>
    private bool quit;

    private readonly GameObject panel;
    private readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
    private readonly Button goUpButton;
    private readonly UIControls uiControls;
    private readonly holoflixMesh depthMesh;
    private readonly mouseRotator rotator;
    private readonly Quaternion clipRest;

    public static void Main(string[] args)
    {
        // With no argument the current directory is the folder.
        Program program = new Program(args.Length > 0 ? args[0] : Directory.GetCurrentDirectory());
        Console.WriteLine(program.Screen());
        string line;
        // Reading stops at end of input or once quit is set, so lines after a quit are never run.
        while (!program.quit && (line = Console.ReadLine()) != null)
        {
            try
            {
                Console.WriteLine(program.Type(line));
            }
            catch (Exception e)
            {
                // A line that throws in its switch, such as an unknown key name or a missing
                // coordinate, runs no frame; its message is printed and the loop goes on.
                Console.WriteLine("error: " + e.Message);
            }
        }
    }

    // Builds the scene as a player installed in folder/Player finds it, and calls Awake.
    public Program(string folder)
    {
        // dataPath is only a string here, so the Player folder need not exist; the tests expect
        // the browser to list folder itself.
        Application.dataPath = Path.Combine(Path.GetFullPath(folder), "Player", "Player_Data");
        Application.quitting += () => quit = true;
        // Input is static and outlives an earlier Program in the same process, so held is reset
        // here; the one-frame flags are cleared after every frame.
        Input.mouseHeld = false;

        GameObject canvas = new GameObject("Canvas");
        uiControls = Add<UIControls>(canvas);
        panel = new GameObject("Browser");
        panel.AddComponent<RectTransform>().sizeDelta = new Vector2(300, 400);
        panel.transform.SetParent(canvas.transform);
        RectTransform viewport = new GameObject("Viewport").AddComponent<RectTransform>();
        viewport.SetParent(panel.transform);
        content = new GameObject("Content").AddComponent<RectTransform>();
        content.sizeDelta = new Vector2(300, 400);
        content.SetParent(viewport);
        goUpButton = new GameObject("GoUp").AddComponent<Button>();
        goUpButton.transform.SetParent(panel.transform);

        // The prefab is never parented, so it is not under content and never counts as a shown
        // button; Label finds the Text in its child.
        GameObject fileButtonPrefab = new GameObject("FileButton");
        fileButtonPrefab.AddComponent<RectTransform>();
        fileButtonPrefab.AddComponent<Button>();
        new GameObject("Text").AddComponent<Text>().transform.SetParent(fileButtonPrefab.transform);

        FileDirectory fileDirectory = Add<FileDirectory>(canvas);
        // Set fills private fields by name, as loading the scene would; with these values the
        // tests find the buttons at y -50, -100, -150 and so on.
        Set(fileDirectory, "acceptedFileExtensions", new[] { ".ogv", ".mp4" });
        Set(fileDirectory, "fileButtonParent", content);
        Set(fileDirectory, "fileButtonPrefab", fileButtonPrefab);
        Set(fileDirectory, "goUpButton", goUpButton);
        Set(fileDirectory, "xPos", 0f);
        Set(fileDirectory, "startY", 0f);
        Set(fileDirectory, "yIncrement", -50f);
        // GoUp's click binding is made by hand, and the up command invokes exactly this listener.
        goUpButton.onClick.AddListener(fileDirectory.GoUpInDirectory);

        depthMovie = new GameObject("DepthMovie");
        // holoflixMesh.Awake casts the main texture to MovieTexture, so one must exist before
        // Call("Awake"); its name is null, which Screen prints as none.
        depthMovie.AddComponent<Renderer>().material.mainTexture = new MovieTexture();
        depthMovie.AddComponent<AudioSource>();
        depthMesh = Add<holoflixMesh>(depthMovie);
        Add<TurnHoloFlix>(depthMovie);
        Set(Add<PlayVideo>(depthMovie), "holoFlixObject", depthMovie);
        // Taken before any frame, so the tilt on the screen is the angle turned since the start.
        clipRest = depthMovie.transform.rotation;

        // Call walks behaviours in the order Add registered them, so Awake and each frame's
        // messages reach UIControls first and mouseRotator last.
        Add<InputManager>(new GameObject("InputManager"));
        rotator = Add<mouseRotator>(new GameObject("Camera"));

        // Runs only after every field above is set.
        Call("Awake");
    }

    // Runs the frames of one typed line and returns the screen.
    public string Type(string line)
    {
        // The first word picks the command, and rest keeps the remainder with its inner spaces, so
        // "click my clip.mp4" looks for the label "my clip.mp4". An empty line only runs one
        // frame.
        string[] words = line.Trim().Split(' ');
        string rest = line.Trim().Substring(words[0].Length).Trim();
        int frames = 1;
        switch (words[0])
        {
            case "":
                break;
            case "click":
                // Only buttons the screen shows can be clicked, matched by exact label; with no
                // match no frame runs.
                Button button = ShownButtons().FirstOrDefault(b => Label(b) == rest);
                if (button == null)
                {
                    return "no shown button is labelled " + rest;
                }
                button.onClick.Invoke();
                break;
            case "up":
                // A disabled GoUp ignores the command, but the frame still runs.
                if (goUpButton.interactable)
                {
                    goUpButton.onClick.Invoke();
                }
                break;
            case "key":
                Input.keyWentDown = Enum.Parse<KeyCode>(rest);
                break;
            case "press":
                // For example, "press 100 100" puts the pointer at (100, 100, 0); the down flag
                // lasts only this line's first frame, and held stays set until release.
                Input.mouseWentDown = Input.mouseHeld = true;
                Input.mousePosition = new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0);
                break;
            case "drag":
                // Only the position moves; held and the one-frame flags stay as they are.
                Input.mousePosition = new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0);
                break;
            case "release":
                Input.mouseHeld = false;
                Input.mouseWentUp = true;
                break;
            case "wait":
                // "wait 60" runs 60 frames, one second at the 1/60 deltaTime; "wait 0" runs none
                // but still returns the screen.
                frames = int.Parse(rest);
                break;
            case "play":
                depthMesh.playPause();
                break;
            case "pause":
                rotator.pause();
                break;
            case "close":
                uiControls.CloseUI(panel);
                break;
            case "open":
                uiControls.OpenUI(panel);
                break;
            case "quit":
                rotator.quitApp();
                break;
            default:
                return "unknown line: " + line;
        }
        // Each frame runs Update, then FixedUpdate, on every behaviour and then clears the
        // one-frame flags. As a result GetMouseButtonDown, GetMouseButtonUp and GetKeyDown are
        // true only in a line's first frame.
        for (int i = 0; i < frames; i++)
        {
            Call("Update");
            Call("FixedUpdate");
            Input.mouseWentDown = Input.mouseWentUp = false;
            Input.keyWentDown = null;
        }
        return Screen();
    }

    public string Screen()
    {
        // One line per shown button, top to bottom, such as "button -50 a".
        List<string> lines = ShownButtons()
            .Select(b => "button " + b.transform.localPosition.y + " " + Label(b)).ToList();
        if (!panel.activeSelf)
        {
            lines.Add("browser hidden");
        }
        lines.Add("go-up " + (goUpButton.interactable ? "on" : "off"));
        // Read back from the renderer, so it shows whichever texture was last assigned.
        MovieTexture movie = (MovieTexture)depthMovie.GetComponent<Renderer>().material.mainTexture;
        AudioSource audio = depthMovie.GetComponent<AudioSource>();
        // A clip with no name, like the one built at start, prints as none.
        lines.Add("clip " + (movie.name ?? "none") + (movie.isPlaying ? " playing" : " paused")
            + ", sound " + (audio.clip?.name ?? "none") + (audio.isPlaying ? " playing" : " paused"));
        // Both angles are in degrees with two decimals; the camera's is measured from the identity
        // rotation.
        lines.Add("tilt " + Quaternion.Angle(clipRest, depthMovie.transform.rotation).ToString("F2")
            + ", camera " + Quaternion.Angle(Quaternion.Euler(0, 0, 0), rotator.transform.rotation).ToString("F2"));
        return string.Join(Environment.NewLine, lines);
    }

    // The file buttons that the screen shows, top to bottom.
    private IEnumerable<Button> ShownButtons()
    {
        // A hidden panel shows no buttons, so click then finds none.
        if (!panel.activeSelf)
        {
            return new Button[0];
        }
        // Inactive children are left out; sorting by descending y puts -50 above -100.
        return content.Cast<Transform>().Where(t => t.gameObject.activeSelf)
            .OrderByDescending(t => t.localPosition.y).Select(t => t.GetComponent<Button>()).ToList();
    }

    private static string Label(Button button)
    {
        return button.gameObject.GetComponentInChildren<Text>().text;
    }

    private T Add<T>(GameObject obj) where T : MonoBehaviour, new()
    {
        // Only behaviours added here get Awake and frame messages from Call.
        T behaviour = obj.AddComponent<T>();
        behaviours.Add(behaviour);
        return behaviour;
    }

    private static void Set(object target, string field, object value)
    {
        // A misspelt or public field name gives null from GetField, and SetValue then throws
        // NullReferenceException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    // Calls a message method, such as Update, on every behaviour that has it.
    private void Call(string message)
    {
        foreach (MonoBehaviour behaviour in behaviours)
        {
            // Public and non-public methods are found; a behaviour without one gets null and is
            // skipped. DoNotWrapExceptions lets a script's exception reach Main's catch with its
            // own message instead of inside a TargetInvocationException.
            behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                ?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }
}
