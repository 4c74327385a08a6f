/*
 * Persists a list of ints in ObscuredPrefs as one '|'-joined string, for example [4, 9, 1] as
 * 4|9|1. load ignores its argument and rebuilds the list from that string. setValue swaps in a new
 * list and saves, and clear stores an empty string.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using System.Text;

public class StoredIntList : StoredValue
{
    protected List<int> data;
    protected string sep = "|";

    public override void load(object val)
    {
        string raw = ObscuredPrefs.GetString(storeKey);
        data = new List<int>();
        // An absent or empty string gives an empty list. Any piece that is not an integer, such as
        // the empty piece between doubled separators in 4||1, makes int.Parse throw.
        if(raw != null && raw != string.Empty)
        {
            char[] spl = sep.ToCharArray();
            string[] vars = raw.Split(spl);
            
            for(int i = 0; i < vars.Length; i++)
            {
                int k = int.Parse(vars[i]);
                data.Add(k);
            }
        }
    }

    public override object getValue()
    {
        return data;  
    }

    public override void setValue(object obj)
    {
        data = (List<int>)obj;
        save();
    }

    public override void clear()
    {
        base.clear();

        data = new List<int>();
        ObscuredPrefs.SetString(storeKey, string.Empty);
        ObscuredPrefs.Save();
    }

    public override void save()
    {
        StringBuilder sb = new StringBuilder();
        for(int i = 0; i < data.Count; i++ )
        {
            sb.Append(data[i].ToString());
            if(i < data.Count - 1)
            {
                sb.Append(sep); 
            }
        }
        ObscuredPrefs.SetString(storeKey, sb.ToString());
        ObscuredPrefs.Save();
    }
}
