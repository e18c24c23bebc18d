/*
 * Loads secondary weapon definitions from a delimited text blob into a static table keyed by the
 * first field. Serialize runs once after each SetSerializeCsv, on the first Lis, Dic or Tem call,
 * and reads sixteen fields per record by position. Columns of comma-separated keys are resolved
 * during the parse through StringTemplate, QualityTemplate, AttributeUnitTemplate and
 * WeaponLevelTemplate. Each of those runs its own lazy parse on first use. The references are
 * stored once, so resetting one of those tables later does not update this one until it is itself
 * reset.
 */
#pragma warning disable 0414

using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;


public class SecondaryWeaponTemplate
{
    public string key;

    public string prefabPath;

    public string previewPath;

    /// <summary>
    /// Read from a column of three comma-separated numbers.
    /// </summary>
    public Vector3 followPosition;

    public SecondaryWeaponType type;

    public int unlockLevel;

    /// <summary>
    /// Each list field and its single-value partner work as a pair. The list keeps every resolved
    /// key from its column, and the singular field is its first entry, or null if there is none.
    /// </summary>
    public  List<StringTemplate> unlockDescriptionList = new List<StringTemplate>();
    public StringTemplate unlockDescription;

    public int getIAPIndex;

    public int getGemPrice;

    public int getAdsTimes;

    public  List<StringTemplate> nameList = new List<StringTemplate>();
    public StringTemplate name;

    public  List<StringTemplate> descriptionList = new List<StringTemplate>();
    public StringTemplate description;

    public  List<QualityTemplate> qualityList = new List<QualityTemplate>();
    public QualityTemplate quality;

    public string icon;

    public  List<AttributeUnitTemplate> attributeSetList = new List<AttributeUnitTemplate>();
    public AttributeUnitTemplate attributeSet;

    public  List<WeaponLevelTemplate> levelList = new List<WeaponLevelTemplate>();
    public WeaponLevelTemplate level;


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

         // A record with fewer than sixteen "%^%"-separated fields throws IndexOutOfRangeException
         // at the first missing index.
         string[] lines = sCSV.Split(new string[] { "%-%\n" }, StringSplitOptions.None);
        foreach (string str in lines)
        {
             string[] datas = str.Split(new string[] { "%^%" }, StringSplitOptions.None);
            SecondaryWeaponTemplate template = new SecondaryWeaponTemplate();
            template.key = datas[0];
            template.prefabPath = datas[1];
            template.previewPath = datas[2];
            string[] str3 = datas[3].Split(new char[] { ',' });
            // "0,1.5,-2" gives Vector3(0, 1.5, -2). float.Parse throws on fewer than three parts
            // or bad text, which ends the whole parse.
            template.followPosition = new Vector3(float.Parse(str3[0], CultureInfo.InvariantCulture), float.Parse(str3[1], CultureInfo.InvariantCulture), float.Parse(str3[2], CultureInfo.InvariantCulture));
            try
            {
                // A name that is unknown or has the wrong case becomes SecondaryWeaponType.None.
                template.type = (SecondaryWeaponType)Enum.Parse(typeof(SecondaryWeaponType), datas[4]);
            }
            catch
            {
                template.type = SecondaryWeaponType.None;
            }
            int.TryParse(datas[5], out template.unlockLevel);
            string[] str6 = datas[6].Split(new char[] { ',' });
            for (int i = 0; i < str6.Length; i++)
            {
                if (str6[i]!="")
                {
                     // Empty pieces from "a,,b" or a blank column are skipped. Unknown keys still
                     // add a null from Tem.
                     template.unlockDescriptionList.Add(StringTemplate.Tem(str6[i]));
                }
                
            }
            if (template.unlockDescriptionList.Count > 0){
                // The first resolved entry doubles as the single-value field.
                template.unlockDescription = template.unlockDescriptionList[0];
            }
            // These three use int.TryParse with the current culture, so bad or blank text leaves
            // 0.
            int.TryParse(datas[7], out template.getIAPIndex);
            int.TryParse(datas[8], out template.getGemPrice);
            int.TryParse(datas[9], out template.getAdsTimes);
            string[] str10 = datas[10].Split(new char[] { ',' });
            for (int i = 0; i < str10.Length; i++)
            {
                if (str10[i]!="")
                {
                     template.nameList.Add(StringTemplate.Tem(str10[i]));
                }
                
            }
            if (template.nameList.Count > 0){
                template.name = template.nameList[0];
            }
            string[] str11 = datas[11].Split(new char[] { ',' });
            for (int i = 0; i < str11.Length; i++)
            {
                if (str11[i]!="")
                {
                     template.descriptionList.Add(StringTemplate.Tem(str11[i]));
                }
                
            }
            if (template.descriptionList.Count > 0){
                template.description = template.descriptionList[0];
            }
            string[] str12 = datas[12].Split(new char[] { ',' });
            for (int i = 0; i < str12.Length; i++)
            {
                if (str12[i]!="")
                {
                     // The first lookup here parses QualityTemplate, whose strict color parsing
                     // can throw inside this parse.
                     template.qualityList.Add(QualityTemplate.Tem(str12[i]));
                }
                
            }
            if (template.qualityList.Count > 0){
                template.quality = template.qualityList[0];
            }
            // icon is kept as raw text, not resolved.
            template.icon = datas[13];
            string[] str14 = datas[14].Split(new char[] { ',' });
            for (int i = 0; i < str14.Length; i++)
            {
                if (str14[i]!="")
                {
                     template.attributeSetList.Add(AttributeUnitTemplate.Tem(str14[i]));
                }
                
            }
            if (template.attributeSetList.Count > 0){
                template.attributeSet = template.attributeSetList[0];
            }
            string[] str15 = datas[15].Split(new char[] { ',' });
            for (int i = 0; i < str15.Length; i++)
            {
                if (str15[i]!="")
                {
                     // Level keys resolve through WeaponLevelTemplate in column order, so
                     // levelList keeps the order in which the keys were written.
                     template.levelList.Add(WeaponLevelTemplate.Tem(str15[i]));
                }
                
            }
            if (template.levelList.Count > 0){
                template.level = template.levelList[0];
            }

            // A repeated key throws ArgumentException, and sInitialized stays true with the rows
            // loaded so far.
            msData.Add(template.key, template);
        }
    }

    public static List<SecondaryWeaponTemplate> Lis(params object[] keys)
    {
        Serialize();
        string key = "";
        foreach (object o in keys) {
            key = key + o.ToString() + ":";
         }
        
         List<SecondaryWeaponTemplate> list = new List<SecondaryWeaponTemplate>();
        foreach (var item in msData)
        {
            // Lis("drone") returns "drone" and "drone:2" but not "droneX". Lis() returns all
            // entries.
            if ((item.Key.ToString()+":").StartsWith(key))
            {
                list.Add(item.Value);
            }
        }
        return list;
    }

    public static Dictionary<string, SecondaryWeaponTemplate> Dic(){
        Serialize();
        // Returns the live dictionary that SetSerializeCsv later clears and refills.
        return msData;
    }

    public static SecondaryWeaponTemplate Tem(params object[] keys)
    {
        Serialize();
        // Tem("drone", 2) looks up "drone:2". A miss returns null.
        string key = keys[0].ToString();
        if (keys.Length>1) {
            for (int i = 1; i < keys.Length; i++)
            {
                key = key+ ":" + keys[i].ToString();
            }
        }
        
        SecondaryWeaponTemplate value;
        if (msData.TryGetValue(key.ToString(), out value))
        {
            return value;
        }
        return null;
    }

    
    protected static Dictionary<string, SecondaryWeaponTemplate> msData = new Dictionary<string, SecondaryWeaponTemplate>();

    
    protected static string sCSV = "";

    protected static bool sInitialized = false;
}
