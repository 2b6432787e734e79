// The console of DESIGN.md: one command a line on standard input, applied at the next frame.
// Standard input is read a byte at a time and a line only when the last one has been taken, so
// what a run has not read is still there for the next run.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public static class ConsoleInput
    {
        /// <summary>Commands of the device stand-ins, by their first word.</summary>
        public static readonly Dictionary<string, Action<string[]>> Commands = new Dictionary<string, Action<string[]>>();

        static readonly Queue<string> s_Lines = new Queue<string>();
        static readonly SemaphoreSlim s_Taken = new SemaphoreSlim(0);
        static Thread s_Reader;

        /// <summary>Starts reading standard input on a background thread.</summary>
        public static void StartReading(Stream input)
        {
            if (s_Reader != null) return;
            s_Reader = new Thread(() => ReadLoop(input)) { IsBackground = true, Name = "console" };
            s_Reader.Start();
        }

        static void ReadLoop(Stream input)
        {
            var line = new List<byte>();
            var one = new byte[1];
            while (true)
            {
                int n;
                try { n = input.Read(one, 0, 1); }
                catch (IOException) { return; }
                if (n <= 0) return;
                if (one[0] != (byte)'\n') { line.Add(one[0]); continue; }
                Enqueue(Encoding.UTF8.GetString(line.ToArray()).TrimEnd('\r'));
                line.Clear();
                s_Taken.Wait();
            }
        }

        /// <summary>Queues a command as if it were typed (tests, and what the last run left unread).</summary>
        public static void Enqueue(string line)
        {
            lock (s_Lines) s_Lines.Enqueue(line);
        }

        /// <summary>Lines read but not applied yet, taken out (a restart hands them to the next run).</summary>
        public static string[] TakeUnread()
        {
            lock (s_Lines)
            {
                string[] rest = s_Lines.ToArray();
                s_Lines.Clear();
                return rest;
            }
        }

        internal static void Apply()
        {
            string[] lines;
            lock (s_Lines)
            {
                lines = s_Lines.ToArray();
                s_Lines.Clear();
            }
            foreach (string line in lines)
            {
                try { Run(line); }
                catch (Exception e) { Engine.Print("console: " + line + ": " + e.Message); }
                if (s_Reader != null && s_Taken.CurrentCount == 0) s_Taken.Release();
            }
        }

        static float Seconds(string[] w, int i) => w.Length > i ? float.Parse(w[i], CultureInfo.InvariantCulture) : 0f;

        static void Run(string line)
        {
            string[] w = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) return;
            switch (w[0])
            {
                case "key":
                    Input.Press((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true), Seconds(w, 2));
                    break;
                case "click":
                    Input.Click(Seconds(w, 1), Seconds(w, 2));
                    break;
                case "type":
                    GameObject go = Engine.LiveObjects().FirstOrDefault(g => g.name == w[1] || Engine.PathOf(g) == w[1]);
                    UI.InputField field = go == null ? null : go.GetComponent<UI.InputField>();
                    if (field == null) throw new ArgumentException("no InputField on " + w[1]);
                    field.EndEdit(string.Join(" ", w.Skip(2)));
                    break;
                case "gui":
                    bool timed = w.Length > 2 && float.TryParse(w[w.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out _);
                    GUI.Press(string.Join(" ", w.Skip(1).Take(w.Length - (timed ? 2 : 1))), timed ? Seconds(w, w.Length - 1) : 0f);
                    break;
                case "battery":
                    SystemInfo.SetBattery(float.Parse(w[1], CultureInfo.InvariantCulture), (BatteryStatus)Enum.Parse(typeof(BatteryStatus), w[2], true));
                    break;
                case "quit":
                    Application.Quit();
                    break;
                default:
                    if (!Commands.TryGetValue(w[0], out Action<string[]> command)) throw new ArgumentException("unknown command");
                    command(w);
                    break;
            }
        }
    }
}
