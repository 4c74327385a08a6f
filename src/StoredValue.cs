/*
 * Component contract for persisting one value under storeKey; subclasses implement load, save,
 * getValue and setValue, and may override clear.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public abstract class StoredValue:MonoBehaviour
{
    public ObscuredString storeKey;

    public abstract void save();

    public abstract void load(object val = null);

    public abstract object getValue();

    public abstract void setValue(object obj);

    public virtual void clear()
    {
    }
}
