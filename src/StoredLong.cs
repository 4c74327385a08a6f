/*
 * Unsigned 64-bit value persisted through ObscuredPrefs under storeKey. When nothing is stored,
 * load falls back to defValue or to the supplied value, and clear writes defValue.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class StoredLong : StoredValue
{
    protected ObscuredULong value;
    public ulong defValue;

    public override void save()
    {
        ObscuredPrefs.SetULong(storeKey, value);
    }

    public override void load(object val = null)
    {
        if (val == null)
        {
            value = ObscuredPrefs.GetULong(storeKey, defValue);
        }
        else
        {
            // The argument must be a boxed ulong; otherwise the unboxing cast throws
            // InvalidCastException.
            value = ObscuredPrefs.GetULong(storeKey, (ulong)val);
        }
    }

    public override object getValue()
    {
        return value;
    }

    public override void setValue(object obj)
    {
        value = (ulong)obj;
        save();
    }

    public override void clear()
    {
        base.clear();
        setValue(defValue);
    }
}
