/*
 * Tracks in-game time as a day, week and month calendar. Advance adds seconds, rolls days over
 * into weeks and weeks into months, and for each rollover sends a message on the shared day
 * channel through the ObserverEngine singleton. Week and day lengths come from the constructor,
 * not from the class constants, and Save and the BinaryReader constructor persist them along with
 * the counters.
 */
using System.IO;

public class InGameTimer {
    public const string TIMER_DAY_CHANNEL = "IN_GAME_DAY_TIMER";
    public const string TIMER_DAY_MESSAGE_KEY = "IN_GAME_TIMER_NEW_DAY";
    public const string TIMER_WEEK_MESSAGE_KEY = "IN_GAME_TIMER_NEW_WEEK";
    public const string TIMER_MONTH_MESSAGE_KEY = "IN_GAME_TIMER_NEW_MONTH";
    public const int TIMER_NEW_DAY_VALUE = 0;
    public const int TIMER_NEW_WEEK_VALUE = 0;
    public const int TIMER_NEW_MONTH_VALUE = 0;

    public const int DAYS_IN_A_WEEK = 5;
    public const float SECONDS_IN_A_DAY = 10f;
    private const int WEEKS_IN_MONTH = 4;
    
    public int day { get; private set; }
    public int week { get; private set; }
    private int month;
    private float currentDayTime;
    private int daysInAWeek;
    private float timeInADay;

    public InGameTimer(int _daysInAWeek, float _timeInADay)
    {
        this.daysInAWeek = _daysInAWeek;
        this.timeInADay = _timeInADay;
        week = 0;
        currentDayTime = 0;

        day = 0;
        week = 0;
        month = 0;
    }

    /// <summary>
    /// The read sequence mirrors Save field for field; changing one without the other misaligns
    /// every later value in the stream.
    /// </summary>
    public InGameTimer(BinaryReader reader, int loadedSaveVer)
    {
        daysInAWeek = reader.ReadInt32();
        timeInADay = reader.ReadSingle();

        week = reader.ReadInt32();
        currentDayTime = reader.ReadSingle();
        day      = reader.ReadInt32();
        month    = reader.ReadInt32();
    }
    
    public void Save(BinaryWriter writer)
    {
        writer.Write(daysInAWeek);
        writer.Write(timeInADay);

        writer.Write(week);
        writer.Write(currentDayTime);
        writer.Write(day);
        writer.Write(month);
    }

    public void Advance(float time)
    {
        // The loop below can roll several days in one call; e.g. with a 10-second day and
        // currentDayTime 8, Advance(25) reaches 33, rolls three days and leaves 3.
        currentDayTime += time;
        // The comparison is greater-than-or-equal, so exactly timeInADay seconds rolls the day.
        // AdvanceByDay from a fresh day therefore moves to the next day with currentDayTime at 0.
        while (currentDayTime >= timeInADay)
        {
            currentDayTime -= timeInADay;
            day++;
            // On a week rollover the week message goes out before the day message, and that day
            // message carries day 0.
            if (day >= daysInAWeek)
            {
                day = 0;
                week++;
                SendWeekAdvanceMessage();
            }
            SendDayAdvanceMessage();
            // The month check runs after the day message, so a month rollover emits week, day,
            // then month messages in that order; week resets to 0 after WEEKS_IN_MONTH (4) weeks.
            if (week >= WEEKS_IN_MONTH)
            {
                week = 0;
                month++;
                SendMonthAdvanceMessage();
            }
        }
    }

    public void SendDayAdvanceMessage()
    {
        ObserverEngine.ObserverMessage msg = new ObserverEngine.ObserverMessage(TIMER_DAY_MESSAGE_KEY);
        msg.data[0] = day;
        SingletonTemplate<ObserverEngine>.instance.SendGameMessage(TIMER_DAY_CHANNEL, msg);
    }
    
    public void SendWeekAdvanceMessage()
    {
        ObserverEngine.ObserverMessage msg = new ObserverEngine.ObserverMessage(TIMER_WEEK_MESSAGE_KEY);
        msg.data[0] = week;
        SingletonTemplate<ObserverEngine>.instance.SendGameMessage(TIMER_DAY_CHANNEL, msg);
    }

    public void SendMonthAdvanceMessage()
    {
        ObserverEngine.ObserverMessage msg = new ObserverEngine.ObserverMessage(TIMER_MONTH_MESSAGE_KEY);
        msg.data[0] = month;
        SingletonTemplate<ObserverEngine>.instance.SendGameMessage(TIMER_DAY_CHANNEL, msg);
    }
    
    //calculate how close we are to the end of the week.
    public float WeekPercentageComplete(){
        // Elapsed seconds in the week divided by seconds in a full week; e.g. day 2, 5 seconds in,
        // 10-second days and a 5-day week give (20+5)/50 = 0.5.
        return (day * timeInADay + currentDayTime) / (daysInAWeek * timeInADay);        
    }
    
    public static string GetDayName(int day)
    {
        return TranslationHandler.Translate("day_"+day);
    }

    public static string GetDayTextIcon(int day)
    {
        // Sprite names are 1-based, so day 0 maps to "game_day1".
        return "<sprite name=\"game_day"+(day+1)+"\">";
    }
    
    public void AdvanceByDay(){
        Advance(timeInADay);
    }
}
