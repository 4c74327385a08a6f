/*
 * Stores an int-to-int dictionary as one ObscuredPrefs string, with key and value joined by ':'
 * and entries by '|'. For example, {3→5, 7→2} is saved as 3:5|7:2 in enumeration order. load
 * parses that string into a fresh dictionary, and getValue hands out the live dictionary. setValue
 * replaces it and saves immediately.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using System.Text;

public class StoredIntDictionary : StoredValue
{
    protected Dictionary<int, int> data;
    protected string sep = "|";
    protected string sep2 = ":";

    public override void load(object val)
    {
        string raw = ObscuredPrefs.GetString(storeKey);
        data = new Dictionary<int, int>();
        char[] spl2 = sep2.ToCharArray();
        // Nothing stored yields an empty dictionary. An entry without ':' or with non-numeric text
        // throws, and so does a repeated key.
        if(raw != null && raw != string.Empty && raw.Length > 0)
        {
            char[] spl = sep.ToCharArray();
            string[] vars = raw.Split(spl);

            for(int i = 0; i < vars.Length; i++)
            {
                string[] fd = vars[i].Split(spl2);
                int k = int.Parse(fd[0]);
                int v = int.Parse(fd[1]);
                data.Add(k, v);
            }
        }
        
    }

    public override object getValue()
    {
        return data;  
    }

    public override void setValue(object obj)
    {
        data = (Dictionary<int, int>)obj;
        save();
    }

    public override void clear()
    {
        base.clear();

        // Clearing writes an empty string, which load turns back into an empty dictionary.
        data = new Dictionary<int, int>();
        ObscuredPrefs.SetString(storeKey, string.Empty);
        ObscuredPrefs.Save();
    }

    public override void save()
    {
        Dictionary<int, int>.Enumerator en = data.GetEnumerator();
        StringBuilder sb = new StringBuilder();
        int c = 0;
        while(en.MoveNext())
        {
            sb.Append(en.Current.Key.ToString());
            sb.Append(sep2);
            sb.Append(en.Current.Value.ToString());
            if(c < data.Keys.Count - 1)
            {
                c++;
                sb.Append(sep);
            }
        }
        ObscuredPrefs.SetString(storeKey, sb.ToString());
        ObscuredPrefs.Save();
    }
}
