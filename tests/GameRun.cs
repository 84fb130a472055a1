/*
 * Hosts one game run for a test. The constructor writes the shared prefs file, sends Console
 * output into a buffer and opens a scene through Program. Tests then drive the run with text
 * commands and read back scene objects, output lines and image sprites. Dispose puts the console
 * back, so each run must be disposed before the next one opens. The assembly attribute keeps tests
 * serial because the console, the prefs file and the game singletons are shared.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the game from the start's own scenes and commands, its output captured.</summary>
public class GameRun : IDisposable
{
    /// <summary>
    /// One prefs file in the temp folder, shared by every run, which is how progress carries from
    /// one run to the next.
    /// </summary>
    static readonly string prefs = Path.Combine(Path.GetTempPath(), "game-tests-prefs.txt");
    readonly TextWriter console = Console.Out;
    readonly StringWriter output = new StringWriter();

    /// <summary>A saved progress code, or null to keep the file that the last run left.</summary>
    public GameRun(string progress = "", string scene = "Startup", RuntimePlatform platform = RuntimePlatform.LinuxPlayer, bool vr = false)
    {
        // An empty code writes an empty file rather than an empty ProgressCode entry.
        if (progress != null) File.WriteAllText(prefs, progress == "" ? "" : "ProgressCode\t" + progress + "\n");
        Console.SetOut(output);
        Program.Open(scene, prefs, platform, vr);
    }

    public static GameControllerScript Game { get { return GameControllerScript.instance; } }

    public string Output { get { return output.ToString(); } }

    public GameObject this[string name] { get { return Host.Find(name); } }

    public bool Gone(string name)
    {
        GameObject go = Host.Find(name);
        return go == null || !go.activeInHierarchy;
    }

    public int Count(string line)
    {
        return Output.Split('\n').Count(l => l.TrimEnd() == line);
    }

    public void Do(params string[] commands)
    {
        foreach (string command in commands) Program.Execute(command);
    }

    public void Enter(int episode, int level)
    {
        Do("aim Episode" + episode + "Icon", "wait 0.1", "aim E" + episode + "Level" + level, "wait 0.1", "key Mouse0", "wait 1");
    }

    public string Sprites(string name)
    {
        // Each image, inactive children included, becomes the first letter of its sprite's name,
        // or "-" when it has no sprite, so a button with two of three stars reads "F,F,E".
        return string.Join(",", this[name].GetComponentsInChildren<UnityEngine.UI.Image>(true).Select(i => i.sprite == null ? "-" : i.sprite.name[0].ToString()));
    }

    public void Dispose()
    {
        Console.SetOut(console);
    }
}
