/*
 * Holds one named output value. init marks names starting with Ticket for Accumulation, logs an
 * error when Bits is not positive, and clears Data and TmpBuf.
 */
using UnityEngine;

public struct UART_WriteManager
{
    public string Name ;
    public int Data;
    public int Bits;
    public int TmpBuf;
    public int Accumulation;///if realtime set 1 else 0 Ex:TicketRemain

    public void init()
    {
        if (Name.IndexOf("Ticket") == 0)
        {
            Accumulation = 1;
        }

        if (Bits <= 0)
        {
            Debug.LogError(string.Format("{0}: {1}{2}", this.GetType().FullName, Name, " Bits is 0!!"));
        }
        Data = 0;
        TmpBuf = 0;
    }
}
