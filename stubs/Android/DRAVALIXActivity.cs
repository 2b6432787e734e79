// Stand-in for the framework's Java activity (com.DRAVALIX.Framework.DRAVALIXActivity): the
// restart broadcast, the USB link to the I/O board (IOBoard.cs), the clock (logged, this machine's
// clock left alone) and the machine information, read from this machine.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace AndroidSide
{
    [JavaClass("com.DRAVALIX.Framework.DRAVALIXActivity")]
    public class DRAVALIXActivity
    {
        /// <summary>How long the restart receiver waits before it starts the app again.</summary>
        public const int RestartDelayMs = 1000;

        public void OnInit(object unityActivity) { }

        public void onDestroy() { }

        /// <summary>"RestartAPK" asks the restart receiver to start the app again; the app goes on until it quits.</summary>
        public void BroadcastMessage(string message)
        {
            Engine.Print("[android] broadcast " + message);
            if (message == "RestartAPK")
            {
                AndroidSystem.Relaunch(RestartDelayMs);
            }
        }

        /// <summary>Runs the "date -s" command that sets the cabinet's clock; here it is shown and this machine's clock is left alone.</summary>
        public bool SetLocalTime(string command)
        {
            Engine.Print("[android] " + command);
            return true;
        }

        public int USB_Write(byte[] buffer, int offset, int count) => IOBoard.Write(buffer, offset, count);

        /// <summary>The whole ring that the board fills; Get_miUSBReadRear says how far.</summary>
        public byte[] USB_Read() => IOBoard.Ring;

        public static int Get_miUSBReadRear() => IOBoard.Rear;

        /// <summary>The processor's name, from /proc/cpuinfo.</summary>
        public string getCpuName() => Field("/proc/cpuinfo", "model name", ':') ?? Field("/proc/cpuinfo", "Hardware", ':') ?? Environment.ProcessorCount + " processors";

        public string getOs() => (Field("/etc/os-release", "PRETTY_NAME", '=') ?? Environment.OSVersion.ToString()).Trim('"');

        public string getProuduct()
        {
            string dmi = "/sys/class/dmi/id/product_name";
            return File.Exists(dmi) ? File.ReadAllText(dmi).Trim() : Environment.MachineName;
        }

        /// <summary>MemTotal of /proc/meminfo in GB, e.g. "23.5 GB".</summary>
        public string getTotalMemory2()
        {
            return (long.Parse(Field("/proc/meminfo", "MemTotal", ':').Split(' ')[0]) / 1048576.0).ToString("0.0") + " GB";
        }

        /// <summary>The value after the separator on the first line of the file that starts with the key.</summary>
        static string Field(string file, string key, char separator)
        {
            if (!File.Exists(file)) return null;
            string line = File.ReadLines(file).FirstOrDefault(l => l.StartsWith(key) && l.IndexOf(separator) > 0);
            return line?.Substring(line.IndexOf(separator) + 1).Trim();
        }
    }
}
