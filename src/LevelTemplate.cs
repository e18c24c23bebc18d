#pragma warning disable 0414

using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;


/// <summary>
/// One level: its type, the hp factors of monsters and obstacles, and the weapons recommended
/// after it. Each reference field is the first entry of its list, or null.
/// </summary>
public class LevelTemplate
{
    public string key;

    public LevelType levelType;

    public float monsterHPfactor;

    public float obstacleHPfactor;

    public RecommendType recommendType;

    public  List<PrimaryWeaponTemplate> resultRecommendedPrimaryWeaponList = new List<PrimaryWeaponTemplate>();
    public PrimaryWeaponTemplate resultRecommendedPrimaryWeapon;

    public  List<SecondaryWeaponTemplate> resultRecommendedSecondaryWeaponList = new List<SecondaryWeaponTemplate>();
    public SecondaryWeaponTemplate resultRecommendedSecondaryWeapon;

    public  List<SkillTemplate> resultRecommendedSkillList = new List<SkillTemplate>();
    public SkillTemplate resultRecommendedSkill;

    public static void SetSerializeCsv(string csv)
    {
        // New text clears the loaded flag, so the next lookup rebuilds the table from it.
        sCSV = csv;
        sInitialized = false;
    }


    /// <summary>
    /// Parses lazily on first use: rows split on "%-%" plus a newline, columns on "%^%". Every
    /// row needs all 8 columns.
    /// The weapon and skill tables are looked up while this one parses.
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
            LevelTemplate template = new LevelTemplate();
            template.key = datas[0];
            try
            {
                template.levelType = (LevelType)Enum.Parse(typeof(LevelType), datas[1]);
            }
            catch
            {
                // An unknown or blank name falls back to None.
                template.levelType = LevelType.None;
            }
            float.TryParse(datas[2], NumberStyles.Float, CultureInfo.InvariantCulture, out template.monsterHPfactor);
            float.TryParse(datas[3], NumberStyles.Float, CultureInfo.InvariantCulture, out template.obstacleHPfactor);
            try
            {
                template.recommendType = (RecommendType)Enum.Parse(typeof(RecommendType), datas[4]);
            }
            catch
            {
                template.recommendType = RecommendType.None;
            }
            string[] str5 = datas[5].Split(new char[] { ',' });
            // Empty items are skipped; an unknown key adds null.
            for (int i = 0; i < str5.Length; i++)
            {
                if (str5[i]!="")
                {
                     template.resultRecommendedPrimaryWeaponList.Add(PrimaryWeaponTemplate.Tem(str5[i]));
                }
                
            }
            if (template.resultRecommendedPrimaryWeaponList.Count > 0){
                template.resultRecommendedPrimaryWeapon = template.resultRecommendedPrimaryWeaponList[0];
            }
            string[] str6 = datas[6].Split(new char[] { ',' });
            for (int i = 0; i < str6.Length; i++)
            {
                if (str6[i]!="")
                {
                     template.resultRecommendedSecondaryWeaponList.Add(SecondaryWeaponTemplate.Tem(str6[i]));
                }
                
            }
            if (template.resultRecommendedSecondaryWeaponList.Count > 0){
                template.resultRecommendedSecondaryWeapon = template.resultRecommendedSecondaryWeaponList[0];
            }
            string[] str7 = datas[7].Split(new char[] { ',' });
            for (int i = 0; i < str7.Length; i++)
            {
                if (str7[i]!="")
                {
                     template.resultRecommendedSkillList.Add(SkillTemplate.Tem(str7[i]));
                }
                
            }
            if (template.resultRecommendedSkillList.Count > 0){
                template.resultRecommendedSkill = template.resultRecommendedSkillList[0];
            }

            // A duplicate key throws and stops the load.
            msData.Add(template.key, template);
        }
    }

    /// <summary>
    /// Returns every row whose key starts with the given parts, each followed by ":", so "1"
    /// matches "1:2" but not "12". With no arguments every row matches.
    /// </summary>
    public static List<LevelTemplate> Lis(params object[] keys)
    {
        Serialize();
        string key = "";
        foreach (object o in keys) {
            key = key + o.ToString() + ":";
         }
        
         List<LevelTemplate> list = new List<LevelTemplate>();
        foreach (var item in msData)
        {
            if ((item.Key.ToString()+":").StartsWith(key))
            {
                list.Add(item.Value);
            }
        }
        return list;
    }

    public static Dictionary<string, LevelTemplate> Dic(){
        Serialize();
        return msData;
    }

    /// <summary>
    /// Joins the parts with ":" into one exact key. Returns null when the key is absent.
    /// </summary>
    public static LevelTemplate Tem(params object[] keys)
    {
        Serialize();
        string key = keys[0].ToString();
        if (keys.Length>1) {
            for (int i = 1; i < keys.Length; i++)
            {
                key = key+ ":" + keys[i].ToString();
            }
        }
        
        LevelTemplate value;
        if (msData.TryGetValue(key.ToString(), out value))
        {
            return value;
        }
        return null;
    }

    
    protected static Dictionary<string, LevelTemplate> msData = new Dictionary<string, LevelTemplate>();

    
    protected static string sCSV = "";

    protected static bool sInitialized = false;
}
