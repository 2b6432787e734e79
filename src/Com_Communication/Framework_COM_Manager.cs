/*
 * Exchanges fixed-length, bit-packed frames with I/O boards over a serial port and exposes the
 * decoded fields to game code by name. Com_UART is a standalone COM1 reader. Its background thread
 * keeps refilling a static buffer, and Routine copies that buffer out before writing. In
 * Framework_COM_Manager, Awake sizes the per-board arrays, and Start reads the port settings and
 * calls Init for each board. Init loads the field layouts from tab-separated files, derives the
 * frame lengths and starts the IEUART_COM coroutine. That coroutine alternates between sending a
 * frame packed by SetWriteUARTData and collecting a reply checked by UART_ReadDataCheckSumOK,
 * which it then unpacks into name-keyed dictionaries read by GetData, GetData_Keep and
 * GetData_Initial; SetData and SetVirtualReadData feed outgoing values and simulated inputs in
 * through the same dictionaries.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO.Ports;
using System;
using System.IO;
using System.Threading;
using UnityEngine;

namespace Com_Communication
{
    /// <summary>
    /// Opens COM1 at 9600 baud with 8 data bits, no parity and one stop bit as soon as it is
    /// constructed, and keeps one reader thread running for as long as the port stays open.
    /// </summary>
    public class Com_UART
    {
        SerialPort sp;
        Thread tPort, tPortDeal;
        byte[] mWrite;
        /// <summary>
        /// Static, so every Com_UART instance reads into and copies from the same buffer, and a
        /// later constructor replaces it with an array of its own read length.
        /// </summary>
        static byte[] mRead;
        int miWriteLen, miReadLen;

        public Com_UART(int iWriteLen, int iReadLen)
        {
            miWriteLen = iWriteLen;
            miReadLen = iReadLen;
            mRead = new byte[iReadLen];
            sp = new SerialPort("COM1", 9600, Parity.None, 8, StopBits.One);
            if (!sp.IsOpen)
                sp.Open();
            // After Close, a pending Read may throw; the exception is logged and the loop then
            // ends at its IsOpen check.
            tPortDeal = new Thread(ReceiveData);
            tPortDeal.Start();
        }

        /// <summary>
        /// The bytes the thread read last are copied into the caller's buffer and the frame is
        /// written; the return value is always 1.
        /// </summary>
        public int Routine(byte[] lpWriteBuffer, byte[] lpReadBuffer, out int iReadRetLen)
        {
            // iReadRetLen always reports the configured read length, not how many bytes the thread
            // actually received. lpReadBuffer must be at least as long as the shared buffer, or
            // CopyTo throws.
            iReadRetLen = miReadLen;
            mRead.CopyTo(lpReadBuffer, 0);
            SendSerialPortData(lpWriteBuffer);
            return 1;
        }

        public void Close()
        {
            sp.Close();
        }

        private void ReceiveData()
        {
            while (sp.IsOpen)
            {
                try
                {
                    // Clearing first means that bytes past what Read returns stay zero instead of
                    // holding data from the previous pass.
                    for (int i = 0; i < mRead.Length; i++)
                    {
                        mRead[i] = 0;
                    }
                    int readLen = 0;
                    string hex = string.Empty;
                    if (sp.IsOpen)
                    {
                        try
                        {
                            readLen = sp.Read(mRead, 0, mRead.Length);
                        }
                        catch (System.Exception ex)
                        {
                            Debug.Log(ex);
                        }
                    }
                    // Only a zero-length buffer, which comes from a read length of 0, ends the
                    // thread here.
                    if (mRead.Length == 0)
                    {
                        break;
                    }
                    if (mRead != null)
                    {

                        // The hex text covers the whole buffer, so it also shows the zeroed bytes
                        // past readLen; each byte becomes two uppercase digits, for example 10
                        // becomes 0A.
                        for (int j = 0; j < mRead.Length; j++)
                        {
                            hex += mRead[j].ToString("X2");
                        }
                    }
                    Debug.Log(hex);
                }
                catch (System.Exception ex)
                {
                    Debug.Log(ex);
                }
                // One pass every 50 ms limits the thread to about 20 reads per second.
                Thread.Sleep(50);//这个参数控制线程查看端口的频率设定
            }
        }

        private void SendSerialPortData(byte[] data)
        {
            // While the port is closed, the frame is dropped without any error.
            if (sp.IsOpen)
            {
                sp.Write(data, 0, data.Length);
            }
        }
    } //End of class
}


/// <summary>
/// Drives one serial link for every board as a Unity component; Awake keeps the first instance in
/// the static instance field and destroys the GameObject of any later one.
/// </summary>
public class Framework_COM_Manager : MonoBehaviour
{
    public static Framework_COM_Manager instance;

    WaitForEndOfFrame WFEF = new WaitForEndOfFrame();
    /// <summary>
    /// Shared by all boards and cleared at the start of every coroutine pass, so it is true only
    /// from a pass that accepted a reply until the next pass begins.
    /// </summary>
    bool IsSuccessRec = false;
    SerialPort serialPort;
    int iBaudRate;
    string UART_type;
    public bool SameProtocol = true;
    /// <summary>
    /// Per-board frame buffers, indexed first by board and then by byte, and allocated in Init from
    /// the lengths derived there.
    /// </summary>
    byte[][] UART_Write_buf;//byte[] UART_Write_buf;
    byte[][] UART_Read_buf;//byte[] UART_Read_buf;

    //key:KeyName
    Dictionary<string, int>[] Dic_UART_Write;
    /// <summary>
    /// Name-keyed values that game code reads: the hardware field value, or a virtual value when
    /// one was injected for that reply.
    /// </summary>
    Dictionary<string, int>[] Dic_UART_Read;
    /// <summary>
    /// Raw hardware values per name; virtual input never replaces these.
    /// </summary>
    Dictionary<string, int>[] Dic_UART_Read_Initial;
    //Virtual received for Keys
    Dictionary<string, int>[] Dic_UART_Read_Virtual;

    /// <summary>
    /// Field layouts, one array per board in file order; the Bak array keeps the read layout as it
    /// was loaded so that EnterMenu can copy values back.
    /// </summary>
    UART_WriteManager[][] UART_Write_ControlData;
    public UART_ReadManager[][] UART_Read_ControlData;//读数据控制参数
    public UART_ReadManager[][] UART_Read_ControlDataBak;

    public bool[] ComError;                              //COM口链路出错（未连接，线断了）

    /// <summary>
    /// Whole frame lengths in bytes, including the header byte and the checksum byte.
    /// </summary>
    int[] iWriteLen;
    int[] iReadLen;                 //帧的最大长度，根据读取bit值与控制参数算出
    int[] iReadReturnLen;           //每次USB_Routine后，ReadRequest实际返回的长度


    float[] fPassTime;
    int[] mCheckSumErrorTime;       //连续校验和错误的次数
    /// <summary>
    /// Holds one of the three *_SIGN constants below; Open_SIGN is set only by Init, and IEUART_COM
    /// handles it the same way as WRITE_SIGN.
    /// </summary>
    int[] iWriteOrRead;             //发送、读取、初始化操作（COM口每秒能交换数据1000+次）
    const int WRITE_SIGN = 1;
    const int READ_SIGN = 2;
    const int Open_SIGN = 3;

    //协议帧计数标志
    int[] miPCsendFrames;

    /// <summary>
    /// fTotal counts accepted replies since start, and fFPS divides it by Time.time, so 600
    /// accepted replies after 10 seconds give 60.
    /// </summary>
    public float[] fTotal;
    public float[] fFPS;
    /// <summary>
    /// Counts every coroutine pass, whether or not a reply was accepted.
    /// </summary>
    public int[] fRunFrames;

    string[] StrWrite, StrRead;
    bool ShowMCUTag = false;
    int iLoop;

    /// <summary>
    /// Set by SetData and cleared by SetMCUData, so the dictionary values are copied into the write
    /// layout only on a pass that follows a change.
    /// </summary>
    bool[] WriteChangeTag = new bool[GlobalSetting.IOBoardCount];
    //Virtual received for Keys
    bool[] VirtualKeyIn;
    string strValue;

    /// <summary>
    /// Allocates every per-board array with GlobalSetting.IOBoardCount entries; the layouts and
    /// byte buffers stay null until Init runs from Start.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(this.gameObject);
        }
        VirtualKeyIn = new bool[GlobalSetting.IOBoardCount];
        StrWrite = new string[GlobalSetting.IOBoardCount];
        StrRead = new string[GlobalSetting.IOBoardCount];
        UART_Read_ControlData = new UART_ReadManager[GlobalSetting.IOBoardCount][];
        UART_Write_ControlData = new UART_WriteManager[GlobalSetting.IOBoardCount][];
        UART_Read_ControlDataBak = new UART_ReadManager[GlobalSetting.IOBoardCount][];
        ComError = new bool[GlobalSetting.IOBoardCount];
        UART_Write_buf = new byte[GlobalSetting.IOBoardCount][];
        UART_Read_buf = new byte[GlobalSetting.IOBoardCount][];
        iWriteLen = new int[GlobalSetting.IOBoardCount];
        iReadLen = new int[GlobalSetting.IOBoardCount];
        iReadReturnLen = new int[GlobalSetting.IOBoardCount];
        fPassTime = new float[GlobalSetting.IOBoardCount];
        mCheckSumErrorTime = new int[GlobalSetting.IOBoardCount];
        iWriteOrRead = new int[GlobalSetting.IOBoardCount];

        miPCsendFrames = new int[GlobalSetting.IOBoardCount];
        fRunFrames = new int[GlobalSetting.IOBoardCount];
        fFPS = new float[GlobalSetting.IOBoardCount];
        fTotal = new float[GlobalSetting.IOBoardCount];


        Dic_UART_Write = new Dictionary<string, int>[GlobalSetting.IOBoardCount];
        Dic_UART_Read = new Dictionary<string, int>[GlobalSetting.IOBoardCount];
        Dic_UART_Read_Initial = new Dictionary<string, int>[GlobalSetting.IOBoardCount];
        Dic_UART_Read_Virtual = new Dictionary<string, int>[GlobalSetting.IOBoardCount];

        for (int i = 0; i < GlobalSetting.IOBoardCount; i++)
        {
            // Frame counters start at 1 and wrap from 250 back to 1 in IEUART_COM, so a counter of
            // 0 is never sent.
            miPCsendFrames[i] = 1;
            Dic_UART_Write[i] = new Dictionary<string, int>();
            Dic_UART_Read[i] = new Dictionary<string, int>();
            Dic_UART_Read_Initial[i] = new Dictionary<string, int>();
            Dic_UART_Read_Virtual[i] = new Dictionary<string, int>();
        }


    }

    void Start()
    {
        // Both settings must be read before Init, because the first Init call builds the port from
        // them.
        string strFileName = GlobalSetting.strSettingPath + "Config.ini";
        UART_type = IniConfig.ReadString("COM", "comX", "usb", strFileName);
        iBaudRate = IniConfig.ReadInt("COM", "BaudRate", 9600, strFileName);

        for (int i = 0; i < GlobalSetting.IOBoardCount; i++)
        {
            Init(i);
        }
    }

    /// <summary>
    /// Derives each frame length as the packed field bits plus a header byte and a checksum byte;
    /// for example, write fields of 8, 8 and 16 bits give 32 bits, so iWriteLen = 32 / 8 + 2 = 6. A
    /// total that is not a multiple of 8 is only logged, and the integer division rounds the length
    /// down.
    /// </summary>
    void Init(int IOBoardIndex)
    {
        ReadSetting(IOBoardIndex);

        //发送长度为8位的整数倍
        iWriteLen[IOBoardIndex] = 0;
        for (int i = 0; i < UART_Write_ControlData[IOBoardIndex].Length; i++)
        {
            UART_Write_ControlData[IOBoardIndex][i].init();
            iWriteLen[IOBoardIndex] += UART_Write_ControlData[IOBoardIndex][i].Bits;
        }
        if (iWriteLen[IOBoardIndex] % 8 != 0) // Write length must be 8*n
        {
            UnityEngine.Debug.LogError("UART_WriteLength not 8.");
        }
        iWriteLen[IOBoardIndex] /= 8;
        iWriteLen[IOBoardIndex] += 2;

        //读长度
        iReadLen[IOBoardIndex] = 0;
        for (int i = 0; i < UART_Read_ControlData[IOBoardIndex].Length; i++)
        {
            UART_Read_ControlData[IOBoardIndex][i].init();
            iReadLen[IOBoardIndex] += UART_Read_ControlData[IOBoardIndex][i].Bits;
        }
        if (iReadLen[IOBoardIndex] % 8 != 0)
        {
            UnityEngine.Debug.LogError("UART_ReadLength not 8.");
        }
        iReadLen[IOBoardIndex] /= 8;
        iReadLen[IOBoardIndex] += 2;

        UART_Write_buf[IOBoardIndex] = new byte[iWriteLen[IOBoardIndex]];
        // Read_UART_Analyse can index byte iReadLen, one past the frame, when fields remain after
        // the last byte is used up; the doubled size keeps that index inside the array.
        UART_Read_buf[IOBoardIndex] = new byte[iReadLen[IOBoardIndex] * 2];
        ComError[IOBoardIndex] = false;
        iWriteOrRead[IOBoardIndex] = WRITE_SIGN;

        iReadReturnLen[IOBoardIndex] = 0;


        // serialPort is shared by all boards: only the first Init call creates it, switches that
        // board to Open_SIGN and starts its coroutine, so later board indexes get layouts and
        // buffers but no coroutine of their own.
        if (serialPort == null)
        {
            serialPort = new SerialPort(UART_type, iBaudRate);
            UnityEngine.Debug.Log(UART_type);
            serialPort.ReadTimeout = 1;
            // A read or write that exceeds these timeouts throws TimeoutException, which
            // IEUART_COM catches by closing the port.
            serialPort.WriteTimeout = 30;
            iWriteOrRead[IOBoardIndex] = Open_SIGN;
            StartCoroutine(IEUART_COM(IOBoardIndex));
        }
    }

    void Update()
    {
        // The keypad * key toggles the debug overlay; the StrWrite and StrRead texts are rebuilt
        // only while the overlay is on.
        if (Input.GetKeyDown(KeyCode.KeypadMultiply))
        {
            ShowMCUTag = !ShowMCUTag;
        }
    }

    void OnGUI()
    {
        if (ShowMCUTag)
        {
            for (int i = 0; i < GlobalSetting.IOBoardCount; i++)
            {
                if (StrWrite[i] != null)
                    GUI.Button(new Rect(i * 400, 0, 180, (StrWrite[i].Split('\n').Length + 1) * 15), StrWrite[i]);
                if (StrRead[i] != null)
                    GUI.Button(new Rect(200 + i * 400, 0, 180, (StrRead[i].Split('\n').Length + 1) * 15), StrRead[i]);
            }
        }
    }

    void OnDisable()
    {
        if (serialPort != null)
        {
            if (serialPort.IsOpen)
            {
                serialPort.Close();
            }
        }
    }



    /// <summary>
    /// Loads the read and write field layouts from two tab-separated files, one field per line in
    /// frame order; every board index loads the same two files.
    /// </summary>
    void ReadSetting(int IOBoardIndex)
    {
        string[] Lines, strArray;
        int Lines_Length, i, ii;
        StreamReader sr = new StreamReader(GlobalSetting.strSettingPath + "DRAVALIX_UART_Read1.ini");

        string strText = sr.ReadToEnd();
        sr.Close();

        // Only lines longer than 2 characters are counted, but the loop below takes the first
        // Lines_Length lines, so short or empty lines may appear only after the last field, such
        // as the empty string after a final newline.
        Lines = strText.Split("\n"[0]);
        Lines_Length = 0;
        foreach (string iTemp in Lines)
        {
            if (iTemp.Length > 2) Lines_Length += 1;
        }
        UART_Read_ControlData[IOBoardIndex] = new UART_ReadManager[Lines_Length];

        for (i = 0; i < Lines_Length; i++)
        {
            UART_Read_ControlData[IOBoardIndex][i] = new UART_ReadManager();
        }

        for (ii = 0; ii < Lines_Length; ii++)
        {
            // A read line needs nine columns in the order assigned below; a missing column makes
            // the indexing throw, and a non-numeric one makes int.Parse throw.
            strArray = Lines[ii].Split("\t"[0]);

            //依次赋值
            i = 0;
            UART_Read_ControlData[IOBoardIndex][ii].Name = strArray[i++];
            UART_Read_ControlData[IOBoardIndex][ii].Data = int.Parse(strArray[i++]);
            UART_Read_ControlData[IOBoardIndex][ii].Bits = int.Parse(strArray[i++]);
            UART_Read_ControlData[IOBoardIndex][ii].HardWareTest = int.Parse(strArray[i++]);
            // HardWareTest is parsed only so that the columns stay in step; its value is always
            // forced to 0.
            UART_Read_ControlData[IOBoardIndex][ii].HardWareTest = 0;
            UART_Read_ControlData[IOBoardIndex][ii].TmpAccuBuf = int.Parse(strArray[i++]);
            UART_Read_ControlData[IOBoardIndex][ii].IOType = int.Parse(strArray[i++]);
            UART_Read_ControlData[IOBoardIndex][ii].Interval = int.Parse(strArray[i++]);
            UART_Read_ControlData[IOBoardIndex][ii].Condition = int.Parse(strArray[i++]);
            UART_Read_ControlData[IOBoardIndex][ii].MessageSign = int.Parse(strArray[i++]);

            // A duplicate name shares one entry in each dictionary, so the field listed later
            // overwrites the earlier field's value on every decode.
            if (!Dic_UART_Read[IOBoardIndex].ContainsKey(UART_Read_ControlData[IOBoardIndex][ii].Name))
            {
                Dic_UART_Read[IOBoardIndex].Add(UART_Read_ControlData[IOBoardIndex][ii].Name, 0);
                Dic_UART_Read_Initial[IOBoardIndex].Add(UART_Read_ControlData[IOBoardIndex][ii].Name, 0);
                Dic_UART_Read_Virtual[IOBoardIndex].Add(UART_Read_ControlData[IOBoardIndex][ii].Name, 0);
            }
        }

        // UART_ReadManager is a struct, so the clone holds copies of the fields as read from the
        // file; EnterMenu restores the live array from them.
        UART_Read_ControlDataBak[IOBoardIndex] = (UART_ReadManager[])UART_Read_ControlData[IOBoardIndex].Clone();

        sr = new StreamReader(GlobalSetting.strSettingPath + "DRAVALIX_UART_Write1.ini");
        strText = sr.ReadToEnd();
        sr.Close();
        Lines = strText.Split("\n"[0]);
        Lines_Length = 0;
        foreach (string iTemp in Lines)
        {
            // Write lines are counted only when longer than 3 characters, and each needs the five
            // columns assigned below.
            if (iTemp.Length > 3) Lines_Length += 1;
        }
        UART_Write_ControlData[IOBoardIndex] = new UART_WriteManager[Lines_Length];

        for (i = 0; i < Lines_Length; i++)
        {
            UART_Write_ControlData[IOBoardIndex][i] = new UART_WriteManager();
        }

        for (ii = 0; ii < Lines_Length; ii++)
        {

            strArray = Lines[ii].Split("\t"[0]);

            //依次赋值
            i = 0;
            UART_Write_ControlData[IOBoardIndex][ii].Name = strArray[i++];
            UART_Write_ControlData[IOBoardIndex][ii].Data = int.Parse(strArray[i++]);
            UART_Write_ControlData[IOBoardIndex][ii].Bits = int.Parse(strArray[i++]);
            UART_Write_ControlData[IOBoardIndex][ii].TmpBuf = int.Parse(strArray[i++]);
            UART_Write_ControlData[IOBoardIndex][ii].Accumulation = int.Parse(strArray[i++]);

            // Until the first SetData call, the Data column from the file is what gets sent,
            // because the dictionary value is copied into Data only after WriteChangeTag is set.
            if (!Dic_UART_Write[IOBoardIndex].ContainsKey(UART_Write_ControlData[IOBoardIndex][ii].Name))
            {
                Dic_UART_Write[IOBoardIndex].Add(UART_Write_ControlData[IOBoardIndex][ii].Name, 0);
            }
        }
    }

    /// <summary>
    /// Needs Start to have run for every board. With bEnter true, each read field whose name
    /// contains "Key" gets IOType 30 and Interval 10. With false, those two members are copied back
    /// from the Bak array at the same index, which relies on both arrays keeping the same file
    /// order. Other fields and members are left as they are.
    /// </summary>
    public void EnterMenu(bool bEnter)
    {
        int i;
        if (bEnter)
        {
            for (int k = 0; k < GlobalSetting.IOBoardCount; k++)
            {
                for (i = 0; i < UART_Read_ControlData[k].Length; i++)
                {
                    if (UART_Read_ControlData[k][i].Name.Contains("Key"))
                    {
                        UART_Read_ControlData[k][i].IOType = 30;
                        UART_Read_ControlData[k][i].Interval = 10;
                    }
                }
            }
        }
        else
        {
            for (int k = 0; k < GlobalSetting.IOBoardCount; k++)
            {
                for (i = 0; i < UART_Read_ControlData[k].Length; i++)
                {
                    if (UART_Read_ControlData[k][i].Name.Contains("Key"))
                    {
                        UART_Read_ControlData[k][i].IOType = UART_Read_ControlDataBak[k][i].IOType;
                        UART_Read_ControlData[k][i].Interval = UART_Read_ControlDataBak[k][i].Interval;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs once per frame for a board: a reply that passes the checksum is unpacked and the next
    /// frame is sent. After 2 seconds without one, every read value is set to 0 and the board is
    /// flagged with ComError.
    /// </summary>
    IEnumerator IEUART_COM(int IOBoardIndex)
    {
        while (true)
        {
            // Counts every pass, while fTotal below counts only accepted replies.
            fRunFrames[IOBoardIndex]++;
            // Pending SetData values are applied at the top of each pass, before any frame in this
            // pass is packed.
            SetMCUData(IOBoardIndex);
            // GetData returns -1 until a reply passes the checksum.
            IsSuccessRec = false;
            try
            {
                // For example, with iReadLen 6, a pass that finds 4 bytes stores them, and the
                // next pass asks for only the remaining 2.
                if (iWriteOrRead[IOBoardIndex] == READ_SIGN && serialPort.IsOpen && serialPort.BytesToRead > 0)
                {
                    // Bytes are gathered until one reply's length is held; what follows stays in the
                    // port for the next frame. The check uses up a whole reply, good or bad.
                    iReadReturnLen[IOBoardIndex] += serialPort.Read(UART_Read_buf[IOBoardIndex], iReadReturnLen[IOBoardIndex], iReadLen[IOBoardIndex] - iReadReturnLen[IOBoardIndex]);
                    // UART_ReadDataCheckSumOK leaves iReadReturnLen at 0 after a failed checksum
                    // or when no 0xAA byte is found, and above 0 while the reply is still short;
                    // the else branch uses this to tell a bad reply from an incomplete one.
                    if (UART_ReadDataCheckSumOK(IOBoardIndex))
                    {
                        IsSuccessRec = true;
                        fPassTime[IOBoardIndex] = 0;
                        mCheckSumErrorTime[IOBoardIndex] = 0;
                        ComError[IOBoardIndex] = false;
                        iWriteOrRead[IOBoardIndex] = WRITE_SIGN;
                        // The counter cycles from 1 to 250 and goes out in the next frame, so the
                        // board sees it advance once per accepted reply.
                        miPCsendFrames[IOBoardIndex]++;
                        if (miPCsendFrames[IOBoardIndex] > 250)
                            miPCsendFrames[IOBoardIndex] = 1;
                        fTotal[IOBoardIndex]++;
                        fFPS[IOBoardIndex] = fTotal[IOBoardIndex] / Time.time;
                        // Order matters: ClearSendTicketsOrCoins needs the Data that was just sent
                        // before AutoSendTicketsOrCoins refills it, and Read_UART_Analyse must
                        // fill Data before Deal_Input_CMD copies it into the dictionaries.
                        ClearSendTicketsOrCoins(IOBoardIndex);
                        Read_UART_Analyse(IOBoardIndex);
                        Deal_Input_CMD(IOBoardIndex);
                    }
                    else if (iReadReturnLen[IOBoardIndex] == 0)
                    {
                        // A bad reply is counted and the frame sent again; more than 6 in a row
                        // raise ComError.
                        mCheckSumErrorTime[IOBoardIndex]++;
                        // Resetting fPassTime means that a steady stream of bad replies never
                        // reaches the 2-second timeout; ComError then comes only from the count,
                        // on the 7th bad reply in a row.
                        fPassTime[IOBoardIndex] = 0;
                        ComError[IOBoardIndex] = mCheckSumErrorTime[IOBoardIndex] > 6;
                        iWriteOrRead[IOBoardIndex] = WRITE_SIGN;
                    }
                }
                // Open_SIGN and WRITE_SIGN both send the next frame, opening the port first when it
                // is closed.
                if (iWriteOrRead[IOBoardIndex] != READ_SIGN)
                {
                    // Opening here rather than in Init lets a port that failed or was closed be
                    // opened again on a later pass.
                    if (!serialPort.IsOpen) serialPort.Open();
                    // Runs before packing, so the capped pending amounts go out in this frame.
                    AutoSendTicketsOrCoins(IOBoardIndex);
                    SetWriteUARTData(IOBoardIndex);
                    serialPort.Write(UART_Write_buf[IOBoardIndex], 0, iWriteLen[IOBoardIndex]);
                    // The reply is looked for from the next pass on, which is at least one frame
                    // later.
                    iWriteOrRead[IOBoardIndex] = READ_SIGN;
                }
            }
            catch (System.Exception e) when (e is System.IO.IOException || e is System.UnauthorizedAccessException || e is System.TimeoutException)
            {
                // A port that cannot be opened, written or read is closed and tried again with the
                // frame sent after the timeout below.
                serialPort.Close();
                iWriteOrRead[IOBoardIndex] = READ_SIGN;
            }
            // After 2 seconds without a good reply, the inputs are reset, ComError is set, the bytes
            // held are dropped and the next frame is sent.
            if (fPassTime[IOBoardIndex] >= 2.0f)
            {
                iReadReturnLen[IOBoardIndex] = 0;
                //复位读取的值为0
                for (iLoop = 0; iLoop < UART_Read_ControlData[IOBoardIndex].Length; iLoop++)
                {
                    UART_Read_ControlData[IOBoardIndex][iLoop].SetValue(0);
                    Dic_UART_Read[IOBoardIndex][UART_Read_ControlData[IOBoardIndex][iLoop].Name] = 0;
                    Dic_UART_Read_Initial[IOBoardIndex][UART_Read_ControlData[IOBoardIndex][iLoop].Name] = 0;
                }
                ComError[IOBoardIndex] = true;
                fPassTime[IOBoardIndex] = 0;
                iWriteOrRead[IOBoardIndex] = WRITE_SIGN;
            }
            // At 60 frames per second, the 2-second limit is about 120 passes without a good or
            // bad reply.
            fPassTime[IOBoardIndex] += Time.deltaTime;
            // One cached WaitForEndOfFrame is reused by every pass, and each pass resumes at the
            // end of a frame, so at most one pass runs per frame.
            yield return WFEF;
        }
    }
    ///
    /// <summary>
    /// 自动发放门票。
    /// </summary>
    void AutoSendTicketsOrCoins(int IOBoardIndex)
    {
        int iValue, MaxValue;
        // Each field with a pending TmpBuf sends as much as its bit width can hold. With Bits 4
        // the cap is 2^4 - 1 = 15, so TmpBuf 20 sends Data 15; ClearSendTicketsOrCoins then leaves
        // 5, and the next frame sends 5. Fields with TmpBuf 0 keep their Data.
        for (iLoop = 0; iLoop < UART_Write_ControlData[IOBoardIndex].Length; iLoop++)
        {
            iValue = UART_Write_ControlData[IOBoardIndex][iLoop].TmpBuf;
            if (iValue > 0)
            {
                MaxValue = (int)Mathf.Pow(2, UART_Write_ControlData[IOBoardIndex][iLoop].Bits) - 1;
                if (iValue > MaxValue)
                {
                    iValue = MaxValue;
                }
                UART_Write_ControlData[IOBoardIndex][iLoop].Data = iValue;
            }
        }
    }


    void ClearSendTicketsOrCoins(int IOBoardIndex)
    {
        int iPending, iSent;

        // Runs only after a reply passes the checksum, so a pending amount is reduced once per
        // accepted exchange rather than once per frame sent; fields whose Data is 0 keep their
        // pending count.
        for (iLoop = 0; iLoop < UART_Write_ControlData[IOBoardIndex].Length; iLoop++)
        {
            iPending = UART_Write_ControlData[IOBoardIndex][iLoop].TmpBuf;
            if (iPending > 0)
            {
                iSent = UART_Write_ControlData[IOBoardIndex][iLoop].Data;
                if (iSent > 0)
                {
                    // Takes the amount just sent off the pending count, never going below zero,
                    // then clears the field.
                    iPending = iPending - iSent;
                    if (iPending < 0)
                    {
                        iPending = 0;
                    }
                    UART_Write_ControlData[IOBoardIndex][iLoop].TmpBuf = iPending;
                    UART_Write_ControlData[IOBoardIndex][iLoop].Data = 0;
                }
            }
        }
    }

    //key:KeyName; value:KeyValue
    public void SetData(string Name, int Value, int IOBoardIndex = 0)
    {
        // The change flag is set even when Name is not in the write layout. Two calls for the same
        // name before the next pass leave only the later value for SetMCUData to apply.
        WriteChangeTag[IOBoardIndex] = true;
        if (Dic_UART_Write[IOBoardIndex].ContainsKey(Name))
        {
            Dic_UART_Write[IOBoardIndex][Name] = Value;
        }
    }

    void SetMCUData(int IOBoardIndex)
    {
        // If SetData was not called since the last pass, nothing is copied; otherwise every name
        // is applied again, not just the one that changed, and Accumulation entries were zeroed
        // after use, so re-applying them adds 0.
        if (!WriteChangeTag[IOBoardIndex])
            return;
        int value;
        for (iLoop = 0; iLoop < UART_Write_ControlData[IOBoardIndex].Length; iLoop++)
        {
            if (Dic_UART_Write[IOBoardIndex].TryGetValue(UART_Write_ControlData[IOBoardIndex][iLoop].Name, out value))
            {
                // Fields with Accumulation greater than 0 add each value set into TmpBuf once
                // instead of replacing Data, so calling SetData twice adds twice.
                if (UART_Write_ControlData[IOBoardIndex][iLoop].Accumulation > 0)
                {
                    UART_Write_ControlData[IOBoardIndex][iLoop].TmpBuf += value;
                    Dic_UART_Write[IOBoardIndex][UART_Write_ControlData[IOBoardIndex][iLoop].Name] = 0;
                }
                else
                {
                    UART_Write_ControlData[IOBoardIndex][iLoop].Data = value;
                }
            }
        }
        WriteChangeTag[IOBoardIndex] = false;
    }

    /// <summary>
    /// Packs every write field most significant bit first into bytes 1 onward, filling each byte
    /// from bit 7 down; a 3-bit field with Data 5 followed by a 5-bit field with Data 1 gives byte
    /// 1 = 101 00001 = 0xA1.
    /// </summary>
    void SetWriteUARTData(int IOBoardIndex)
    {
        int j = 0;
        int k = 0;
        // iByte is the index of the byte currently being filled. It starts at 1 because byte 0 is
        // the header.
        int iByte = 1;
        UART_Write_buf[IOBoardIndex][0] = 0x55;
        int bitvalue;
        int iCheckSum = 0x55;

        // Clearing is needed because bits are added with +=, so bits from the previous frame would
        // otherwise carry over.
        for (iLoop = 1; iLoop < iWriteLen[IOBoardIndex]; iLoop++)
        {
            UART_Write_buf[IOBoardIndex][iLoop] = 0;
        }
        for (j = 0; j < UART_Write_ControlData[IOBoardIndex].Length; j++)
        {
            for (iLoop = 0; iLoop < UART_Write_ControlData[IOBoardIndex][j].Bits; iLoop++)
            {
                k++;
                bitvalue = (UART_Write_ControlData[IOBoardIndex][j].Data >> (UART_Write_ControlData[IOBoardIndex][j].Bits - 1 - iLoop)) & 1;
                UART_Write_buf[IOBoardIndex][iByte] += (byte)(bitvalue << (8 - k));
                if (k == 8)
                {
                    // Only completed bytes are added to the checksum; the bits of a last partial
                    // byte are written but not summed.
                    iCheckSum += UART_Write_buf[IOBoardIndex][iByte];
                    k = 0;
                    iByte++;
                }
            }
        }
        // The two bytes before the checksum are replaced after packing: the first by the frame
        // counter and the second by the byte before the checksum in the last reply buffer, which
        // is 0 before any reply. The checksum first takes the packed values back out and then adds
        // these two. These slots fall after the header only when the write fields total at least
        // 16 bits.
        iCheckSum -= (UART_Write_buf[IOBoardIndex][iWriteLen[IOBoardIndex] - 3]);
        iCheckSum -= (UART_Write_buf[IOBoardIndex][iWriteLen[IOBoardIndex] - 2]);
        UART_Write_buf[IOBoardIndex][iWriteLen[IOBoardIndex] - 3] = (byte)miPCsendFrames[IOBoardIndex];
        UART_Write_buf[IOBoardIndex][iWriteLen[IOBoardIndex] - 2] = UART_Read_buf[IOBoardIndex][iReadLen[IOBoardIndex] - 2];
        iCheckSum += (byte)(miPCsendFrames[IOBoardIndex]);
        iCheckSum += UART_Read_buf[IOBoardIndex][iReadLen[IOBoardIndex] - 2];
        // With iWriteLen 4, header 0x55, counter 1 and echo 0, the sum is 0x56, and ~0x56 & 0xFF
        // gives 0xA9.
        iCheckSum = ~iCheckSum;
        iCheckSum &= 0xFF;
        UART_Write_buf[IOBoardIndex][iWriteLen[IOBoardIndex] - 1] = (byte)iCheckSum;
        //==============================================================//

        if (ShowMCUTag)
        {
            StrWrite[IOBoardIndex] = "Write:";

            for (iLoop = 0; iLoop < UART_Write_ControlData[IOBoardIndex].Length; iLoop++)
            {
                StrWrite[IOBoardIndex] += "\n";
                StrWrite[IOBoardIndex] += UART_Write_ControlData[IOBoardIndex][iLoop].Name + ":" + UART_Write_ControlData[IOBoardIndex][iLoop].Data + ".";
            }
        }
    }

    /// <summary>
    /// Accepts one reply of iReadLen bytes that starts with 0xAA and whose last byte equals the
    /// complement of the low 8 bits of the sum of the bytes before it. With iReadLen 3, the bytes
    /// AA 01 54 pass: AA + 01 = 0xAB, and ~0xAB &amp; 0xFF = 0x54.
    /// </summary>
    bool UART_ReadDataCheckSumOK(int IOBoardIndex)
    {
        if (iReadReturnLen[IOBoardIndex] < iReadLen[IOBoardIndex])
        {
            return false;
        }
        //3条件，1：iReadReturnLen够长度，2：找到AA，3：校验和通过
        int startPos, iCheckSum, j;
        startPos = 0;
        // Bytes before the first 0xAA are treated as noise; if no 0xAA is present at all,
        // everything held is dropped.
        for (j = 0; j < iReadReturnLen[IOBoardIndex]; j++)
        {
            if (UART_Read_buf[IOBoardIndex][j] == 0xAA)
            {
                startPos = j;
                break;
            }
        }
        //如果未能找到AA，清空返回数据
        if (j >= iReadReturnLen[IOBoardIndex])
        {
            iReadReturnLen[IOBoardIndex] = 0;
            return false;
        }
        //如果最前端的AA和接收区起始位置不同，则清理不正确的数据，把AA前对齐。
        if (startPos != 0)
        {
            // For example, held bytes 00 00 AA 01 with startPos 2 become AA 01, and iReadReturnLen
            // drops from 4 to 2, so the next read appends the rest after them.
            for (j = 0; j < iReadReturnLen[IOBoardIndex] - startPos; j++)
            {
                UART_Read_buf[IOBoardIndex][j] = UART_Read_buf[IOBoardIndex][j + startPos];
            }
            iReadReturnLen[IOBoardIndex] -= startPos;
        }
        //对齐后，
        if (iReadReturnLen[IOBoardIndex] < iReadLen[IOBoardIndex])
        {
            return false;
        }
        iCheckSum = 0;
        for (j = 0; j < (iReadLen[IOBoardIndex] - 1); j++)
        {
            iCheckSum += UART_Read_buf[IOBoardIndex][j];
        }
        iCheckSum = ~iCheckSum;
        iCheckSum &= 0xFF;
        //=============================================//
        if (UART_Read_buf[IOBoardIndex][j] != iCheckSum)//比较校验和
        {
            // One frame length is consumed whether or not the checksum matches; since IEUART_COM
            // never holds more than iReadLen bytes, this leaves iReadReturnLen at 0.
            iReadReturnLen[IOBoardIndex] -= iReadLen[IOBoardIndex];
            return false;
        }
        iReadReturnLen[IOBoardIndex] -= iReadLen[IOBoardIndex];
        return true;
    }

    void Read_UART_Analyse(int IOBoardIndex)
    {
        // Decodes the fields in layout order from byte 1, taking bits from bit 7 down and building
        // each value most significant bit first; byte 1 = 0xA1 with fields of 3 and 5 bits yields
        // 5 and 1.
        int bitvalue;
        int j, k, iBit;
        int iByte;
        int UART_ReadBuffer;
        k = 0;
        j = 0;
        iByte = 1;
        for (iLoop = 0; iLoop < UART_Read_ControlData[IOBoardIndex].Length; iLoop++)
        {
            // Data is cleared first because bits are added into it.
            UART_Read_ControlData[IOBoardIndex][iLoop].Data = 0;
        }
        for (; j < UART_Read_ControlData[IOBoardIndex].Length; j++)
        {
            UART_ReadBuffer = UART_Read_buf[IOBoardIndex][iByte];
            for (iBit = 0; iBit < UART_Read_ControlData[IOBoardIndex][j].Bits; iBit++)
            {
                bitvalue = (UART_ReadBuffer >> (7 - k)) & 1;
                UART_Read_ControlData[IOBoardIndex][j].Data = UART_Read_ControlData[IOBoardIndex][j].Data + (bitvalue << (UART_Read_ControlData[IOBoardIndex][j].Bits - iBit - 1));
                k++;
                if (k == 8)
                {
                    k = 0;
                    iByte++;
                    // The checksum byte at iReadLen - 1 is decoded like data if the field bits
                    // reach it; past that byte, the current field keeps only the bits gathered so
                    // far.
                    if (iByte < iReadLen[IOBoardIndex])
                    {
                        UART_ReadBuffer = UART_Read_buf[IOBoardIndex][iByte];
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        //==============================================================//
        if (ShowMCUTag)
        {
            StrRead[IOBoardIndex] = "AA_";
            // The overlay text starts at field 1, so field 0 is not shown.
            for (iLoop = 1; iLoop < UART_Read_ControlData[IOBoardIndex].Length; iLoop++)
            {
                StrRead[IOBoardIndex] += "\n";
                StrRead[IOBoardIndex] += UART_Read_ControlData[IOBoardIndex][iLoop].Name + ":" + UART_Read_ControlData[IOBoardIndex][iLoop].Data + ".";
            }
        }
    }

    void Deal_Input_CMD(int IOBoardIndex)
    {
        // For each field, the hardware value goes to Dic_UART_Read_Initial and to SetValue. When a
        // nonzero virtual value is pending, Dic_UART_Read gets that value instead, and the virtual
        // value is then cleared, so it lasts for one accepted reply.
        for (iLoop = 0; iLoop < UART_Read_ControlData[IOBoardIndex].Length; iLoop++)
        {
            Dic_UART_Read[IOBoardIndex][UART_Read_ControlData[IOBoardIndex][iLoop].Name] = 0;
            //获取seticon页面初始值
            Dic_UART_Read_Initial[IOBoardIndex][UART_Read_ControlData[IOBoardIndex][iLoop].Name] = UART_Read_ControlData[IOBoardIndex][iLoop].Data;
            UART_Read_ControlData[IOBoardIndex][iLoop].SetValue(UART_Read_ControlData[IOBoardIndex][iLoop].Data);
            if (VirtualKeyIn[IOBoardIndex] && (Dic_UART_Read_Virtual[IOBoardIndex][UART_Read_ControlData[IOBoardIndex][iLoop].Name] != 0))
            {
                Dic_UART_Read[IOBoardIndex][UART_Read_ControlData[IOBoardIndex][iLoop].Name] = Dic_UART_Read_Virtual[IOBoardIndex][UART_Read_ControlData[IOBoardIndex][iLoop].Name];
                Dic_UART_Read_Virtual[IOBoardIndex][UART_Read_ControlData[IOBoardIndex][iLoop].Name] = 0;
            }
            else
            {
                Dic_UART_Read[IOBoardIndex][UART_Read_ControlData[IOBoardIndex][iLoop].Name] = UART_Read_ControlData[IOBoardIndex][iLoop].Data;
            }
        }

        // Cleared after one accepted reply, so each SetVirtualReadData call affects at most one
        // decode for this board.
        VirtualKeyIn[IOBoardIndex] = false;
    }

    /// <summary>
    /// 主逻辑获取按键值,比如说1,2,3,4这种
    /// </summary>
    /// <param name="Name">按键名称</param>
    public int GetData(string Name, int IOBoardIndex = 0)
    {
        // These overloads return -1 or false until a reply passes the checksum.
        if (IsSuccessRec)
        {
            // IsSuccessRec is shared by all boards, so one accepted reply opens this check for
            // every index; an unknown name also gives -1, the same as a pass with no reply.
            int result = 0;
            if (Dic_UART_Read[IOBoardIndex].TryGetValue(Name, out result))
            {
                return result;
            }
            else
            {
                return -1;
            }
        }
        return -1;
    }

    public bool GetData(string Name, int ExpectedValue, int IOBoardIndex = 0)
    {
        // Returns false for a mismatch, an unknown name and a pass with no accepted reply alike,
        // so the caller cannot tell these apart.
        if (IsSuccessRec)
        {
            int result = 0;
            if (Dic_UART_Read[IOBoardIndex].TryGetValue(Name, out result))
            {
                if (result == ExpectedValue)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        return false;
    }

    public int GetData_Initial(string Name, int IOBoardIndex = 0)
    {
        // Not gated by IsSuccessRec and unaffected by virtual input; after the 2-second timeout
        // every entry reads 0, so -1 only means the name is unknown.
        int result = 0;
        if (Dic_UART_Read_Initial[IOBoardIndex].TryGetValue(Name, out result))
        {
            return result;
        }
        else
        {
            return -1;
        }
    }

    public bool GetData_Initial(string Name, int ExpectedValue, int IOBoardIndex = 0)
    {
        int result = 0;
        if (Dic_UART_Read_Initial[IOBoardIndex].TryGetValue(Name, out result))
        {
            if (result == ExpectedValue)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// 保持按键状态,为了机台能响应保持的按键而设定
    /// </summary>
    /// <param name="Name">按键名称</param>
    public int GetData_Keep(string Name, int IOBoardIndex = 0)
    {
        // Reads the same dictionary as GetData but without the IsSuccessRec check, so the last
        // accepted value, virtual or not, is returned in every frame until the next reply or the
        // timeout sets it to 0.
        int result = 0;
        if (Dic_UART_Read[IOBoardIndex].TryGetValue(Name, out result))
        {
            return result;
        }
        else
        {
            return -1;
        }
    }
    public bool GetData_Keep(string Name, int ExpectedValue, int IOBoardIndex = 0)
    {
        int result = 0;
        if (Dic_UART_Read[IOBoardIndex].TryGetValue(Name, out result))
        {
            if (result == ExpectedValue)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }
    //Virtual Keys
    public void SetVirtualReadData(string Name, int Value, int IOBoardIndex = 0)
    {
        // Unknown names still set VirtualKeyIn; a Value of 0 is never applied, because
        // Deal_Input_CMD treats 0 as nothing pending.
        VirtualKeyIn[IOBoardIndex] = true;
        if (Dic_UART_Read_Virtual[IOBoardIndex].ContainsKey(Name))
        {
            Dic_UART_Read_Virtual[IOBoardIndex][Name] = Value;
        }
    }
}
