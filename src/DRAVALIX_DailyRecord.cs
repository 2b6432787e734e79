/*
 * Keeps a per-day tally of run time, coins, server coins and tickets in a tab-separated text file
 * for each month, with a backup copy. LOGFORMAT is one day's line. LOGFILE loads the month's
 * lines, keeps today's entry as the one being adjusted, and writes the whole list back. The
 * DailyRecord component loads the log at Start and switches to a fresh LOGFILE when the date
 * changes. It also counts run minutes and saves every 30 seconds, alternating between the main and
 * backup files. Static setters let other code adjust today's counts through the component's single
 * instance.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// One day's counters, parsed from or written as a tab-separated line: date, weekday, hh:mm run
/// time, coin, ticket, ticket/coin rate and, in seven-field lines, server coin.
/// </summary>
public class LOGFORMAT
{
    public bool hadUpdate;
    public string date;
    public string week;
    public int runOfTimeHour;
    public int runOfTimeMinute;
    public int coin;
    public int serverCoin;//serverCoinNum
    public int ticket;
    public float outTicketRate;
    public LOGFORMAT(string log)
    {
        // The rate field at index 5 is not parsed. outTicketRate is recomputed from ticket and
        // coin instead, so 30 tickets over 120 coins gives 0.25.
        string[] logItem = log.Split('\t');
        hadUpdate = false;
        date = logItem[0];
        week = logItem[1];
        runOfTimeHour =  int.Parse(logItem[2].Split(':')[0]);
        runOfTimeMinute = int.Parse(logItem[2].Split(':')[1]);
        coin = int.Parse(logItem[3]);
        // Six-field lines carry no server coin, which then stays 0; in seven-field lines it sits
        // at index 6.
        if (logItem.Length == 6)//for backward compatibility
        {
            ticket = int.Parse(logItem[4]);
        }
        else
        {
            ticket = int.Parse(logItem[4]);
            serverCoin = int.Parse(logItem[6]);
        }
        
        if (coin > 0)
            outTicketRate = (float)ticket / coin;
        else
            outTicketRate = 0;
    }

    public LOGFORMAT(string date, string week)
    {
        this.hadUpdate = false;
        this.date = date;
        this.week = week;
        this.runOfTimeHour = 0;
        this.coin = 0;
        this.serverCoin = 0;
        this.ticket = 0;
        this.outTicketRate = 0;
    }

    public void ClearUpdateFlag()
    {
        hadUpdate = false;
    }

    /// <summary>
    /// the add or remove the value of run of time
    /// </summary>
    /// <param name="i"></param>
    public void AdjRunOfTime(int i)
    {
        // Carries into the hour once minutes reach 60, so with a step of 1, 59 minutes becomes the
        // next hour at minute 0. Unlike the other adjusters it leaves hadUpdate alone, so the
        // caller must set it.
        this.runOfTimeMinute += i;
        if (this.runOfTimeMinute >= 60)
        {
            this.runOfTimeMinute = 0;
            this.runOfTimeHour++;
        }
            
    }

    /// <summary>
    /// the add or remove the value of coin
    /// </summary>
    /// <param name="i"></param>
    public void AdjCoin(int i)
    {
        // hadUpdate marks the entry as needing a save; the component's save loop reads it through
        // LOGFILE.HaveUpdate.
        hadUpdate = true;
        this.coin += i;
        if (coin > 0)
            outTicketRate = (float)ticket / coin;
        else
            outTicketRate = 0;
    }

    public void AdjServerCoin(int i)
    {
        hadUpdate = true;
        this.serverCoin += i;
    }

    public void AdjTicket(int i)
    {
        hadUpdate = true;
        this.ticket += i;
        if (coin > 0)
            outTicketRate = (float)ticket / coin;
        else
            outTicketRate = 0;
    }

    public override string ToString()
    {
        // Writes seven fields. The rate uses two decimals in invariant culture, so its separator
        // is "." and a non-negative rate matches FormatChecking's digits.digits rule when read
        // back.
        string runofTime = string.Format("{0:00}:{1:00}", runOfTimeHour, runOfTimeMinute);
        string content = this.date + "\t"
            + this.week + "\t"
            + runofTime + "\t"
            + this.coin + "\t"
            + this.ticket + "\t"
            + outTicketRate.ToString("f2", System.Globalization.CultureInfo.InvariantCulture) + "\t"
            + this.serverCoin;
        return content;
    }

    public static bool FormatChecking(string str)
    {
        string[] values = str.Split('\t');

        // Accepts six or seven fields. It requires a non-empty date and weekday, digit-only hour,
        // minute, coin and ticket, and a digits.digits rate; a seventh field is not checked here.
        if (values.Length != 6 && values.Length != 7)
            return false;
        
        string rule1 = "^\\d+$";
        string rule2 = "^\\d+\\.\\d+$";
        if (string.IsNullOrEmpty(values[0]))
            return false;
        if (string.IsNullOrEmpty(values[1]))
            return false;
        if (!Regex.IsMatch(values[2].Split(':')[0], rule1))
            return false;
        if (!Regex.IsMatch(values[2].Split(':')[1], rule1))
            return false;
        if (!Regex.IsMatch(values[3], rule1))
            return false;
        if (!Regex.IsMatch(values[4], rule1))
            return false;
        if (!Regex.IsMatch(values[5], rule2))
            return false;

        return true;
    }

    public static string GetYearAndMonthByNow()
    {
        int year = DateTime.Now.Year;
        int Month = DateTime.Now.Month;
        return year + "-" + string.Format("{0:00}", Month);
    }

    private static int currentYear, currentMonth, currentDay;
    private static string currentDate;
    public static string GetDateByNow()
    {
        // The date text is rebuilt only when day, month or year differ from the cached values. The
        // cache starts at zeros, so the first call builds it.
        if (SameDay())
        {
            return currentDate;
        }

        currentYear = DateTime.Now.Year;
        currentMonth = DateTime.Now.Month;
        currentDay = DateTime.Now.Day;
        // Month and day are zero-padded, giving yyyy-MM-dd.
        currentDate = currentYear + "-" + string.Format("{0:00}", currentMonth) + "-" + string.Format("{0:00}", currentDay);

        return currentDate;
    }

    private static bool SameDay()
    {
        if (currentDay != DateTime.Now.Day || currentMonth != DateTime.Now.Month || currentYear != DateTime.Now.Year)
            return false;
        return true;
    }

    private static string[] DAYOFWEEK = null;
    public static string GetWeekByNow()
    {
        // DayOfWeek counts Sunday as 0, so the comma-separated WeekName setting, read once and
        // then cached, is indexed starting from Sunday.
        int i = Convert.ToInt32(DateTime.Now.DayOfWeek);
        if (DAYOFWEEK == null)
            DAYOFWEEK = IniConfig.ReadString("DailyRecord", "WeekName", string.Empty, GlobalSetting.GetConfigReadOnlyPath()).Split(",".ToCharArray()[0]);
        return DAYOFWEEK[i];
    }
}

/// <summary>
/// Holds one month's entries and also serves as the date comparer used to sort them.
/// </summary>
public class LOGFILE:IComparer<LOGFORMAT>
{
    private string dirPath;
    private string filePath1;
    private string filePath2;

    private LOGFORMAT currentLog;//use for adjust value

    private List<LOGFORMAT> logList = new List<LOGFORMAT>();

    public LOGFILE(string dirPath, string dateYM)
    {
        this.dirPath = dirPath;
        filePath1 = dirPath + "DRAVALIX_Counter_EachDay_Coins_" + dateYM + ".txt";
        // The main and backup paths differ only by the Backup suffix. Both receive the full list,
        // so either file can restore the month.
        filePath2 = dirPath + "DRAVALIX_Counter_EachDay_Coins_" + dateYM + "Backup.txt";
    }

    /// <summary>
    /// read origin file when start up
    /// </summary>
    public void ReadFile()
    {
        string path = filePath1;
        string path2 =filePath2;
        FileStream fs = null;
        if (File.Exists(path))
            fs = new FileStream(path, FileMode.Open);
        
        // The main file is used only if it is non-empty and contains both "-" and ":"; otherwise
        // it is closed and treated as absent.
        if (fs != null && fs.Length > 0)
        {
            StreamReader sr = new StreamReader(fs, Encoding.UTF8);
            string all = sr.ReadToEnd();
            if (!all.Contains("-") || !all.Contains(":"))
            {
                sr.Close(); fs.Close(); fs = null;
            }
        }
        // Falls back to the backup file when the main file is missing, rejected or empty.
        if (fs == null && File.Exists(path2))
            fs = new FileStream(path2, FileMode.Open);
        else if (fs != null && fs.Length <= 0 && File.Exists(path2))
        {
            fs.Close();
            fs = new FileStream(path2, FileMode.Open);
        }
        if (fs != null && fs.Length > 0)
        {
            // The rewind is needed because the check above already read the main file to its end.
            fs.Seek(0, SeekOrigin.Begin);

            StreamReader sr = new StreamReader(fs, Encoding.UTF8);
            string line = sr.ReadLine();
            // Nothing loads unless the first line looks like a dated entry. Reading then stops at
            // the first empty line, and lines that fail FormatChecking are dropped.
            if (line.Contains("-") && line.Contains(":"))
            {
                while (line != null && line != string.Empty)
                {
                    if (LOGFORMAT.FormatChecking(line))
                    {
                        logList.Add(new LOGFORMAT(line));
                    }

                    line = sr.ReadLine();
                }
            }

            sr.Close();
            fs.Close();

        }
        else if (fs != null)
        {
            fs.Close();
        }

        // Whatever was loaded, today's entry is found or created so the adjust methods always have
        // a target.
        currentLog = FindExistsOrCreateNewLog(LOGFORMAT.GetDateByNow());
    }


    /// <summary>
    /// save the log list to the main or the backup file
    /// </summary>
    public void WriteFile(bool isBak)
    {
        string path = isBak ?filePath2:filePath1;

        if (!Directory.Exists(dirPath))
            Directory.CreateDirectory(dirPath);

        // Overwrites the chosen file with every entry, not just today's.
        SaveFile(path, logList);
    }

    /// <summary>
    /// match now is today
    /// </summary>
    /// <param name="date"></param>
    private LOGFORMAT FindExistsOrCreateNewLog(string date)
    {
        foreach (LOGFORMAT log in logList)
        {
            // Matches by exact date text; the first match wins if the file holds duplicates.
            if (log.date == date)
            {
                return log;
            }
        }
        //if no today info, create it
        LOGFORMAT newLog = new LOGFORMAT(LOGFORMAT.GetDateByNow(), LOGFORMAT.GetWeekByNow());
        logList.Add(newLog);
        // Keeps the list in date order. The zero-padded date text makes string order follow
        // calendar order, so day 09 sorts before day 10.
        logList.Sort(this);
        return newLog;
    }

    private void SaveFile(string path, List<LOGFORMAT> logList)
    {
        StreamWriter sw = new StreamWriter(path);
        foreach (LOGFORMAT log in logList)
        {
            sw.WriteLine(log.ToString());
        }
        sw.Close();
    }

    public bool HaveUpdate()
    {
        if (currentLog != null && currentLog.hadUpdate == true)
        {
            return true;
        }
        return false;
    }

    public void SetUpdate()
    {
        if(currentLog != null)
            currentLog.hadUpdate = true;
    }

    public void ClearLogUpdateFlag()
    {
        if(currentLog != null)
        currentLog.ClearUpdateFlag();
    }

    public void AdjModifyCurrentLogRunOfTime(int i)
    {
        if (currentLog != null)
            currentLog.AdjRunOfTime(i);
    }

    public void AdjModifyCurrentLogCoin(int i)
    {
        if (currentLog != null)
            currentLog.AdjCoin(i);
    }

    public void AdjModifyCurrentLogServerCoin(int i)
    {
        if (currentLog != null)
            currentLog.AdjServerCoin(i);
    }

    public void AdjModifyCurrentLogTicket(int i)
    {
        if (currentLog != null)
            currentLog.AdjTicket(i);
    }

    public void ClearLog()
    {
        // Drops every day and leaves a fresh entry for today. Both files are then overwritten so
        // the clear persists after a restart.
        logList.Clear();
        currentLog = FindExistsOrCreateNewLog(LOGFORMAT.GetDateByNow());
        WriteFile(false);
        WriteFile(true);
    }

    /// <summary>
    /// The component calls this with today's date every frame to detect a change of day.
    /// </summary>
    public bool MatchCurrentLogDate(string date)
    {
        if (currentLog != null)
            return currentLog.date == date;
        return false;
    }

    public int Compare(LOGFORMAT o1, LOGFORMAT o2)
    {
        return o1.date.CompareTo(o2.date);
    }
}


 /// <summary>
 /// Unity component that owns the month's LOGFILE and exposes it to static callers through
 /// instance.
 /// </summary>
 public class DRAVALIX_DailyRecord : MonoBehaviour {


    /// <summary>
    /// update ui time by seconds
    /// </summary>
    public float timeUpdateBySeconds;

    public float timeUpdateByMinute;
    private static DRAVALIX_DailyRecord instance;
    private static string GAMELOGPATH = null;
    private LOGFILE logFile;

    void Start()
    {
        // instance and the path are set here, so the static setters do nothing until Start has
        // run.
        instance = this;
        GAMELOGPATH = GlobalSetting.strSettingPath;

        logFile = new LOGFILE(GAMELOGPATH, LOGFORMAT.GetYearAndMonthByNow());
        logFile.ReadFile();
        // Writing both files right after reading brings them into step, whichever one was loaded.
        logFile.WriteFile(false);
        logFile.WriteFile(true);
    }

    void Update()
    {
        //if today was changed, save and create the new file
        if (logFile != null && !logFile.MatchCurrentLogDate(LOGFORMAT.GetDateByNow()))
        {
            logFile.WriteFile(false);
            logFile.WriteFile(true);
            logFile = new LOGFILE(GAMELOGPATH, LOGFORMAT.GetYearAndMonthByNow());
            logFile.ReadFile();
            logFile.WriteFile(false);
            logFile.WriteFile(true);
        }


        //Write per 30s
        timeUpdateBySeconds += Time.deltaTime;
        // timeUpdateBySeconds keeps growing while nothing is pending, so a change after a quiet
        // spell is written on the next frame. Writes alternate: with bSaveBak false the main file
        // is written and the flag flips, so the next pass writes the backup even with no new
        // change.
        if (logFile != null && (logFile.HaveUpdate() || this.bSaveBak))
        {
            if (timeUpdateBySeconds >= 30)
            {
                logFile.WriteFile(bSaveBak);//only update current file
                logFile.ClearLogUpdateFlag();
                timeUpdateBySeconds = 0;
                bSaveBak = !bSaveBak;
            }
        }

        //UI time add one minute every minute
        timeUpdateByMinute += Time.deltaTime;
        if (logFile != null)
        {
            if (timeUpdateByMinute >= 60)
            {
                // Each minute adds one run minute and marks the entry as updated, so the save loop
                // fires at least that often.
                logFile.AdjModifyCurrentLogRunOfTime(1);
                logFile.SetUpdate();
                timeUpdateByMinute = 0;
            }
        }
    }

    /// <summary>
    /// Only for UI_dailyrecord
    /// </summary>
    public LOGFILE GetCurrentLogFile()
    {
        return logFile;
    }

    private bool bSaveBak;

    /// <summary>
    /// Values are deltas added to today's entry, not totals.
    /// </summary>
    public static void SetCoin(int c)
    {
        if (instance != null)
        {
            instance.GetCurrentLogFile().AdjModifyCurrentLogCoin(c);
        }
    }

    public static void SetServerCoin(int c)
    {
        if (instance != null)
        {
            instance.GetCurrentLogFile().AdjModifyCurrentLogServerCoin(c);
        }
    }

    public static void SetTicket(int t)
    {
        if (instance != null)
        {
            instance.GetCurrentLogFile().AdjModifyCurrentLogTicket(t);
        }
    }

    public static void SetClearLog()
    {
        if (instance != null)
        {
            instance.GetCurrentLogFile().ClearLog();
        }
    }
}
