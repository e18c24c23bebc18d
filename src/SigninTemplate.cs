/*
 * Builds a static table of sign-in reward entries from a delimited text blob, keyed by the first
 * field. Each entry links to primary weapons, secondary weapons and skills, and also carries coin
 * and gem counts. As in the other template tables, SetSerializeCsv stores the text and resets the
 * flag, and the first Lis, Dic or Tem call parses once. The weapon and skill columns are resolved
 * through those classes' Tem during the parse. That chains further, because the weapon tables
 * resolve their own references, so a first access here can parse several tables in turn.
 */
#pragma warning disable 0414

using System;
using System.Collections.Generic;
using UnityEngine;


public class SigninTemplate
{
    public string key;

    public string icon;

    /// <summary>
    /// Each list field and its single-value partner work as a pair. The list has every resolved key
    /// in column order, and the singular field is the first, or null when the column is empty.
    /// </summary>
    public  List<PrimaryWeaponTemplate> primaryWeaponList = new List<PrimaryWeaponTemplate>();
    public PrimaryWeaponTemplate primaryWeapon;

    public  List<SecondaryWeaponTemplate> secondaryWeaponList = new List<SecondaryWeaponTemplate>();
    public SecondaryWeaponTemplate secondaryWeapon;

    public  List<SkillTemplate> skillList = new List<SkillTemplate>();
    public SkillTemplate skill;

    public int coinRewardCount;

    public int gemRewardCount;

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
            SigninTemplate template = new SigninTemplate();
            template.key = datas[0];
            template.icon = datas[1];
            // Example: "sword,,axe" yields two lookups, because the empty piece is skipped.
            string[] str2 = datas[2].Split(new char[] { ',' });
            for (int i = 0; i < str2.Length; i++)
            {
                if (str2[i]!="")
                {
                     // An unknown key still adds the null that Tem returns.
                     template.primaryWeaponList.Add(PrimaryWeaponTemplate.Tem(str2[i]));
                }
                
            }
            if (template.primaryWeaponList.Count > 0){
                // primaryWeapon is the first listed weapon.
                template.primaryWeapon = template.primaryWeaponList[0];
            }
            string[] str3 = datas[3].Split(new char[] { ',' });
            for (int i = 0; i < str3.Length; i++)
            {
                if (str3[i]!="")
                {
                     template.secondaryWeaponList.Add(SecondaryWeaponTemplate.Tem(str3[i]));
                }
                
            }
            if (template.secondaryWeaponList.Count > 0){
                template.secondaryWeapon = template.secondaryWeaponList[0];
            }
            string[] str4 = datas[4].Split(new char[] { ',' });
            for (int i = 0; i < str4.Length; i++)
            {
                if (str4[i]!="")
                {
                     // Resolving skills runs SkillTemplate's own lazy parse on its first use.
                     template.skillList.Add(SkillTemplate.Tem(str4[i]));
                }
                
            }
            if (template.skillList.Count > 0){
                template.skill = template.skillList[0];
            }
            // Both counts use int.TryParse with the current culture, so blank or non-numeric text
            // leaves 0.
            int.TryParse(datas[5], out template.coinRewardCount);
            int.TryParse(datas[6], out template.gemRewardCount);

            // A repeated key throws ArgumentException, and rows added before it remain.
            msData.Add(template.key, template);
        }
    }

    public static List<SigninTemplate> Lis(params object[] keys)
    {
        Serialize();
        string key = "";
        foreach (object o in keys) {
            key = key + o.ToString() + ":";
         }
        
         List<SigninTemplate> list = new List<SigninTemplate>();
        foreach (var item in msData)
        {
            // Whole-segment prefix match. Lis("day") returns "day" and "day:3" but not "days".
            if ((item.Key.ToString()+":").StartsWith(key))
            {
                list.Add(item.Value);
            }
        }
        return list;
    }

    public static Dictionary<string, SigninTemplate> Dic(){
        Serialize();
        // Returns the shared dictionary itself, not a copy.
        return msData;
    }

    public static SigninTemplate Tem(params object[] keys)
    {
        Serialize();
        // Tem("day", 3) looks up "day:3". It needs at least one key and returns null when the key
        // is absent.
        string key = keys[0].ToString();
        if (keys.Length>1) {
            for (int i = 1; i < keys.Length; i++)
            {
                key = key+ ":" + keys[i].ToString();
            }
        }
        
        SigninTemplate value;
        if (msData.TryGetValue(key.ToString(), out value))
        {
            return value;
        }
        return null;
    }

    
    protected static Dictionary<string, SigninTemplate> msData = new Dictionary<string, SigninTemplate>();

    
    protected static string sCSV = "";

    protected static bool sInitialized = false;
}
