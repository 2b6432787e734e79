/*
 * Turns a raw input value into the Data a caller reads, according to IOType. An IOType of -1 gives
 * one pulse per press, -2 passes the value through, and n ≥ 1 gives a pulse and then auto-repeat.
 * Any zero input clears Data and the counter, which rearms the next press. As a struct, it must be
 * updated in place, such as through an array element.
 */
using UnityEngine;

public struct UART_ReadManager
{
    public string Name;
    public int Data;
    public int Bits;
    public int HardWareTest;
    public int TmpAccuBuf;
    public int IOType;//-2,-1,0,1;
    public int Interval;
    public int Condition;
    public int MessageSign;//0,1

    public void init()
    {
        if (Name.Contains("Key") || Name.Contains("Coin")||Name.Contains("Ticketreturn") ||Name.Contains("TicketOver"))
        {
            Condition = 1;
        }
        
        if (Bits <= 0)
        {
            Debug.LogError(string.Format("{0}: {1}{2}", this.GetType().FullName, Name, " Bits is 0!!"));
        }
        Data = 0; 
        TmpAccuBuf = 0;
    }

    public void SetValue(int iCurValue)
    {            
        if (IOType == -1)
        {
            TmpAccuBuf++;
            if (TmpAccuBuf >= 200)
            {
                TmpAccuBuf = 2;
            }
            if (TmpAccuBuf == 1)
            {
                Data = 1;
            }
            else
            {
                Data = 0;
            }
        }
        else if (IOType == -2)
        {
            Data = iCurValue;
        }
        else if (IOType >= 1)
        {
            TmpAccuBuf++;
            // With IOType 10 and Interval 5, Data is 1 at counts 1, 10, 15 and 20. Count 21 folds
            // back to 11, so pulses keep coming every 5.
            if (TmpAccuBuf > IOType * 2)
            {
                TmpAccuBuf -= IOType;
            }
            if (TmpAccuBuf == 1)
            {
                Data = 1;
            }
            else if (TmpAccuBuf >= IOType && (TmpAccuBuf - IOType) % Interval == 0)
            {
                Data = 1;
            }
            else
            {
                Data = 0;
            }
        }

        if (iCurValue == 0)
            Data = TmpAccuBuf = 0;
    }  

}
