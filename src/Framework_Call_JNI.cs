/*
 * Forwards calls to a Java activity object for USB transfer, setting the clock, launching apps,
 * rebooting, system information and screen resolution, and drains the activity's USB receive ring
 * buffer. Start attaches the thread to JNI and creates the activity object and its class handle,
 * which the static members then use.
 */
using System.Runtime.InteropServices;
using System.IO.Ports;
using UnityEngine;

/// <summary>
/// Static bridge to the Android activity; every static call below needs Start to have run first,
/// because obj_Activity and cls_DRAVALIXActivity are set only there.
/// </summary>
public class Framework_Call_JNI : MonoBehaviour
{
    [DllImport("UnityDll")]
    private static extern int LoadMap();

    private static AndroidJavaObject obj_Activity;
    private static AndroidJavaClass cls_DRAVALIXActivity = null;
    private static int m_iReadFront = 0;
    private static int m_iReadRear = 0;
    /// <summary>
    /// Read position in the Java side's 1024-byte ring; the write position is fetched through
    /// Get_miUSBReadRear on each read.
    /// </summary>
    private static int m_iUSBReadFront = 0;
    private static int m_iUSBReadRear = 0;


    void OnGUI()
    {

    }

    public static int USB_Write(byte[] buffer, int offset, int count)
    {
        return obj_Activity.Call<int>("USB_Write", buffer, offset, count);
    }

    public static int USB_Read(byte[] buffer, int iOffset, int iCount)
    {
        // The whole ring array is fetched on each call and copied from the front index up to the
        // rear index, wrapping at 1024, for at most iCount bytes. Front 1020, rear 3 and iCount 10
        // copy 7 bytes and leave the front at 3; equal indexes mean the ring is empty, and the
        // method returns 0.
        byte[] b = obj_Activity.Call<byte[]>("USB_Read");
        m_iUSBReadRear = cls_DRAVALIXActivity.CallStatic<int>("Get_miUSBReadRear");
        int i = 0;

        if (m_iUSBReadFront != m_iUSBReadRear)
        {
            for (; m_iUSBReadFront != m_iUSBReadRear && i < iCount; i++)
            {
                buffer[iOffset + i] = b[m_iUSBReadFront++];
                if (m_iUSBReadFront >= 1024)
                {
                    m_iUSBReadFront = 0;
                }
            }
            return i;
        }
        else
            return 0;
    }

    public static void ResetPlayer()
    {
        obj_Activity.Call("BroadcastMessage", "RestartAPK");
        UnityEngine.Application.Quit();
    }

    public static bool SetLocalTime(int year, int month, int day, int hour, int minute, int second)
    {
        // Builds a shell date command in the form date -s "YYYYMMDD.hhmmss", with the year
        // unpadded and every other part padded to two digits.
        string strTime = "date -s " + "\"" + year.ToString() + month.ToString("D2") + day.ToString("D2") + "." + hour.ToString("D2") + minute.ToString("D2") + second.ToString("D2") + "\"";
        return obj_Activity.Call<bool>("SetLocalTime", strTime);
    }



    public static void StartAPK(string strPackage, string strActivity)
    {
        obj_Activity.Call("StartAPK", strPackage, strActivity);
    }

    public static void RebootPC()
    {
        obj_Activity.Call("Rebot");
    }


    public static string getCpuName()
    {
        return obj_Activity.Call<string>("getCpuName");
    }

    public static string getOs()
    {
        return obj_Activity.Call<string>("getOs");
    }
    public static string getProuduct()
    {
        return obj_Activity.Call<string>("getProuduct");
    }
    public static string getTotalMemory2()
    {
        return obj_Activity.Call<string>("getTotalMemory2");
    }


    public static void SetResolution(int Width, int Height)
    {
        obj_Activity.Call("SetResolution", Width, Height);
    }



    void Start()
    {
        //Unity能连接android的前提
        AndroidJNI.AttachCurrentThread();

        AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject obj_CurrentActivity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        // The activity object receives the current Unity activity through OnInit, and the separate
        // class handle is used for static calls such as Get_miUSBReadRear.
        obj_Activity = new AndroidJavaObject("com.DRAVALIX.Framework.DRAVALIXActivity");
        obj_Activity.Call("OnInit", obj_CurrentActivity);
        cls_DRAVALIXActivity = new AndroidJavaClass("com.DRAVALIX.Framework.DRAVALIXActivity");

    }

    void OnDestroy()
    {
        obj_Activity.Call("onDestroy");
    }


    void OnApplicationQuit()
    {
        // Ends the process outright at quit instead of waiting for the normal shutdown.
        System.Diagnostics.Process.GetCurrentProcess().Kill();
    }

} //End of class
