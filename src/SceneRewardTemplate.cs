/*
 * Parses scene reward definitions from a delimited text blob into a lazily filled static table
 * keyed by the first field. SetSerializeCsv stores the text and resets the flag. Lis, Dic and Tem
 * each trigger a single parse before reading msData. Each record needs eight "%^%"-separated
 * fields read by position.
 */
#pragma warning disable 0414

using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;


public class SceneRewardTemplate
{
    public string key;

    public SplatRewardType type;

    public string modal;

    public float modalDuration;

    public string appearEffect;

    public string effect;

    public string soundKey;

    public int rewardValue;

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
            SceneRewardTemplate template = new SceneRewardTemplate();
            template.key = datas[0];
            try
            {
                // A name that is unknown or has the wrong case becomes SplatRewardType.None, so
                // the row still loads.
                template.type = (SplatRewardType)Enum.Parse(typeof(SplatRewardType), datas[1]);
            }
            catch
            {
                template.type = SplatRewardType.None;
            }
            template.modal = datas[2];
            // Uses the invariant culture, so "0.75" reads as 0.75 on any locale. Bad or empty text
            // leaves 0.
            float.TryParse(datas[3], NumberStyles.Float, CultureInfo.InvariantCulture, out template.modalDuration);
            template.appearEffect = datas[4];
            template.effect = datas[5];
            template.soundKey = datas[6];
            // rewardValue stays 0 when the text is not an integer in the current culture.
            int.TryParse(datas[7], out template.rewardValue);

            // A repeated key throws ArgumentException from Add.
            msData.Add(template.key, template);
        }
    }

    public static List<SceneRewardTemplate> Lis(params object[] keys)
    {
        Serialize();
        string key = "";
        foreach (object o in keys) {
            key = key + o.ToString() + ":";
         }
        
         List<SceneRewardTemplate> list = new List<SceneRewardTemplate>();
        foreach (var item in msData)
        {
            // Whole-segment prefix match. Lis("coin") returns "coin" and "coin:big" but not
            // "coins". Lis() returns every entry.
            if ((item.Key.ToString()+":").StartsWith(key))
            {
                list.Add(item.Value);
            }
        }
        return list;
    }

    public static Dictionary<string, SceneRewardTemplate> Dic(){
        Serialize();
        // Returns the live dictionary. Callers that change it change what every later lookup sees.
        return msData;
    }

    public static SceneRewardTemplate Tem(params object[] keys)
    {
        Serialize();
        // Tem("coin", "big") looks up "coin:big". It needs at least one key and returns null on a
        // miss.
        string key = keys[0].ToString();
        if (keys.Length>1) {
            for (int i = 1; i < keys.Length; i++)
            {
                key = key+ ":" + keys[i].ToString();
            }
        }
        
        SceneRewardTemplate value;
        if (msData.TryGetValue(key.ToString(), out value))
        {
            return value;
        }
        return null;
    }

    
    protected static Dictionary<string, SceneRewardTemplate> msData = new Dictionary<string, SceneRewardTemplate>();

    
    protected static string sCSV = "";

    protected static bool sInitialized = false;
}
