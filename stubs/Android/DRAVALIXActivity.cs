// Stand-in for the framework's Java activity (com.DRAVALIX.Framework.DRAVALIXActivity): the
// restart broadcast and the USB link to the I/O board (IOBoard.cs).
using System;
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
    }
}
