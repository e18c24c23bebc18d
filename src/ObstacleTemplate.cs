/*
 * Parses obstacle rows from a delimited text blob into a lazily built static table keyed by the
 * first field, and answers key lookups from it. SetSerializeCsv stores the text and resets the
 * flag. Lis, Dic and Tem each trigger a one-time parse before they read msData.
 */
#pragma warning disable 0414

using System;
using System.Collections.Generic;
using UnityEngine;


public class ObstacleTemplate
{
    public string key;

    public string prefabPath;

    public string destroyEffect;

    public int hp;

    public static void SetSerializeCsv(string csv)
    {
        sCSV = csv;
        sInitialized = false;
    }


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
            ObstacleTemplate template = new ObstacleTemplate();
            template.key = datas[0];
            template.prefabPath = datas[1];
            template.destroyEffect = datas[2];
            // hp stays 0 when the fourth field is empty or not an integer in the current culture.
            int.TryParse(datas[3], out template.hp);

            // A repeated key throws ArgumentException, and rows added before it remain in msData.
            msData.Add(template.key, template);
        }
    }

    public static List<ObstacleTemplate> Lis(params object[] keys)
    {
        Serialize();
        string key = "";
        foreach (object o in keys) {
            key = key + o.ToString() + ":";
         }
        
         List<ObstacleTemplate> list = new List<ObstacleTemplate>();
        foreach (var item in msData)
        {
            // Matches by whole ":" segments. Lis("rock") returns "rock" and "rock:big" but not
            // "rocky".
            if ((item.Key.ToString()+":").StartsWith(key))
            {
                list.Add(item.Value);
            }
        }
        return list;
    }

    public static Dictionary<string, ObstacleTemplate> Dic(){
        Serialize();
        // Returns the shared dictionary itself, not a copy, so changes made by callers affect
        // every later lookup.
        return msData;
    }

    public static ObstacleTemplate Tem(params object[] keys)
    {
        Serialize();
        // Tem("rock", "big") looks up "rock:big" and returns null when that key is absent.
        string key = keys[0].ToString();
        if (keys.Length>1) {
            for (int i = 1; i < keys.Length; i++)
            {
                key = key+ ":" + keys[i].ToString();
            }
        }
        
        ObstacleTemplate value;
        if (msData.TryGetValue(key.ToString(), out value))
        {
            return value;
        }
        return null;
    }

    
    protected static Dictionary<string, ObstacleTemplate> msData = new Dictionary<string, ObstacleTemplate>();

    
    protected static string sCSV = "";

    protected static bool sInitialized = false;
}
