#pragma warning disable 0414

using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// One attribute definition: its type, the tags of the bonuses it takes (comma list), how a
/// bonus combines, the order bonuses apply in, and its text (with a {0} for the value).
/// </summary>
public class AttributeUnitTemplate
{
    public string key;

    public AttributeType type;

    public string tag;

    public AlgorithmType algorithm;

    public int priority;

    public  List<StringTemplate> descriptionList = new List<StringTemplate>();
    public StringTemplate description;

    public static void SetSerializeCsv(string csv)
    {
        // New text clears the loaded flag, so the next lookup rebuilds the table from it.
        sCSV = csv;
        sInitialized = false;
    }


    /// <summary>
    /// Parses lazily on first use: rows split on "%-%" plus a newline, columns on "%^%". Every
    /// row needs all 6 columns.
    /// The text table is looked up while this one parses.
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
            AttributeUnitTemplate template = new AttributeUnitTemplate();
            template.key = datas[0];
            try
            {
                template.type = (AttributeType)Enum.Parse(typeof(AttributeType), datas[1]);
            }
            catch
            {
                // An unknown or blank name falls back to None.
                template.type = AttributeType.None;
            }
            template.tag = datas[2];
            try
            {
                template.algorithm = (AlgorithmType)Enum.Parse(typeof(AlgorithmType), datas[3]);
            }
            catch
            {
                template.algorithm = AlgorithmType.None;
            }
            int.TryParse(datas[4], out template.priority);
            string[] str5 = datas[5].Split(new char[] { ',' });
            // Empty items are skipped; an unknown key adds null.
            for (int i = 0; i < str5.Length; i++)
            {
                if (str5[i]!="")
                {
                     template.descriptionList.Add(StringTemplate.Tem(str5[i]));
                }
                
            }
            if (template.descriptionList.Count > 0){
                template.description = template.descriptionList[0];
            }

            // A duplicate key throws and stops the load.
            msData.Add(template.key, template);
        }
    }

    /// <summary>
    /// Returns every row whose key starts with the given parts, each followed by ":", so "1"
    /// matches "1:2" but not "12". With no arguments every row matches.
    /// </summary>
    public static List<AttributeUnitTemplate> Lis(params object[] keys)
    {
        Serialize();
        string key = "";
        foreach (object o in keys) {
            key = key + o.ToString() + ":";
         }
        
         List<AttributeUnitTemplate> list = new List<AttributeUnitTemplate>();
        foreach (var item in msData)
        {
            if ((item.Key.ToString()+":").StartsWith(key))
            {
                list.Add(item.Value);
            }
        }
        return list;
    }

    public static Dictionary<string, AttributeUnitTemplate> Dic(){
        Serialize();
        return msData;
    }

    /// <summary>
    /// Joins the parts with ":" into one exact key. Returns null when the key is absent.
    /// </summary>
    public static AttributeUnitTemplate Tem(params object[] keys)
    {
        Serialize();
        string key = keys[0].ToString();
        if (keys.Length>1) {
            for (int i = 1; i < keys.Length; i++)
            {
                key = key+ ":" + keys[i].ToString();
            }
        }
        
        AttributeUnitTemplate value;
        if (msData.TryGetValue(key.ToString(), out value))
        {
            return value;
        }
        return null;
    }

    
    protected static Dictionary<string, AttributeUnitTemplate> msData = new Dictionary<string, AttributeUnitTemplate>();

    
    protected static string sCSV = "";

    protected static bool sInitialized = false;
}
