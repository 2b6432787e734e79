// Test helper: one in-process run of the program at a time, with its own package (so its own
// setting folder), the statics of the project's code as a new process has them, the program's
// output captured and frames stepped with the fixed delta.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using AndroidSide;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Harness : IDisposable
{
    public readonly List<string> Output = new List<string>();
    public readonly List<int> Relaunches = new List<int>();
    public readonly string Package;

    public Harness(bool copySettings = true, string package = null)
    {
        Player.Game.Setup();
        Package = package ?? "test." + Guid.NewGuid().ToString("N").Substring(0, 8);
        Environment.SetEnvironmentVariable("DRAVALIX_PACKAGE", Package);
        if (Directory.Exists(AppFolder)) Directory.Delete(AppFolder, true);
        if (copySettings) CopySettings();
        Hook();
    }

    void Hook()
    {
        ResetStatics();
        Engine.Output = line => { lock (Output) Output.Add(line); };
        AndroidSystem.Relaunch = ms => Relaunches.Add(ms);
    }

    public string AppFolder => "/mnt/sdcard/DRAVALIX_GameData/" + Package + "/";
    public string SettingFolder => AppFolder + "Setting/";
    public static string Shipped => Path.Combine(Application.streamingAssetsPath, "Setting") + "/";

    /// <summary>The setting folder as the first start leaves it.</summary>
    public void CopySettings()
    {
        foreach (string name in File.ReadAllText(Shipped + "DRAVALIX_SettingFileList.ini").Split(';'))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(SettingFolder + name));
            File.Copy(Shipped + name, SettingFolder + name, true);
        }
    }

    /// <summary>The project's static fields as a new process has them.</summary>
    public static void ResetStatics()
    {
        var own = new[] { null, "AnimationOrTween", "GarreDor", "Com_Communication", "ZLB", "AndroidSide" };
        var stubs = new[] { "Loom", "UILabel", "NGUITools", "MiniJSON" };
        foreach (Type t in typeof(GlobalSetting).Assembly.GetTypes())
        {
            if (!own.Contains(t.Namespace) || stubs.Contains(t.Name) || t.Name.Contains("<") || t.IsGenericTypeDefinition) continue;
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if (!f.IsLiteral) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            t.TypeInitializer?.Invoke(null, null);
        }
    }

    public void Boot(string scene = "InitSetting")
    {
        Engine.Boot(Engine.SceneIndex(scene));
    }

    /// <summary>A new run, as a restart makes one: the statics as new, from scene 0.</summary>
    public void Restart(string scene = "InitSetting")
    {
        if (Engine.Running) Engine.End();
        Hook();
        Boot(scene);
    }

    public void Step(int frames = 1)
    {
        for (int i = 0; i < frames; i++)
        {
            Engine.Step();
            Spare();
        }
    }

    public void Seconds(float s) => Step(Math.Max(1, (int)Math.Ceiling(s / Engine.FrameDelta)));

    /// <summary>Framework_Call_JNI kills the process when the program quits; once it has started, the
    /// test host keeps its statics and drops the component, so a quit only ends the run.</summary>
    static void Spare()
    {
        if (!Engine.Running) return;
        foreach (Framework_Call_JNI jni in UnityEngine.Object.FindObjectsOfType<Framework_Call_JNI>())
            UnityEngine.Object.DestroyImmediate(jni);
    }

    /// <summary>A console command, applied at the next frame, which is stepped.</summary>
    public void Console(string line, int frames = 1)
    {
        ConsoleInput.Enqueue(line);
        Step(frames);
    }

    public string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

    public string[] Lines(string prefix)
    {
        lock (Output) return Output.Where(l => l.StartsWith(prefix)).ToArray();
    }

    /// <summary>Runs the action with this thread's culture set to that name, as a cabinet set to that locale has it.</summary>
    public static void InCulture(string name, Action action)
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo(name);
        try { action(); } finally { CultureInfo.CurrentCulture = culture; }
    }

    public void Dispose()
    {
        if (Engine.Running) Engine.End();
        Engine.Output = Console_Out;
        try { Directory.Delete(AppFolder, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
    }

    static readonly Action<string> Console_Out = Engine.Output;
}

public static class Wait
{
    /// <summary>Steps frames, sleeping between them, until the condition holds (for the program's own threads).</summary>
    public static bool Until(Func<bool> condition, float seconds = 3f)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (!condition())
        {
            if (clock.Elapsed.TotalSeconds > seconds) return false;
            if (Engine.Running) Engine.Step();
            System.Threading.Thread.Sleep(20);
        }
        return true;
    }
}
