// Stand-in for the cabinet's I/O board, a device: it answers each frame the program writes (0x55,
// output fields, checksum) with a reply frame (0xAA, input fields, checksum) laid out by the setting
// folder's DRAVALIX_UART_Write.ini and DRAVALIX_UART_Read.ini. On USB the reply goes into the
// 1024-byte ring that DRAVALIXActivity's USB_Read hands over; SerialBoard.cs plugs boards into serial
// ports. Inputs come from the console (`io`), outputs that change are printed as
// `[board] <field>=<value>`, and `board off` unplugs the boards (they answer nothing).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace AndroidSide
{
    public static class IOBoard
    {
        public const int RingSize = 1024;

        public static bool Connected = true;
        internal static readonly byte[] Ring = new byte[RingSize];
        internal static int Rear;

        /// <summary>The board on USB, and the boards on serial ports while they are plugged in.</summary>
        internal static readonly Board Usb = new Board("DRAVALIX_UART_Write.ini", "DRAVALIX_UART_Read.ini", false);
        internal static readonly List<Board> Boards = new List<Board> { Usb };

        /// <summary>Registers the board's console commands.</summary>
        public static void Install()
        {
            ConsoleInput.Commands["io"] = w => Input(w[1], int.Parse(w[2]), w.Length > 3 ? float.Parse(w[3], System.Globalization.CultureInfo.InvariantCulture) : 0f);
            ConsoleInput.Commands["board"] = w =>
            {
                Connected = w[1] == "on";
                lock (Boards) foreach (Board b in Boards) b.Clear();
            };
        }

        /// <summary>Each board with that input reports it in its next reply, or in every reply for that many seconds; unplugged, they take none.</summary>
        public static void Input(string field, int value, float seconds = 0f)
        {
            if (!Connected) return;
            Board[] boards;
            lock (Boards) boards = Boards.Where(b => b.HasInput(field)).ToArray();
            if (boards.Length == 0) throw new ArgumentException("the board has no input " + field);
            foreach (Board b in boards) b.Input(field, value, seconds > 0 ? Time.unscaledTime + seconds : float.NaN);
        }

        /// <summary>Name and bit width of each field of a layout file, in frame order.</summary>
        static List<KeyValuePair<string, int>> Layout(string file) =>
            File.ReadAllText(GlobalSetting.GetSettingPath() + file).Split('\n').Select(l => l.Trim('\r').Split('\t'))
                .Where(c => c.Length >= 3 && c[0].Length > 0).Select(c => new KeyValuePair<string, int>(c[0], int.Parse(c[2]))).ToList();

        static int Checksum(IEnumerable<byte> bytes) => ~bytes.Sum(b => b) & 0xFF;

        /// <summary>A frame from the program over USB: its outputs are taken and, if plugged in, a reply goes into the ring.</summary>
        internal static int Write(byte[] buffer, int offset, int count)
        {
            int n = Math.Min(count, buffer.Length - offset);
            byte[] reply = Usb.Answer(buffer, offset, n);
            if (reply == null) return n;
            foreach (byte b in reply)
            {
                Ring[Rear] = b;
                Rear = (Rear + 1) % RingSize;
            }
            return n;
        }

        /// <summary>One board: the layout it is made for, its outputs as last seen and the inputs it still has to report.</summary>
        internal class Board
        {
            readonly string m_OutputFile, m_InputFile;
            /// <summary>The program's last two data bytes are its frame counter and the echo of the board's, not outputs.</summary>
            readonly bool m_Synchronized;
            readonly Dictionary<string, int> m_Outputs = new Dictionary<string, int>();
            /// <summary>Input values with the time they end; NaN: for one reply.</summary>
            readonly Dictionary<string, KeyValuePair<int, float>> m_Inputs = new Dictionary<string, KeyValuePair<int, float>>();

            public Board(string outputFile, string inputFile, bool synchronized)
            {
                m_OutputFile = outputFile;
                m_InputFile = inputFile;
                m_Synchronized = synchronized;
            }

            public bool HasInput(string field) => Layout(m_InputFile).Any(f => f.Key == field);

            public void Input(string field, int value, float until)
            {
                lock (m_Inputs) m_Inputs[field] = new KeyValuePair<int, float>(value, until);
            }

            public void Clear()
            {
                lock (m_Inputs) m_Inputs.Clear();
            }

            public int FrameLength => Layout(m_OutputFile).Sum(f => f.Value) / 8 + 2;

            /// <summary>The reply to a frame from the program at offset, or null when that is no whole frame or the board is unplugged.</summary>
            public byte[] Answer(byte[] buffer, int offset, int count)
            {
                if (!Connected) return null;
                List<KeyValuePair<string, int>> outputs = Layout(m_OutputFile), inputs = Layout(m_InputFile);
                int length = outputs.Sum(f => f.Value) / 8 + 2;
                if (count < length || buffer[offset] != 0x55 || Checksum(buffer.Skip(offset).Take(length - 1)) != buffer[offset + length - 1]) return null;

                int bit = 0;
                foreach (var field in outputs)
                {
                    int value = 0, start = bit;
                    for (int i = 0; i < field.Value; i++, bit++)
                        value = (value << 1) | ((buffer[offset + 1 + bit / 8] >> (7 - bit % 8)) & 1);
                    m_Outputs.TryGetValue(field.Key, out int last);
                    m_Outputs[field.Key] = value;
                    if (value != last && !(m_Synchronized && start >= (length - 4) * 8)) Engine.Print("[board] " + field.Key + "=" + value);
                }

                var reply = new byte[inputs.Sum(f => f.Value) / 8 + 2];
                reply[0] = 0xAA;
                bit = 0;
                lock (m_Inputs)
                    foreach (var field in inputs)
                    {
                        int value = 0;
                        if (m_Inputs.TryGetValue(field.Key, out var input))
                        {
                            value = input.Key;
                            if (float.IsNaN(input.Value) || input.Value <= Time.unscaledTime) m_Inputs.Remove(field.Key);
                        }
                        for (int i = field.Value - 1; i >= 0; i--, bit++)
                            reply[1 + bit / 8] |= (byte)(((value >> i) & 1) << (7 - bit % 8));
                    }
                reply[reply.Length - 1] = (byte)Checksum(reply.Take(reply.Length - 1));
                return reply;
            }
        }
    }
}
