/*
 * Loads primary weapon definitions from a delimited text blob into a static table keyed by the
 * first field. While parsing, it turns several columns into references to other template tables.
 * Serialize runs once after each SetSerializeCsv, on the first Lis, Dic or Tem call, and reads
 * thirty fields per record by position. The columns for unlock text, names, descriptions,
 * properties, quality, attributes and levels hold comma-separated keys. Each key is resolved
 * through the matching class's Tem, which also triggers that class's own lazy parse. Those tables
 * should have their text set before this one is first read, because the resolved objects are
 * stored and never looked up again.
 */
#pragma warning disable 0414

using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;


public class PrimaryWeaponTemplate
{
    public string key;

    public PrimaryWeaponType type;

    public string mountpointName;

    public string runtimeAnimatorController;

    public string prefabPath;

    public string previewPath;

    public string fireAnimatorState;

    public string fireSoundKey;

    public int unlockLevel;

    /// <summary>
    /// Each list field and its single-value partner work as a pair. The list holds every resolved
    /// key from its column, in order. The singular field holds the first entry, or stays null when
    /// the column is empty.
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

    public  List<WeaponPropertyTemplate> weaponPropertyList = new List<WeaponPropertyTemplate>();
    public WeaponPropertyTemplate weaponProperty;

    public  List<QualityTemplate> qualityList = new List<QualityTemplate>();
    public QualityTemplate quality;

    public string icon;

    public string bulletResPath;

    public bool bulletScaleRotateAnimated;

    public string muzzleEffect;

    public string bulletFlyEffect;

    public string bulletBombEffect;

    public string bulletHitFloorEffect;

    public float minBulletSpeed;

    public float maxBulletSpeed;

    public int sightWidth;

    public int sightHeight;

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

         // A record with fewer than thirty "%^%"-separated fields throws IndexOutOfRangeException
         // at the first missing index.
         string[] lines = sCSV.Split(new string[] { "%-%\n" }, StringSplitOptions.None);
        foreach (string str in lines)
        {
             string[] datas = str.Split(new string[] { "%^%" }, StringSplitOptions.None);
            PrimaryWeaponTemplate template = new PrimaryWeaponTemplate();
            template.key = datas[0];
            try
            {
                // A type name that is unknown or has the wrong case becomes PrimaryWeaponType.None
                // instead of failing the row.
                template.type = (PrimaryWeaponType)Enum.Parse(typeof(PrimaryWeaponType), datas[1]);
            }
            catch
            {
                template.type = PrimaryWeaponType.None;
            }
            template.mountpointName = datas[2];
            template.runtimeAnimatorController = datas[3];
            template.prefabPath = datas[4];
            template.previewPath = datas[5];
            template.fireAnimatorState = datas[6];
            template.fireSoundKey = datas[7];
            int.TryParse(datas[8], out template.unlockLevel);
            // Example: "a,,b" splits into "a", "", "b". The empty piece is skipped, so two lookups
            // run. An empty column adds nothing.
            string[] str9 = datas[9].Split(new char[] { ',' });
            for (int i = 0; i < str9.Length; i++)
            {
                if (str9[i]!="")
                {
                     // Tem returns null for an unknown key, and that null is still added, so list
                     // entries can be null.
                     template.unlockDescriptionList.Add(StringTemplate.Tem(str9[i]));
                }
                
            }
            if (template.unlockDescriptionList.Count > 0){
                // The first resolved entry also serves as the single-value field.
                template.unlockDescription = template.unlockDescriptionList[0];
            }
            // The three purchase-related fields use int.TryParse with the current culture, so
            // blank or non-numeric text leaves 0.
            int.TryParse(datas[10], out template.getIAPIndex);
            int.TryParse(datas[11], out template.getGemPrice);
            int.TryParse(datas[12], out template.getAdsTimes);
            string[] str13 = datas[13].Split(new char[] { ',' });
            for (int i = 0; i < str13.Length; i++)
            {
                if (str13[i]!="")
                {
                     template.nameList.Add(StringTemplate.Tem(str13[i]));
                }
                
            }
            if (template.nameList.Count > 0){
                template.name = template.nameList[0];
            }
            string[] str14 = datas[14].Split(new char[] { ',' });
            for (int i = 0; i < str14.Length; i++)
            {
                if (str14[i]!="")
                {
                     template.descriptionList.Add(StringTemplate.Tem(str14[i]));
                }
                
            }
            if (template.descriptionList.Count > 0){
                template.description = template.descriptionList[0];
            }
            string[] str15 = datas[15].Split(new char[] { ',' });
            for (int i = 0; i < str15.Length; i++)
            {
                if (str15[i]!="")
                {
                     // The first resolution here runs WeaponPropertyTemplate's own lazy parse, if
                     // it has not run yet.
                     template.weaponPropertyList.Add(WeaponPropertyTemplate.Tem(str15[i]));
                }
                
            }
            if (template.weaponPropertyList.Count > 0){
                template.weaponProperty = template.weaponPropertyList[0];
            }
            string[] str16 = datas[16].Split(new char[] { ',' });
            for (int i = 0; i < str16.Length; i++)
            {
                if (str16[i]!="")
                {
                     // Quality entries come from QualityTemplate's table. Its color column is
                     // parsed strictly, so bad data there throws during this parse.
                     template.qualityList.Add(QualityTemplate.Tem(str16[i]));
                }
                
            }
            if (template.qualityList.Count > 0){
                template.quality = template.qualityList[0];
            }
            template.icon = datas[17];
            template.bulletResPath = datas[18];
            // bool.TryParse accepts "true" or "false" in any letter case. Anything else leaves
            // false.
            bool.TryParse(datas[19], out template.bulletScaleRotateAnimated);
            template.muzzleEffect = datas[20];
            template.bulletFlyEffect = datas[21];
            template.bulletBombEffect = datas[22];
            template.bulletHitFloorEffect = datas[23];
            // Both speeds use the invariant culture, so "12.5" means twelve and a half whatever
            // the device locale.
            float.TryParse(datas[24], NumberStyles.Float, CultureInfo.InvariantCulture, out template.minBulletSpeed);
            float.TryParse(datas[25], NumberStyles.Float, CultureInfo.InvariantCulture, out template.maxBulletSpeed);
            int.TryParse(datas[26], out template.sightWidth);
            int.TryParse(datas[27], out template.sightHeight);
            string[] str28 = datas[28].Split(new char[] { ',' });
            for (int i = 0; i < str28.Length; i++)
            {
                if (str28[i]!="")
                {
                     // Attribute and level lookups below follow the same rule: empty pieces are
                     // skipped and misses are stored as null.
                     template.attributeSetList.Add(AttributeUnitTemplate.Tem(str28[i]));
                }
                
            }
            if (template.attributeSetList.Count > 0){
                template.attributeSet = template.attributeSetList[0];
            }
            string[] str29 = datas[29].Split(new char[] { ',' });
            for (int i = 0; i < str29.Length; i++)
            {
                if (str29[i]!="")
                {
                     template.levelList.Add(WeaponLevelTemplate.Tem(str29[i]));
                }
                
            }
            if (template.levelList.Count > 0){
                template.level = template.levelList[0];
            }

            // A repeated key throws ArgumentException. Rows added before it stay in msData, and
            // since sInitialized is already true, later accessors do not retry the parse.
            msData.Add(template.key, template);
        }
    }

    public static List<PrimaryWeaponTemplate> Lis(params object[] keys)
    {
        Serialize();
        string key = "";
        foreach (object o in keys) {
            key = key + o.ToString() + ":";
         }
        
         List<PrimaryWeaponTemplate> list = new List<PrimaryWeaponTemplate>();
        foreach (var item in msData)
        {
            // Whole-segment prefix match. Lis("rifle") returns "rifle" and "rifle:2" but not
            // "rifleX". With no arguments, it returns every weapon.
            if ((item.Key.ToString()+":").StartsWith(key))
            {
                list.Add(item.Value);
            }
        }
        return list;
    }

    public static Dictionary<string, PrimaryWeaponTemplate> Dic(){
        Serialize();
        // Returns the live shared dictionary. A later SetSerializeCsv clears and refills this same
        // instance.
        return msData;
    }

    public static PrimaryWeaponTemplate Tem(params object[] keys)
    {
        Serialize();
        // Tem("rifle", 2) looks up "rifle:2". A miss returns null, and calling it with no
        // arguments throws on keys[0].
        string key = keys[0].ToString();
        if (keys.Length>1) {
            for (int i = 1; i < keys.Length; i++)
            {
                key = key+ ":" + keys[i].ToString();
            }
        }
        
        PrimaryWeaponTemplate value;
        if (msData.TryGetValue(key.ToString(), out value))
        {
            return value;
        }
        return null;
    }

    
    protected static Dictionary<string, PrimaryWeaponTemplate> msData = new Dictionary<string, PrimaryWeaponTemplate>();

    
    protected static string sCSV = "";

    protected static bool sInitialized = false;
}
