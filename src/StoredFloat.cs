/*
 * Float persisted through ObscuredPrefs under storeKey; every setValue writes straight to prefs,
 * and clear resets it to 0.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class StoredFloat : StoredValue
{
    protected ObscuredFloat value;

    override public void save()
    {
        ObscuredPrefs.SetFloat(storeKey, value);
    }

    override public void load(object val = null)
    {
        if (val == null)
        {
            value = ObscuredPrefs.GetFloat(storeKey);
        }
        else
        {
            // Any numeric argument is converted and used as the fallback when no entry exists,
            // while setValue needs a boxed float.
            value = ObscuredPrefs.GetFloat(storeKey, System.Convert.ToSingle(val));
        }
    }

    override public object getValue()
    {
        return value;
    }

    override public void setValue(object obj)
    {
        value = (float)obj;
        save();
    }

    override public void clear()
    {
        base.clear();
        setValue(0f);
    }
}
