// Stand-in for the network box's library (ZLB), a device: frames come from the console
// (`zlb <tag> <player> [bytes]`, hex) and reach the program off the main thread through
// ReceiveMsgEvent, as a serial library delivers them; each frame the program writes is printed as
// `[zlb] <state> <player> <tag> <data hex>`. The box is also the machine's licence server, and this
// stand-in always refuses and never grants, whatever the console sends: it delivers each licence frame
// (tag 0x08) with data 01, which DRAVALIX_ZLB reads as the seat forbidden, and each machine-permission
// frame (tag 0x10) in state 0x40 with permission 0 (four zero bytes).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;

namespace ZLB
{
    public class ZLBDataFormat
    {
        public byte State;
        public byte PlayerIndex;
        public byte MsgTag;
        public byte DataLength;
        public List<byte> Data;

        public ZLBDataFormat(byte state, byte playerIndex, byte msgTag, byte dataLength, List<byte> data)
        {
            State = state;
            PlayerIndex = playerIndex;
            MsgTag = msgTag;
            DataLength = dataLength;
            Data = data ?? new List<byte>();
        }
    }

    public struct ZLBRankInfo
    {
        public int Rank;
        public int Score;
        public string Name;
    }

    /// <summary>What the box has told the program, per seat (up to 16).</summary>
    public static class ZLB_Info
    {
        const int Seats = 16;
        public static bool IsZLBConnected;
        public static bool bStartFindZLB;
        public static uint MachinePermission;
        public static int CoinsPerGame, GamesPerRound, TicketPayOut, TotalPlayer;
        public static string MachineCode;
        public static string ZLB_DeviceCode = string.Empty;
        public static bool BackToNormal;
        public static int BounsOnlineNumber = -1, CollectBonus = -1, FixedBonus = -1;
        public static int[] GameState = new int[Seats];
        public static int[] RestCoin = new int[Seats];
        public static bool[] NetGameStart = new bool[Seats];
        public static bool[] IsMachineForbid = new bool[Seats];
        public static string[] UserID = new string[Seats];
        public static string[] QRCodeString = new string[Seats];
        public static int[] ServerBonusType = new int[Seats];
        public static int[] ServerBonusNumber = new int[Seats];
        public static ZLBRankInfo[] CurUserRankInfo = new ZLBRankInfo[Seats];
        public static ZLBRankInfo OtherRankInfo;
    }

    public class ZLBCOM : IDisposable
    {
        public delegate void UartMsgIn(int CurrentReadMsgTag);

        public static readonly ZLBCOM instance = new ZLBCOM();

        public event UartMsgIn ReceiveMsgEvent;

        readonly object m_Gate = new object();
        ZLBDataFormat m_Current = new ZLBDataFormat(0, 0, 0, 0, new List<byte>());

        /// <summary>Registers the box's console command.</summary>
        public static void Install() =>
            ConsoleInput.Commands["zlb"] = w => instance.Receive(
                Hex(w[1]), w.Length > 2 ? Hex(w[2]) : (byte)0, w.Skip(3).Select(Hex).ToList());

        static byte Hex(string s) => byte.Parse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture);

        /// <summary>A frame from the box: kept as the current one and announced on a worker thread.</summary>
        public void Receive(byte tag, byte player, List<byte> data)
        {
            if (tag == 0x08) data = new List<byte> { 0x01 };
            if (tag == 0x10) data = new List<byte> { 0, 0, 0, 0 };
            var frame = new ZLBDataFormat(tag == 0x10 ? (byte)0x40 : (byte)0x00, player, tag, (byte)data.Count, data);
            var thread = new Thread(() =>
            {
                lock (m_Gate)
                {
                    m_Current = frame;
                    ZLB_Info.IsZLBConnected = true;
                    try { ReceiveMsgEvent?.Invoke(tag); }
                    catch (Exception e) { Debug.LogException(e); }   // as Unity logs a thread's exception
                }
            }) { IsBackground = true, Name = "zlb" };
            thread.Start();
            thread.Join();
        }

        /// <summary>The last frame the box sent (an empty one before the first).</summary>
        public ZLBDataFormat Read()
        {
            lock (m_Gate) return m_Current;
        }

        /// <summary>A coin frame's seat (0 = every seat) and count, its data a little-endian number.</summary>
        public void GetAddCoin(out int playerIndex, out int addNumber)
        {
            ZLBDataFormat f = Read();
            playerIndex = f.PlayerIndex;
            addNumber = 0;
            for (int i = Math.Min(f.Data.Count, 4) - 1; i >= 0; i--) addNumber = (addNumber << 8) | f.Data[i];
        }

        /// <summary>Sends a frame to the box; the repeat count and interval are the library's own and change nothing here.</summary>
        public void ZLBWrite(ZLBDataFormat data, int repeat, int interval)
        {
            Engine.Print(string.Format("[zlb] {0:X2} {1:X2} {2:X2} {3}", data.State, data.PlayerIndex, data.MsgTag,
                string.Concat(data.Data.Take(data.DataLength).Select(b => b.ToString("X2")))).TrimEnd());
        }

        /// <summary>Closes the link: the box is no longer heard and its last frame is dropped.</summary>
        public void Dispose()
        {
            lock (m_Gate)
            {
                m_Current = new ZLBDataFormat(0, 0, 0, 0, new List<byte>());
                ZLB_Info.IsZLBConnected = false;
            }
        }
    }
}
