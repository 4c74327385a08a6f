/*
 * Tracks a cooldown for one item whose length grows each time the item is taken. The moment of the
 * last take is kept in ObscuredPrefs as a file-time long under itemKey, and the position in
 * timeouts is kept under itemKey + "_index". load turns the wall-clock gap since that moment into
 * secondsFromLast. Elapsed time is then secondsFromLast plus game time since lastTakeTime, which
 * isAvailable, getCompletedFactor and getRemainingTime compare with currentTimeout. setTaken
 * restarts the count and steps to the next timeout.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Text;
using System;

public class TimedItem : MonoBehaviour
{
    public ObscuredString itemKey;
    protected float currentTimeout;

    /// <summary>
    /// Cooldown lengths in seconds, used in order; once the last entry is reached, it stays in use.
    /// </summary>
    public float[] timeouts = 
    {
        30, 30, 45, 45, 45, 45, 60, 60, 60, 120,
        30, 30, 30, 60, 180, 180, 180, 45, 30, 240,
        60, 60, 240, 300, 45, 60, 300, 40, 60, 300,
        360, 45, 360, 420, 420, 480, 540, 600
    };

    protected ObscuredInt timeoutIndex;
    protected float secondsFromLast;
    protected static StringBuilder stringBuild;
    protected float lastTakeTime;

    public bool isspin;

    protected float lastCheckTime;

	// Use this for initialization
	void Awake () 
    {
        load();
	}

    protected void load()
    {
        timeoutIndex = ObscuredPrefs.GetInt(itemKey + "_index");
        // A stored index past the end is clamped to the last entry.
        if ((int)timeoutIndex >= timeouts.Length)
        {
            timeoutIndex = timeouts.Length - 1;
        }
        currentTimeout = timeouts[timeoutIndex];
        // If the item was never taken, getMinutesFromLastTaken returns double.MaxValue. Times 60,
        // that becomes infinity as a float, so the item counts as available at once.
        secondsFromLast = (float)(getMinutesFromLastTaken() * 60);
        Debug.Log("Loaded minutes: " + secondsFromLast + " " + itemKey + " currTimeout: " + currentTimeout);
    }

    public float getCompletedFactor()
    {
        // Example: 20 s elapsed before load plus 10 s of game time since, against a 60 s timeout,
        // gives 30 / 60 = 0.5.
        return Mathf.Clamp01((secondsFromLast + (Time.time - lastTakeTime)) / currentTimeout);
    }

    static public string formatTime(float val)
    {
        int seconds = (int)val;
        stringBuild = new StringBuilder();
        
        int minutes = seconds / 60;
        seconds -= minutes * 60;

        int hours = 0;
        if(minutes > 60)
        {
            hours = minutes / 60;
            minutes -= hours * 60;
        }

        // Examples: 125 s gives 2:05, 2000 s gives 33 MIN and 4000 s gives 01:06 H. Exactly 3600 s
        // is 60 minutes, which is not above 60, so it gives 60 MIN.
        if(hours == 0)
        {
            string sepTime = seconds < 10 ? ":0" : ":";

            stringBuild.Append(minutes);

            if (minutes < 30)
            {
                stringBuild.Append(sepTime + seconds);
            }
            else
            {
                stringBuild.Append(" MIN");
            }
        }
        else
        {
            string sepMinutes = minutes < 10 ? ":0" : ":";
            string sepHours = hours < 10 ? "0" : string.Empty;

            stringBuild.Append(sepHours + hours + sepMinutes + minutes + " H");
        }

        return stringBuild.ToString();

    }

    public string getRemainingTime()
    {
        float val = currentTimeout - (Time.time - lastTakeTime) - secondsFromLast;
        if(val < 0)
        {
            val = 0;
        }

        return formatTime(val);
    }


    public bool isAvailable()
    {
        return (secondsFromLast + (Time.time - lastTakeTime)) >= currentTimeout;
    }

    void Update()
    {
        if((Time.time - lastCheckTime) > 10)
        {
            // lastCheckTime is pushed 10 s ahead, so with the >10 test the checks run about every
            // 20 seconds.
            lastCheckTime = Time.time + 10;
            if(isAvailable() || GameEngine.instance.playerVals.hasInitialFreeBonus(BonusType.SPIN_WHEEL))
            {
                if(isspin)
                {
                    GameEngine.instance.guiController.showNewSpinNotif(true);
                }
            }
        }
    }

    public void setTaken()
    {

        System.DateTime tm = System.DateTime.Now;
        long tmVal = tm.ToFileTime();
        
        ObscuredPrefs.SetLong(itemKey, tmVal);

        secondsFromLast = 0;
        lastTakeTime = Time.time;
        // The index and its stored copy advance only while another entry remains.
        if ((int)timeoutIndex + 1 < timeouts.Length)
        {
            timeoutIndex += 1;
            ObscuredPrefs.SetInt(itemKey + "_index", timeoutIndex);
            currentTimeout = timeouts[timeoutIndex];
        }

        if(isspin)
        {
            GameEngine.instance.guiController.showNewSpinNotif(false);
        }
        else
        {
            GameEngine.instance.guiController.showNewAttackNotif(false);
        }

        lastCheckTime = Time.time;
        
    }

    public double getMinutesFromLastTaken()
    {
        long val = ObscuredPrefs.GetLong(itemKey);
        System.DateTime taken = System.DateTime.FromFileTime(val);
        System.DateTime tm = System.DateTime.Now;

        System.TimeSpan dif = tm.Subtract(taken);

        double difMin = dif.TotalMinutes;

        // A zero stored value means no take was ever recorded, and it is reported as unbounded
        // elapsed time.
        if (val == 0)
        {
            return double.MaxValue;
        }
        return difMin;
    }
}
