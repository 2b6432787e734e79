// Stand-ins for the Java side that the project calls: Unity's current activity (the package name,
// the audio service) and the restart service. Android itself is not here: a restart ends the run
// and asks the host (player/) to start a new one from scene 0 after the delay.
using System;
using UnityEngine;

namespace AndroidSide
{
    /// <summary>What Android does for the app: the package it runs as, and relaunching it.</summary>
    public static class AndroidSystem
    {
        public const string DefaultPackage = "com.DRAVALIX.PaddleGame";

        /// <summary>The package from the environment (DRAVALIX_PACKAGE), so tests use their own setting folder.</summary>
        public static string PackageName
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("DRAVALIX_PACKAGE");
                return string.IsNullOrEmpty(p) ? DefaultPackage : p;
            }
        }

        /// <summary>Set by the host: start the app again from scene 0 after that many milliseconds.</summary>
        public static Action<int> Relaunch = ms => { };

        /// <summary>The relaunch is set up, then this run ends at once, as Android kills the process.</summary>
        public static void Restart(int ms)
        {
            Engine.Print("[android] restart in " + ms + " ms");
            Relaunch(ms);
            Engine.Kill();
        }
    }

    [JavaClass("com.unity3d.player.UnityPlayer")]
    public class UnityPlayer
    {
        public static Activity currentActivity { get; } = new Activity();
    }

    public class Activity
    {
        public string getPackageName() => AndroidSystem.PackageName;

        public object getSystemService(string name) => name == "audio" ? AudioManager.Instance : null;
    }

    /// <summary>The music stream's volume, 0..15, kept for the run.</summary>
    public class AudioManager
    {
        internal static readonly AudioManager Instance = new AudioManager();
        int m_Music = 10;

        public int getStreamMaxVolume(int stream) => 15;
        public int getStreamVolume(int stream) => stream == 3 ? m_Music : 0;
        public void setStreamVolume(int stream, int index, int flags)
        {
            if (stream != 3) return;
            m_Music = Math.Max(0, Math.Min(15, index));
            Engine.Print("[android] music volume " + m_Music);
        }
    }

    [JavaClass("com.DRAVALIX.RestartGame.Restart")]
    public class Restart
    {
        public static Restart getInstance(string caller) => new Restart();

        public void restart(int ms) => AndroidSystem.Restart(ms);
    }
}
