using UnityEngine;  

public class WindowMod : MonoBehaviour {
    //SetWindowPos参数定义  
    private const uint SWP_SHOWWINDOW = 0x0040;  //  显示窗口  
    
    //SetWindowLong参数定义  
    private const int GWL_STYLE = -16;           //  修改窗口属性  
    
    //窗口风格，用来指定窗口标题，窗口菜单  
    private const int WS_BORDER = 1;             //  WS_BORDER 单边无标题 窗口显示效果    

    // 窗口显示位置
	public Rect screenPosition;

	/// <summary>
	/// Eight shorts in the order year, month, dayOfWeek, day, hour, minute, second, milliseconds.
	/// </summary>
	public struct SYSTEMTIME 
	{
		public short year;
		public short month;
		public short dayOfWeek;
		public short day;
		public short hour;
		public short minute;
		public short second;
		public short milliseconds;
	}

	
	/// <summary>
	/// Empty body: calling this changes nothing.
	/// </summary>
	public static void SetWindowPos (int x, int y, int w, int h, int NormalWindow)
	{
	}

	public static void SetWindowTitleText(string title)
	{
	}

	/// <summary>
	/// Sets the clock through the cabinet's Android side and returns whether it took the time.
	/// </summary>
	public static bool SetDateNTime(int year, int month, int day, int hour, int minute, int second) 
	{
		return Framework_Call_JNI.SetLocalTime(year, month, day, hour, minute, second);
	}
}
