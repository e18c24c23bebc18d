/*
 * Builds a static table of quality tiers from a delimited text blob, keyed by the first field.
 * Each tier gets descriptions resolved through StringTemplate and a color read from four numbers.
 * Parsing is lazy: SetSerializeCsv stores the text and clears the flag, and the first Lis, Dic or
 * Tem call runs Serialize once. Weapon tables call Tem while they parse, so this table may be
 * parsed at that moment.
 */
#pragma warning disable 0414

using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;


public class QualityTemplate
{
    public string key;

    public  List<StringTemplate> descriptionList = new List<StringTemplate>();
    public StringTemplate description;

    public string shopBg;

    public string talentBg;

    /// <summary>
    /// Read from a column of four comma-separated numbers in r, g, b, a order.
    /// </summary>
    public Color color;

    public int level;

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
            QualityTemplate template = new QualityTemplate();
            template.key = datas[0];
            string[] str1 = datas[1].Split(new char[] { ',' });
            for (int i = 0; i < str1.Length; i++)
            {
                if (str1[i]!="")
                {
                     // A key missing from StringTemplate still adds a null entry. Empty pieces, as
                     // in "a,,b", are skipped.
                     template.descriptionList.Add(StringTemplate.Tem(str1[i]));
                }
                
            }
            if (template.descriptionList.Count > 0){
                // Holds the first description, or stays null when the column names none.
                template.description = template.descriptionList[0];
            }
            template.shopBg = datas[2];
            template.talentBg = datas[3];
            string[] str4 = datas[4].Split(new char[] { ',' });
            // "1,0.5,0,1" gives Color(1, 0.5, 0, 1). Unlike the TryParse fields, float.Parse
            // throws on fewer than four parts or bad text, and that ends the whole parse.
            template.color = new Color(float.Parse(str4[0], CultureInfo.InvariantCulture), float.Parse(str4[1], CultureInfo.InvariantCulture), float.Parse(str4[2], CultureInfo.InvariantCulture), float.Parse(str4[3], CultureInfo.InvariantCulture));
            // level stays 0 when the text is not an integer in the current culture.
            int.TryParse(datas[5], out template.level);

            // A repeated key throws ArgumentException.
            msData.Add(template.key, template);
        }
    }

    public static List<QualityTemplate> Lis(params object[] keys)
    {
        Serialize();
        string key = "";
        foreach (object o in keys) {
            key = key + o.ToString() + ":";
         }
        
         List<QualityTemplate> list = new List<QualityTemplate>();
        foreach (var item in msData)
        {
            // Lis("gold") returns "gold" and "gold:1" but not "golden", because both sides end in
            // ":".
            if ((item.Key.ToString()+":").StartsWith(key))
            {
                list.Add(item.Value);
            }
        }
        return list;
    }

    public static Dictionary<string, QualityTemplate> Dic(){
        Serialize();
        // Returns the shared dictionary itself, not a copy.
        return msData;
    }

    public static QualityTemplate Tem(params object[] keys)
    {
        Serialize();
        // Tem("gold", 1) looks up "gold:1" and returns null on a miss.
        string key = keys[0].ToString();
        if (keys.Length>1) {
            for (int i = 1; i < keys.Length; i++)
            {
                key = key+ ":" + keys[i].ToString();
            }
        }
        
        QualityTemplate value;
        if (msData.TryGetValue(key.ToString(), out value))
        {
            return value;
        }
        return null;
    }

    
    protected static Dictionary<string, QualityTemplate> msData = new Dictionary<string, QualityTemplate>();

    
    protected static string sCSV = "";

    protected static bool sInitialized = false;
}
