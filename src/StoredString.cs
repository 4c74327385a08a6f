/*
 * String persisted through ObscuredPrefs under storeKey. When no entry exists, load uses the
 * supplied string or else defValue, which is empty unless set, and setValue saves on every change.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Text;

public class StoredString : StoredValue
{
    protected ObscuredString value;
    public string defValue = string.Empty;

    public override void save()
    {
        ObscuredPrefs.SetString(storeKey, value);
    }

    public override void load(object val = null)
    {
        if (val == null)
        {
            value = ObscuredPrefs.GetString(storeKey, defValue);
        }
        else
        {
            value = ObscuredPrefs.GetString(storeKey, (string)val);
        }
    }

    public override object getValue()
    {
        return value;
    }

    public override void setValue(object obj)
    {
        value = (string)obj;
        save();
    }

    public override void clear()
    {
        base.clear();
        // Writes defValue back to prefs rather than deleting the key, so later loads read it as a
        // stored value.
        setValue(defValue);
    }
}
