/*
 * Main checks the scene and platform arguments, then Open resets Host, sets the platform and VR
 * flag, registers the scenes, loads one and runs it, and after that every input line goes to
 * Execute. Execute splits a line into words, looks up the second word as an object, and turns the
 * command into held keys, mouse, touches, axes or hand rotations read in later frames, into direct
 * moves, messages or contacts, or into frames run. Show prints an object subtree to check the
 * result.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.VR;

/// <summary>
/// The start: plays Unity's part. Opens a scene (Startup unless named) on a platform (LinuxPlayer
/// unless named), with VR when "vr" follows, runs a second of frames, then reads one command a
/// line from standard input.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        string scene = args.Length > 0 ? args[0] : "Startup";
        if (Array.IndexOf(GameScenes.names, scene) < 0)
        {
            Console.WriteLine("unknown scene: " + scene);
            return;
        }
        // Only an exact enum member name passes, so a platform named with other letter case is
        // refused here before Enum.Parse could throw.
        if (args.Length > 1 && Array.IndexOf(Enum.GetNames<RuntimePlatform>(), args[1]) < 0)
        {
            Console.WriteLine("unknown platform: " + args[1]);
            return;
        }
        // Run this way, PlayerPrefs always go to PlayerPrefs.txt, and vr counts only as the third
        // argument, so a platform must be named before it.
        Open(scene, "PlayerPrefs.txt", args.Length > 1 ? Enum.Parse<RuntimePlatform>(args[1]) : RuntimePlatform.LinuxPlayer, args.Length > 2 && args[2] == "vr");
        string line;
        // The loop ends at the end of input, on a line that trims to quit, or once Host.quit is
        // set.
        while (!Host.quit && (line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            Execute(line);
        }
    }

    /// <summary>Resets the engine, sets the platform and VR, opens the scene and runs its first second.</summary>
    public static void Open(string scene, string prefsPath, RuntimePlatform platform = RuntimePlatform.LinuxPlayer, bool vr = false)
    {
        // Reset comes first because it empties the scene list and sets the platform and VR back to
        // their defaults; done the other way round, those settings and registrations would be
        // lost.
        Host.Reset(prefsPath);
        Application.platform = platform;
        VRSettings.enabled = vr;
        GameScenes.Register();
        Host.LoadScene(scene);
        // Host.Run turns one second into 60 frames, so Start and the first Updates have run before
        // any command is read.
        Host.Run(1f);
    }

    static float Number(string text)
    {
        // InvariantCulture makes 1.5 parse the same on any locale; a malformed number throws
        // FormatException, which Execute reports.
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    public static void Execute(string line)
    {
        // Empty entries are dropped, so "wait  2" with two spaces works as "wait 2".
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return;
        // The second word is looked up for every command, even those that take a number there;
        // only the five in needsTarget refuse when nothing is found.
        GameObject target = w.Length > 1 ? Host.Find(w[1]) : null;
        bool needsTarget = w[0] == "aim" || w[0] == "move" || w[0] == "hit" || w[0] == "send" || w[0] == "show";
        if (needsTarget && target == null)
        {
            Console.WriteLine("no object named " + (w.Length > 1 ? w[1] : "(none)"));
            return;
        }
        // A missing word throws IndexOutOfRangeException and a bad number FormatException; both
        // become one "bad arguments" line, and any other exception still escapes.
        try
        {
            switch (w[0])
            {
                case "wait":
                    // wait 0.5 runs 30 frames; wait 0.005 rounds 0.3 to 0 and runs none.
                    Host.Run(Number(w[1]));
                    break;
                case "key":
                    // All the keys given are held together for one frame; if any name fails to
                    // parse, nothing is pressed.
                    KeyCode[] keys = new KeyCode[w.Length - 1];
                    for (int i = 1; i < w.Length; i++)
                    {
                        if (!Enum.TryParse(w[i], out keys[i - 1]))
                        {
                            Console.WriteLine("unknown key " + w[i]);
                            return;
                        }
                    }
                    Host.Press(keys);
                    break;
                case "mouse":
                    Host.mousePosition = new Vector3(Number(w[1]), Number(w[2]), 0f);
                    break;
                case "touch":
                    // touch alone lifts every touch, while touch x y adds one more, so several can
                    // be held at once.
                    if (w.Length == 1) Host.touches.Clear();
                    else Host.touches.Add(new Touch { position = new Vector2(Number(w[1]), Number(w[2])) });
                    break;
                case "axis":
                    // The last word is the value and the words between are joined as the axis
                    // name, so "axis Mouse X 0.5" sets "Mouse X" to 0.5.
                    float value = Number(w[w.Length - 1]);
                    Host.axes[string.Join(" ", w, 1, w.Length - 2)] = value;
                    break;
                case "hand":
                    VRNode node;
                    if (!Enum.TryParse(w[1], out node))
                    {
                        Console.WriteLine("unknown hand " + w[1]);
                        return;
                    }
                    // The three numbers are Euler angles in degrees for that node's rotation.
                    InputTracking.rotations[node] = Quaternion.Euler(Number(w[2]), Number(w[3]), Number(w[4]));
                    break;
                case "aim":
                    Transform head = GameObject.FindGameObjectWithTag("MainCamera").transform;
                    head.rotation = Quaternion.LookRotation(target.transform.position - head.position);
                    break;
                case "move":
                    // move sets the world position, and the local position is worked out from the
                    // parent.
                    target.transform.position = new Vector3(Number(w[2]), Number(w[3]), Number(w[4]));
                    break;
                case "hit":
                    // hit needs both objects to have a Collider, and Host.Contact then sends
                    // trigger or collision messages to both.
                    GameObject other = Host.Find(w[2]);
                    if (other == null) Console.WriteLine("no object named " + w[2]);
                    else if (target.GetComponent<Collider>() == null) Console.WriteLine(target.name + " has no collider");
                    else if (other.GetComponent<Collider>() == null) Console.WriteLine(other.name + " has no collider");
                    else Host.Contact(target, other);
                    break;
                case "send":
                    // send calls the named method with no argument on every script of the target;
                    // a missing receiver is only logged.
                    target.SendMessage(w[2]);
                    break;
                case "show":
                    Show(target, "");
                    break;
                default:
                    Console.WriteLine("unknown command " + w[0]);
                    break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException)
        {
            Console.WriteLine("bad arguments for " + w[0]);
        }
    }

    /// <summary>
    /// Each object gives one line, indented two spaces per level, listing what its Text, Image,
    /// Renderer and CanvasGroup hold, then its children follow in order, inactive ones included.
    /// </summary>
    static void Show(GameObject go, string indent)
    {
        string line = indent + go.name + (go.activeInHierarchy ? ": active" : ": inactive")
            + ", at " + go.transform.position + ", turned " + go.transform.eulerAngles;
        Text text = go.GetComponent<Text>();
        // Line breaks become " | " so each object stays on one output line.
        if (text != null) line += ", text \"" + text.text.Replace("\n", " | ") + "\"";
        Image image = go.GetComponent<Image>();
        if (image != null) line += ", sprite " + (image.sprite == null ? "none" : image.sprite.name) + ", colour " + image.color;
        Renderer renderer = go.GetComponent<Renderer>();
        if (renderer != null)
        {
            line += (renderer.enabled ? ", shown" : ", hidden") + ", colour " + renderer.material.color;
            line += ", texture " + (renderer.material.mainTexture == null ? "none" : renderer.material.mainTexture.name);
        }
        CanvasGroup group = go.GetComponent<CanvasGroup>();
        if (group != null) line += ", alpha " + group.alpha.ToString("F2", CultureInfo.InvariantCulture);
        Console.WriteLine(line);
        foreach (Transform child in go.transform)
        {
            Show(child.gameObject, indent + "  ");
        }
    }
}
