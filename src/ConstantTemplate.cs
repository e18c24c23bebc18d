#pragma warning disable 0414

using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Fixed numbers of the game: the starting coin and gem counts.
/// </summary>
public class ConstantTemplate
{
    public string key;

    public int initialCoin;

    public int initialGem;

    public static void SetSerializeCsv(string csv)
    {
        // New text clears the loaded flag, so the next lookup rebuilds the table from it.
        sCSV = csv;
        sInitialized = false;
    }


    /// <summary>
    /// Parses lazily on first use: rows split on "%-%" plus a newline, columns on "%^%". Every
    /// row needs all 3 columns.
    /// </summary>
    protected static void Serialize()
    {
        if (sInitialized)
        {
            return;
        }
        sInitialized = true;
        ConfigManager.Initialize();
        msData.Clear();

         string[] lines = sCSV.Split(new string[] { "%-%\n" }, StringSplitOptions.None);
        foreach (string str in lines)
        {
             string[] datas = str.Split(new string[] { "%^%" }, StringSplitOptions.None);
            ConstantTemplate template = new ConstantTemplate();
            template.key = datas[0];
            int.TryParse(datas[1], out template.initialCoin);
            int.TryParse(datas[2], out template.initialGem);

            // A duplicate key throws and stops the load.
            msData.Add(template.key, template);
        }
    }

    /// <summary>
    /// Returns every row whose key starts with the given parts, each followed by ":", so "1"
    /// matches "1:2" but not "12". With no arguments every row matches.
    /// </summary>
    public static List<ConstantTemplate> Lis(params object[] keys)
    {
        Serialize();
        string key = "";
        foreach (object o in keys) {
            key = key + o.ToString() + ":";
         }
        
         List<ConstantTemplate> list = new List<ConstantTemplate>();
        foreach (var item in msData)
        {
            if ((item.Key.ToString()+":").StartsWith(key))
            {
                list.Add(item.Value);
            }
        }
        return list;
    }

    public static Dictionary<string, ConstantTemplate> Dic(){
        Serialize();
        return msData;
    }

    /// <summary>
    /// Joins the parts with ":" into one exact key. Returns null when the key is absent.
    /// </summary>
    public static ConstantTemplate Tem(params object[] keys)
    {
        Serialize();
        string key = keys[0].ToString();
        if (keys.Length>1) {
            for (int i = 1; i < keys.Length; i++)
            {
                key = key+ ":" + keys[i].ToString();
            }
        }
        
        ConstantTemplate value;
        if (msData.TryGetValue(key.ToString(), out value))
        {
            return value;
        }
        return null;
    }

    
    protected static Dictionary<string, ConstantTemplate> msData = new Dictionary<string, ConstantTemplate>();

    
    protected static string sCSV = "";

    protected static bool sInitialized = false;
}
