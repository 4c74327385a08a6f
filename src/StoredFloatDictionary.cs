/*
 * Keeps an int-to-float dictionary as one ObscuredPrefs string such as 3:0.5|7:2, with key and
 * value split by ':' and entries split by '|'. load ignores its argument and rebuilds the
 * dictionary from that string. setValue replaces the dictionary and saves at once.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using System.Text;

public class StoredFloatDictionary : StoredValue
{
    protected Dictionary<int, float> data;
    protected string sep = "|";
    protected string sep2 = ":";

    public override void load(object val)
    {
        string raw = ObscuredPrefs.GetString(storeKey);
        data = new Dictionary<int, float>();
        char[] spl2 = sep2.ToCharArray();
        // An absent or empty string leaves an empty dictionary. A malformed entry makes Parse
        // throw, and a repeated key makes Add throw.
        if (raw != null && raw != string.Empty)
        {
            char[] spl = sep.ToCharArray();
            string[] vars = raw.Split(spl);

            for (int i = 0; i < vars.Length; i++)
            {
                string[] fd = vars[i].Split(spl2);
                int k = int.Parse(fd[0]);
                float v = float.Parse(fd[1]);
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
        data = (Dictionary<int, float>)obj;
        save();
    }

    public override void save()
    {
        Dictionary<int, float>.Enumerator en = data.GetEnumerator();
        StringBuilder sb = new StringBuilder();
        int c = 0;
        while (en.MoveNext())
        {
            sb.Append(en.Current.Key.ToString());
            sb.Append(sep2);
            sb.Append(en.Current.Value.ToString());
            // c counts separators already written, so '|' follows every entry but the last: two
            // entries give k:v|k:v.
            if (c < data.Keys.Count - 1)
            {
                c++;
                sb.Append(sep);
            }
        }
        ObscuredPrefs.SetString(storeKey, sb.ToString());
        ObscuredPrefs.Save();
    }
}
