// Stand-in for the cabinet's I/O board on a serial port, a device: when a run starts and Config.ini
// names a port under Folder ([UART] comX for Framework_UART_Manager's layout, [COM] comX for
// Framework_COM_Manager's DRAVALIX_UART_Write1.ini/Read1.ini), socat makes that port as the slave
// of a pseudo-terminal and relays its master to this board over socat's standard input and output;
// the board answers as IOBoard.cs's does, on its own thread, with the same console commands. The
// run's end unplugs it, and socat ends with the process when that is killed.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using UnityEngine;

namespace AndroidSide
{
    public class SerialBoard
    {
        public const string Folder = "/tmp/dravalix-serial/";

        static readonly List<SerialBoard> s_Plugged = new List<SerialBoard>();

        readonly string m_Port;
        readonly IOBoard.Board m_Board;
        readonly Process m_Socat;
        readonly Thread m_Thread;

        [DllImport("__Internal")]
        static extern void mono_dllmap_insert(IntPtr assembly, string dll, string func, string tdll, string tfunc);

        /// <summary>Plugs the boards in at each run's start and out at its end. A pseudo-terminal has no
        /// modem lines, and Mono's helper fails SerialPort.Open when it cannot set DTR and RTS on one:
        /// its set_signal goes to isatty instead (1 on a terminal), for this process's ports.</summary>
        public static void Install()
        {
            mono_dllmap_insert(IntPtr.Zero, "MonoPosixHelper", "set_signal", "libc.so.6", "isatty");
            mono_dllmap_insert(IntPtr.Zero, "MonoPosixHelper", null, "MonoPosixHelper", null);
            Engine.RunStarted += PlugIn;
            Engine.RunEnded += Unplug;
        }

        static void PlugIn()
        {
            string config = GlobalSetting.GetSettingPath() + "Config.ini";
            if (!File.Exists(config)) return;
            PlugIn(IniConfig.ReadString("UART", "comX", "usb", config), new IOBoard.Board("DRAVALIX_UART_Write.ini", "DRAVALIX_UART_Read.ini", false));
            PlugIn(IniConfig.ReadString("COM", "comX", "usb", config), new IOBoard.Board("DRAVALIX_UART_Write1.ini", "DRAVALIX_UART_Read1.ini", true));
        }

        static void PlugIn(string port, IOBoard.Board board)
        {
            if (!port.StartsWith(Folder) || s_Plugged.Exists(s => s.m_Port == port)) return;
            var serial = new SerialBoard(port, board);
            s_Plugged.Add(serial);
            lock (IOBoard.Boards) IOBoard.Boards.Add(board);
        }

        static void Unplug()
        {
            foreach (SerialBoard s in s_Plugged) s.Close();
            s_Plugged.Clear();
        }

        SerialBoard(string port, IOBoard.Board board)
        {
            m_Port = port;
            m_Board = board;
            Directory.CreateDirectory(Path.GetDirectoryName(port));
            File.Delete(port);
            m_Socat = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + port + " STDIO")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            });
            if (!SpinWait.SpinUntil(() => File.Exists(port), 5000)) throw new IOException("socat made no port " + port);
            m_Thread = new Thread(Serve) { IsBackground = true };
            m_Thread.Start();
        }

        /// <summary>Gathers what the program writes and answers each whole frame, bytes before a frame
        /// dropped, until socat ends.</summary>
        void Serve()
        {
            Stream from = m_Socat.StandardOutput.BaseStream, to = m_Socat.StandardInput.BaseStream;
            var held = new List<byte>();
            var chunk = new byte[256];
            try
            {
                for (int n; (n = from.Read(chunk, 0, chunk.Length)) > 0;)
                {
                    for (int i = 0; i < n; i++) held.Add(chunk[i]);
                    int length = m_Board.FrameLength;
                    while (held.Count >= length)
                    {
                        byte[] reply = m_Board.Answer(held.ToArray(), 0, held.Count);
                        held.RemoveRange(0, reply == null ? 1 : length);
                        if (reply == null) continue;
                        to.Write(reply, 0, reply.Length);
                        to.Flush();
                    }
                }
            }
            catch (Exception e)
            {
                if (!m_Socat.HasExited) UnityEngine.Debug.LogException(e);
            }
        }

        void Close()
        {
            lock (IOBoard.Boards) IOBoard.Boards.Remove(m_Board);
            m_Socat.Kill();
            m_Socat.WaitForExit();
            m_Thread.Join();
            m_Socat.Dispose();
            File.Delete(m_Port);
        }
    }
}
