/*
 * Runs a USB request-reply exchange through Framework_Call_JNI, one step per call. Calls alternate
 * between writing 16 bytes and polling a 16-byte read. Routine returns 1 when a reply arrives or
 * when a second of Time.deltaTime has built up without one, and 0 while waiting.
 */
using UnityEngine;

namespace GarreDor
{
    public class UART
    {
        int[] m_iHandle;
        float fPassTime;

        int miReadLen;
        int vId;
        int pId;

        int iAndroidWriteOrRead = 1;

        int WRITE_SIGN = 1;
        int READ_SIGN = 2;

        public UART(int iWriteLen, int iReadLen, int PlayerIndex=0)
        {
            m_iHandle = new int[1];

            miReadLen = iReadLen;
            vId = 0x48B;
            pId = 0x5750 + PlayerIndex;
        }

        public void CloseUSB(int iHandle)
        {
        }
        
        public int USB_Routine(byte[] lpWriteBuffer, byte[] lpReadBuffer, int iVendorId, int iProductId, int iValue, int[] iHandle)
        {
            if (iAndroidWriteOrRead == WRITE_SIGN)
            {
                Framework_Call_JNI.USB_Write(lpWriteBuffer, 0, 16);
                iAndroidWriteOrRead = READ_SIGN;
                fPassTime = 0;
            }
            else
            {
                int Read = Framework_Call_JNI.USB_Read(lpReadBuffer, 0, 16);

                if (Read > 0)
                {
                    iAndroidWriteOrRead = WRITE_SIGN;
                    return 1;
                }
            }
            
            // On timeout, byte 0 of the read buffer is zeroed and 1 is returned so the caller
            // moves on. The next call writes again.
            if (fPassTime >= 1)
            {
                fPassTime = 0;

                iAndroidWriteOrRead = WRITE_SIGN;
                lpReadBuffer[0] = 0;

                return 1;
            }

            fPassTime += Time.deltaTime;
            return 0;
        }

        public int Routine(byte[] lpWriteBuffer, byte[] lpReadBuffer, out int iReadRetLen)
        {
            // This reports the configured read length, not the byte count USB_Read returned.
            iReadRetLen =  miReadLen;
            return USB_Routine(lpWriteBuffer, lpReadBuffer, vId, pId, 16, m_iHandle);
        }

        public void Close()
        {
            CloseUSB(m_iHandle[0]);
        }


    }
}
