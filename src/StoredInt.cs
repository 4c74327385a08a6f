/*
 * Int persisted through ObscuredPrefs under storeKey. When nothing is stored, load falls back to
 * defaultVal or to the int passed in, and clear writes defaultVal back.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class StoredInt : StoredValue
{
    protected ObscuredInt value;
    public int defaultVal;

    public override void save()
    {
        ObscuredPrefs.SetInt(storeKey, value);
    }

    public override void load(object val = null)
    {
        if(val == null)
        {
            value = ObscuredPrefs.GetInt(storeKey, defaultVal);
        }
        else
        {
            // The argument must be a boxed int; unboxing another numeric type throws
            // InvalidCastException.
            value = ObscuredPrefs.GetInt(storeKey, (int)val);
        }
    }

    public override object getValue()
    {
        return value;
    }

    public override void setValue(object obj)
    {
        value = (int)obj;
        save();
    }

    public override void clear()
    {
        base.clear();
        setValue(defaultVal);
    }
}
