// Stand-in for the cabinet's I/O board on USB, a device: it answers each frame the program writes
// (0x55, output fields, checksum) with a reply frame (0xAA, input fields, checksum) laid out by the
// setting folder's DRAVALIX_UART_Write.ini and DRAVALIX_UART_Read.ini, into the 1024-byte ring
// that DRAVALIXActivity's USB_Read hands over. Inputs come from the console (`io`), outputs that
// change are printed as `[board] <field>=<value>`, and `board off` unplugs it (it answers nothing).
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

        static readonly Dictionary<string, int> s_Outputs = new Dictionary<string, int>();
        /// <summary>Input values with the time they end; NaN: for one reply.</summary>
        static readonly Dictionary<string, KeyValuePair<int, float>> s_Inputs = new Dictionary<string, KeyValuePair<int, float>>();

        /// <summary>Registers the board's console commands.</summary>
        public static void Install()
        {
            ConsoleInput.Commands["io"] = w => Input(w[1], int.Parse(w[2]), w.Length > 3 ? float.Parse(w[3], System.Globalization.CultureInfo.InvariantCulture) : 0f);
            ConsoleInput.Commands["board"] = w =>
            {
                Connected = w[1] == "on";
                s_Inputs.Clear();
            };
        }

        /// <summary>The board reports that input in its next reply, or in every reply for that many seconds; unplugged, it takes none.</summary>
        public static void Input(string field, int value, float seconds = 0f)
        {
            if (!Connected) return;
            if (!Layout("DRAVALIX_UART_Read.ini").Any(f => f.Key == field)) throw new ArgumentException("the board has no input " + field);
            s_Inputs[field] = new KeyValuePair<int, float>(value, seconds > 0 ? Time.unscaledTime + seconds : float.NaN);
        }

        /// <summary>Name and bit width of each field of a layout file, in frame order.</summary>
        static List<KeyValuePair<string, int>> Layout(string file) =>
            File.ReadAllText(GlobalSetting.GetSettingPath() + file).Split('\n').Select(l => l.Trim('\r').Split('\t'))
                .Where(c => c.Length >= 3 && c[0].Length > 0).Select(c => new KeyValuePair<string, int>(c[0], int.Parse(c[2]))).ToList();

        static int Checksum(IEnumerable<byte> bytes) => ~bytes.Sum(b => b) & 0xFF;

        /// <summary>A frame from the program: its outputs are taken and, if plugged in, a reply goes into the ring.</summary>
        internal static int Write(byte[] buffer, int offset, int count)
        {
            int n = Math.Min(count, buffer.Length - offset);
            if (!Connected) return n;
            List<KeyValuePair<string, int>> outputs = Layout("DRAVALIX_UART_Write.ini"), inputs = Layout("DRAVALIX_UART_Read.ini");
            int length = outputs.Sum(f => f.Value) / 8 + 2;
            if (n < length || buffer[offset] != 0x55 || Checksum(buffer.Skip(offset).Take(length - 1)) != buffer[offset + length - 1]) return n;

            int bit = 0;
            foreach (var field in outputs)
            {
                int value = 0;
                for (int i = 0; i < field.Value; i++, bit++)
                    value = (value << 1) | ((buffer[offset + 1 + bit / 8] >> (7 - bit % 8)) & 1);
                s_Outputs.TryGetValue(field.Key, out int last);
                s_Outputs[field.Key] = value;
                if (value != last) Engine.Print("[board] " + field.Key + "=" + value);
            }

            var reply = new byte[inputs.Sum(f => f.Value) / 8 + 2];
            reply[0] = 0xAA;
            bit = 0;
            foreach (var field in inputs)
            {
                int value = 0;
                if (s_Inputs.TryGetValue(field.Key, out var input))
                {
                    value = input.Key;
                    if (float.IsNaN(input.Value) || input.Value <= Time.unscaledTime) s_Inputs.Remove(field.Key);
                }
                for (int i = field.Value - 1; i >= 0; i--, bit++)
                    reply[1 + bit / 8] |= (byte)(((value >> i) & 1) << (7 - bit % 8));
            }
            reply[reply.Length - 1] = (byte)Checksum(reply.Take(reply.Length - 1));
            foreach (byte b in reply)
            {
                Ring[Rear] = b;
                Rear = (Rear + 1) % RingSize;
            }
            return n;
        }
    }
}
