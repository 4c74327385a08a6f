/*
 * Signed 64-bit value kept as an ObscuredPrefs long under storeKey. defValue serves as the
 * fallback on load and as the value clear writes back.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class StoredSignedLong : StoredValue
{
    protected ObscuredLong value;
    public long defValue;

    public override void save()
    {
        ObscuredPrefs.SetLong(storeKey, value);
    }

    public override void load(object val = null)
    {
        if (val == null)
        {
            value = ObscuredPrefs.GetLong(storeKey, defValue);
        }
        else
        {
            // Only a boxed long unboxes here; a boxed int or ulong throws InvalidCastException.
            value = ObscuredPrefs.GetLong(storeKey, (long)val);
        }
    }

    public override object getValue()
    {
        return value;
    }

    public override void setValue(object obj)
    {
        value = (long)obj;
        save();
    }

    public override void clear()
    {
        base.clear();
        setValue(defValue);
    }
}
