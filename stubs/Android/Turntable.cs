// Stand-in for the turntables behind com.dravalix.sensor.node.DevNodeManager, a device: the console's
// `turn <char> [seconds]` makes a turntable send that byte (g/l: player 1 left/right from node "_a",
// j/i: player 2 from node "_b"; a node without a suffix sends all four) every read delay, for that
// long or one frame. Each turntable keeps its own byte, so both can turn at once. Each packet goes to
// the manager's IDataReceive listener on a worker thread, and readLastData gives the byte being sent
// (player 1's first on a node without a suffix), 0 when the turntables stand still.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;

namespace AndroidSide
{
    [JavaClass("com.dravalix.sensor.node.DevNodeManager")]
    public class DevNodeManager
    {
        static readonly List<DevNodeManager> s_Started = new List<DevNodeManager>();
        static readonly byte[] s_Byte = new byte[2];
        static readonly float[] s_Until = { float.NegativeInfinity, float.NegativeInfinity };

        readonly AndroidJavaProxy m_Listener;
        string m_Path = "";
        int m_ReadDelay = 10;
        readonly float[] m_Carry = new float[2];

        public DevNodeManager(object activity, int type) : this(activity, type, null) { }

        public DevNodeManager(object activity, int type, AndroidJavaProxy listener)
        {
            m_Listener = listener;
        }

        /// <summary>Registers the turntables' console command.</summary>
        public static void Install() =>
            ConsoleInput.Commands["turn"] = w => Turn(w[1][0], w.Length > 2 ? float.Parse(w[2], CultureInfo.InvariantCulture) : 0f);

        /// <summary>The byte's turntable sends it from the next frame on, for that many seconds or one frame.</summary>
        public static void Turn(char c, float seconds)
        {
            int t = c == 'j' || c == 'i' ? 1 : 0;
            s_Byte[t] = (byte)c;
            s_Until[t] = Time.unscaledTime + Math.Max(0f, seconds - Engine.FrameDelta);
        }

        public object open(string path)
        {
            m_Path = path;
            return path;
        }

        public void setReadDelay(int ms) => m_ReadDelay = Math.Max(1, ms);

        public void start()
        {
            lock (s_Started) s_Started.Add(this);
            Engine.FrameUpdate -= Send;
            Engine.FrameUpdate += Send;
        }

        public void close()
        {
            lock (s_Started) s_Started.Remove(this);
        }

        bool Sends(byte b) =>
            m_Path.EndsWith("_a") ? b == 'g' || b == 'l' : m_Path.EndsWith("_b") ? b == 'j' || b == 'i' : true;

        public byte[] readLastData() => new[] { s_Byte.Where((b, t) => Sending(t) && Sends(b)).FirstOrDefault() };

        static bool Sending(int t) => Time.unscaledTime < s_Until[t] + 1e-4f;

        /// <summary>Each frame, the packets of one frame's time, at one per read delay.</summary>
        static void Send()
        {
            DevNodeManager[] started;
            lock (s_Started) started = s_Started.ToArray();
            for (int t = 0; t < 2; t++)
                foreach (DevNodeManager m in started.Where(m => Sending(t) && m.m_Listener != null && m.Sends(s_Byte[t])))
                {
                    m.m_Carry[t] += Engine.FrameDelta * 1000f;
                    int packets = (int)(m.m_Carry[t] / m.m_ReadDelay);
                    m.m_Carry[t] -= packets * m.m_ReadDelay;
                    var received = new byte[] { s_Byte[t] };
                    var worker = new Thread(() =>
                    {
                        for (int i = 0; i < packets; i++) m.m_Listener.Invoke("onReceive", new object[] { received, 1 });
                    });
                    worker.Start();
                    worker.Join();
                }
        }
    }
}
