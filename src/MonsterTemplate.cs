/*
 * Builds an in-memory table of monster templates from one delimited text blob and answers lookups
 * from it. SetSerializeCsv stores the text and clears the initialized flag. Lis, Dic and Tem each
 * call Serialize first, which parses once on demand into the shared static msData, keyed by the
 * first field. Records are split on "%-%\n" and fields on "%^%", and each field is read by its
 * fixed position, so column order matters.
 */
#pragma warning disable 0414

using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;


public class MonsterTemplate
{
    public string key;

    public string prefabPath;

    public string split;

    public float splitRadius;

    public float scale;

    public bool flash;

    public MonsterType type;

    public string strongStates;

    public int hp;

    public int ATK;

    public float attackInterval;

    public float attackRadius;

    public static void SetSerializeCsv(string csv)
    {
        sCSV = csv;
        // Clearing the flag makes the next accessor reparse into the same msData instance, so a
        // dictionary obtained earlier from Dic sees the new rows.
        sInitialized = false;
    }


    protected static void Serialize()
    {
        if (sInitialized)
        {
            return;
        }
        // The flag is set before parsing starts, so an accessor call made during parsing returns
        // at once instead of recursing.
        sInitialized = true;
        ConfigManager.Initialize();
        msData.Clear();

         string[] lines = sCSV.Split(new string[] { "%-%\n" }, StringSplitOptions.None);
        foreach (string str in lines)
        {
             string[] datas = str.Split(new string[] { "%^%" }, StringSplitOptions.None);
            MonsterTemplate template = new MonsterTemplate();
            template.key = datas[0];
            template.prefabPath = datas[1];
            template.split = datas[2];
            // On empty or bad text, TryParse leaves 0. The invariant culture makes "1.5" read as
            // 1.5 on any device locale.
            float.TryParse(datas[3], NumberStyles.Float, CultureInfo.InvariantCulture, out template.splitRadius);
            float.TryParse(datas[4], NumberStyles.Float, CultureInfo.InvariantCulture, out template.scale);
            bool.TryParse(datas[5], out template.flash);
            try
            {
                // Enum.Parse is case-sensitive here, and an unknown or empty name falls back to
                // MonsterType.None instead of failing the row.
                template.type = (MonsterType)Enum.Parse(typeof(MonsterType), datas[6]);
            }
            catch
            {
                template.type = MonsterType.None;
            }
            template.strongStates = datas[7];
            // int.TryParse uses the current culture and leaves 0 when the text is not a whole
            // number.
            int.TryParse(datas[8], out template.hp);
            int.TryParse(datas[9], out template.ATK);
            float.TryParse(datas[10], NumberStyles.Float, CultureInfo.InvariantCulture, out template.attackInterval);
            float.TryParse(datas[11], NumberStyles.Float, CultureInfo.InvariantCulture, out template.attackRadius);

            // A repeated key throws ArgumentException from Add.
            msData.Add(template.key, template);
        }
    }

    public static List<MonsterTemplate> Lis(params object[] keys)
    {
        Serialize();
        string key = "";
        foreach (object o in keys) {
            key = key + o.ToString() + ":";
         }
        
         List<MonsterTemplate> list = new List<MonsterTemplate>();
        foreach (var item in msData)
        {
            // Appending ":" to both sides matches whole key segments. Lis("boss") builds "boss:",
            // which matches "boss" and "boss:2" but not "bossX". Lis() builds "", which matches
            // every entry.
            if ((item.Key.ToString()+":").StartsWith(key))
            {
                list.Add(item.Value);
            }
        }
        return list;
    }

    public static Dictionary<string, MonsterTemplate> Dic(){
        Serialize();
        return msData;
    }

    public static MonsterTemplate Tem(params object[] keys)
    {
        Serialize();
        // The keys are joined with ":", so Tem("boss", 2) looks up "boss:2". At least one key is
        // required, and a miss returns null.
        string key = keys[0].ToString();
        if (keys.Length>1) {
            for (int i = 1; i < keys.Length; i++)
            {
                key = key+ ":" + keys[i].ToString();
            }
        }
        
        MonsterTemplate value;
        if (msData.TryGetValue(key.ToString(), out value))
        {
            return value;
        }
        return null;
    }

    
    protected static Dictionary<string, MonsterTemplate> msData = new Dictionary<string, MonsterTemplate>();

    
    protected static string sCSV = "";

    protected static bool sInitialized = false;
}
