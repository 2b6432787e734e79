// Stand-in for the turntables behind com.dravalix.sensor.node.DevNodeManager, a device: the console's
// `turn <char> [seconds]` makes a turntable send that byte (g/l: player 1 left/right from node "_a",
// j/i: player 2 from node "_b"; a node without a suffix sends all four) every read delay, for that
// long or one frame. Each packet goes to the manager's IDataReceive listener on a worker thread,
// and readLastData gives the byte being sent, 0 when the turntable stands still.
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
        static byte s_Byte;
        static float s_Until = float.NegativeInfinity;

        readonly AndroidJavaProxy m_Listener;
        string m_Path = "";
        int m_ReadDelay = 10;
        float m_Carry;

        public DevNodeManager(object activity, int type) : this(activity, type, null) { }

        public DevNodeManager(object activity, int type, AndroidJavaProxy listener)
        {
            m_Listener = listener;
        }

        /// <summary>Registers the turntables' console command.</summary>
        public static void Install() =>
            ConsoleInput.Commands["turn"] = w => Turn(w[1][0], w.Length > 2 ? float.Parse(w[2], CultureInfo.InvariantCulture) : 0f);

        /// <summary>The turntables send that byte from the next frame on, for that many seconds or one frame.</summary>
        public static void Turn(char c, float seconds)
        {
            s_Byte = (byte)c;
            s_Until = Time.unscaledTime + Math.Max(0f, seconds - Engine.FrameDelta);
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

        public byte[] readLastData() => new[] { Sending && Sends(s_Byte) ? s_Byte : (byte)0 };

        static bool Sending => Time.unscaledTime < s_Until + 1e-4f;

        /// <summary>Each frame, the packets of one frame's time, at one per read delay.</summary>
        static void Send()
        {
            if (!Sending) return;
            DevNodeManager[] started;
            lock (s_Started) started = s_Started.ToArray();
            foreach (DevNodeManager m in started.Where(m => m.m_Listener != null && m.Sends(s_Byte)))
            {
                m.m_Carry += Engine.FrameDelta * 1000f;
                int packets = (int)(m.m_Carry / m.m_ReadDelay);
                m.m_Carry -= packets * m.m_ReadDelay;
                var received = new byte[] { s_Byte };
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
