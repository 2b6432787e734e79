// Stand-in for the Loom helper script (thread to main-thread dispatch): actions queued from any
// thread run on the main thread in the next frame's Update phase.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Loom : MonoBehaviour
{
    static readonly List<Action> s_Queue = new List<Action>();
    static bool s_Hooked;

    public static void Initialize()
    {
        lock (s_Queue)
        {
            if (s_Hooked) return;
            s_Hooked = true;
        }
        Engine.FrameUpdate += RunQueued;
    }

    public static void QueueOnMainThread(Action action)
    {
        Initialize();
        lock (s_Queue) s_Queue.Add(action);
    }

    static void RunQueued()
    {
        Action[] due;
        lock (s_Queue)
        {
            due = s_Queue.ToArray();
            s_Queue.Clear();
        }
        foreach (Action a in due)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
