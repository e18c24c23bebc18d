#pragma warning disable 0414

using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// One notification message; its text is a row of the text table.
/// </summary>
public class MessageTemplate
{
    public string key;

    public  List<StringTemplate> textList = new List<StringTemplate>();
    public StringTemplate text;

    public static void SetSerializeCsv(string csv)
    {
        // New text clears the loaded flag, so the next lookup rebuilds the table from it.
        sCSV = csv;
        sInitialized = false;
    }


    /// <summary>
    /// Parses lazily on first use: rows split on "%-%" plus a newline, columns on "%^%". Every
    /// row needs all 2 columns.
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
            MessageTemplate template = new MessageTemplate();
            template.key = datas[0];
            string[] str1 = datas[1].Split(new char[] { ',' });
            // Empty items are skipped; an unknown key adds null.
            for (int i = 0; i < str1.Length; i++)
            {
                if (str1[i]!="")
                {
                     template.textList.Add(StringTemplate.Tem(str1[i]));
                }
                
            }
            if (template.textList.Count > 0){
                template.text = template.textList[0];
            }

            // A duplicate key throws and stops the load.
            msData.Add(template.key, template);
        }
    }

    /// <summary>
    /// Returns every row whose key starts with the given parts, each followed by ":", so "1"
    /// matches "1:2" but not "12". With no arguments every row matches.
    /// </summary>
    public static List<MessageTemplate> Lis(params object[] keys)
    {
        Serialize();
        string key = "";
        foreach (object o in keys) {
            key = key + o.ToString() + ":";
         }
        
         List<MessageTemplate> list = new List<MessageTemplate>();
        foreach (var item in msData)
        {
            if ((item.Key.ToString()+":").StartsWith(key))
            {
                list.Add(item.Value);
            }
        }
        return list;
    }

    public static Dictionary<string, MessageTemplate> Dic(){
        Serialize();
        return msData;
    }

    /// <summary>
    /// Joins the parts with ":" into one exact key. Returns null when the key is absent.
    /// </summary>
    public static MessageTemplate Tem(params object[] keys)
    {
        Serialize();
        string key = keys[0].ToString();
        if (keys.Length>1) {
            for (int i = 1; i < keys.Length; i++)
            {
                key = key+ ":" + keys[i].ToString();
            }
        }
        
        MessageTemplate value;
        if (msData.TryGetValue(key.ToString(), out value))
        {
            return value;
        }
        return null;
    }

    
    protected static Dictionary<string, MessageTemplate> msData = new Dictionary<string, MessageTemplate>();

    
    protected static string sCSV = "";

    protected static bool sInitialized = false;
}
