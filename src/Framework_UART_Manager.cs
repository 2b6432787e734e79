/*
 * Exchanges fixed-length, bit-packed frames with IO boards, either over one shared SerialPort or
 * through a UART object per board, each driven by a coroutine that runs once per frame.
 * ReadSetting loads each board's field layout from tab-separated ini files, and Init turns it into
 * frame lengths and buffers. On each pass, values queued by SetData are packed behind a 0x55
 * header with a ones' complement checksum and sent. A reply must start with 0xAA and pass its own
 * checksum, and is then unpacked into name-keyed dictionaries read by the GetData family. Two
 * seconds without a good reply zero every input and set ComError.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using GarreDor;

/// <summary>
/// Singleton MonoBehaviour; every per-board array below is indexed by IOBoardIndex, from 0 to
/// GlobalSetting.IOBoardCount - 1.
/// </summary>
public class Framework_UART_Manager : MonoBehaviour
{
    public static Framework_UART_Manager instance;

	/// <summary>
	/// Set in the Inspector; when true, SetWriteUARTData overwrites the last two data bytes of each
	/// frame with a frame counter and an echo of the reply's last data byte.
	/// </summary>
	[SerializeField] bool synchronization;
    /// <summary>
    /// True for a board from a good reply until its coroutine's next pass clears it; GetData
    /// returns -1 while it is false.
    /// </summary>
    bool[] IsSuccessRec;
    SerialPort serialPort;
    int iBaudRate;
    /// <summary>
    /// Either a port name handed to SerialPort, or any text containing "usb", which selects the
    /// UART path.
    /// </summary>
    string UART_type;
    byte[][] UART_Write_buf;
    byte[][] UART_Read_buf;
    /// <summary>
    /// Values queued by SetData per write field name and taken by SetMCUData.
    /// </summary>
    Dictionary<string, int>[] Dic_UART_Write;
    /// <summary>
    /// What GetData and GetData_Keep return: the board's value, or a virtual override for one
    /// reply.
    /// </summary>
    Dictionary<string, int>[] Dic_UART_Read;
    /// <summary>
    /// The board's own last value per name, with no virtual override.
    /// </summary>
    Dictionary<string, int>[] Dic_UART_Read_Initial;
    /// <summary>
    /// Override values waiting for the next good reply; a value of 0 means none is pending.
    /// </summary>
    Dictionary<string, int>[] Dic_UART_Read_Virtual;
    UART_WriteManager[][] UART_Write_ControlData;
    public UART_ReadManager[][] UART_Read_ControlData;
    /// <summary>
    /// Copy of the read layout as loaded, from which EnterMenu restores IOType and Interval.
    /// </summary>
    public UART_ReadManager[][] UART_Read_ControlDataBak;

    /// <summary>
    /// Set by the two-second timeout or by a seventh bad checksum in a row; cleared by a good reply
    /// or by a bad one below that count.
    /// </summary>
    public bool[] ComError;
    /// <summary>
    /// Frame lengths in bytes: the field bits divided by 8, plus one header byte and one checksum
    /// byte.
    /// </summary>
    int[] iWriteLen;
    int[] iReadLen;
    /// <summary>
    /// Count of reply bytes held at the start of UART_Read_buf that the checksum check has not yet
    /// used up.
    /// </summary>
    int[] iReadReturnLen;
    /// <summary>
    /// Seconds counted toward the two-second timeout; replies and timeouts reset it, and on USB so
    /// does sending a frame.
    /// </summary>
    float[] fPassTime;
    /// <summary>
    /// Bad checksums in a row; a good reply resets it.
    /// </summary>
    int[] mCheckSumErrorTime;
    public bool sameProtocol = true;

    const int WRITE_SIGN = 1;
    const int READ_SIGN = 2;
    const int Open_SIGN = 3;
    /// <summary>
    /// Per-board state: WRITE_SIGN sends the next frame, READ_SIGN waits for a reply, and Open_SIGN
    /// makes the first serial pass open the port.
    /// </summary>
    int[] iWriteOrRead;

    /// <summary>
    /// Frame counter that runs from 1 to 250 and is sent only when synchronization is on.
    /// </summary>
    int[] miPCsendFrames;

    WaitForEndOfFrame[] WFEF = new WaitForEndOfFrame[GlobalSetting.IOBoardCount];
    /// <summary>
    /// Two-second pause the USB loop takes after Routine returns -2.
    /// </summary>
    WaitForSeconds WFS2 = new WaitForSeconds(2f);

    bool USE_COM = true;

    /// <summary>
    /// Good replies per board, and that count divided by Time.time, i.e. the average reply rate
    /// since startup.
    /// </summary>
    public float[] fTotal;
    public float[] fFPS;

    /// <summary>
    /// Set by SetData so that SetMCUData rescans the write fields only after a change.
    /// </summary>
    bool[] WriteChangeTag = new bool[GlobalSetting.IOBoardCount];

    /// <summary>
    /// Passes of each board's loop, one per frame.
    /// </summary>
    public int[] fRunFrames;
    UART[] mUART = default;

    void Awake()
    {
        // A second copy destroys its GameObject; the allocations below still run for it.
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            UnityEngine.Object.Destroy(gameObject);
        }

        VirtualKeyIn = new bool[GlobalSetting.IOBoardCount];
        StrWrite = new string[GlobalSetting.IOBoardCount];
        StrRead = new string[GlobalSetting.IOBoardCount];

        IsSuccessRec = new bool[GlobalSetting.IOBoardCount];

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
        mUART = new UART[GlobalSetting.IOBoardCount];
        fRunFrames = new int[GlobalSetting.IOBoardCount];
        fFPS = new float[GlobalSetting.IOBoardCount];
        fTotal = new float[GlobalSetting.IOBoardCount];

        Dic_UART_Write = new Dictionary<string, int>[GlobalSetting.IOBoardCount];
        Dic_UART_Read = new Dictionary<string, int>[GlobalSetting.IOBoardCount];
        Dic_UART_Read_Initial = new Dictionary<string, int>[GlobalSetting.IOBoardCount];
        Dic_UART_Read_Virtual = new Dictionary<string, int>[GlobalSetting.IOBoardCount];
        // The dictionaries start empty, and ReadSetting adds one key per field name. The counter
        // starts at 1 because it cycles through 1 to 250.
        for (int IOBoardIndex = 0; IOBoardIndex < GlobalSetting.IOBoardCount; IOBoardIndex++)
        {
            miPCsendFrames[IOBoardIndex] = 1;
            Dic_UART_Write[IOBoardIndex] = new Dictionary<string, int>();
            Dic_UART_Read[IOBoardIndex] = new Dictionary<string, int>();
            Dic_UART_Read_Initial[IOBoardIndex] = new Dictionary<string, int>();
            Dic_UART_Read_Virtual[IOBoardIndex] = new Dictionary<string, int>();
        }
    }

    void Start()
    {
        string uart = GlobalSetting.strSettingPath + "Config.ini";

        // A missing comX key gives "usb" and so the UART path. BaudRate defaults to 9600 and is
        // used only for the serial port.
        UART_type = IniConfig.ReadString("UART", "comX", "usb", uart);
        iBaudRate = IniConfig.ReadInt("UART", "BaudRate", 9600, uart);

        // ToLower makes the test case-insensitive, so "USB" or "usb2" also select the UART path.
        if (UART_type.ToLower().Contains("usb")) USE_COM = false;
        else USE_COM = true;

        for (int IOBoardIndex = 0; IOBoardIndex < GlobalSetting.IOBoardCount; IOBoardIndex++)
        {
            Init(IOBoardIndex);
        }
    }

    /// <summary>
    /// Must run after Awake has allocated the arrays. It loads the layout, derives the frame
    /// lengths, allocates the buffers and starts the board's coroutine.
    /// </summary>
    void Init(int IOBoardIndex)
    {
        ReadSetting(IOBoardIndex);

        iWriteLen[IOBoardIndex] = 0;
        for (int i = 0; i < UART_Write_ControlData[IOBoardIndex].Length; i++)
        {
            UART_Write_ControlData[IOBoardIndex][i].init();
            iWriteLen[IOBoardIndex] += UART_Write_ControlData[IOBoardIndex][i].Bits;
        }
        if (iWriteLen[IOBoardIndex] % 8 != 0)
        {
            Debug.LogError("UART_WriteLength not 8.");
        }
        // Example: write fields of 3, 5 and 8 bits sum to 16 bits, which is 2 data bytes, so with
        // the header and checksum iWriteLen is 4.
        iWriteLen[IOBoardIndex] /= 8;
        iWriteLen[IOBoardIndex] += 2;

        iReadLen[IOBoardIndex] = 0;
        for (int i = 0; i < UART_Read_ControlData[IOBoardIndex].Length; i++)
        {
            UART_Read_ControlData[IOBoardIndex][i].init();
            iReadLen[IOBoardIndex] += UART_Read_ControlData[IOBoardIndex][i].Bits;
        }
        if (iReadLen[IOBoardIndex] % 8 != 0)
        {
            Debug.LogError("UART_ReadLength not 8.");
        }
        iReadLen[IOBoardIndex] /= 8;
        iReadLen[IOBoardIndex] += 2;

        UART_Write_buf[IOBoardIndex] = new byte[iWriteLen[IOBoardIndex]];
        // The COM path reads at most one reply length into this buffer, which is sized for two.
        UART_Read_buf[IOBoardIndex] = new byte[iReadLen[IOBoardIndex] * 2];
        ComError[IOBoardIndex] = false;
        iWriteOrRead[IOBoardIndex] = WRITE_SIGN;
        iReadReturnLen[IOBoardIndex] = 0;

        if (USE_COM)
        {
            // One SerialPort serves all boards. Only the first board to reach this line creates it
            // and starts the serial coroutine, so later boards start no loop on the COM path.
            if (serialPort == null)
            {
                serialPort = new SerialPort(UART_type, iBaudRate);
                Debug.Log(UART_type);

                // Read is called only when BytesToRead is above 0, so the 1 ms timeout takes
                // whatever has already arrived. A write that exceeds 30 ms throws the
                // TimeoutException caught in IEUART_COM.
                serialPort.ReadTimeout = 1;
                serialPort.WriteTimeout = 30;
                iWriteOrRead[IOBoardIndex] = Open_SIGN;

                StartCoroutine(IEUART_COM(IOBoardIndex)); // state machine
            }
        }
        else
        {
            // The UART object gets the board's frame lengths and its index.
            mUART[IOBoardIndex] = new UART(iWriteLen[IOBoardIndex], iReadLen[IOBoardIndex], IOBoardIndex);
            StartCoroutine(IEUART_USB(IOBoardIndex));// state machine
        }
    }

    void Update()
    {
        // The keypad * key toggles the overlay. While it is on, SetWriteUARTData and
        // Read_UART_Analyse rebuild the text drawn in OnGUI.
        if (Input.GetKeyDown(KeyCode.KeypadMultiply))
        {
            ShowMCUTag = !ShowMCUTag;
        }
    }

    bool ShowMCUTag = false;
    void OnGUI()
    {
        if (ShowMCUTag)
        {
            for (int IOBoardIndex = 0; IOBoardIndex < GlobalSetting.IOBoardCount; IOBoardIndex++)
            {
                if (StrWrite[IOBoardIndex] != null)
                {
                    // Each board gets a 400-pixel column, with write text at its left and read
                    // text 200 pixels to the right. Height is 15 pixels per line plus one spare
                    // line, so 4 lines give 75.
                    GUI.Button(new Rect(400 * IOBoardIndex, 0, 180, (StrWrite[IOBoardIndex].Split('\n').Length + 1) * 15), StrWrite[IOBoardIndex]);
                }

                if (StrRead[IOBoardIndex] != null)
                {
                    GUI.Button(new Rect(200 + 400 * IOBoardIndex, 0, 180, (StrRead[IOBoardIndex].Split('\n').Length + 1) * 15), StrRead[IOBoardIndex]);
                }
            }

        }
    }
    void OnDisable()
    {
        for (int IOBoardIndex = 0; IOBoardIndex < GlobalSetting.IOBoardCount; IOBoardIndex++)
        {
            // On the serial path, the one shared port is closed; otherwise each board's UART is
            // closed.
            if (USE_COM)
                serialPort.Close();
            else
            {
                mUART[IOBoardIndex].Close();
                StopCoroutine(IEUART_USB(IOBoardIndex));
            }
        }
    }

    /// <summary>
    /// Builds a board's read and write layouts, one field per line. With sameProtocol every board
    /// reads the same pair of files; otherwise board 0 uses the plain names and board n appends n.
    /// </summary>
    private void ReadSetting(int IOBoardIndex)
    {
        StreamReader sr;
        if (!sameProtocol)
        {
            sr = new StreamReader(GlobalSetting.strSettingPath + "DRAVALIX_UART_Read" + (IOBoardIndex == 0 ? string.Empty : IOBoardIndex.ToString()) + ".ini");
        }
        else
        {
            sr = new StreamReader(GlobalSetting.strSettingPath + "DRAVALIX_UART_Read.ini");
        }

        string str = sr.ReadToEnd();
        sr.Close();
        // Splits on '\n' only, so a '\r' before it stays on the last column, where int.Parse
        // accepts it as trailing white space.
        string[] line = str.Split("\n"[0]);

		string[] data;

		int i, j;
        int iCount = 0;
        foreach (string l in line)
        {
			if (l.Length > 2)
            {
                iCount++;
            }
        }
        UART_Read_ControlData[IOBoardIndex] = new UART_ReadManager[iCount];

        for (i = 0; i < iCount; i++)
        {
            UART_Read_ControlData[IOBoardIndex][i] = new UART_ReadManager();
        }
        for (j = 0; j < iCount; j++)
        {
            // Column order is Name, Data, Bits, HardWareTest, TmpAccuBuf, IOType, Interval,
            // Condition and MessageSign. A missing column throws IndexOutOfRangeException, and a
            // non-number throws FormatException.
            data = line[j].Split("\t"[0]);
            i = 0;
            UART_Read_ControlData[IOBoardIndex][j].Name = data[i++];
            UART_Read_ControlData[IOBoardIndex][j].Data = int.Parse(data[i++]);
            UART_Read_ControlData[IOBoardIndex][j].Bits = int.Parse(data[i++]);
            UART_Read_ControlData[IOBoardIndex][j].HardWareTest = int.Parse(data[i++]);
			// HardWareTest must still parse as a number, but is then forced to 0.
			UART_Read_ControlData[IOBoardIndex][j].HardWareTest = 0;
            UART_Read_ControlData[IOBoardIndex][j].TmpAccuBuf = int.Parse(data[i++]);
            UART_Read_ControlData[IOBoardIndex][j].IOType = int.Parse(data[i++]);
            UART_Read_ControlData[IOBoardIndex][j].Interval = int.Parse(data[i++]);
            UART_Read_ControlData[IOBoardIndex][j].Condition = int.Parse(data[i++]);
            UART_Read_ControlData[IOBoardIndex][j].MessageSign = int.Parse(data[i++]);
            // Duplicate names share one key; in Deal_Input_CMD the later field with that name
            // overwrites the earlier one.
            if (!Dic_UART_Read[IOBoardIndex].ContainsKey(UART_Read_ControlData[IOBoardIndex][j].Name))
            {
                Dic_UART_Read[IOBoardIndex].Add(UART_Read_ControlData[IOBoardIndex][j].Name, 0);
                Dic_UART_Read_Initial[IOBoardIndex].Add(UART_Read_ControlData[IOBoardIndex][j].Name, 0);
                Dic_UART_Read_Virtual[IOBoardIndex].Add(UART_Read_ControlData[IOBoardIndex][j].Name, 0);
            }
        }
        // UART_ReadManager is a struct, so the clone holds copies of the fields as read from the
        // file; EnterMenu restores the live array from them.
        UART_Read_ControlDataBak[IOBoardIndex] = (UART_ReadManager[])UART_Read_ControlData[IOBoardIndex].Clone();

        if (!sameProtocol)
        {
            sr = new StreamReader(GlobalSetting.strSettingPath + "DRAVALIX_UART_Write" + (IOBoardIndex == 0 ? string.Empty : IOBoardIndex.ToString()) + ".ini");
        }
        else
        {
            sr = new StreamReader(GlobalSetting.strSettingPath + "DRAVALIX_UART_Write.ini");
        }

        str = sr.ReadToEnd();
        sr.Close();
        line = str.Split("\n"[0]);
        iCount = 0;
        foreach (string l in line)
        {
            // Write lines count only when longer than 3 characters. Their columns are Name, Data,
            // Bits, TmpBuf and Accumulation.
            if (l.Length > 3)
            {
                iCount++;
            }
        }
        UART_Write_ControlData[IOBoardIndex] = new UART_WriteManager[iCount];

        for (i = 0; i < iCount; i++)
        {
            UART_Write_ControlData[IOBoardIndex][i] = new UART_WriteManager();
        }

        for (j = 0; j < iCount; j++)
        {
            data = line[j].Split("\t"[0]);
            i = 0;
            UART_Write_ControlData[IOBoardIndex][j].Name = data[i++];
            UART_Write_ControlData[IOBoardIndex][j].Data = int.Parse(data[i++]);
            UART_Write_ControlData[IOBoardIndex][j].Bits = int.Parse(data[i++]);
            UART_Write_ControlData[IOBoardIndex][j].TmpBuf = int.Parse(data[i++]);
            UART_Write_ControlData[IOBoardIndex][j].Accumulation = int.Parse(data[i++]);

            // Each write name starts at 0 in the queue dictionary, added once however often it
            // appears.
            if (!Dic_UART_Write[IOBoardIndex].ContainsKey(UART_Write_ControlData[IOBoardIndex][j].Name))
                Dic_UART_Write[IOBoardIndex].Add(UART_Write_ControlData[IOBoardIndex][j].Name, 0);
        }

    }

    /// <summary>
    /// While a menu is open, every read field whose name contains "Key" (case-sensitive) gets
    /// IOType 30 and Interval 10. Leaving the menu puts back the loaded values, matched by array
    /// index against the backup.
    /// </summary>
    public void EnterMenu(bool bEnter)
    {
        if (bEnter)
        {
            for (int IOBoardIndex = 0; IOBoardIndex < GlobalSetting.IOBoardCount; IOBoardIndex++)
            {
                for (int i = 0; i < UART_Read_ControlData[IOBoardIndex].Length; i++)
                {
                    if (UART_Read_ControlData[IOBoardIndex][i].Name.Contains("Key"))
                    {
                        UART_Read_ControlData[IOBoardIndex][i].IOType = 30;
                        UART_Read_ControlData[IOBoardIndex][i].Interval = 10;
                    }
                }
            }
        }
        else
        {
            for (int IOBoardIndex = 0; IOBoardIndex < GlobalSetting.IOBoardCount; IOBoardIndex++)
            {
                for (int i = 0; i < UART_Read_ControlData[IOBoardIndex].Length; i++)
                {
                    if (UART_Read_ControlData[IOBoardIndex][i].Name.Contains("Key"))
                    {
                        UART_Read_ControlData[IOBoardIndex][i].IOType = UART_Read_ControlDataBak[IOBoardIndex][i].IOType;
                        UART_Read_ControlData[IOBoardIndex][i].Interval = UART_Read_ControlDataBak[IOBoardIndex][i].Interval;
                    }
                }
            }
        }
    }

    /// <summary>
    /// UART-path loop for one board. In WRITE_SIGN it takes queued values, builds a frame and calls
    /// Routine. On each later frame it calls Routine again and checks whatever reply is held in
    /// UART_Read_buf.
    /// </summary>
    IEnumerator IEUART_USB(int IOBoardIndex)
    {
        int iUartRtn = 0;
        while (true)
        {
            fRunFrames[IOBoardIndex]++;
            if (iWriteOrRead[IOBoardIndex] == WRITE_SIGN)
            {
                SetMCUData(IOBoardIndex);
                iWriteOrRead[IOBoardIndex] = READ_SIGN;
                AutoSendTicketsOrCoins(IOBoardIndex);

                SetWriteUARTData(IOBoardIndex);
                fPassTime[IOBoardIndex] = 0;
                // The return code is kept so the -2 check below applies to this call too.
                iUartRtn = mUART[IOBoardIndex].Routine(UART_Write_buf[IOBoardIndex], UART_Read_buf[IOBoardIndex], out iReadReturnLen[IOBoardIndex]);//reset
            }
            // A -2 pauses two seconds and adds 2 to fPassTime, which reaches the timeout by
            // itself. For example, fPassTime is set to 0 at write and becomes 2, so unless the
            // next Routine brings a good reply the inputs are zeroed this pass.
            if (iUartRtn == -2)
            {
                yield return WFS2;
                fPassTime[IOBoardIndex] += 2;
            }

            yield return WFEF[IOBoardIndex];
            // Cleared before every Routine call, so GetData reports values only until the next
            // pass.
            IsSuccessRec[IOBoardIndex] = false;
            iUartRtn = mUART[IOBoardIndex].Routine(UART_Write_buf[IOBoardIndex], UART_Read_buf[IOBoardIndex], out iReadReturnLen[IOBoardIndex]);
            // Only a return of 1 leads to a checksum check. Any other value except -2 lets the
            // timeout clock run on.
            if (iUartRtn == 1)
            {

                if (UART_ReadDataCheckSumOK(IOBoardIndex))
                {
                    GoodReply(IOBoardIndex);
                }
                else
                {
                    BadReply(IOBoardIndex);
                }
            }
            else if (iUartRtn == -2)
            {
                yield return WFS2;
                fPassTime[IOBoardIndex] += 2;
            }

            if (fPassTime[IOBoardIndex] >= 2f)
            {
                // Timeout: every read field and both read dictionaries go to 0, ComError is raised
                // and the next pass sends a fresh frame.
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
            // deltaTime is added after the check, so the clock counts real frame time since the
            // last reset.
            fPassTime[IOBoardIndex] += Time.deltaTime;
        }
    }

    /// <summary>
    /// A reply passed the checksum: the link is up, the board goes back to write and its inputs are
    /// taken.
    /// </summary>
    private void GoodReply(int IOBoardIndex)
    {
        IsSuccessRec[IOBoardIndex] = true;
        fPassTime[IOBoardIndex] = 0;
        mCheckSumErrorTime[IOBoardIndex] = 0;
        ComError[IOBoardIndex] = false;
        iWriteOrRead[IOBoardIndex] = WRITE_SIGN;
        // The counter runs from 1 to 250: after 250 it wraps back to 1, so it fits in one byte and
        // is never 0.
        miPCsendFrames[IOBoardIndex]++;
        if (miPCsendFrames[IOBoardIndex] > 250)
            miPCsendFrames[IOBoardIndex] = 1;

        fTotal[IOBoardIndex]++;
        fFPS[IOBoardIndex] = fTotal[IOBoardIndex] / Time.time;

        // Pending counts are deducted only now that the board has answered, so a frame that got no
        // good reply leads to the same amounts being sent again.
        ClearSendTicketsOrCoins(IOBoardIndex);
        Read_UART_Analyse(IOBoardIndex);
        Deal_Input_CMD(IOBoardIndex);
    }

    /// <summary>
    /// A reply failed the checksum: it is counted and the frame is sent again.
    /// </summary>
    private void BadReply(int IOBoardIndex)
    {
        mCheckSumErrorTime[IOBoardIndex]++;
        fPassTime[IOBoardIndex] = 0;
        // More than 6 means the seventh bad reply in a row raises ComError; fewer clear it, even
        // if a timeout had set it.
        if (mCheckSumErrorTime[IOBoardIndex] > 6)
        {
            ComError[IOBoardIndex] = true;
        }
        else
        {
            ComError[IOBoardIndex] = false;
        }
        iWriteOrRead[IOBoardIndex] = WRITE_SIGN;
    }

    /// <summary>
    /// Serial loop, one pass per frame. It reads whatever has arrived while in READ_SIGN, and in
    /// the same pass sends a new frame whenever the state is anything else, including right after a
    /// good or bad reply.
    /// </summary>
    IEnumerator IEUART_COM(int IOBoardIndex)
    {
        while (true)
        {
            fRunFrames[IOBoardIndex]++;
            // Unlike the USB path, queued SetData values are taken on every pass, not only before
            // a send.
            SetMCUData(IOBoardIndex);
            // As on USB, GetData returns -1 for this board until a reply passes the checksum.
            IsSuccessRec[IOBoardIndex] = false;
            try
            {
                if (iWriteOrRead[IOBoardIndex] == READ_SIGN && serialPort.IsOpen && serialPort.BytesToRead > 0)
                {
                    // Bytes are gathered until one reply's length is held; what follows stays in the
                    // port for the next frame. The check uses up a whole reply, good or bad.
                    iReadReturnLen[IOBoardIndex] += serialPort.Read(UART_Read_buf[IOBoardIndex], iReadReturnLen[IOBoardIndex], iReadLen[IOBoardIndex] - iReadReturnLen[IOBoardIndex]);
                    // With less than a full reply held, the check returns false and leaves the
                    // count as it is, so no BadReply runs and reading continues. BadReply runs
                    // only once the check has dropped the held bytes.
                    if (UART_ReadDataCheckSumOK(IOBoardIndex))
                    {
                        GoodReply(IOBoardIndex);
                    }
                    else if (iReadReturnLen[IOBoardIndex] == 0)
                    {
                        BadReply(IOBoardIndex);
                    }
                }
                // Open_SIGN and WRITE_SIGN both send the next frame, opening the port first when it
                // is closed.
                if (iWriteOrRead[IOBoardIndex] != READ_SIGN)
                {
                    if (!serialPort.IsOpen) serialPort.Open();
                    AutoSendTicketsOrCoins(IOBoardIndex);
                    SetWriteUARTData(IOBoardIndex);
                    // Sends exactly iWriteLen bytes; fPassTime is not reset here, so the timeout
                    // measures the time since the last reply.
                    serialPort.Write(UART_Write_buf[IOBoardIndex], 0, iWriteLen[IOBoardIndex]);
                    iWriteOrRead[IOBoardIndex] = READ_SIGN;
                }
            }
            catch (System.Exception e) when (e is IOException || e is System.UnauthorizedAccessException || e is System.TimeoutException)
            {
                // A port that cannot be opened, written or read is closed and tried again with the
                // frame sent after the timeout below.
                serialPort.Close();
                iWriteOrRead[IOBoardIndex] = READ_SIGN;
            }

            // After 2 seconds without a good reply, inputs are reset, ComError is set, the bytes held
            // are dropped and the next frame is sent.
            if (fPassTime[IOBoardIndex] >= 2f)
            {
                iReadReturnLen[IOBoardIndex] = 0;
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
            fPassTime[IOBoardIndex] += Time.deltaTime;
            yield return WFEF[IOBoardIndex];
        }
    }

    /// <summary>
    /// Loads each write field that has a positive TmpBuf with as much as its width can carry. The
    /// cap is 2^Bits - 1, so with 4 bits and a TmpBuf of 20 the field sends 15. TmpBuf is reduced
    /// only by ClearSendTicketsOrCoins.
    /// </summary>
    private void AutoSendTicketsOrCoins(int IOBoardIndex)
    {
        for (iLoop = 0; iLoop < UART_Write_ControlData[IOBoardIndex].Length; iLoop++)
        {
            int max;
            int i = UART_Write_ControlData[IOBoardIndex][iLoop].TmpBuf;

            if (i > 0)
            {
                max = (int)Mathf.Pow(2.0f, UART_Write_ControlData[IOBoardIndex][iLoop].Bits) - 1;
                if (i > max)
                    i = max;
                UART_Write_ControlData[IOBoardIndex][iLoop].Data = i;
            }
        }
    }

    /// <summary>
    /// After a good reply, the sent amount comes off TmpBuf, floored at 0, and Data is cleared. For
    /// example, 20 - 15 leaves 5, which the next frame sends. After that reply TmpBuf is 0 and the
    /// field stays at 0.
    /// </summary>
    private void ClearSendTicketsOrCoins(int IOBoardIndex)
    {
        for (iLoop = 0; iLoop < UART_Write_ControlData[IOBoardIndex].Length; iLoop++)
        {
            int i = UART_Write_ControlData[IOBoardIndex][iLoop].TmpBuf;
            if (i > 0)
            {
                int sent = UART_Write_ControlData[IOBoardIndex][iLoop].Data;
                if (sent > 0)
                {
                    i -= sent;
                    if (i < 0)
                        i = 0;
                    UART_Write_ControlData[IOBoardIndex][iLoop].TmpBuf = i;
                    UART_Write_ControlData[IOBoardIndex][iLoop].Data = 0;
                }
            }
        }
    }

    /// <summary>
    /// Queues a value that the board's next SetMCUData pass takes. The change flag is set even for
    /// an unknown name, which is otherwise ignored.
    /// </summary>
    public void SetData(string Name, int Value, int IOBoardIndex = 0)
    {
        WriteChangeTag[IOBoardIndex] = true;
        if (Dic_UART_Write[IOBoardIndex].ContainsKey(Name))
        {
            Dic_UART_Write[IOBoardIndex][Name] = Value;
        }
    }

    private void SetMCUData(int IOBoardIndex)
    {
        // Without a new SetData call, plain fields keep their last Data and pending counts are not
        // added to.
        if (!WriteChangeTag[IOBoardIndex])
        {
            return;
        }

        for (iLoop = 0; iLoop < UART_Write_ControlData[IOBoardIndex].Length; iLoop++)
        {
            if (Dic_UART_Write[IOBoardIndex].TryGetValue(UART_Write_ControlData[IOBoardIndex][iLoop].Name, out int Value))
            {
                if (UART_Write_ControlData[IOBoardIndex][iLoop].Accumulation > 0)
                {
                    // Accumulating fields add each SetData value to the pending count once. Plain
                    // fields are overwritten with it.
                    UART_Write_ControlData[IOBoardIndex][iLoop].TmpBuf += Value;
                    // Zeroing the entry stops a later SetData on another field, which sets the
                    // flag again, from adding this value a second time.
                    Dic_UART_Write[IOBoardIndex][UART_Write_ControlData[IOBoardIndex][iLoop].Name] = 0;
                }
                else
                {
                    UART_Write_ControlData[IOBoardIndex][iLoop].Data = Value;
                }
            }
        }
        WriteChangeTag[IOBoardIndex] = false;
    }

    /// <summary>
    /// Packs the low Bits bits of every write field, most significant bit first, into bytes 1
    /// onward behind the 0x55 header. The frame ends with the low byte of the ones' complement of
    /// the byte sum.
    /// </summary>
    private void SetWriteUARTData(int IOBoardIndex)
    {
        int i;
        int j = 0;
        int k = 1;
        int n;

        UART_Write_buf[IOBoardIndex][0] = 0x55;
        int iCheckSum = 0x55;

        // Data bytes are cleared first because packing adds bits into them with +=.
        for (iLoop = 1; iLoop < iWriteLen[IOBoardIndex]; iLoop++)
        {
            UART_Write_buf[IOBoardIndex][iLoop] = 0;
        }

        for (i = 0; i < UART_Write_ControlData[IOBoardIndex].Length; i++)
        {
            for (iLoop = 0; iLoop < UART_Write_ControlData[IOBoardIndex][i].Bits; iLoop++)
            {
                j++;
                // Example: a 3-bit field holding 5 (101) followed by a 5-bit field holding 2
                // (00010) gives the byte 0xA2. Bits of Data above Bits are dropped.
                n = (UART_Write_ControlData[IOBoardIndex][i].Data >> (UART_Write_ControlData[IOBoardIndex][i].Bits - 1 - iLoop)) & 0x01;
                // j runs from 1 to 8, so the first bit of each byte lands in bit 7.
                UART_Write_buf[IOBoardIndex][k] += (byte)(n << (8 - j));
                if (j == 8)
                {
                    // Each byte is added to the sum only once it is full.
                    iCheckSum += UART_Write_buf[IOBoardIndex][k];
                    j = 0;
                    k++;
                }
            }
        }

        // The two bytes before the checksum are swapped out, with their packed values first taken
        // out of the sum, so any field bits packed there do not reach the board. The second byte
        // copies index iReadLen - 2 of the read buffer, the last data byte of a reply.
        if (synchronization)
        {
            iCheckSum -= UART_Write_buf[IOBoardIndex][iWriteLen[IOBoardIndex] - 3];
            iCheckSum -= UART_Write_buf[IOBoardIndex][iWriteLen[IOBoardIndex] - 2];

            UART_Write_buf[IOBoardIndex][iWriteLen[IOBoardIndex] - 3] = (byte)miPCsendFrames[IOBoardIndex];
            UART_Write_buf[IOBoardIndex][iWriteLen[IOBoardIndex] - 2] = UART_Read_buf[IOBoardIndex][iReadLen[IOBoardIndex] - 2];

            iCheckSum += (byte)miPCsendFrames[IOBoardIndex];
            iCheckSum += UART_Read_buf[IOBoardIndex][iReadLen[IOBoardIndex] - 2];
        }

        // Example: 0x55 + 0xA2 = 0xF7, and ~0xF7 & 0xFF = 0x08. All frame bytes then sum to 0xFF
        // modulo 256.
        iCheckSum = ~iCheckSum;
        iCheckSum &= 0xFF;

        UART_Write_buf[IOBoardIndex][iWriteLen[IOBoardIndex] - 1] = (byte)iCheckSum;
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
    /// Needs at least iReadLen bytes. It moves the first 0xAA to index 0, dropping the bytes before
    /// it, then compares the ones' complement of the sum of bytes 0 to iReadLen - 2 with byte
    /// iReadLen - 1.
    /// </summary>
    private bool UART_ReadDataCheckSumOK(int IOBoardIndex)
    {
        if (iReadReturnLen[IOBoardIndex] < iReadLen[IOBoardIndex])
            return false;

        int i;
        int iCheckSum;
        int startPos = 0;

        for (i = 0; i < iReadReturnLen[IOBoardIndex]; i++)
        {
            if (UART_Read_buf[IOBoardIndex][i] == 0xaa)
            {
                startPos = i;
                break;
            }
        }
        // A buffer with no 0xAA anywhere is dropped.
        if (i >= iReadReturnLen[IOBoardIndex])
        {
            iReadReturnLen[IOBoardIndex] = 0;
            return false;
        }
        // Example with iReadLen 5 holding 12 AA 01 02 03: the bytes shift left by 1, leaving 4,
        // which is too few, so they are kept for the next read to complete.
        if (startPos != 0)
        {
            for (i = 0; i < iReadReturnLen[IOBoardIndex] - startPos; i++)
            {
                UART_Read_buf[IOBoardIndex][i] = UART_Read_buf[IOBoardIndex][i + startPos];
            }
            iReadReturnLen[IOBoardIndex] -= startPos;
        }

        if (iReadReturnLen[IOBoardIndex] < iReadLen[IOBoardIndex])
            return false;

        iCheckSum = 0;
        // The 0xAA header is part of the sum, as 0x55 is on the write side.
        for (i = 0; i < iReadLen[IOBoardIndex] - 1; i++)
        {
            iCheckSum += UART_Read_buf[IOBoardIndex][i];
        }

        iCheckSum = ~iCheckSum;
        iCheckSum &= 0xff;

        // After the loop, i is iReadLen - 1, the checksum byte.
        if (UART_Read_buf[IOBoardIndex][i] != iCheckSum)
        {
            iReadReturnLen[IOBoardIndex] -= iReadLen[IOBoardIndex];
            return false;
        }
        else
        {
            iReadReturnLen[IOBoardIndex] -= iReadLen[IOBoardIndex];
            return true;
        }
    }

    /// <summary>
    /// Unpacks a checked reply into each read field's Data, the reverse of SetWriteUARTData. Bits
    /// come from byte 1 onward, most significant first, Bits per field, so a byte of 0xA2 with
    /// fields of 3 and 5 bits gives 5 and 2.
    /// </summary>
    private void Read_UART_Analyse(int IOBoardIndex)
    {
        int j = 0;
        int k = 1;
        int n;

        for (iLoop = 0; iLoop < UART_Read_ControlData[IOBoardIndex].Length; iLoop++)
        {
            // Data is cleared first because the bits are added into it.
            UART_Read_ControlData[IOBoardIndex][iLoop].Data = 0;
        }
        for (int i1 = 0; i1 < UART_Read_ControlData[IOBoardIndex].Length; i1++)
        {
            int data = UART_Read_buf[IOBoardIndex][k];
            for (int i2 = 0; i2 < UART_Read_ControlData[IOBoardIndex][i1].Bits; i2++)
            {
                n = ((data >> (7 - j)) & 0x01);
                UART_Read_ControlData[IOBoardIndex][i1].Data += n << (UART_Read_ControlData[IOBoardIndex][i1].Bits - i2 - 1);
                j++;
                if (j == 8)
                {
                    j = 0;
                    k++;
                    // Once k passes the reply length, the current field stops, and its remaining
                    // low bits stay 0.
                    if (k < iReadLen[IOBoardIndex])
                    {
                        data = UART_Read_buf[IOBoardIndex][k];
                    }
                    else
                        break;
                }
            }
        }
        if (ShowMCUTag)
        {
            StrRead[IOBoardIndex] = "AA_";
            for (iLoop = 1; iLoop < UART_Read_ControlData[IOBoardIndex].Length; iLoop++)
            {
                StrRead[IOBoardIndex] += "\n";
                StrRead[IOBoardIndex] += UART_Read_ControlData[IOBoardIndex][iLoop].Name + ":" + UART_Read_ControlData[IOBoardIndex][iLoop].Data + ".";
            }
        }
    }

    /// <summary>
    /// Publishes the parsed fields. Initial always gets the board's value. Dic_UART_Read gets a
    /// pending non-zero virtual value instead when SetVirtualReadData was called, and that value is
    /// used up. Clearing VirtualKeyIn at the end limits overrides to one good reply.
    /// </summary>
    private void Deal_Input_CMD(int IOBoardIndex)
    {
        for (iLoop = 0; iLoop < UART_Read_ControlData[IOBoardIndex].Length; iLoop++)
        {
            Dic_UART_Read[IOBoardIndex][UART_Read_ControlData[IOBoardIndex][iLoop].Name] = 0;
            Dic_UART_Read_Initial[IOBoardIndex][UART_Read_ControlData[IOBoardIndex][iLoop].Name] = UART_Read_ControlData[IOBoardIndex][iLoop].Data;
            // SetValue also hands the raw value to the field's manager, as the timeout does with
            // 0.
            UART_Read_ControlData[IOBoardIndex][iLoop].SetValue(UART_Read_ControlData[IOBoardIndex][iLoop].Data);

            if (VirtualKeyIn[IOBoardIndex] && Dic_UART_Read_Virtual[IOBoardIndex][UART_Read_ControlData[IOBoardIndex][iLoop].Name] != 0)
            {
                Dic_UART_Read[IOBoardIndex][UART_Read_ControlData[IOBoardIndex][iLoop].Name] =
                Dic_UART_Read_Virtual[IOBoardIndex][UART_Read_ControlData[IOBoardIndex][iLoop].Name];
                Dic_UART_Read_Virtual[IOBoardIndex][UART_Read_ControlData[IOBoardIndex][iLoop].Name] = 0;
            }
            else
            {
                Dic_UART_Read[IOBoardIndex][UART_Read_ControlData[IOBoardIndex][iLoop].Name] =
                UART_Read_ControlData[IOBoardIndex][iLoop].Data;
            }
        }
        VirtualKeyIn[IOBoardIndex] = false;
    }

    public int GetData(string Name, int IOBoardIndex = 0)
    {
        // -1 means there is no fresh good reply this pass, or the name is unknown.
        if (IsSuccessRec[IOBoardIndex])
        {
            if (Dic_UART_Read[IOBoardIndex].TryGetValue(Name, out int Data))
            {
                return Data;
            }
            else
            {
                return -1;
            }
        }
        else
        {
            return -1;
        }
    }

    /// <summary>
    /// A false result does not distinguish no fresh reply, an unknown name and a different value.
    /// </summary>
    public bool GetData(string Name, int ExpectedValue, int IOBoardIndex = 0)
    {
        if (IsSuccessRec[IOBoardIndex])
            if (Dic_UART_Read[IOBoardIndex].TryGetValue(Name, out int Data))
            {
                if (Data == ExpectedValue)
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
        else
        {
            return false;
        }
    }

    /// <summary>
    /// The board's last raw value, with no freshness check and no virtual override. It becomes 0
    /// after a timeout, and an unknown name gives -1.
    /// </summary>
    public int GetData_Initial(string Name, int IOBoardIndex = 0)
    {
        if (Dic_UART_Read_Initial[IOBoardIndex].TryGetValue(Name, out int Data))
        {
            return Data;
        }
        else
        {
            return -1;
        }
    }

    public bool GetData_Initial(string Name, int ExpectedValue, int IOBoardIndex = 0)
    {
        if (Dic_UART_Read_Initial[IOBoardIndex].TryGetValue(Name, out int Data))
        {
            if (Data == ExpectedValue)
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
    /// Same dictionary as GetData, including any virtual override, but with no freshness check, so
    /// it holds the last published value until the next reply or a timeout zeroes it.
    /// </summary>
    public int GetData_Keep(string Name, int IOBoardIndex = 0)
    {
        if (Dic_UART_Read[IOBoardIndex].TryGetValue(Name, out int Data))
        {
            return Data;
        }
        else
        {
            return -1;
        }
    }

    public bool GetData_Keep(string Name, int ExpectedValue, int IOBoardIndex = 0)
    {
        if (Dic_UART_Read[IOBoardIndex].TryGetValue(Name, out int Data))
        {
            if (Data == ExpectedValue)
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
    /// Set by SetVirtualReadData; the next Deal_Input_CMD clears it.
    /// </summary>
    bool[] VirtualKeyIn;
    /// <summary>
    /// Queues a value that GetData returns after the next good reply in place of the board's value.
    /// The flag is set even for an unknown name, which is otherwise ignored.
    /// </summary>
    public void SetVirtualReadData(string Name, int Value, int IOBoardIndex = 0)
    {
        VirtualKeyIn[IOBoardIndex] = true;
        if (Dic_UART_Read_Virtual[IOBoardIndex].ContainsKey(Name))
        {
            Dic_UART_Read_Virtual[IOBoardIndex][Name] = Value;
        }
    }

    /// <summary>
    /// Loop counter shared by many methods and both loops. This works because no loop over it
    /// yields or calls another method that uses it.
    /// </summary>
    int iLoop;
    /// <summary>
    /// Overlay text per board, rebuilt only while ShowMCUTag is on.
    /// </summary>
    string[] StrWrite;
    string[] StrRead;
}
