#pragma warning disable 0414

using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// The game's main config (GameManager.config is the first row): the constants, the common
/// attribute set with its values (a comma list paired by index), the normal and loop levels in
/// order, and the shop content.
/// </summary>
public class MainTemplate
{
    public string key;

    public  List<ConstantTemplate> constantList = new List<ConstantTemplate>();
    public ConstantTemplate constant;

    public  List<AttributeUnitTemplate> commonAttributeSetList = new List<AttributeUnitTemplate>();
    public AttributeUnitTemplate commonAttributeSet;

    public string commonAttributeSetValues;

    public  List<LevelTemplate> levelList = new List<LevelTemplate>();
    public LevelTemplate level;

    public  List<LevelTemplate> loopLevelList = new List<LevelTemplate>();
    public LevelTemplate loopLevel;

    public  List<PrimaryWeaponTemplate> shopPrimaryWeaponList = new List<PrimaryWeaponTemplate>();
    public PrimaryWeaponTemplate shopPrimaryWeapon;

    public  List<SecondaryWeaponTemplate> shopSecondaryWeaponList = new List<SecondaryWeaponTemplate>();
    public SecondaryWeaponTemplate shopSecondaryWeapon;

    public  List<SkillTemplate> shopSkillWeaponList = new List<SkillTemplate>();
    public SkillTemplate shopSkillWeapon;

    public static void SetSerializeCsv(string csv)
    {
        // New text clears the loaded flag, so the next lookup rebuilds the table from it.
        sCSV = csv;
        sInitialized = false;
    }


    /// <summary>
    /// Parses lazily on first use: rows split on "%-%" plus a newline, columns on "%^%". Every
    /// row needs all 9 columns.
    /// The linked tables are looked up while this one parses.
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
            MainTemplate template = new MainTemplate();
            template.key = datas[0];
            string[] str1 = datas[1].Split(new char[] { ',' });
            // Empty items are skipped; an unknown key adds null.
            for (int i = 0; i < str1.Length; i++)
            {
                if (str1[i]!="")
                {
                     template.constantList.Add(ConstantTemplate.Tem(str1[i]));
                }
                
            }
            if (template.constantList.Count > 0){
                template.constant = template.constantList[0];
            }
            string[] str2 = datas[2].Split(new char[] { ',' });
            for (int i = 0; i < str2.Length; i++)
            {
                if (str2[i]!="")
                {
                     template.commonAttributeSetList.Add(AttributeUnitTemplate.Tem(str2[i]));
                }
                
            }
            if (template.commonAttributeSetList.Count > 0){
                template.commonAttributeSet = template.commonAttributeSetList[0];
            }
            template.commonAttributeSetValues = datas[3];
            string[] str4 = datas[4].Split(new char[] { ',' });
            for (int i = 0; i < str4.Length; i++)
            {
                if (str4[i]!="")
                {
                     template.levelList.Add(LevelTemplate.Tem(str4[i]));
                }
                
            }
            if (template.levelList.Count > 0){
                template.level = template.levelList[0];
            }
            string[] str5 = datas[5].Split(new char[] { ',' });
            for (int i = 0; i < str5.Length; i++)
            {
                if (str5[i]!="")
                {
                     template.loopLevelList.Add(LevelTemplate.Tem(str5[i]));
                }
                
            }
            if (template.loopLevelList.Count > 0){
                template.loopLevel = template.loopLevelList[0];
            }
            string[] str6 = datas[6].Split(new char[] { ',' });
            for (int i = 0; i < str6.Length; i++)
            {
                if (str6[i]!="")
                {
                     template.shopPrimaryWeaponList.Add(PrimaryWeaponTemplate.Tem(str6[i]));
                }
                
            }
            if (template.shopPrimaryWeaponList.Count > 0){
                template.shopPrimaryWeapon = template.shopPrimaryWeaponList[0];
            }
            string[] str7 = datas[7].Split(new char[] { ',' });
            for (int i = 0; i < str7.Length; i++)
            {
                if (str7[i]!="")
                {
                     template.shopSecondaryWeaponList.Add(SecondaryWeaponTemplate.Tem(str7[i]));
                }
                
            }
            if (template.shopSecondaryWeaponList.Count > 0){
                template.shopSecondaryWeapon = template.shopSecondaryWeaponList[0];
            }
            string[] str8 = datas[8].Split(new char[] { ',' });
            for (int i = 0; i < str8.Length; i++)
            {
                if (str8[i]!="")
                {
                     template.shopSkillWeaponList.Add(SkillTemplate.Tem(str8[i]));
                }
                
            }
            if (template.shopSkillWeaponList.Count > 0){
                template.shopSkillWeapon = template.shopSkillWeaponList[0];
            }

            // A duplicate key throws and stops the load.
            msData.Add(template.key, template);
        }
    }

    /// <summary>
    /// Returns every row whose key starts with the given parts, each followed by ":", so "1"
    /// matches "1:2" but not "12". With no arguments every row matches.
    /// </summary>
    public static List<MainTemplate> Lis(params object[] keys)
    {
        Serialize();
        string key = "";
        foreach (object o in keys) {
            key = key + o.ToString() + ":";
         }
        
         List<MainTemplate> list = new List<MainTemplate>();
        foreach (var item in msData)
        {
            if ((item.Key.ToString()+":").StartsWith(key))
            {
                list.Add(item.Value);
            }
        }
        return list;
    }

    public static Dictionary<string, MainTemplate> Dic(){
        Serialize();
        return msData;
    }

    /// <summary>
    /// Joins the parts with ":" into one exact key. Returns null when the key is absent.
    /// </summary>
    public static MainTemplate Tem(params object[] keys)
    {
        Serialize();
        string key = keys[0].ToString();
        if (keys.Length>1) {
            for (int i = 1; i < keys.Length; i++)
            {
                key = key+ ":" + keys[i].ToString();
            }
        }
        
        MainTemplate value;
        if (msData.TryGetValue(key.ToString(), out value))
        {
            return value;
        }
        return null;
    }

    
    protected static Dictionary<string, MainTemplate> msData = new Dictionary<string, MainTemplate>();

    
    protected static string sCSV = "";

    protected static bool sInitialized = false;
}
