/*
 * Reads and writes values in INI-style text with [section] headers, key = value lines and ';'
 * comments. Each lookup or change reads the whole file again through ReadFile and sorts each line
 * with GetSection and GetExpressionArray; SetString then rewrites the whole file. The static Read
 * and Write helpers build a new instance for each call and add typed parsing on top of GetString.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public class IniConfig
{
    private string filePath;
    /// <summary>
    /// Matches '[', a word character, then anything up to the line's last ']', since ".*" is
    /// greedy; the match may sit anywhere in the line.
    /// </summary>
    private static string Regex_SectionPattern = @"\[\w.*\]";
    /// <summary>
    /// Finds the first integer with an optional minus anywhere in a value; "12 coins" gives 12.
    /// </summary>
    private static string Regex_IntPattern = @"(-)?\d+";

    public IniConfig(string filePath)
    {
        this.filePath = filePath;
    }

    /// <summary>
    /// Prints every section and key = value pair to the Unity log; a missing file is treated as
    /// empty.
    /// </summary>
    public void Traversing()
    {
        string content = ReadFile(filePath);
        StringReader reader = new StringReader(content ?? string.Empty);
        string line = null;

        while ((line = reader.ReadLine()) != null)
        {
            string trimline = line.Trim();
            string section = GetSection(line);
            string[] expArray = GetExpressionArray(line);

            if (string.IsNullOrEmpty(trimline) || trimline[0] == ';')
            {
                continue;
            }
            else if (section != null)
            {
                Debug.Log(string.Empty);
                Debug.Log(section);
            }
            else if (expArray != null)
            {
                string key = GetKeyInExpressionArray(expArray);
                string value = GetValueInExpressionArray(expArray);
                Debug.Log(key + " = " + value);
            }
        }
    }

    private string ReadFile(string filePath)
    {
        // Returns null for a missing file, which GetString turns into the default and SetString
        // into empty content to build on. Reads with Encoding.Default.
        if (!File.Exists(filePath))
        {
            return null;
        }

        FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
        StreamReader sr = new StreamReader(fs, Encoding.Default);

        string result = sr.ReadToEnd();

        sr.Close();
        fs.Close();

        return result;
    }

    private string[] GetExpressionArray(string str)
    {
        if (str.Contains("="))
        {
            // Splitting on both '=' and ';' gives key, value and remark: "Volume = 10 ; max"
            // becomes ["Volume ", " 10 ", " max"]. A value containing '=' or ';' is cut at that
            // character.
            return str.Split(new char[] { '=', ';' });
        }
        
        return null;
    }

    private string GetSection(string str)
    {
        Match matchResult = Regex.Match(str, IniConfig.Regex_SectionPattern);
        if (matchResult.Success)
        {
            return str.Substring(matchResult.Index, matchResult.Length);
        }

        return null;
    }

    private string GetKeyInExpressionArray(string[] exp)
    {
        if (exp != null && exp.Length > 0)
        {
            return exp[0].Trim();
        }

        return null;
    }

    private string GetValueInExpressionArray(string[] exp)
    {
        if (exp != null && exp.Length >= 2)
        {
            return exp[1].Trim();
        }

        return null;
    }

    private string GetRemarkInExpressionArray(string[] exp)
    {
        if (exp != null && exp.Length >= 3)
        {
            // Only the first part after the value is kept, with its ';' put back.
            return ";" + exp[2].Trim();
        }

        return null;
    }

    public string GetString(string section, string key, string defaultValue)
    {
        string content = null;
        if ((content = ReadFile(filePath)) == null)
        {
            return defaultValue;
        }
        StringReader reader = new StringReader(content);
        string line = null;
        string returnValue = defaultValue;
        string findSection = null;

        // Finds the exact header "[section]", stops at the next different header, and returns the
        // trimmed value of the first line whose trimmed key equals key. Keys before the section or
        // in other sections are ignored, and with no match defaultValue comes back.
        while ((line = reader.ReadLine()) != null)
        {
            string trimline = line.Trim();
            string tmpSection = GetSection(line);
            string[] expArray = GetExpressionArray(line);

            if (string.IsNullOrEmpty(trimline) || trimline[0] == ';')
            {
                continue;
            }
            else if (findSection == null && "[" + section + "]" == tmpSection)
            {
                findSection = tmpSection;
            }
            else if (findSection != null && tmpSection != null && findSection != tmpSection)
            {
                break;
            }
            else if (findSection != null && expArray != null && key == GetKeyInExpressionArray(expArray))
            {
                returnValue = GetValueInExpressionArray(expArray);
                break;
            }
        }

        reader.Close();

        return returnValue;
    }

    public int GetInt(string section, string key, int defaultValue)
    {
        string str = GetString(section, key, defaultValue.ToString());

        // Example: a stored "-5" gives -5 and "abc" gives defaultValue; a run of digits too large
        // for int makes int.Parse throw OverflowException.
        Match matchResult = Regex.Match(str, IniConfig.Regex_IntPattern);
        if (matchResult.Success)
        {
            return int.Parse(str.Substring(matchResult.Index, matchResult.Length));
        }

        return defaultValue;
    }

    public void SetString(string section, string key, string newValue)
    {
        string content = null;
        if ((content = ReadFile(filePath)) == null)
        {
            content = string.Empty;
        }
        StringReader reader = new StringReader(content);
        // The old content is already in memory, because FileMode.Create empties the file here.
        FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None, 2048, FileOptions.None);
        StreamWriter sw = new StreamWriter(fs, Encoding.Default);
        string line = null;
        string findSection = null;
        string findKey = null;

        // While copying, blank lines are dropped, comments kept, and each section header is
        // preceded by one blank line. Inside the target section the matching key line is replaced
        // and copying stops; reaching the next header first inserts the key before it.
        while ((line = reader.ReadLine()) != null)
        {
            string trimline = line.Trim();
            string tmpSection = GetSection(line);
            string[] expArray = GetExpressionArray(line);
            string tmpKey = GetKeyInExpressionArray(expArray);
            string remark = GetRemarkInExpressionArray(expArray);

            if (string.IsNullOrEmpty(trimline))
            {
                continue;
            }
            else if (trimline[0] == ';')
            {
                sw.WriteLine(line);
                continue;
            }
            else if (findSection != null)
            {
                if (key == tmpKey)
                {
                    findKey = key;
                    // The remark keeps its ';'; with no remark, a trailing tab is still written
                    // after the value.
                    sw.WriteLine(tmpKey + " = " + newValue + "\t" + remark);
                    break;
                }
                else if (tmpSection != null && "[" + section + "]" != tmpSection)
                {
                    findKey = key;
                    sw.WriteLine(key + " = " + newValue);
                    sw.WriteLine(string.Empty);
                    sw.WriteLine(tmpSection);
                    break;
                }
                else
                {
                    sw.WriteLine(line);
                    continue;
                }
            }
            else if (tmpSection != null)
            {
                sw.WriteLine(string.Empty);
                sw.WriteLine(line);
                if ("[" + section + "]" == tmpSection)
                {
                    findSection = section;
                }
            }
            else
            {
                sw.WriteLine(line);
            }
        }

        // The target section was the last one and had no matching key, so the key goes at its end.
        if (findSection != null && findKey == null)
        {
            findKey = key;
            sw.WriteLine(key + " = " + newValue);
        }

        // No such section exists, so a new one holding the key is appended after a blank line.
        if (findSection == null && findKey == null)
        {
            findSection = section;
            findKey = key;
            sw.WriteLine(string.Empty);
            sw.WriteLine("[" + section + "]");
            sw.WriteLine(key + " = " + newValue);
        }

        // Copies the lines after where the first loop stopped, trimmed, so their leading spaces
        // are lost. E.g. adding key k to [A] in "[A]\nx = 1\n[B]\ny = 2" writes a blank line,
        // "[A]", "x = 1", "k = v", a blank line, "[B]" and "y = 2".
        while ((line = reader.ReadLine()) != null)
        {
            string trimline = line.Trim();

            if (string.IsNullOrEmpty(trimline))
            {
                continue;
            }

            if (trimline[0] == '[')
            {
                sw.WriteLine(string.Empty);
            }

            sw.WriteLine(trimline);
        }

        reader.Close();
        sw.Close();
        fs.Close();
    }

    public void SetInt(string section, string key, int newValue)
    {
        // Stored as int.ToString(), which GetInt reads back through its integer pattern.
        SetString(section, key, newValue.ToString());
    }

    public static string ReadString(string section, string key, string strDefault, string filePath)
    {
        IniConfig ini = new IniConfig(filePath);
        return ini.GetString(section, key, strDefault);
    }

    public static int ReadInt(string section, string key, int iDefault, string filePath)
    {
        IniConfig ini = new IniConfig(filePath);
        return ini.GetInt(section, key, iDefault);
    }

    public static float ReadFloat(string section, string key, float fDefault, string filePath)
    {
        // A missing key gives the empty string, which fails to parse, so fDefault comes back;
        // parsing uses the current culture, unlike the vector readers.
        string str = ReadString(section, key, string.Empty, filePath);
        float fRet;

        if (float.TryParse(str, out fRet))
        {
            return fRet;
        }

        return fDefault;
    }

    public static Vector3 ReadVector3(string section, string key, string filePath)
    {
        string str = ReadString(section, key, string.Empty, filePath);
        // Parentheses anywhere in the value are removed before splitting on commas.
        str = str.Replace("(", string.Empty);
        str = str.Replace(")", string.Empty);

        float x, y, z;
        Vector3 pos;

        string[] strArray = str.Split(',');

        // A missing part, as with fewer than three comma parts or an absent key, gives 0.
        // Example: "(1,2,3)" gives (1,2,3).
        if (!float.TryParse(strArray[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x))
        {
            x = 0.0F;
        }

        if (strArray.Length < 2 || !float.TryParse(strArray[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
        {
            y = 0.0F;
        }

        if (strArray.Length < 3 || !float.TryParse(strArray[2], NumberStyles.Float, CultureInfo.InvariantCulture, out z))
        {
            z = 0.0F;
        }

        pos = new Vector3(x, y, z);

        return pos;
    }

    public static Vector2 ReadVector2(string section, string key, string filePath)
    {
        string str = ReadString(section, key, string.Empty, filePath);
        str = str.Replace("(", string.Empty);
        str = str.Replace(")", string.Empty);

        float x, y;
        Vector2 pos;

        string[] strArray = str.Split(',');

        // Same rules as ReadVector3 with two parts; e.g. "(4,5)" gives (4,5) and "7" gives (7,0).
        if (!float.TryParse(strArray[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x))
        {
            x = 0.0F;
        }

        if (strArray.Length < 2 || !float.TryParse(strArray[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
        {
            y = 0.0F;
        }

        pos = new Vector2(x, y);

        return pos;
    }

    public static int Write(string section, string key, string strVal, string filePath)
    {
        IniConfig ini = new IniConfig(filePath);
        ini.SetString(section, key, strVal);

        // Returns 0 whenever SetString finishes; file errors from it are thrown rather than
        // reported in this value.
        return 0;
    }

    public static int Write(string section, string key, int iVal, string filePath)
    {
        IniConfig ini = new IniConfig(filePath);
        ini.SetInt(section, key, iVal);

        return 0;
    }
}
