/*
 * Bridges the game to a serial-connected ZLB box through ZLBCOM. Incoming frames arrive in
 * OnDataReceived, which dispatches on the message tag and stores results in ZLB_Info or private
 * fields; the game later polls them with read-and-clear getters such as GetNetStartGame,
 * GetMatchBonus or GetBonus. Outgoing frames are built by the Send*, GameOver and ApplyBonus
 * methods, and by coroutines started in Start that wait for ZLB_Info.IsZLBConnected and repeat
 * requests until the replies land. Multi-byte payload fields are little-endian: Int2ByteArr writes
 * the low byte first, and decoders reverse the bytes before Byte2Int, which reads the high byte
 * first. Several outgoing frames carry SendMsgCheckNum as their first byte, and CheckNumAdd
 * advances it once a reply has enabled counting.
 */
using System;
using System.IO;
using ZLB;
using System.Collections;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;
using System.Security.Cryptography;
using ZXing;
using ZXing.QrCode;
using UnityEngine;
public class DRAVALIX_ZLB : MonoBehaviour
{
    #region 全局参数

    /// <summary>
    /// Set by the first Awake; any later copy destroys its GameObject, and OnDestroy disposes
    /// ZLBCOM only when the component being destroyed is this instance.
    /// </summary>
    public static DRAVALIX_ZLB instance = null;

    /// <summary>
    /// One texture per seat, created at 256x256 in Start and filled by IESetQRCode once every seat
    /// has a QR string; GetQRTexture checks only the upper index bound.
    /// </summary>
    public Texture2D[] QRTexture { get; private set; }

    /// <summary>
    /// Sizes MatchRank, sets the license bit arithmetic in case 0x08 (bit 16 minus the one-based
    /// seat), and bounds the seat checks in IsAvailable, GetPermission and GetForbid.
    /// </summary>
    const int MAX_PLAYER = 16;

    /// <summary>
    /// Latest frame taken from ZLBCOM.instance.Read(). Every reception overwrites it, so HasData
    /// and every case in OnDataReceived refer to the frame that triggered the current call.
    /// </summary>
    ZLBDataFormat curReadZLBData;

    [HideInInspector]
    public bool bGetQRCode { get; private set; }

    [HideInInspector]
    public bool bGetServerTime { get; private set; }

    //检验数字
    public int SendMsgCheckNum = 0;
    int CurrentSendIndex = 0;

    /// <summary>
    /// Latched by case 0x6F when the server grants a non-zero bonus type, and consumed by GetBonus.
    /// Only the most recent seat is kept, so a second grant before GetBonus replaces the first.
    /// </summary>
    bool BonusGet = false;
    int BonusPlayerIndex;

    /// <summary>
    /// Queued through Loom.QueueOnMainThread with the zero-based seat from a 0x07 frame, or -1 when
    /// the frame addressed all seats with PlayerIndex 0.
    /// </summary>
    public Action<int> NetGameStartEvent;
    /// <summary>
    /// Queued the same way after a 0x16 frame; handlers get PlayerIndex - 1 whether or not it is a
    /// valid seat, so they must check the index themselves.
    /// </summary>
    public Action<int> UserIDGetEvent;

    /// <summary>
    /// Queued for every received frame, after the tag switch has updated state, and receives the
    /// tag value that ZLBCOM reported.
    /// </summary>
    public Action<int> ReceiveMsgEvent;

    /// <summary>
    /// Unlike the other events, this one is invoked directly inside OnDataReceived rather than
    /// queued, and it receives the tag 0x73.
    /// </summary>
    public Action<int> ServerDateTimeGetEvent;

    /// <summary>
    /// Stays false until a reply whose tag is in TagNeedCheckNum carries 0 in its first data byte.
    /// That reply bumps SendMsgCheckNum once, and from then on CheckNumAdd advances it after each
    /// matching send.
    /// </summary>
    bool CanCheckNumAdd = false;

    /// <summary>
    /// Per-seat ticket counts, sized in Init. SendTicket sends a seat's value and resets it to 0,
    /// and sends nothing while it is 0.
    /// </summary>
    public int [] TicketCollect;

    /// <summary>
    /// Sixteen seat flags, with seat i stored at bit 15 - i; CheckLicense copies each seat's bit
    /// into ZLB_Info.IsMachineForbid.
    /// </summary>
    ushort License;

    /// <summary>
    /// Cap for the single-byte count in the 0x68 collect frame; anything above it is carried over
    /// to later sends.
    /// </summary>
    const int MAXLENGTH = 0xFF;

    /// <summary>
    /// Indexed by stage and sent as 2-byte little-endian values in reply to tags 0x0B and 0x0C;
    /// filled through SetStageTime and SetStageWinScore.
    /// </summary>
    List<int> listStageTime;
    List<int> listStageWinScore;
    /// <summary>
    /// Set by 0x12 and 0x14 frames and cleared by GetMatchInfo.
    /// </summary>
    int netMatchCountingTime;
    int netMatchPlayerCount;
    int netHighestScore;

    /// <summary>
    /// Payload of the last 0xFF frame, held by reference until GetTransmissionData hands it out and
    /// clears it.
    /// </summary>
    List<byte> listDataTransmission;

    /// <summary>
    /// Toggled with F4. While true, each frame is appended to ReadStr, which keeps at most five
    /// lines and is drawn by OnGUI.
    /// </summary>
    bool ShowDebug;
    string ReadStr = string.Empty;
    int iDebugRevIndex;
    /// <summary>
    /// Per-seat value from 0x0A frames, zeroed on every 0x07 frame; sized by MAX_PLAYER, not by the
    /// configured seat count.
    /// </summary>
    private int[] MatchRank = new int[MAX_PLAYER];
    #endregion

    /// <summary>
    /// Tags 101, 104, 108 and 109 (0x65, 0x68, 0x6C and 0x6D) drive the check number both on
    /// receive and in CheckNumAdd. The 0x6A and 0x6B sends carry no check byte and do not advance
    /// it.
    /// </summary>
    Byte[] TagNeedCheckNum = new byte[4] { 101, 104, 108, 109 };

    /// <summary>
    /// Filled by AddCollectList with two 0x68 entries per seat. Other code raises Number, and
    /// IE_CollectSend flushes a value after it has stayed unchanged for over five seconds.
    /// </summary>
    public List<CollectType> CollectList = new List<CollectType>();

    #region 初始化

    /// <summary>
    /// Keeps the first component; a second one destroys its whole GameObject, not only the
    /// component.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        // Init must run first because it allocates QRTexture and the stage lists that the loop
        // below and the coroutines use.
        Init();

        // Primes curReadZLBData with whatever ZLBCOM currently holds, before the reception event
        // is subscribed further down.
        curReadZLBData = ZLBCOM.instance.Read();

        for (int i = 0; i < GlobalSetting.iTotalPlayers; i++)
        {

            QRTexture[i] = new Texture2D(256, 256);

        }
  

        // Coroutines are started by name, and StopAllCoroutines in OnDestroy ends them. The QR,
        // device-code and daily-record coroutines first wait for ZLB_Info.IsZLBConnected.
        StartCoroutine("IESetQRCode");
        StartCoroutine("IEGetZLBDeviceCode");
        StartCoroutine("IEDailyRecordSend");
        // From here on, every frame from ZLBCOM is routed through OnDataReceived; OnDestroy
        // removes the subscription.
        ZLBCOM.instance.ReceiveMsgEvent += new ZLBCOM.UartMsgIn(OnDataReceived);
        Framework_Menu_Manager.OnMenuEvent += new Framework_Menu_Manager.MenuEvent(OnMenuEvent);
        StartCoroutine("IE_CollectSend");

        // Restores the machine permission saved by case 0x10, with the third argument serving as
        // the fallback when the key yields nothing.
        ZLB_Info.MachinePermission = (UInt32)IniConfig.ReadInt("ZLB", "MP", 11223344, GlobalSetting.GetConfigPath());

        Loom.Initialize();
    }

    void Update()
    {
        // Toggling also resets the counter and the text, so the overlay starts fresh each time it
        // is shown.
        if (Input.GetKeyDown(KeyCode.F4))
        {
            ShowDebug = !ShowDebug;
            iDebugRevIndex = 0;
            ReadStr = string.Empty;
        }
    }

    void OnGUI()
    {
        if (ShowDebug)
        {
            GUI.Button(new Rect(150, 0, 600, 100), ReadStr);
        }
    }

    void OnDestroy()
    {
        // Removal uses a new delegate with the same target and method, which matches the one added
        // in Start because delegate removal compares target and method.
        StopAllCoroutines();
        ZLBCOM.instance.ReceiveMsgEvent -= new ZLBCOM.UartMsgIn(OnDataReceived);
        Framework_Menu_Manager.OnMenuEvent -= new Framework_Menu_Manager.MenuEvent(OnMenuEvent);
        // Only the registered instance disposes the shared ZLBCOM; a destroyed duplicate does not
        // dispose it.
        if (instance == this)
            ZLBCOM.instance.Dispose();
    }

    /// <summary>
    /// Reads seat i's bit by shifting a ushort copy left by i, which truncates to 16 bits, then
    /// right by 15, leaving only the former bit 15 - i. Example: with License 0x4000, seat 1 gives
    /// 0x4000 &lt;&lt; 1 = 0x8000, &gt;&gt; 15 = 1, so seat 1 is forbidden; seat 0 gives 0x4000
    /// &gt;&gt; 15 = 0.
    /// </summary>
    void CheckLicense()
    {
        for (int i = 0; i < GlobalSetting.iTotalPlayers; i++)
        {
            var tL = License;
            tL <<= i;
            tL >>= 15;
            if (tL == 1)
                ZLB_Info.IsMachineForbid[i] = true;
            else
                ZLB_Info.IsMachineForbid[i] = false;
        }
    }

    /// <summary>
    /// Runs once from Start before any frame is read. It sizes per-seat arrays from
    /// GlobalSetting.iTotalPlayers and seeds ZLB_Info with menu settings, game state 1 and each
    /// seat's current coin-in count.
    /// </summary>
    void Init()
    {
        // CollectList must be filled before IE_CollectSend starts iterating it.
        AddCollectList();

        TicketCollect = new int[GlobalSetting.iTotalPlayers];

        QRTexture = new Texture2D[GlobalSetting.iTotalPlayers];
        ZLB_Info.CoinsPerGame = GlobalSetting.GetCoinsPerRound();
        ZLB_Info.GamesPerRound = 1;
        ZLB_Info.TicketPayOut = GlobalSetting.GetMenuPayOut();
        ZLB_Info.TotalPlayer = GlobalSetting.iTotalPlayers;
        ZLB_Info.MachineCode = GlobalSetting.GetMachineCode();

        for (int i = 0; i < GlobalSetting.iTotalPlayers; i++)
        {
            ZLB_Info.GameState[i] = 1;
        }

        for (int i = 0; i < GlobalSetting.iTotalPlayers; i++)
        {
            ZLB_Info.RestCoin[i] = GlobalSetting.GetCoinIn(i);
        }

        ZLB_Info.BackToNormal = false;

        listStageTime = new List<int>();
        listStageWinScore = new List<int>();

        bGetQRCode = false;
        bGetServerTime = false;
    }

    /// <summary>
    /// Settings are re-read and pushed to the box with SetMenuValue only on leaving the menu, since
    /// the menu may have changed coins per round, payout or seat count.
    /// </summary>
    void OnMenuEvent(bool bEnter, bool bExitSave)
    {
        if (!bEnter)
        {
            ZLB_Info.CoinsPerGame = GlobalSetting.GetCoinsPerRound();
            ZLB_Info.TicketPayOut = GlobalSetting.GetMenuPayOut();
            ZLB_Info.TotalPlayer = GlobalSetting.iTotalPlayers;

            SetMenuValue();
        }
    }

    #endregion

    #region 信息交互处理
    /// <summary>
    /// Handles one frame per call: refreshes curReadZLBData, optionally logs it, checks whether the
    /// check number may start counting, applies the tag-specific effect, then queues
    /// ReceiveMsgEvent. Seat numbers in frames are one-based, with 0 meaning all seats, hence the
    /// recurring PlayerIndex - 1.
    /// </summary>
    public void OnDataReceived(int CurrentReadMsgTag)
    {
        curReadZLBData = ZLBCOM.instance.Read();

        if (ShowDebug)
        {
            ++iDebugRevIndex;
            // After five receptions, the oldest line is cut before the new one is added, so the
            // overlay shows the last five frames.
            if (iDebugRevIndex > 5)
            {
                ReadStr = ReadStr.Substring(ReadStr.IndexOf("\n") + 1);
            }
            ReadStr = ReadStr + iDebugRevIndex + "_" + "状态：";
            ReadStr += curReadZLBData.State.ToString("X2");
            ReadStr += ".位号：";
            ReadStr += curReadZLBData.PlayerIndex.ToString("X2");
            ReadStr += ".标签：";
            ReadStr += curReadZLBData.MsgTag.ToString("X2");
            ReadStr += ".长度：";
            ReadStr += curReadZLBData.DataLength.ToString("X2");
            ReadStr += ".数据体：";
            ReadStr += byteToHexStr(curReadZLBData.Data.ToArray());
            ReadStr += "\n";
            Debug.Log(ReadStr);
        }

        // Passes only until the first matching reply with a 0 first byte; after that, the block is
        // skipped for good.
        if (!CanCheckNumAdd)
        {
            for (int i = 0; i < TagNeedCheckNum.Length; i++)
            {
                if (TagNeedCheckNum[i] == CurrentReadMsgTag && HasData(1) && curReadZLBData.Data[0] == 0)
                {
                    CanCheckNumAdd = true;
                    SendMsgCheckNum++;
                    break;
                }
            }

        }

        switch (curReadZLBData.MsgTag)
        {
            // Refreshes every seat's rest-coin mirror from GlobalSetting without changing the
            // stored counts.
            case 0x05:
                for (int i = 0; i < GlobalSetting.iTotalPlayers; i++)
                {
                    ZLB_Info.RestCoin[i] = GlobalSetting.GetCoinIn(i);
                }

                break;

            case 0x06:
                int PlayerIndex, AddNumber;
                // ZLBCOM supplies a one-based seat. After decrementing, -1 gives AddNumber coins
                // to every seat, and an out-of-range seat is ignored.
                ZLBCOM.instance.GetAddCoin(out PlayerIndex, out AddNumber);
                PlayerIndex--;
                if (PlayerIndex == -1)
                {
                    for (int Index = 0; Index < GlobalSetting.iTotalPlayers; Index++)
                    {
                        GlobalSetting.InsertCoinsFromZLB(Index, AddNumber);
                        ZLB_Info.RestCoin[Index] = GlobalSetting.GetCoinIn(Index);
                    }
                }
                else if (IsSeatIndex(PlayerIndex))
                {
                    GlobalSetting.InsertCoinsFromZLB(PlayerIndex, AddNumber);
                    ZLB_Info.RestCoin[PlayerIndex] = GlobalSetting.GetCoinIn(PlayerIndex);
                }
                break;

            case 0x07:

                // Seat 0 flags all seats. An invalid non-zero seat leaves through break before the
                // event is queued and before the rank reset.
                if (curReadZLBData.PlayerIndex == 0)
                {
                    for (int i = 0; i < GlobalSetting.iTotalPlayers; i++)
                        ZLB_Info.NetGameStart[i] = true;
                }
                else if (IsSeatIndex(curReadZLBData.PlayerIndex - 1))
                {
                    ZLB_Info.NetGameStart[curReadZLBData.PlayerIndex - 1] = true;
                }
                else
                {
                    break;
                }
                // Copied to a local so the queued closure keeps this frame's seat even after
                // curReadZLBData is replaced; it is -1 for the all-seats case.
                int StartPlayerIndex = curReadZLBData.PlayerIndex - 1;
                Loom.QueueOnMainThread(() =>
                {
                    if (NetGameStartEvent != null)
                    {
                        NetGameStartEvent(StartPlayerIndex);
                    }
                });

                // A new network game clears all ranks received through 0x0A.
                for (int i = 0; i < MatchRank.Length; i++)
                {
                    MatchRank[i] = 0;
                }
                break;

            case 0x08:

                // A Data[0] of 0x01 sets license bits and any other value clears them. Seat 0
                // applies to all seats; otherwise one-based seat n maps to bit 16 - n, matching
                // CheckLicense.
                if (curReadZLBData.Data[0] == 0x01)
                {
                    if (curReadZLBData.PlayerIndex == 0)
                    {
                        for (int i = 0; i < GlobalSetting.iTotalPlayers; i++)
                        {
                            IniConfig.Write("ZLB", "License", 0xFFFF, GlobalSetting.GetConfigPath());
                            License = 0xFFFF;
                        }
                    }
                    else
                    {
                        // Adds the bit only while it is still clear, so a repeated grant cannot
                        // carry into a neighbouring bit. Example: seat 2 with License 0 gives 0
                        // after both shifts, so 2^(16-2) = 0x4000 is added and saved as an int
                        // under "License".
                        var tLicense = License;
                        tLicense <<= curReadZLBData.PlayerIndex - 1;
                        tLicense >>= 15;
                        if (tLicense == 0)
                        {
                            License += (ushort)(Mathf.Pow(2, MAX_PLAYER - curReadZLBData.PlayerIndex));
                            IniConfig.Write("ZLB", "License", (int)License, GlobalSetting.GetConfigPath());
                        }
                    }
                }
                else
                {
                    if (curReadZLBData.PlayerIndex == 0)
                    {
                        for (int i = 0; i < GlobalSetting.iTotalPlayers; i++)
                        {
                            License = 0;
                        }
                    }
                    else
                    {
                        // Subtracts only when the bit is set, so repeating the clear cannot borrow
                        // from other bits.
                        var tLicense = License;
                        tLicense <<= curReadZLBData.PlayerIndex - 1;
                        tLicense >>= 15;
                        if (tLicense == 1)
                        {
                            License -= (ushort)(Mathf.Pow(2, MAX_PLAYER - curReadZLBData.PlayerIndex));
                        }
                    }
                }
                // Re-derives ZLB_Info.IsMachineForbid from the updated License for every
                // configured seat.
                CheckLicense();
                break;

            case 0x0A:

                if (!HasData(2)) break;
                // The bytes are swapped because Byte2Int reads the high byte first while the frame
                // sends the low byte first; Data [0x34, 0x12] yields 0x1234 = 4660.
                byte[] byHighest = new byte[2] { curReadZLBData.Data[1], curReadZLBData.Data[0] };
                // The bound is MatchRank's length (MAX_PLAYER), not the configured seat count.
                if (curReadZLBData.PlayerIndex > 0 && curReadZLBData.PlayerIndex - 1 < MatchRank.Length)
                {
                    MatchRank[curReadZLBData.PlayerIndex - 1] = Byte2Int(byHighest);
                }
                break;


            case 0x0B:

                print("读机台每关对应时间值");

                // Each stored time becomes two little-endian bytes, so n stages produce a 2n-byte
                // reply under tag 11 with state 0x80; values above 65535 lose their upper bits.
                List<byte> LBTime = new List<byte>();
                for (int i = 0; i < listStageTime.Count; i++)
                {
                    byte[] BTime = Int2ByteArr(listStageTime[i], 2);
                    for (int j = 0; j < 2; j++)
                    {
                        print(BTime[j]);
                        LBTime.Add(BTime[j]);
                    }
                }
                print(LBTime.Count);
                ZLBDataFormat WriteStageTime = new ZLBDataFormat(0x80, 0, 11, (Byte)LBTime.Count, LBTime);
                ZLBCOM.instance.ZLBWrite(WriteStageTime, 3, 0);
                break;

            case 0x0C:

                // Same layout as the 0x0B reply, carrying win scores under tag 12.
                List<byte> LBScore = new List<byte>();
                for (int i = 0; i < listStageWinScore.Count; i++)
                {
                    byte[] BScore = Int2ByteArr(listStageWinScore[i], 2);
                    for (int j = 0; j < 2; j++)
                    {
                        LBScore.Add(BScore[j]);
                    }
                }
                ZLBDataFormat WriteStageWinScore = new ZLBDataFormat(0x80, 0, 12, (Byte)LBScore.Count, LBScore);
                ZLBCOM.instance.ZLBWrite(WriteStageWinScore, 3, 0);
                break;

            case 0x0D:

                List<Byte> LBMode = new List<Byte>();
                // Emits rows in order of the number in column 0: for each i, it scans all rows for
                // column 0 equal to i and appends column 2 as four little-endian bytes. A row
                // whose column 0 lies outside 0..iRowCount-1 is never emitted, and int.Parse
                // throws on a non-numeric cell.
                for (int i = 0; i < Framework_GameInformation.DRAVALIX_Infor.iRowCount; i++)
                {
                    for (int j = 0; j < Framework_GameInformation.DRAVALIX_Infor.iRowCount; j++)
                    {
                        if (int.Parse(Framework_GameInformation.DRAVALIX_Infor.GetCell(j, 0)) == i)
                        {
                            Byte[] BMode = Int2ByteArr(int.Parse(Framework_GameInformation.DRAVALIX_Infor.GetCell(j, 2)), 4);
                            foreach (byte value in BMode)
                            {
                                LBMode.Add(value);
                            }
                        }
                    }
                }

                ZLBDataFormat WriteGameMode = new ZLBDataFormat(0x80, 0, 13, (Byte)(Framework_GameInformation.DRAVALIX_Infor.iRowCount * 4), LBMode);
                ZLBCOM.instance.ZLBWrite(WriteGameMode, 3, 0);
                break;
            case 0x10:
                // Only frames with state 0x40 change the permission. The data is read high byte
                // first without swapping, unlike the other multi-byte fields, and is saved under
                // "MP" so Start can restore it.
                if (curReadZLBData.State == 0x40)
                {
                    ZLB_Info.MachinePermission = (UInt32)Byte2Int(curReadZLBData.Data.ToArray());
                    IniConfig.Write("ZLB", "MP", ZLB_Info.MachinePermission.ToString(), GlobalSetting.GetConfigPath());
                }
                break;

            case 0x12:
                if (!HasData(3)) break;
                // Data[0] is the countdown and Data[1..2] the little-endian player count;
                // GetMatchInfo reads and clears both.
                netMatchCountingTime = curReadZLBData.Data[0];
                byte[] PlayerCount = new byte[2] { curReadZLBData.Data[2], curReadZLBData.Data[1] };
                netMatchPlayerCount = Byte2Int(PlayerCount);
                break;

            case 0x14:
                if (!HasData(3)) break;
                netMatchCountingTime = curReadZLBData.Data[0];
                // Decoded exactly like the 0x12 frame, into the same two fields.
                byte[] HighPlayerCount = new byte[2] { curReadZLBData.Data[2], curReadZLBData.Data[1] };
                netMatchPlayerCount = Byte2Int(HighPlayerCount);
                break;

            case 0x15:

                if (!HasData(4)) break;
                // Four little-endian bytes. GetMatchBonus returns this once and then resets it to
                // -1, so -1 means no new value.
                byte[] Bonus = new byte[4] { curReadZLBData.Data[3], curReadZLBData.Data[2], curReadZLBData.Data[1], curReadZLBData.Data[0] };
                ZLB_Info.BounsOnlineNumber = Byte2Int(Bonus);
                break;
            case 0x16:

                // The user ID is kept as an uppercase hex string, two characters per byte;
                // strToHexByte turns it back into bytes when the ID goes into outgoing frames.
                string DataString = byteToHexStr(curReadZLBData.Data.ToArray());
                if (IsSeatIndex(curReadZLBData.PlayerIndex - 1))
                {
                    ZLB_Info.UserID[curReadZLBData.PlayerIndex - 1] = DataString;
                }
                int UserPlayerIndex = curReadZLBData.PlayerIndex - 1;
                Loom.QueueOnMainThread(() =>
                {
                    if (UserIDGetEvent != null)
                    {
                        UserIDGetEvent(UserPlayerIndex);
                    }
                });

                break;
            case 0x17:
                // Rank is in bytes 0-3 and score in bytes 4-7, both little-endian, followed by the
                // UTF-8 name up to the smaller of DataLength and the bytes present. Example:
                // DataLength 12 with 12 bytes gives a 4-byte name; Math.Max keeps the size at 0
                // when DataLength is below 8.
                if (IsSeatIndex(curReadZLBData.PlayerIndex - 1) && HasData(8))
                {
                    byte[] Rank = new byte[4] { curReadZLBData.Data[3], curReadZLBData.Data[2], curReadZLBData.Data[1], curReadZLBData.Data[0] };
                    ZLB_Info.CurUserRankInfo[curReadZLBData.PlayerIndex - 1].Rank = Byte2Int(Rank);
                    Rank = new byte[4] { curReadZLBData.Data[7], curReadZLBData.Data[6], curReadZLBData.Data[5], curReadZLBData.Data[4] };
                    ZLB_Info.CurUserRankInfo[curReadZLBData.PlayerIndex - 1].Score = Byte2Int(Rank);
                    Rank = new byte[Math.Max(0, Math.Min(curReadZLBData.DataLength, curReadZLBData.Data.Count) - 8)];
                    for (int i = 0; i < Rank.Length; i++) Rank[i] = curReadZLBData.Data[i + 8];
                    ZLB_Info.CurUserRankInfo[curReadZLBData.PlayerIndex - 1].Name = Encoding.UTF8.GetString(Rank);
                }

                break;
            case 0x18:
                if (!HasData(8)) break;
                // Same layout as 0x17, but stored in the single OtherRankInfo slot without a seat
                // check.
                byte[] OtherRank = new byte[4] { curReadZLBData.Data[3], curReadZLBData.Data[2], curReadZLBData.Data[1], curReadZLBData.Data[0] };
                ZLB_Info.OtherRankInfo.Rank = Byte2Int(OtherRank);
                OtherRank = new byte[4] { curReadZLBData.Data[7], curReadZLBData.Data[6], curReadZLBData.Data[5], curReadZLBData.Data[4] };
                ZLB_Info.OtherRankInfo.Score = Byte2Int(OtherRank);
                OtherRank = new byte[Math.Max(0, Math.Min(curReadZLBData.DataLength, curReadZLBData.Data.Count) - 8)];
                for (int i = 0; i < OtherRank.Length; i++) OtherRank[i] = curReadZLBData.Data[i + 8];
                ZLB_Info.OtherRankInfo.Name = Encoding.UTF8.GetString(OtherRank);

                break;
            case 0x19:
                if (!HasData(4)) break;
                // Four little-endian bytes; GetCollectBonus resets the stored value to -1 after
                // reading it.
                byte[] GetCollectBonus = new byte[4] { curReadZLBData.Data[3], curReadZLBData.Data[2], curReadZLBData.Data[1], curReadZLBData.Data[0] };
                ZLB_Info.CollectBonus = Byte2Int(GetCollectBonus);
                break;
            case 0x1A:
                if (!HasData(4)) break;
                // Four little-endian bytes; GetFixedBonus resets the stored value to -1 after
                // reading it.
                byte[] GetFixedBonus = new byte[4] { curReadZLBData.Data[3], curReadZLBData.Data[2], curReadZLBData.Data[1], curReadZLBData.Data[0] };
                ZLB_Info.FixedBonus = Byte2Int(GetFixedBonus);
                break;

            case 0x1B:

                // Consumed by GetBackToNormal; a successful rank-info read also clears it.
                ZLB_Info.BackToNormal = true;

                break;
            case 28:
                if (!HasData(4)) break;
                // The ticket count is four little-endian bytes; the one-based seat minus 1 is
                // passed to GlobalSetting.PayTicketsOut.
                byte[] TicketOut = new byte[4] { curReadZLBData.Data[3], curReadZLBData.Data[2], curReadZLBData.Data[1], curReadZLBData.Data[0] };
                int TicketNumber = Byte2Int(TicketOut);
                GlobalSetting.PayTicketsOut(curReadZLBData.PlayerIndex - 1, TicketNumber);
                break;

            case 0x6F:
                if (IsSeatIndex(curReadZLBData.PlayerIndex - 1) && HasData(3))
                {
                    // Data[0] is the bonus type and Data[1..2] the little-endian amount. Type 0
                    // cancels any pending bonus; any other type latches this seat for GetBonus.
                    ZLB_Info.ServerBonusType[curReadZLBData.PlayerIndex - 1] = curReadZLBData.Data[0];
                    byte[] Bonusnumber = new byte[2] { curReadZLBData.Data[2], curReadZLBData.Data[1] };
                    ZLB_Info.ServerBonusNumber[curReadZLBData.PlayerIndex - 1] = Byte2Int(Bonusnumber);

                    if (ZLB_Info.ServerBonusType[curReadZLBData.PlayerIndex - 1] == 0)
                    {
                        BonusGet = false;
                    }
                    else
                    {
                        BonusGet = true;
                        BonusPlayerIndex = curReadZLBData.PlayerIndex - 1;
                    }
                }
                break;
            case 0x70:
                if (IsSeatIndex(curReadZLBData.PlayerIndex - 1))
                {
                    // Decoded with Encoding.Default and stripped of trailing NUL padding;
                    // IESetQRCode waits until every seat has a non-empty string here.
                    ZLB_Info.QRCodeString[curReadZLBData.PlayerIndex - 1] = Encoding.Default.GetString(curReadZLBData.Data.ToArray()).TrimEnd('\0');
                }
                break;
            case 0x73:
                if (curReadZLBData.DataLength > 1 && HasData(6))
                {
                    // Six bytes give the year offset from 2000, then month, day, hour, minute and
                    // second, passed to WindowMod.SetDateNTime. A frame with DataLength of 1 or
                    // less, or fewer than six bytes, only logs an error and leaves bGetServerTime
                    // false.
                    int year = curReadZLBData.Data[0] + 2000;
                    int month = curReadZLBData.Data[1];
                    int day = curReadZLBData.Data[2];
                    int hour = curReadZLBData.Data[3];
                    int minute = curReadZLBData.Data[4];
                    int second = curReadZLBData.Data[5];

                    WindowMod.SetDateNTime(year, month, day, hour, minute, second);

                    Debug.Log("ServerTime:" + year + "-" + month + "-" + day + "_" + hour + ":" + minute + ":" + second);
                    bGetServerTime = true;
                    if (ServerDateTimeGetEvent != null)
                    {
                        ServerDateTimeGetEvent(curReadZLBData.MsgTag);
                    }
                }
                else
                {
                    Debug.Log("ServerTimeError");
                }
                break;

            case 0xFE:

                // The first payload byte is skipped and at most DataLength - 1 characters follow,
                // trimmed of NULs. Example: DataLength 5 with five bytes keeps characters 1 to 4.
                // A length of 0 leaves the code empty, so IEGetZLBDeviceCode keeps asking.
                ZLB_Info.ZLB_DeviceCode = Encoding.Default.GetString(curReadZLBData.Data.ToArray());
                int codeLength = Math.Min(curReadZLBData.DataLength - 1, ZLB_Info.ZLB_DeviceCode.Length - 1);
                ZLB_Info.ZLB_DeviceCode = codeLength > 0 ? ZLB_Info.ZLB_DeviceCode.Substring(1, codeLength).TrimEnd('\0') : string.Empty;

                break;

            case 0xFF:
                // Stores the frame's list itself rather than a copy.
                listDataTransmission = curReadZLBData.Data;
                break;

            default:
                break;
        }
        // Queued for every tag, including unhandled ones and cases that broke out early.
        Loom.QueueOnMainThread(() =>
        {
            if (ReceiveMsgEvent != null)
            {
                ReceiveMsgEvent(CurrentReadMsgTag);
            }
        });
    }

    /// <summary>
    /// Read-and-clear: returns true once per 0x07 start for that seat and resets the flag, so the
    /// next call returns false.
    /// </summary>
    public bool GetNetStartGame(int iPlayerIndex)
    {

        if (ZLB_Info.NetGameStart[iPlayerIndex])
        {
            ZLB_Info.NetGameStart[iPlayerIndex] = false;
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Returns the last 0x0A value for the seat without clearing it; values reset only when a 0x07
    /// frame arrives.
    /// </summary>
    public int GetMatchRank(int iPlayerIndex)
    {
        return MatchRank[iPlayerIndex];
    }

    /// <summary>
    /// Pads the list with zeros up to stage before the range check, so a stage above 0x7F still
    /// lengthens it while setting nothing, and a negative stage changes nothing. Example:
    /// SetStageTime(3, 60) on an empty list gives [0, 0, 0, 60].
    /// </summary>
    public void SetStageTime(int stage, int time)
    {
        if (stage >= listStageTime.Count)
        {
            while (listStageTime.Count <= stage)
            {
                listStageTime.Add(0);
            }
        }
        if (stage >= 0 && stage <= 0x7F)
        {
            listStageTime[stage] = time;
        }
    }

    /// <summary>
    /// Same padding and 0..0x7F range rule as SetStageTime, applied to the list sent on tag 0x0C.
    /// </summary>
    public void SetStageWinScore(int stage, int score)
    {
        if (stage >= listStageWinScore.Count)
        {
            while (listStageWinScore.Count <= stage)
            {
                listStageWinScore.Add(0);
            }
        }
        if (stage >= 0 && stage <= 0x7F)
        {
            listStageWinScore[stage] = score;
        }
    }

    /// <summary>
    /// Returns the last 0x12/0x14 values and zeroes them, so a second call without a new frame
    /// yields 0 and 0.
    /// </summary>
    public void GetMatchInfo(out int countingTime, out int playerCount)
    {
        countingTime = netMatchCountingTime;
        playerCount = netMatchPlayerCount;
        netMatchCountingTime = 0;
        netMatchPlayerCount = 0;
    }

    /// <summary>
    /// Read-and-clear. A stored 0 counts as no score, so a genuine score of 0 also returns false.
    /// </summary>
    public bool GetHighestScore(out int highestScore)
    {
        highestScore = netHighestScore;
        netHighestScore = 0;
        return (highestScore == 0) ? (false) : (true);
    }

    /// <summary>
    /// After one call, later calls return -1 until a new 0x15 frame stores a value.
    /// </summary>
    public int GetMatchBonus()
    {
        int OnBonus = ZLB_Info.BounsOnlineNumber;
        ZLB_Info.BounsOnlineNumber = -1;
        return OnBonus;
    }

    /// <summary>
    /// A non-empty Name marks pending data: it is copied out, the slot is cleared with Name set to
    /// null, and BackToNormal is cleared as well. Otherwise RankInfo holds null and zeros and the
    /// result is false.
    /// </summary>
    public bool GetCurUserRankInfo(int PlayerIndex, out ZLBRankInfo RankInfo)
    {
        ZLBRankInfo TemRank = new ZLBRankInfo();
        if (ZLB_Info.CurUserRankInfo[PlayerIndex].Name != string.Empty && ZLB_Info.CurUserRankInfo[PlayerIndex].Name != null)
        {
            ZLB_Info.BackToNormal = false;
            TemRank.Name = ZLB_Info.CurUserRankInfo[PlayerIndex].Name;
            TemRank.Rank = ZLB_Info.CurUserRankInfo[PlayerIndex].Rank;
            TemRank.Score = ZLB_Info.CurUserRankInfo[PlayerIndex].Score;
            RankInfo = TemRank;

            ZLB_Info.CurUserRankInfo[PlayerIndex].Score = 0;
            ZLB_Info.CurUserRankInfo[PlayerIndex].Rank = 0;
            ZLB_Info.CurUserRankInfo[PlayerIndex].Name = null;
            return true;
        }
        else
        {
            TemRank.Name = null;
            TemRank.Rank = 0;
            TemRank.Score = 0;
            RankInfo = TemRank;
            return false;
        }
    }

    /// <summary>
    /// Same hand-off for OtherRankInfo, except that on failure the slot's current fields are copied
    /// out instead of zeros.
    /// </summary>
    public bool GetOtherRankInfo(out ZLBRankInfo RankInfo)
    {
        ZLBRankInfo TemRank = new ZLBRankInfo();
        if (ZLB_Info.OtherRankInfo.Name != string.Empty && ZLB_Info.OtherRankInfo.Name != null)
        {
            ZLB_Info.BackToNormal = false;
            TemRank.Name = ZLB_Info.OtherRankInfo.Name;
            TemRank.Rank = ZLB_Info.OtherRankInfo.Rank;
            TemRank.Score = ZLB_Info.OtherRankInfo.Score;
            RankInfo = TemRank;

            ZLB_Info.OtherRankInfo.Score = 0;
            ZLB_Info.OtherRankInfo.Rank = 0;
            ZLB_Info.OtherRankInfo.Name = null;
            return true;
        }
        else
        {
            TemRank.Name = ZLB_Info.OtherRankInfo.Name;
            TemRank.Rank = ZLB_Info.OtherRankInfo.Rank;
            TemRank.Score = ZLB_Info.OtherRankInfo.Score;
            RankInfo = TemRank;
            return false;
        }
    }

    /// <summary>
    /// Read-and-reset to -1, in the same way as GetMatchBonus.
    /// </summary>
    public int GetCollectBonus()
    {
        int OnBonus = ZLB_Info.CollectBonus;
        ZLB_Info.CollectBonus = -1;
        return OnBonus;
    }

    /// <summary>
    /// Read-and-reset to -1, in the same way as GetMatchBonus.
    /// </summary>
    public int GetFixedBonus()
    {
        int OnBonus = ZLB_Info.FixedBonus;
        ZLB_Info.FixedBonus = -1;
        return OnBonus;
    }
    /// <summary>
    /// Returns true once per 0x1B frame, then false until the next one.
    /// </summary>
    public bool GetBackToNormal()
    {
        if (ZLB_Info.BackToNormal)
        {
            ZLB_Info.BackToNormal = false;
            return true;
        }
        else
        {
            return false;
        }

    }

    #endregion

    #region 主动发送处理

    /// <summary>
    /// Reused on every tick, so the loop creates no new wait object.
    /// </summary>
    WaitForSeconds WFS01 = new WaitForSeconds(0.1f);
    /// <summary>
    /// Polls CollectList every 0.1 s. TimeNoIn[i] measures how long entry i has kept the same
    /// non-zero Number; once that exceeds 5 s, a 0x68 frame is sent and Number is reduced by the
    /// reported amount. Any change restarts the timer, so counts are sent only after activity
    /// pauses.
    /// </summary>
    IEnumerator IE_CollectSend()
    {
        List<int> PreNumber = new List<int>();
        List<float> TimeNoIn = new List<float>();
        byte Length = 0;
        while (true)
        {
            for (int i = 0; i < CollectList.Count; i++)
            {
                // Grows the tracking lists in step with CollectList, so entries added later get
                // their own timer.
                while (TimeNoIn.Count < CollectList.Count)
                {
                    TimeNoIn.Add(0);
                    PreNumber.Add(0);
                }
                if (PreNumber[i] != CollectList[i].Number)
                {
                    PreNumber[i] = CollectList[i].Number;
                    TimeNoIn[i] = 0;
                }
                else
                {
                    TimeNoIn[i] += 0.1f;
                }
                if (CollectList[i].Number != 0)
                {
                    if (TimeNoIn[i] > 5)
                    {
                        List<Byte> DataList = new List<Byte>();
                        switch (CollectList[i].Tag)
                        {
                            case 0x68:
 
                                // 24 bytes: check number, 20-byte user ID padded with zeros,
                                // reported count, rest coins plus the count truncated to a byte,
                                // and the entry's Type.
                                Length = 24;
                                DataList.Add((Byte)SendMsgCheckNum);
                                if (ZLB_Info.UserID[CollectList[i].PlayerIndex] != null)
                                {
                                    Byte[] IDString = strToHexByte(ZLB_Info.UserID[CollectList[i].PlayerIndex]);
                                    for (int j = 0; j < 20; j++)
                                    {
                                        if (j< IDString.Length)
                                        {
                                            DataList.Add(IDString[j]);
                                        }else
                                        {
                                            DataList.Add(0);
                                        }
                                    }
                                }
                                else
                                {
                                    for (int j = 0; j < 20; j++)
                                    {
                                        DataList.Add(0);
                                    }
                                }
                                // Reports at most 255 in one frame; the remainder stays in the
                                // entry.
                                DataList.Add(CollectList[i].Number <= MAXLENGTH ? (Byte)CollectList[i].Number : (Byte)MAXLENGTH);
                                int RestCoin = ZLB_Info.RestCoin[CollectList[i].PlayerIndex] + CollectList[i].Number;
                                DataList.Add((Byte)RestCoin);
                                DataList.Add(CollectList[i].Type);

                                // CollectType is a struct and the list indexer returns a copy, so
                                // the entry is replaced whole. Example: Number 300 sends 255 and
                                // leaves 45; on the next tick PreNumber 300 differs from 45, so
                                // the timer restarts and the 45 goes out about five seconds later.
                                CollectList[i] = new CollectType
                                {
                                    PlayerIndex = CollectList[i].PlayerIndex,
                                    Tag = CollectList[i].Tag,
                                    Number = CollectList[i].Number <= MAXLENGTH ? 0 : CollectList[i].Number - MAXLENGTH,
                                    Type = CollectList[i].Type
                                };

                                break;
                            default:
                                break;
                        }
                        // The seat is sent one-based; Length was set in the case above for 0x68
                        // entries, the only tag AddCollectList creates.
                        ZLBDataFormat WriteCollectInfo = new ZLBDataFormat(0x00, (Byte)(CollectList[i].PlayerIndex + 1), CollectList[i].Tag, Length, DataList);
                        ZLBCOM.instance.ZLBWrite(WriteCollectInfo, 0x06, -1);
                        TimeNoIn[i] = 0;

                        // Advances the check number so the next check-numbered frame carries a new
                        // value.
                        CheckNumAdd(WriteCollectInfo.MsgTag);
                    }
                }
                else
                {
                    TimeNoIn[i] = 0;
                }

            }
            yield return WFS01;
        }
    }

    /// <summary>
    /// Sends tag 0x65 with 24 bytes: check number, 20-byte user ID padded with zeros (all zeros
    /// without an ID), stage as one byte, and score as two little-endian bytes. Example: score 300
    /// adds 0x2C, 0x01; a score above 65535 keeps only its low 16 bits.
    /// </summary>
    public void GameOver(int PlayerIndex, int GameStage, int Score)
    {
        List<byte> DataList = new List<byte>();

        DataList.Add((Byte)SendMsgCheckNum);  // 新的检验数字处理
        if (ZLB_Info.UserID[PlayerIndex] != null)
        {
            Byte[] IDString = strToHexByte(ZLB_Info.UserID[PlayerIndex]);
            for (int j = 0; j < 20; j++)
            {
                if (j < IDString.Length)
                {
                    DataList.Add(IDString[j]);
                }
                else
                {
                    DataList.Add(0);
                }
            }
        }
        else
        {
            for (int j = 0; j < 20; j++)
            {
                DataList.Add(0);
            }
        }
        DataList.Add((Byte)GameStage);
        Byte[] By = Int2ByteArr(Score, 2);
        foreach (Byte value in By)
        {
            DataList.Add(value);
        }
        ZLBDataFormat WriteCollectInfo = new ZLBDataFormat(0x00, (Byte)(PlayerIndex + 1), 0x65, 24, DataList);
        ZLBCOM.instance.ZLBWrite(WriteCollectInfo, 0x05, 3);

        CheckNumAdd(WriteCollectInfo.MsgTag);
    }

    /// <summary>
    /// Extended 0x65 frame of 29 bytes: the 24-byte layout followed by ball count (2 bytes), hit
    /// rate (1 byte) and calorie (2 bytes), with multi-byte values little-endian.
    /// </summary>
    public void GameOver(int PlayerIndex, int GameStage, int Score, int BallCount, int HitRate, int Calorie)
    {
        List<byte> DataList = new List<byte>();

        DataList.Add((Byte)SendMsgCheckNum);  // 新的检验数字处理
        if (ZLB_Info.UserID[PlayerIndex] != null)
        {
            Byte[] IDString = strToHexByte(ZLB_Info.UserID[PlayerIndex]);
            for (int j = 0; j < 20; j++)
            {
                if (j < IDString.Length)
                {
                    DataList.Add(IDString[j]);
                }
                else
                {
                    DataList.Add(0);
                }
            }
        }
        else
        {
            for (int j = 0; j < 20; j++)
            {
                DataList.Add(0);
            }
        }
        DataList.Add((Byte)GameStage);
        Byte[] By = Int2ByteArr(Score, 2);
        foreach (Byte value in By)
        {
            DataList.Add(value);
        }
        By = Int2ByteArr(BallCount, 2);
        foreach (Byte value in By)
        {
            DataList.Add(value);
        }
        DataList.Add((Byte)HitRate);
        By = Int2ByteArr(Calorie, 2);
        foreach (Byte value in By)
        {
            DataList.Add(value);
        }

        ZLBDataFormat WriteCollectInfo = new ZLBDataFormat(0x00, (Byte)(PlayerIndex + 1), 0x65, 29, DataList);
        ZLBCOM.instance.ZLBWrite(WriteCollectInfo, 0x05, 3);

        CheckNumAdd(WriteCollectInfo.MsgTag);
    }

    /// <summary>
    /// Entry of the active error set; Tag is stored as true whenever an entry is added.
    /// </summary>
    public struct ErrorInfo
    {
        public Byte ErrorCode;
        public bool Tag;

        public ErrorInfo(Byte errorCode, bool tag)
        {
            ErrorCode = errorCode;
            Tag = tag;
        }
    }
    List<ErrorInfo> ErrorList = new List<ErrorInfo>();
    /// <summary>
    /// Empties the set and sends tag 0x67 with no data, reporting that no errors are active.
    /// </summary>
    public void ClearError()
    {
        ErrorList.Clear();
        ZLBDataFormat WriteError = new ZLBDataFormat(0x40, 0, 0x67, 0, new List<byte>());
        ZLBCOM.instance.ZLBWrite(WriteError, 0, 0);
    }

    /// <summary>
    /// ErrorList holds the active codes, and every change resends the complete list under tag 0x67.
    /// Tag true adds a code but returns silently if it is already active. Tag false removes a
    /// present code and sends nothing for an absent one. Example: with [3, 7] active, SendError(3,
    /// false) sends [7].
    /// </summary>
    public void SendError(Byte ErrorCode, bool Tag = true)
    {
        bool isIn = false;
        for (int i = 0; i < ErrorList.Count; i++)
        {
            if (ErrorList[i].ErrorCode == ErrorCode)
            {
                isIn = true;
                if (Tag == true)
                {
                    return;
                }
                else
                {
                    ErrorList.RemoveAt(i);
                    break;
                }
            }
        }
        if (isIn)
        {
            List<Byte> DataList = new List<byte>();
            for (int i = 0; i < ErrorList.Count; i++)
            {
                DataList.Add(ErrorList[i].ErrorCode);
            }
            ZLBDataFormat WriteError = new ZLBDataFormat(0x40, 0, 0x67, (byte)DataList.Count, DataList);
            ZLBCOM.instance.ZLBWrite(WriteError, 0, 0);
        }
        else
        {
            if (Tag == true)
            {
                ErrorList.Add(new ErrorInfo(ErrorCode, Tag));
                List<Byte> DataList = new List<byte>();
                for (int i = 0; i < ErrorList.Count; i++)
                {
                    DataList.Add(ErrorList[i].ErrorCode);
                }
                ZLBDataFormat WriteError = new ZLBDataFormat(0x40, 0, 0x67, (byte)DataList.Count, DataList);
                ZLBCOM.instance.ZLBWrite(WriteError, 0, 0);
            }
        }
    }

    /// <summary>
    /// Sends tag 0x6A with 23 bytes: 20-byte user ID, stage, and score as two little-endian bytes.
    /// There is no check-number byte, and CheckNumAdd leaves the counter alone because 0x6A is not
    /// in TagNeedCheckNum.
    /// </summary>
    public void SendStageEnd(int PlayerIndex, int GameStage, int Score)
    {
        if (PlayerIndex >= GlobalSetting.iTotalPlayers) return;
        List<Byte> DataList = new List<Byte>();
        if (ZLB_Info.UserID[PlayerIndex] != null)
        {
            Byte[] IDString = strToHexByte(ZLB_Info.UserID[PlayerIndex]);
            for (int i = 0; i < 20; i++)
            {
                if (i < IDString.Length)
                {
                    DataList.Add(IDString[i]);
                }
                else
                {
                    DataList.Add(0);
                }
            }
        }
        else
        {
            for (int i = 0; i < 20; i++)
            {
                DataList.Add(0);
            }
        }
        DataList.Add((Byte)GameStage);
        Byte[] By = Int2ByteArr(Score, 2);

        for (int i = 0; i < By.Length; i++)
        {
            DataList.Add(By[i]);
        }
        ZLBDataFormat WriteEndInfo = new ZLBDataFormat(0x00, (Byte)(PlayerIndex + 1), 0x6A, 23, DataList);
        ZLBCOM.instance.ZLBWrite(WriteEndInfo, 0x05, 3);

        CheckNumAdd(WriteEndInfo.MsgTag);
    }


    /// <summary>
    /// Sends tag 0x6B with 21 bytes, the 20-byte user ID followed by the mode as one byte; like
    /// SendStageEnd, it has no check byte.
    /// </summary>
    public void SendGameMode(int PlayerIndex, int GameMode)
    {
        if (PlayerIndex >= GlobalSetting.iTotalPlayers) return;

        List<Byte> DataList = new List<Byte>();
        if (ZLB_Info.UserID[PlayerIndex] != null)
        {
            Byte[] IDString = strToHexByte(ZLB_Info.UserID[PlayerIndex]);
            for (int i = 0; i < 20; i++)
            {
                if (i < IDString.Length)
                {

                    DataList.Add(IDString[i]);
                }
                else
                {
                    DataList.Add(0);
                }
            }
        }
        else
        {
            for (int i = 0; i < 20; i++)
            {
                DataList.Add(0);
            }
        }

        DataList.Add((Byte)GameMode);
        ZLBDataFormat WriteModeInfo = new ZLBDataFormat(0x00, (Byte)(PlayerIndex + 1), 0x6B, 21, DataList);
        ZLBCOM.instance.ZLBWrite(WriteModeInfo, 0x05, 3);

        CheckNumAdd(WriteModeInfo.MsgTag);
    }

    /// <summary>
    /// Sends the seat's accumulated TicketCollect as tag 0x6C in 24 bytes: check number, 20-byte
    /// user ID, a byte that is 1 when a user ID is present and 0 otherwise, and the count as two
    /// little-endian bytes. The counter is then zeroed.
    /// </summary>
    public void SendTicket(int PlayerIndex)
    {
        if (TicketCollect[PlayerIndex] != 0)
        {
            Byte[] TempByte;
            List<Byte> DataList = new List<Byte>();
            DataList.Add((Byte)(SendMsgCheckNum));
            if (ZLB_Info.UserID[PlayerIndex] != null)
            {
                TempByte = strToHexByte(ZLB_Info.UserID[PlayerIndex]);
                for (int j = 0; j < 20; j++)
                {
                    if (j < TempByte.Length)
                    {
                        DataList.Add(TempByte[j]);
                    }
                    else
                    {
                        DataList.Add(0);
                    }
                }
            }
            else
            {
                for (int j = 0; j < 20; j++)
                {
                    DataList.Add(0);
                }
            }
            if (ZLB_Info.UserID[PlayerIndex] != null)
            {
                DataList.Add(1);
            }
            else
            {
                DataList.Add(0x00);
            }
            TempByte = Int2ByteArr(TicketCollect[PlayerIndex], 2);
            for (int i = 0; i < TempByte.Length; i++)
            {
                DataList.Add(TempByte[i]);
            }
            ZLBDataFormat WriteTicketInfo = new ZLBDataFormat(0x00, (Byte)(PlayerIndex + 1), 0x6C, 24, DataList);
            ZLBCOM.instance.ZLBWrite(WriteTicketInfo, 0x06, -1);
            TempByte = null;

            CheckNumAdd(WriteTicketInfo.MsgTag);



            TicketCollect[PlayerIndex] = 0;
        }
    }

    /// <summary>
    /// Requests a server bonus for a seat with a user ID, under tag 0x6F; nothing is sent when the
    /// ID is null or empty. Only a 40-character ID, 20 bytes in hex, is converted; any other length
    /// sends 20 zero bytes. The reply arrives through case 0x6F.
    /// </summary>
    public void ApplyBonus(int PlayerIndex)
    {

        if (ZLB_Info.UserID[PlayerIndex] != null)
        {
            List<Byte> DataList = new List<Byte>();
            if (ZLB_Info.UserID[PlayerIndex] != null && ZLB_Info.UserID[PlayerIndex] != string.Empty)
            {
               
                if (ZLB_Info.UserID[PlayerIndex].Length == 40)
                {
                    Byte[] TempByte = strToHexByte(ZLB_Info.UserID[PlayerIndex]);
                    for (int i = 0; i < 20; i++)
                    {
                        if (i < TempByte.Length)
                        {
                            DataList.Add(TempByte[i]);
                        }
                        else
                        {
                            DataList.Add(0);
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < 20; i++)
                    {
                        DataList.Add(0);
                    }
                }

                ZLBDataFormat WriteTicketInfo = new ZLBDataFormat(0x00, (Byte)(PlayerIndex + 1), 0x6F, 20, DataList);
                ZLBCOM.instance.ZLBWrite(WriteTicketInfo, 0, 0);
            }
        }
    }

    /// <summary>
    /// Returns the latched bonus once and clears BonusGet; the out values are 0 when nothing is
    /// pending or the stored seat is invalid.
    /// </summary>
    public bool GetBonus(out int iPlayerIndex, out int ServerBonusType, out int ServerBonusNumber)
    {
        ServerBonusType = 0;
        ServerBonusNumber = 0;
        iPlayerIndex = 0;
        if (BonusGet && IsSeatIndex(BonusPlayerIndex))
        {
            BonusGet = false;
            iPlayerIndex = BonusPlayerIndex;
            ServerBonusType = ZLB_Info.ServerBonusType[BonusPlayerIndex];
            ServerBonusNumber = ZLB_Info.ServerBonusNumber[BonusPlayerIndex];
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Waits 2 s and then for connection, requests tag 0x70 for each one-based seat 0.1 s apart,
    /// then polls every 0.1 s until all seats have QR strings, repeating the requests after more
    /// than 6 s. Textures are drawn once at the end; later 0x70 frames update only the strings.
    /// </summary>
    IEnumerator IESetQRCode()
    {
        string textForEncoding = string.Empty;

        yield return new WaitForSeconds(2);
        while (!ZLB_Info.IsZLBConnected)
        {
            yield return new WaitForSeconds(1);
        }
        ZLBDataFormat Data;

        for (int i = 0; i < GlobalSetting.iTotalPlayers; i++)
        {
            Data = new ZLBDataFormat(0x00, (Byte)(i + 1), 0x70, 0, new List<Byte>());
            ZLBCOM.instance.ZLBWrite(Data, 0, 0);
            yield return new WaitForSeconds(0.1f);
        }
        yield return null;

        float Duration = 0;
        while (!bGetQRCode)
        {
            if (Duration > 6)
            {
                Duration = 0;
                for (int i = 0; i < GlobalSetting.iTotalPlayers; i++)
                {
                    Data = new ZLBDataFormat(0x00, (Byte)(i + 1), 0x70, 0, new List<Byte>());
                    ZLBCOM.instance.ZLBWrite(Data, 0, 0);
                    yield return new WaitForSeconds(0.1f);
                }

            }

            yield return new WaitForSeconds(0.1f);
            Duration += 0.1f;
            // Assumes success and lets any seat without a string reset it, so the loop ends only
            // when every seat has one.
            bGetQRCode = true;
            for (int i = 0; i < GlobalSetting.iTotalPlayers; i++)
            {
                if (ZLB_Info.QRCodeString[i] == null || ZLB_Info.QRCodeString[i] == string.Empty)
                {
                    bGetQRCode = false;
                }
            }

        }
        for (int i = 0; i < GlobalSetting.iTotalPlayers; i++)
        {
            textForEncoding = ZLB_Info.QRCodeString[i];
            if (textForEncoding != null)
            {
                // Texture width and height are passed so the returned pixel array matches the
                // texture size that SetPixels32 expects.
                Color32[] TempColor = Encode(textForEncoding, QRTexture[i].width, QRTexture[i].height);
                QRTexture[i].SetPixels32(TempColor);
                QRTexture[i].Apply();
            }
        }
    }

    public Texture2D GetQRTexture(int iPlayerIndex)
    {
        if (iPlayerIndex < QRTexture.Length)
        {
            return QRTexture[iPlayerIndex];
        }
        else
        {
            return null;
        }
    }
    /// <summary>
    /// Uses the ZXing BarcodeWriter with QR format at the given size; Write returns the symbol as
    /// Color32 pixels.
    /// </summary>
    Color32[] Encode(string textForEncoding, int width, int height)
    {
        var writer = new BarcodeWriter
        {
            Format = BarcodeFormat.QR_CODE,
            Options = new QrCodeEncodingOptions
            {
                Height = height,
                Width = width
            }
        };

        return writer.Write(textForEncoding);
    }

    /// <summary>
    /// Sends tag 0x71 with state 0x40 and 24 bytes: coins per game, games per round, ticket payout
    /// and seat count at one byte each, then 20 zero bytes. Values above 255 keep only their low
    /// byte.
    /// </summary>
    void SetMenuValue()
    {
        List<Byte> DataList = new List<Byte>();

        DataList.Add((Byte)ZLB_Info.CoinsPerGame);
        DataList.Add((Byte)ZLB_Info.GamesPerRound);
        DataList.Add((Byte)ZLB_Info.TicketPayOut);
        DataList.Add((Byte)ZLB_Info.TotalPlayer);

        for (int i = 0; i < 20; i++)
        {
            DataList.Add(0);
        }
        ZLBDataFormat WriteMakeProfit = new ZLBDataFormat(0x40, 0x00, 0x71, 24, DataList);
        ZLBCOM.instance.ZLBWrite(WriteMakeProfit, 0, 0);
    }
    /// <summary>
    /// Start does not start this coroutine, so callers must. After connection it sends tag 0x73 and
    /// repeats every 5 s until case 0x73 sets bGetServerTime.
    /// </summary>
    public IEnumerator IEGetServerDateTime()
    {
        yield return new WaitForSeconds(2);
        while (!ZLB_Info.IsZLBConnected)
        {
            yield return new WaitForSeconds(1);
        }
        ZLBDataFormat Data = new ZLBDataFormat(0x00, 0x00, 0x73, 0, new List<Byte>());
        ZLBCOM.instance.ZLBWrite(Data, 0, 0);
        while (!bGetServerTime)
        {
            yield return new WaitForSeconds(5);
            if (!bGetServerTime)
            {
                Data = new ZLBDataFormat(0x00, 0x00, 0x73, 0, new List<Byte>());
               ZLBCOM.instance.ZLBWrite(Data, 0, 0);
               
            }
        }
    }

    /// <summary>
    /// Builds tag 0x74 with state 0x40. The payload is six bytes of the current local time with a
    /// two-digit year, followed by up to five daily rows of 15 bytes: year, month and day, then
    /// coins, tickets and time as four little-endian bytes each.
    /// </summary>
    public void SendDailyRecord()
    {
        List<Byte> Listbyte = new List<Byte>();
        Listbyte.Add((Byte)(System.DateTime.Now.Year%100));
        Listbyte.Add((Byte)(System.DateTime.Now.Month));
        Listbyte.Add((Byte)(System.DateTime.Now.Day));
        Listbyte.Add((Byte)(System.DateTime.Now.Hour));
        Listbyte.Add((Byte)(System.DateTime.Now.Minute));
        Listbyte.Add((Byte)(System.DateTime.Now.Second));

        
        int Count = 0;
        DirectoryInfo Dir = new DirectoryInfo(GlobalSetting.strSettingPath);
        ArrayList names = new ArrayList();
        // Matching files are collected by name, sorted, then reversed so that later names come
        // first.
        foreach (FileInfo file in Dir.GetFiles("DRAVALIX_Counter_EachDay_Coins_*.txt"))
        {
            names.Add(file.Name);
        }
        names.Sort();
        names.Reverse();
        Array2DString_Manager All = new Array2DString_Manager();
        Array2DString_Manager Array2DDailyRecord = new Array2DString_Manager();

        // Counts the configured ColumnName0..31 keys, stopping at the first one that returns the
        // "EEEEE" fallback; one extra column is added on top.
        for (int i = 0; i < 32; i++)
        {
            if (IniConfig.ReadString("DailyRecord", "ColumnName"+i,"EEEEE", GlobalSetting.GetConfigReadOnlyPath()).Equals("EEEEE"))
            {
                break;
            }
            else
            {
                Count++;
            }
        }

        Count++;
        Array2DDailyRecord.Init(0, Count);

        for (int i = 0; i < names.Count; i++)
        {
            // Backup files are skipped, and a loaded file is merged only if cell (0,0) contains a
            // dash and cell (0,2) a colon.
            if(!(((string)names[i]).Contains("Backup")))
            {
                if (All.ArrayLoad((string)names[i]))
                {
                    if (All.GetCell(0, 0).Contains("-") && All.GetCell(0, 2).Contains(":"))
                    {
                        Array2DDailyRecord.Concat(All);
                    }
                }
            }
        }

        // Rows are reversed through a copy, because writing in place would overwrite rows not yet
        // read.
        Array2DString_Manager CopyDailyRecord = new Array2DString_Manager();
        CopyDailyRecord.Init(Array2DDailyRecord.iRowCount, Array2DDailyRecord.iColumnCount);
        CopyDailyRecord.Copy(Array2DDailyRecord);

        for (int y = 0; y < Array2DDailyRecord.iRowCount; y++)
        {
            for (int x = 0; x < Array2DDailyRecord.iColumnCount; x++)
            {
                Array2DDailyRecord.SetCell(y, x, CopyDailyRecord.GetCell(Array2DDailyRecord.iRowCount - 1 - y, x));
            }
        }

        // Row 0 after the reversal is skipped, and rows 1 to 5 are sent. The date cell is read at
        // characters 2-3, 5-6 and 8-9, a yyyy-MM-dd shape; byte.Parse or int.Parse throws on a
        // cell that does not fit.
        if (Array2DDailyRecord.iRowCount > 1)
        {
            for (int i = 1; i < Array2DDailyRecord.iRowCount; i++)
            {
                Listbyte.Add(byte.Parse(Array2DDailyRecord.GetCell(i,0).Substring(2, 2)));   //年
                Listbyte.Add(byte.Parse(Array2DDailyRecord.GetCell(i, 0).Substring(5, 2)));   //月
                Listbyte.Add(byte.Parse(Array2DDailyRecord.GetCell(i, 0).Substring(8, 2)));   //日

                Listbyte.AddRange(Int2ByteArr(int.Parse(Array2DDailyRecord.GetCell(i, 3)), 4)); //总币数

                if (Array2DDailyRecord.GetCell(i, 6) != null)
                    Listbyte.AddRange(Int2ByteArr(int.Parse(Array2DDailyRecord.GetCell(i, 6)), 4)); //总投票数
                else
                    Listbyte.AddRange(new List<Byte> { 0, 0, 0, 0 });

                Listbyte.AddRange(Int2ByteArr(int.Parse(Array2DDailyRecord.GetCell(i, 4)), 4));     //总游戏时间

                if (i >= 5) break;
            }
        }
        ZLBDataFormat Data = new ZLBDataFormat(0x40, 0x00, 0x74, (Byte)(Listbyte.Count), Listbyte);

        ZLBCOM.instance.ZLBWrite(Data, 0, 0);
    }
    /// <summary>
    /// Sends the daily record once, after a 2 s delay and a confirmed connection.
    /// </summary>
    IEnumerator IEDailyRecordSend()
    {
        yield return new WaitForSeconds(2);
        while (!ZLB_Info.IsZLBConnected)
        {
            yield return new WaitForSeconds(0.1f);
        }
        SendDailyRecord();
    }

    /// <summary>
    /// After 2.5 s and a confirmed connection, sends the 0xFE request with its fixed five-byte
    /// payload. It re-sends the request whenever more than 6 s pass without case 0xFE storing a
    /// non-empty device code.
    /// </summary>
    IEnumerator IEGetZLBDeviceCode()
    {
        bool GetDeviceCodeTag = false;

        yield return new WaitForSeconds(2.5f);
        while (!ZLB_Info.IsZLBConnected)
        {
            yield return new WaitForSeconds(1);
        }
        List<Byte> Lb = new List<byte>();
        Lb.Add(0x50);
        Lb.Add(0x41);
        Lb.Add(0x52);
        Lb.Add(0x4D);
        Lb.Add(0x04);

        ZLBDataFormat Data = new ZLBDataFormat(0x00, 0x00, 0xFE, 0x05, Lb);
        ZLBCOM.instance.ZLBWrite(Data, 0, 0);

        yield return null;

        float Duration = 0;
        while (!GetDeviceCodeTag)
        {
            if (Duration > 6)
            {
                Duration = 0;
                ZLBCOM.instance.ZLBWrite(Data, 0, 0);
            }

            yield return new WaitForSeconds(0.1f);
            Duration += 0.1f;
            GetDeviceCodeTag = true;
            if (ZLB_Info.ZLB_DeviceCode == null || ZLB_Info.ZLB_DeviceCode == string.Empty)
            {
                GetDeviceCodeTag = false;
            }
        }
    }

    /// <summary>
    /// Hands out the last 0xFF payload once; later calls return null until a new 0xFF frame
    /// arrives.
    /// </summary>
    public List<Byte> GetTransmissionData()
    {
        if (listDataTransmission != null)
        {
            List<Byte> data = listDataTransmission;
            listDataTransmission = null;
            return data;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// 要通过机台服务器发送给服务器的数据
    /// </summary>
    /// <param name="data">数据数组, Data.Count &lt; 255(0xFF)</param>
    public void SendTransmissionData(List<Byte> data)
    {
        // The count is cast to a byte for the frame header, so a list of 256 entries would be
        // declared with length 0.
        ZLBDataFormat Data = new ZLBDataFormat(0x00, 0x00, 0xFF, (Byte)(data.Count), data);
        ZLBCOM.instance.ZLBWrite(Data, 0, 0);
    }
    #endregion

    #region 功能函数处理

    #region 字节数组转换处理

    /// <summary>
    /// 将整形变为指定字节数的byte数组，第一个元素是低八位
    /// </summary>
    /// <param name="value">需要转换为字节数组的整形变量</param>
    /// <returns>字节数组</returns>
    public byte[] Int2ByteArr(int value, int bytesCount)
    {
        // Example: 300 with 2 bytes gives [0x2C, 0x01], and 70000 (0x11170) gives [0x70, 0x11],
        // dropping bits beyond the requested width. Negative values give two's-complement bytes,
        // so -1 becomes all 0xFF.
        byte[] byteArray = new byte[bytesCount];
        for (int i = 0; i < bytesCount; i++)
        {
            byteArray[i] = (byte)(value >> (i * 8) & 0xFF);
        }
        return byteArray;
    }

    /// <summary>
    /// Reads the array high byte first, so callers reverse little-endian frame bytes beforehand.
    /// Example: [0x01, 0x2C] gives 300; a four-byte array whose first byte is 0x80 or higher yields
    /// a negative int.
    /// </summary>
    public int Byte2Int(byte[] value)
    {
        int Sum = 0;
        for (int i = 0; i < value.Length; i++)
        {
            Sum += value[i] << ((value.Length - i - 1) * 8);
        }
        return Sum;
    }
    #endregion
    #endregion

    /// <summary>
    /// Guards fixed-offset reads against short or missing payloads in the current frame.
    /// </summary>
    private bool HasData(int count)
    {
        return curReadZLBData.Data != null && curReadZLBData.Data.Count >= count;
    }

    /// <summary>
    /// True for zero-based seats within the configured seat count.
    /// </summary>
    private bool IsSeatIndex(int index)
    {
        return index >= 0 && index < GlobalSetting.iTotalPlayers;
    }

    /// <summary>
    /// Removes spaces and turns each pair of characters into one byte; an odd length gets a
    /// trailing space appended before pairing. A non-hex character throws FormatException. Example:
    /// "0A FF" gives {0x0A, 0xFF}.
    /// </summary>
    private static byte[] strToHexByte(string hexString)
    {

        hexString = hexString.Replace(" ", "");
        if ((hexString.Length % 2) != 0)

            hexString += " ";

        byte[] returnBytes = new byte[hexString.Length / 2];

        for (int i = 0; i < returnBytes.Length; i++)

            returnBytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);

        return returnBytes;

    }

    /// <summary>
    /// Uppercase, two characters per byte, empty for null. Example: {0x0A, 0xFF} gives "0AFF",
    /// which strToHexByte turns back into the same bytes.
    /// </summary>
    public static string byteToHexStr(byte[] bytes)

    {

        string returnStr = string.Empty;

        if (bytes != null)

        {

            for (int i = 0; i < bytes.Length; i++)

            {

                returnStr += bytes[i].ToString("X2");

            }

        }

        return returnStr;

    }

    #region MD5加密函数
    /// <summary>
    /// Two entries per seat, all tag 0x68 with Number 0: indices 0..n-1 carry Type 1 and n..2n-1
    /// carry Type 4, where n is iTotalPlayers. Code that raises Number must follow this layout.
    /// </summary>
    void AddCollectList()
    {
        CollectType TemCollect;
        // CollectType is a struct, so each Add stores a copy and reusing TemCollect does not alter
        // earlier entries.
        for (int i = 0; i < GlobalSetting.iTotalPlayers; i++)
        {
            TemCollect.Tag = 0x68;
            TemCollect.PlayerIndex = (Byte)i;
            TemCollect.Number = 0;
            TemCollect.Type = 1;
            CollectList.Add(TemCollect);
        }
        for (int i = 0; i < GlobalSetting.iTotalPlayers; i++)
        {
            TemCollect.Tag = 0x68;
            TemCollect.PlayerIndex = (Byte)i;
            TemCollect.Number = 0;
            TemCollect.Type = 4;
            CollectList.Add(TemCollect);
        }
    }

    /// <summary>
    /// Advances SendMsgCheckNum only after counting has been enabled, and only for tags in
    /// TagNeedCheckNum. 255 wraps to 1, so after the first wrap the number stays in 1..255 and
    /// never returns to 0.
    /// </summary>
    void CheckNumAdd(Byte CurrentTag)
    {
        if (CanCheckNumAdd)
        {
            for (int i = 0; i < TagNeedCheckNum.Length; i++)
            {
                if (CurrentTag == TagNeedCheckNum[i])
                {
                    if (SendMsgCheckNum < 0xFF)
                    {
                        SendMsgCheckNum++;
                    }
                    else
                    {
                        SendMsgCheckNum = 1;

                    }
                }
            }
        }
    }

    /// <summary>
    /// Hashes the UTF-8 bytes of source and writes the result as lowercase hex; a null source
    /// throws from Encoding.GetBytes.
    /// </summary>
    public static string EncryptWithMD5(string source)
    {
        byte[] sor = Encoding.UTF8.GetBytes(source);
        MD5 md5 = MD5.Create();
        byte[] result = md5.ComputeHash(sor);
        StringBuilder strbul = new StringBuilder(40);
        for (int i = 0; i < result.Length; i++)
        {
            strbul.Append(result[i].ToString("x2"));//加密结果"x2"结果为32位,"x3"结果为48位,"x4"结果为64位
        }
        return strbul.ToString();
    }
    #endregion

    #region 读写文件
    /// <summary>
    /// Returns the LineNum-th line counting from 1, read with Encoding.Default. LineNum 0 or less
    /// returns an empty string, and reading past the end returns null. Failures when opening the
    /// file are not caught.
    /// </summary>
    string ReadFile(string filePath, int LineNum)
    {
        FileStream fs = new FileStream(@filePath, FileMode.Open);
        StreamReader sr = new StreamReader(fs, System.Text.Encoding.Default);

        string strLine = string.Empty;
        for (int i = 0; i < LineNum; i++)
        {
            try
            {
                strLine = sr.ReadLine();
            }
            catch (IOException)
            {
                print("IOException");
            }
            catch (OutOfMemoryException)
            {
                print("OutOfMemoryException");
            }
        }
        sr.Close();
        fs.Close();
        return strLine;
    }

    /// <summary>
    /// FileMode.Create truncates an existing file, so afterwards the file holds only key.
    /// </summary>
    public void WriteFile(string filePath, string key)
    {
        FileStream fs = new FileStream(@filePath, FileMode.Create);
        StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.Default);
        sw.Write(key);
        sw.Close();
        fs.Close();
    }
    #endregion

    #region 外部功能

    public void StartFindZLB(bool Value)
    {
        ZLB_Info.bStartFindZLB = Value;
    }

    /// <summary>
    /// Accepts states 1 to 5 for a valid seat and ignores anything else; Init starts every seat at
    /// state 1.
    /// </summary>
    public void SetGameState(int PlayerIndex, int state)
    {
        if ((state <= 5) && (state > 0) && (PlayerIndex >= 0 && PlayerIndex < GlobalSetting.iTotalPlayers))
        {
            ZLB_Info.GameState[PlayerIndex] = state;
        }
    }

    public void ClearUserID(int PlayerIndex)
    {
        if (PlayerIndex >= 0 && PlayerIndex < GlobalSetting.iTotalPlayers)
            ZLB_Info.UserID[PlayerIndex] = null;
    }

    /// <summary>
    /// With a non-zero MachinePermission every seat is available; only when it is 0 does the
    /// license-derived forbid flag decide.
    /// </summary>
    public bool IsAvailable(int PlayerIndex)
    {
        if (PlayerIndex > MAX_PLAYER)
        {
            return false;
        }
        if (ZLB_Info.MachinePermission == 0)
        {
            if (ZLB_Info.IsMachineForbid[PlayerIndex])
            {
                return false;
            }
            return true;
        }
        return true;
    }

    /// <summary>
    /// True whenever MachinePermission is non-zero; the seat matters only for the upper-bound
    /// check.
    /// </summary>
    public bool GetPermission(int PlayerIndex)
    {
        if (PlayerIndex > MAX_PLAYER)
        {
            return false;
        }
        return (ZLB_Info.MachinePermission == 0) ? false : true;
    }

    /// <summary>
    /// Returns the flag that CheckLicense last derived from License.
    /// </summary>
    public bool GetForbid(int PlayerIndex)
    {
        if (PlayerIndex > MAX_PLAYER)
        {
            return false;
        }
        return (ZLB_Info.IsMachineForbid[PlayerIndex]);
    }

    public bool IsConnected()
    {
        return ZLB_Info.IsZLBConnected;
    }

    #endregion
}
