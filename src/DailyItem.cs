/*
 * Grants a reward once per calendar day by saving a local timestamp as a file time in
 * ObscuredPrefs under itemKey.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class DailyItem : MonoBehaviour
{
    public ObscuredString itemKey;
    public ObscuredBool debug = false;

    public void storeLastTime(){
        System.DateTime tm = System.DateTime.Now;

        long fileTime = tm.ToFileTime();

        Debug.Log("Storing quit time " + fileTime);

        ObscuredPrefs.SetLong(itemKey,fileTime);
    }

    public System.DateTime getLastTime(){
        long fileTime = ObscuredPrefs.GetLong(itemKey);

        System.DateTime dt = System.DateTime.FromFileTime(fileTime);

        return dt;
    }


    public bool checkShouldGive()
    {

        long fileTime = ObscuredPrefs.GetLong(itemKey);

        System.DateTime dt = System.DateTime.FromFileTime(fileTime);

        System.DateTime current = System.DateTime.Now;

        // Gives when the stored date differs from today, or whenever debug is set. A clock set
        // backwards fails the later-time check, and saving now makes later calls on the same day
        // return false.
        if (current.Day != dt.Day || current.Month != dt.Month || current.Year != dt.Year || debug)
        {
            if (current > dt)
            {
                ObscuredPrefs.SetLong(itemKey,current.ToFileTime());
                return true;
            }
        }

        return false;
    }
}
