/*
 * Small static helpers for parsing vectors, resolving the application folder, listing files,
 * logging tables and checking digit strings.
 */
using System.Collections;
using UnityEngine;
using System.IO;
using System.Globalization;

public class UnityHelper
{
	/// <summary>
	/// 解析指定字符串，生成相应的张量
	/// </summary>
	public static Vector3 ToVector3(string strVector)
	{
		// Strips parentheses and splits on commas, so "(1.5, 2, 3)" gives (1.5, 2, 3); fewer than
		// three parts throws and extra parts are ignored.
		strVector = strVector.Replace("(", string.Empty);
		strVector = strVector.Replace(")", string.Empty);
		string[] strs = strVector.Split(',');
		Vector3 result = new Vector3(float.Parse(strs[0], CultureInfo.InvariantCulture), float.Parse(strs[1], CultureInfo.InvariantCulture), float.Parse(strs[2], CultureInfo.InvariantCulture));
		return result;
	}

	public static string GetApplicationPath()
	{
		if(Application.platform == RuntimePlatform.WindowsEditor)
		{
			return Application.dataPath;
		}
		else
		{
			// Outside the Windows editor the path points one level above the data folder.
			return Application.dataPath + "/../";
		}
	}

	public static string[] GetFiles(string dirPath )
	{
		string[] filenames = Directory.GetFiles (dirPath);
		for (int i=0; i<filenames.Length; i++) {
			// Backslashes become forward slashes so paths look the same on every platform.
			filenames[i] = filenames[i].Replace("\\","/");
		}
		return filenames;
	}
	
	public static void DebugPrint(Hashtable table)
	{
		foreach (DictionaryEntry item in table)
		{
			Debug.Log(item.Key + "=" + item.Value);
		}
	}

	public static bool IsNumeric(string str)
	{
		if (string.IsNullOrEmpty(str))
			return false;
		// char.IsNumber also accepts non-ASCII numeric characters, while signs and decimal points
		// make the result false.
		for (int i = 0; i < str.Length; i++)
		{
			if (!char.IsNumber(str, i))
				return false;
		}
		return true;
	}
}
