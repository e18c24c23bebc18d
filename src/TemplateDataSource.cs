/*
 * Parses delimited text tables into static per-type lookups for nine template types that all
 * follow one pattern. SetSerializeCsv stores the raw text and marks the type stale. The next call
 * to Lis, Dic or Tem runs Serialize, which splits the text into rows on "%-%\n" and fields on
 * "%^%", fills a dictionary keyed by the first field, and resolves comma-separated reference
 * fields through other types' Tem, which parses those types on demand. The data, raw text and flag
 * are static, so every caller shares one table per type, and text set after a type has been read
 * takes effect on its next access.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Logger = ALVOFEN.DebugLogger;

#region DataSource

public partial class SkillTemplate
{
    //key:type:prefabPath:previewPath:minSpeed:maxSpeed:angularSpeed:flyEffect:bombEffect:soundKey:sightType:sightWidth:sightHeight:unlockLevel:unlockDescription:getIAPIndex:getGemPrice:getAdsTimes:name:description:quality:icon:attributeSet:level
    static public void SetSerializeCsv(string csv)
    {
        // Only stores the text. Nothing is parsed until the next Lis, Dic or Tem call, and
        // clearing the flag makes that call rebuild the table from scratch.
        sCSV = csv;
        sInitialized = false;
    }

    /// <summary>
    /// Builds msData from sCSV once for each SetSerializeCsv. Every row needs at least 24 fields,
    /// or indexing throws IndexOutOfRangeException. Two cases produce such a short row: the single
    /// empty row that empty text yields, and the empty last row left when the text ends with the
    /// row separator. A repeated key makes msData.Add throw ArgumentException.
    /// </summary>
    static protected void Serialize() //根据字符格式解析
    {
        if (sInitialized) return;
        // The flag is set before parsing. If parsing throws partway, the flag stays set, and later
        // calls return the rows added so far without trying again.
        sInitialized = true;

        ConfigManager.Initialize();
        // Clearing first means a reparse replaces the table rather than merging into it. Callers
        // that fetched templates earlier keep the old objects.
        msData.Clear();

        // StringSplitOptions.None keeps empty rows, so the row count is always the number of
        // separators plus one; "a%^%x%-%\nb%^%y" gives two rows.
        string[] linereader = sCSV.Split(new string[] { "%-%\n" }, StringSplitOptions.None); //读取每一行

        for (int i = 0; i < linereader.Length; ++i) //对每一行进行处理
        {
            // Empty fields are kept, so later fields keep their positions; "k%^%%^%3" gives "k",
            // "" and "3".
            string[] infoReader = linereader[i].Split(new string[] { "%^%" }, StringSplitOptions.None); //读取每一行中的信息
            SkillTemplate sk = new SkillTemplate();

            sk.key = infoReader[0];
            try
            {
                // Enum.Parse is case-sensitive and also accepts a numeric string. Any failure,
                // including a missing field, falls back to SkillType.None.
                sk.type = (SkillType)Enum.Parse(typeof(SkillType), infoReader[1]);
            }
            catch
            {
                sk.type = SkillType.None;
            }
            sk.prefabPath = infoReader[2];
            sk.previewPath = infoReader[3];
            // When TryParse fails, the out field is set to 0. Values are read with '.' as the
            // decimal point, whatever the culture.
            float.TryParse(infoReader[4], NumberStyles.Float, CultureInfo.InvariantCulture, out sk.minSpeed);
            float.TryParse(infoReader[5], NumberStyles.Float, CultureInfo.InvariantCulture, out sk.maxSpeed);
            float.TryParse(infoReader[6], NumberStyles.Float, CultureInfo.InvariantCulture, out sk.angularSpeed);
            sk.flyEffect = infoReader[7];
            sk.bombEffect = infoReader[8];
            sk.soundKey = infoReader[9];
            try
            {
                sk.sightType = (SightType)Enum.Parse(typeof(SightType), infoReader[10]);
            }
            catch
            {
                sk.sightType = SightType.None;
            }
            // Unlike the float fields, int.TryParse here uses the current culture and integer
            // style. A blank or unreadable value gives 0.
            int.TryParse(infoReader[11], out sk.sightWidth);
            int.TryParse(infoReader[12], out sk.sightHeight);
            int.TryParse(infoReader[13], out sk.unlockLevel);
            // Reference fields hold comma-separated keys. Empty pieces are skipped, so a blank
            // field or the gap in "a,,b" adds nothing, and keys are not trimmed, so "a, b" looks
            // up " b". Each remaining key goes through StringTemplate.Tem, which parses the text
            // table on first use and returns null for an unknown key, so the list can contain
            // nulls.
            var unlockDescriptionStrs = infoReader[14].Split(',');
            for (int j = 0; j < unlockDescriptionStrs.Length; j++)
            {
                if (unlockDescriptionStrs[j] == "") continue;
                sk.unlockDescriptionList.Add(StringTemplate.Tem(unlockDescriptionStrs[j]));
            }
            // The single field takes the first entry, which may itself be null. With no keys it
            // stays null.
            if (sk.unlockDescriptionList.Count > 0) sk.unlockDescription = sk.unlockDescriptionList[0];
            int.TryParse(infoReader[15], out sk.getIAPIndex);
            int.TryParse(infoReader[16], out sk.getGemPrice);
            int.TryParse(infoReader[17], out sk.getAdsTimes);
            var nameStrs = infoReader[18].Split(',');
            for (int j = 0; j < nameStrs.Length; j++)
            {
                if (nameStrs[j] == "") continue;
                sk.nameList.Add(StringTemplate.Tem(nameStrs[j]));
            }
            if (sk.nameList.Count > 0) sk.name = sk.nameList[0];
            var descriptionStrs = infoReader[19].Split(',');
            for (int j = 0; j < descriptionStrs.Length; j++)
            {
                if (descriptionStrs[j] == "") continue;
                sk.descriptionList.Add(StringTemplate.Tem(descriptionStrs[j]));
            }
            if (sk.descriptionList.Count > 0) sk.description = sk.descriptionList[0];
            var qualityStrs = infoReader[20].Split(',');
            for (int j = 0; j < qualityStrs.Length; j++)
            {
                if (qualityStrs[j] == "") continue;
                sk.qualityList.Add(QualityTemplate.Tem(qualityStrs[j]));
            }
            if (sk.qualityList.Count > 0) sk.quality = sk.qualityList[0];
            sk.icon = infoReader[21];
            var attributeSetStrs = infoReader[22].Split(',');
            for (int j = 0; j < attributeSetStrs.Length; j++)
            {
                if (attributeSetStrs[j] == "") continue;
                sk.attributeSetList.Add(AttributeUnitTemplate.Tem(attributeSetStrs[j]));
            }
            if (sk.attributeSetList.Count > 0) sk.attributeSet = sk.attributeSetList[0];
            var levelStrs = infoReader[23].Split(',');
            for (int j = 0; j < levelStrs.Length; j++)
            {
                if (levelStrs[j] == "") continue;
                // Level references are resolved only during this parse, so the weapon level
                // table's text must be set before skills are first read.
                sk.levelList.Add(WeaponLevelTemplate.Tem(levelStrs[j]));
            }
            if (sk.levelList.Count > 0) sk.level = sk.levelList[0];
            // The key is the first field exactly as written.
            msData.Add(sk.key, sk);
        }
    }

    /// <summary>
    /// Returns every entry whose key, with ':' appended, starts with the given parts, each followed
    /// by ':'. For ("gun", 1) the prefix is "gun:1:", which matches "gun:1" and "gun:1:2" but not
    /// "gun:10". With no arguments the prefix is empty, so every entry is returned in dictionary
    /// order.
    /// </summary>
    static public List<SkillTemplate> Lis(params object[] keys)
    {
        Serialize();
        string strKey = "";
        foreach (object key in keys)
        {
            strKey += key.ToString() + ":";
        }
        List<SkillTemplate> list = new List<SkillTemplate>();
        foreach (KeyValuePair<string, SkillTemplate> kvp in msData)
        {
            if ((kvp.Key.ToString() + ":").StartsWith(strKey))
            {
                list.Add(kvp.Value);
            }
        }

        return list;
    }

    /// <summary>
    /// Returns the live table, not a copy, so changes made through it show up in later Lis and Tem
    /// results until the next reparse.
    /// </summary>
    static public Dictionary<string, SkillTemplate> Dic()
    {
        Serialize();
        return msData;
    }

    /// <summary>
    /// Joins the parts with ':' and looks for an exact match, so ("gun", 1) looks up "gun:1". It
    /// returns null when nothing matches. At least one non-null part is required, because keys[0]
    /// is read unconditionally.
    /// </summary>
    static public SkillTemplate Tem(params object[] keys)
    {
        Serialize();
        string strKey = keys[0].ToString();
        if (keys.Length > 1)
        {
            for (int i = 1; i < keys.Length; i++)
            {
                strKey += ":" + keys[i].ToString();
            }
        }

        SkillTemplate sk;
        if (msData.TryGetValue(strKey.ToString(), out sk))
            return sk;

        return null;
    }
    /// <summary>
    /// Shared by all callers and filled only by Serialize.
    /// </summary>
    protected static Dictionary<string, SkillTemplate> msData = new Dictionary<string, SkillTemplate>();
    /// <summary>
    /// The raw text last passed to SetSerializeCsv; it is empty until that first call.
    /// </summary>
    protected static string sCSV = "";
    /// <summary>
    /// True once the current text has been parsed, and cleared by SetSerializeCsv.
    /// </summary>
    protected static bool sInitialized = false;
}
public partial class SoundTemplate
{
    //key:ClipPath:Delay:volume:IsLoop
    static public void SetSerializeCsv(string csv)
    {
        sCSV = csv;
        sInitialized = false;
    }

    /// <summary>
    /// Rows need five fields: key, ClipPath, Delay, volume and IsLoop.
    /// </summary>
    static protected void Serialize() //根据字符格式解析
    {
        if (sInitialized) return;
        sInitialized = true;

        ConfigManager.Initialize();
        msData.Clear();

        string[] linereader = sCSV.Split(new string[] { "%-%\n" }, StringSplitOptions.None); //读取每一行

        for (int i = 0; i < linereader.Length; ++i) //对每一行进行处理
        {
            string[] infoReader = linereader[i].Split(new string[] { "%^%" }, StringSplitOptions.None); //读取每一行中的信息
            SoundTemplate so = new SoundTemplate();

            so.key = infoReader[0];
            so.ClipPath = infoReader[1];
            // Delay and volume are parsed with the invariant culture, so "0.5" reads as one half
            // in every locale. An unreadable value leaves the field at 0.
            float.TryParse(infoReader[2], NumberStyles.Float, CultureInfo.InvariantCulture, out so.Delay);
            float.TryParse(infoReader[3], NumberStyles.Float, CultureInfo.InvariantCulture, out so.volume);
            // bool.TryParse accepts only "true" or "false", ignoring case and surrounding
            // whitespace. Values such as "1", "yes" or a blank field give false.
            bool.TryParse(infoReader[4], out so.IsLoop);
            msData.Add(so.key, so);
        }
    }

    /// <summary>
    /// Same prefix rule as the other tables: ("ui") matches "ui" and "ui:click" but not "uiX".
    /// </summary>
    static public List<SoundTemplate> Lis(params object[] keys)
    {
        Serialize();
        string strKey = "";
        foreach (object key in keys)
        {
            strKey += key.ToString() + ":";
        }
        List<SoundTemplate> list = new List<SoundTemplate>();
        foreach (KeyValuePair<string, SoundTemplate> kvp in msData)
        {
            if ((kvp.Key.ToString() + ":").StartsWith(strKey))
            {
                list.Add(kvp.Value);
            }
        }

        return list;
    }

    static public Dictionary<string, SoundTemplate> Dic()
    {
        Serialize();
        return msData;
    }

    /// <summary>
    /// An exact lookup that returns null for a missing key rather than throwing.
    /// </summary>
    static public SoundTemplate Tem(params object[] keys)
    {
        Serialize();
        string strKey = keys[0].ToString();
        if (keys.Length > 1)
        {
            for (int i = 1; i < keys.Length; i++)
            {
                strKey += ":" + keys[i].ToString();
            }
        }

        SoundTemplate so;
        if (msData.TryGetValue(strKey.ToString(), out so))
            return so;

        return null;
    }
    protected static Dictionary<string, SoundTemplate> msData = new Dictionary<string, SoundTemplate>();
    protected static string sCSV = "";
    protected static bool sInitialized = false;
}
public partial class StringTemplate
{
    //key:text
    static public void SetSerializeCsv(string csv)
    {
        sCSV = csv;
        sInitialized = false;
    }

    /// <summary>
    /// Rows need two fields: key and text. The text is stored as written, so it cannot contain
    /// "%^%" or "%-%\n". Anything after a second "%^%" is dropped, and "%-%\n" would split the row.
    /// </summary>
    static protected void Serialize() //根据字符格式解析
    {
        if (sInitialized) return;
        sInitialized = true;

        ConfigManager.Initialize();
        msData.Clear();

        string[] linereader = sCSV.Split(new string[] { "%-%\n" }, StringSplitOptions.None); //读取每一行

        for (int i = 0; i < linereader.Length; ++i) //对每一行进行处理
        {
            string[] infoReader = linereader[i].Split(new string[] { "%^%" }, StringSplitOptions.None); //读取每一行中的信息
            StringTemplate st = new StringTemplate();

            st.key = infoReader[0];
            st.text = infoReader[1];
            msData.Add(st.key, st);
        }
    }

    static public List<StringTemplate> Lis(params object[] keys)
    {
        Serialize();
        string strKey = "";
        foreach (object key in keys)
        {
            strKey += key.ToString() + ":";
        }
        List<StringTemplate> list = new List<StringTemplate>();
        foreach (KeyValuePair<string, StringTemplate> kvp in msData)
        {
            if ((kvp.Key.ToString() + ":").StartsWith(strKey))
            {
                list.Add(kvp.Value);
            }
        }

        return list;
    }

    static public Dictionary<string, StringTemplate> Dic()
    {
        Serialize();
        return msData;
    }

    /// <summary>
    /// The skill, talent and weapon property parsers call this for each name or description key, so
    /// this table is parsed by the first of those calls if nothing read it earlier.
    /// </summary>
    static public StringTemplate Tem(params object[] keys)
    {
        Serialize();
        string strKey = keys[0].ToString();
        if (keys.Length > 1)
        {
            for (int i = 1; i < keys.Length; i++)
            {
                strKey += ":" + keys[i].ToString();
            }
        }

        StringTemplate st;
        if (msData.TryGetValue(strKey.ToString(), out st))
            return st;

        return null;
    }
    protected static Dictionary<string, StringTemplate> msData = new Dictionary<string, StringTemplate>();
    protected static string sCSV = "";
    protected static bool sInitialized = false;
}
public partial class TalentLevelTemplate
{
    //key:attributeValue
    static public void SetSerializeCsv(string csv)
    {
        sCSV = csv;
        sInitialized = false;
    }

    /// <summary>
    /// Rows need two fields: key and attributeValue.
    /// </summary>
    static protected void Serialize() //根据字符格式解析
    {
        if (sInitialized) return;
        sInitialized = true;

        ConfigManager.Initialize();
        msData.Clear();

        string[] linereader = sCSV.Split(new string[] { "%-%\n" }, StringSplitOptions.None); //读取每一行

        for (int i = 0; i < linereader.Length; ++i) //对每一行进行处理
        {
            string[] infoReader = linereader[i].Split(new string[] { "%^%" }, StringSplitOptions.None); //读取每一行中的信息
            TalentLevelTemplate tal = new TalentLevelTemplate();

            tal.key = infoReader[0];
            // attributeValue is read with '.' as the decimal point, and a blank field gives 0.
            float.TryParse(infoReader[1], NumberStyles.Float, CultureInfo.InvariantCulture, out tal.attributeValue);
            msData.Add(tal.key, tal);
        }
    }

    static public List<TalentLevelTemplate> Lis(params object[] keys)
    {
        Serialize();
        string strKey = "";
        foreach (object key in keys)
        {
            strKey += key.ToString() + ":";
        }
        List<TalentLevelTemplate> list = new List<TalentLevelTemplate>();
        foreach (KeyValuePair<string, TalentLevelTemplate> kvp in msData)
        {
            if ((kvp.Key.ToString() + ":").StartsWith(strKey))
            {
                list.Add(kvp.Value);
            }
        }

        return list;
    }

    static public Dictionary<string, TalentLevelTemplate> Dic()
    {
        Serialize();
        return msData;
    }

    /// <summary>
    /// The talent parser resolves its level keys here, so this table loads when talents are first
    /// read.
    /// </summary>
    static public TalentLevelTemplate Tem(params object[] keys)
    {
        Serialize();
        string strKey = keys[0].ToString();
        if (keys.Length > 1)
        {
            for (int i = 1; i < keys.Length; i++)
            {
                strKey += ":" + keys[i].ToString();
            }
        }

        TalentLevelTemplate tal;
        if (msData.TryGetValue(strKey.ToString(), out tal))
            return tal;

        return null;
    }
    protected static Dictionary<string, TalentLevelTemplate> msData = new Dictionary<string, TalentLevelTemplate>();
    protected static string sCSV = "";
    protected static bool sInitialized = false;
}
public partial class TalentLotteryTimesTemplate
{
    //key:goldCost
    static public void SetSerializeCsv(string csv)
    {
        sCSV = csv;
        sInitialized = false;
    }

    /// <summary>
    /// Rows need two fields: key and goldCost.
    /// </summary>
    static protected void Serialize() //根据字符格式解析
    {
        if (sInitialized) return;
        sInitialized = true;

        ConfigManager.Initialize();
        msData.Clear();

        string[] linereader = sCSV.Split(new string[] { "%-%\n" }, StringSplitOptions.None); //读取每一行

        for (int i = 0; i < linereader.Length; ++i) //对每一行进行处理
        {
            string[] infoReader = linereader[i].Split(new string[] { "%^%" }, StringSplitOptions.None); //读取每一行中的信息
            TalentLotteryTimesTemplate tal = new TalentLotteryTimesTemplate();

            tal.key = infoReader[0];
            // Integer style allows no group separators, so "1,000" fails and gives 0.
            int.TryParse(infoReader[1], out tal.goldCost);
            msData.Add(tal.key, tal);
        }
    }

    static public List<TalentLotteryTimesTemplate> Lis(params object[] keys)
    {
        Serialize();
        string strKey = "";
        foreach (object key in keys)
        {
            strKey += key.ToString() + ":";
        }
        List<TalentLotteryTimesTemplate> list = new List<TalentLotteryTimesTemplate>();
        foreach (KeyValuePair<string, TalentLotteryTimesTemplate> kvp in msData)
        {
            if ((kvp.Key.ToString() + ":").StartsWith(strKey))
            {
                list.Add(kvp.Value);
            }
        }

        return list;
    }

    static public Dictionary<string, TalentLotteryTimesTemplate> Dic()
    {
        Serialize();
        return msData;
    }

    static public TalentLotteryTimesTemplate Tem(params object[] keys)
    {
        Serialize();
        string strKey = keys[0].ToString();
        if (keys.Length > 1)
        {
            for (int i = 1; i < keys.Length; i++)
            {
                strKey += ":" + keys[i].ToString();
            }
        }

        TalentLotteryTimesTemplate tal;
        if (msData.TryGetValue(strKey.ToString(), out tal))
            return tal;

        return null;
    }
    protected static Dictionary<string, TalentLotteryTimesTemplate> msData = new Dictionary<string, TalentLotteryTimesTemplate>();
    protected static string sCSV = "";
    protected static bool sInitialized = false;
}
public partial class TalentTemplate
{
    //key:icon:upgradeLotteryWeight:unlockLotteryWeight:name:description:attributeUnit:level
    static public void SetSerializeCsv(string csv)
    {
        sCSV = csv;
        sInitialized = false;
    }

    /// <summary>
    /// Rows need eight fields. Fields 4 to 7 are comma-separated key lists resolved through
    /// StringTemplate, AttributeUnitTemplate and TalentLevelTemplate, so those tables' text must be
    /// set before talents are first read.
    /// </summary>
    static protected void Serialize() //根据字符格式解析
    {
        if (sInitialized) return;
        sInitialized = true;

        ConfigManager.Initialize();
        msData.Clear();

        string[] linereader = sCSV.Split(new string[] { "%-%\n" }, StringSplitOptions.None); //读取每一行

        for (int i = 0; i < linereader.Length; ++i) //对每一行进行处理
        {
            string[] infoReader = linereader[i].Split(new string[] { "%^%" }, StringSplitOptions.None); //读取每一行中的信息
            TalentTemplate tal = new TalentTemplate();

            tal.key = infoReader[0];
            tal.icon = infoReader[1];
            int.TryParse(infoReader[2], out tal.upgradeLotteryWeight);
            int.TryParse(infoReader[3], out tal.unlockLotteryWeight);
            // Follows the same list rule as skills: blank pieces are skipped, keys are not
            // trimmed, and the first entry is copied into the single field.
            var nameStrs = infoReader[4].Split(',');
            for (int j = 0; j < nameStrs.Length; j++)
            {
                if (nameStrs[j] == "") continue;
                tal.nameList.Add(StringTemplate.Tem(nameStrs[j]));
            }
            if (tal.nameList.Count > 0) tal.name = tal.nameList[0];
            var descriptionStrs = infoReader[5].Split(',');
            for (int j = 0; j < descriptionStrs.Length; j++)
            {
                if (descriptionStrs[j] == "") continue;
                tal.descriptionList.Add(StringTemplate.Tem(descriptionStrs[j]));
            }
            if (tal.descriptionList.Count > 0) tal.description = tal.descriptionList[0];
            var attributeUnitStrs = infoReader[6].Split(',');
            for (int j = 0; j < attributeUnitStrs.Length; j++)
            {
                if (attributeUnitStrs[j] == "") continue;
                tal.attributeUnitList.Add(AttributeUnitTemplate.Tem(attributeUnitStrs[j]));
            }
            if (tal.attributeUnitList.Count > 0) tal.attributeUnit = tal.attributeUnitList[0];
            var levelStrs = infoReader[7].Split(',');
            for (int j = 0; j < levelStrs.Length; j++)
            {
                if (levelStrs[j] == "") continue;
                // An unknown level key makes TalentLevelTemplate.Tem return null, and that null is
                // still added to levelList.
                tal.levelList.Add(TalentLevelTemplate.Tem(levelStrs[j]));
            }
            if (tal.levelList.Count > 0) tal.level = tal.levelList[0];
            // A repeated talent key throws ArgumentException and stops the parse.
            msData.Add(tal.key, tal);
        }
    }

    static public List<TalentTemplate> Lis(params object[] keys)
    {
        Serialize();
        string strKey = "";
        foreach (object key in keys)
        {
            strKey += key.ToString() + ":";
        }
        List<TalentTemplate> list = new List<TalentTemplate>();
        foreach (KeyValuePair<string, TalentTemplate> kvp in msData)
        {
            if ((kvp.Key.ToString() + ":").StartsWith(strKey))
            {
                list.Add(kvp.Value);
            }
        }

        return list;
    }

    static public Dictionary<string, TalentTemplate> Dic()
    {
        Serialize();
        return msData;
    }

    static public TalentTemplate Tem(params object[] keys)
    {
        Serialize();
        string strKey = keys[0].ToString();
        if (keys.Length > 1)
        {
            for (int i = 1; i < keys.Length; i++)
            {
                strKey += ":" + keys[i].ToString();
            }
        }

        TalentTemplate tal;
        if (msData.TryGetValue(strKey.ToString(), out tal))
            return tal;

        return null;
    }
    protected static Dictionary<string, TalentTemplate> msData = new Dictionary<string, TalentTemplate>();
    protected static string sCSV = "";
    protected static bool sInitialized = false;
}
public partial class VibrationTemplate
{
    //key:duration:strength:vibrato
    static public void SetSerializeCsv(string csv)
    {
        sCSV = csv;
        sInitialized = false;
    }

    /// <summary>
    /// Rows need four fields: key, duration, strength and vibrato.
    /// </summary>
    static protected void Serialize() //根据字符格式解析
    {
        if (sInitialized) return;
        sInitialized = true;

        ConfigManager.Initialize();
        msData.Clear();

        string[] linereader = sCSV.Split(new string[] { "%-%\n" }, StringSplitOptions.None); //读取每一行

        for (int i = 0; i < linereader.Length; ++i) //对每一行进行处理
        {
            string[] infoReader = linereader[i].Split(new string[] { "%^%" }, StringSplitOptions.None); //读取每一行中的信息
            VibrationTemplate vib = new VibrationTemplate();

            vib.key = infoReader[0];
            // duration and strength use invariant float parsing, while vibrato below uses
            // current-culture integer parsing. A failure in any of them leaves 0.
            float.TryParse(infoReader[1], NumberStyles.Float, CultureInfo.InvariantCulture, out vib.duration);
            float.TryParse(infoReader[2], NumberStyles.Float, CultureInfo.InvariantCulture, out vib.strength);
            int.TryParse(infoReader[3], out vib.vibrato);
            msData.Add(vib.key, vib);
        }
    }

    static public List<VibrationTemplate> Lis(params object[] keys)
    {
        Serialize();
        string strKey = "";
        foreach (object key in keys)
        {
            strKey += key.ToString() + ":";
        }
        List<VibrationTemplate> list = new List<VibrationTemplate>();
        foreach (KeyValuePair<string, VibrationTemplate> kvp in msData)
        {
            if ((kvp.Key.ToString() + ":").StartsWith(strKey))
            {
                list.Add(kvp.Value);
            }
        }

        return list;
    }

    static public Dictionary<string, VibrationTemplate> Dic()
    {
        Serialize();
        return msData;
    }

    /// <summary>
    /// An exact lookup on the colon-joined key parts that returns null when the key is absent.
    /// </summary>
    static public VibrationTemplate Tem(params object[] keys)
    {
        Serialize();
        string strKey = keys[0].ToString();
        if (keys.Length > 1)
        {
            for (int i = 1; i < keys.Length; i++)
            {
                strKey += ":" + keys[i].ToString();
            }
        }

        VibrationTemplate vib;
        if (msData.TryGetValue(strKey.ToString(), out vib))
            return vib;

        return null;
    }
    protected static Dictionary<string, VibrationTemplate> msData = new Dictionary<string, VibrationTemplate>();
    protected static string sCSV = "";
    protected static bool sInitialized = false;
}
public partial class WeaponLevelTemplate
{
    //key:star:level:breakLevel:upgradeCost:attributeSetValues
    static public void SetSerializeCsv(string csv)
    {
        sCSV = csv;
        sInitialized = false;
    }

    /// <summary>
    /// Rows need six fields: key, star, level, breakLevel, upgradeCost and attributeSetValues.
    /// </summary>
    static protected void Serialize() //根据字符格式解析
    {
        if (sInitialized) return;
        sInitialized = true;

        ConfigManager.Initialize();
        msData.Clear();

        string[] linereader = sCSV.Split(new string[] { "%-%\n" }, StringSplitOptions.None); //读取每一行

        for (int i = 0; i < linereader.Length; ++i) //对每一行进行处理
        {
            string[] infoReader = linereader[i].Split(new string[] { "%^%" }, StringSplitOptions.None); //读取每一行中的信息
            WeaponLevelTemplate wea = new WeaponLevelTemplate();

            wea.key = infoReader[0];
            int.TryParse(infoReader[1], out wea.star);
            int.TryParse(infoReader[2], out wea.level);
            int.TryParse(infoReader[3], out wea.breakLevel);
            int.TryParse(infoReader[4], out wea.upgradeCost);
            // attributeSetValues is kept as raw text, commas included; no numbers are read from it
            // here.
            wea.attributeSetValues = infoReader[5];
            msData.Add(wea.key, wea);
        }
    }

    static public List<WeaponLevelTemplate> Lis(params object[] keys)
    {
        Serialize();
        string strKey = "";
        foreach (object key in keys)
        {
            strKey += key.ToString() + ":";
        }
        List<WeaponLevelTemplate> list = new List<WeaponLevelTemplate>();
        foreach (KeyValuePair<string, WeaponLevelTemplate> kvp in msData)
        {
            if ((kvp.Key.ToString() + ":").StartsWith(strKey))
            {
                list.Add(kvp.Value);
            }
        }

        return list;
    }

    static public Dictionary<string, WeaponLevelTemplate> Dic()
    {
        Serialize();
        return msData;
    }

    /// <summary>
    /// The skill parser resolves its level keys through this method, so this table loads when
    /// skills are first read.
    /// </summary>
    static public WeaponLevelTemplate Tem(params object[] keys)
    {
        Serialize();
        string strKey = keys[0].ToString();
        if (keys.Length > 1)
        {
            for (int i = 1; i < keys.Length; i++)
            {
                strKey += ":" + keys[i].ToString();
            }
        }

        WeaponLevelTemplate wea;
        if (msData.TryGetValue(strKey.ToString(), out wea))
            return wea;

        return null;
    }
    protected static Dictionary<string, WeaponLevelTemplate> msData = new Dictionary<string, WeaponLevelTemplate>();
    protected static string sCSV = "";
    protected static bool sInitialized = false;
}
public partial class WeaponPropertyTemplate
{
    //key:icon:color:description
    static public void SetSerializeCsv(string csv)
    {
        sCSV = csv;
        sInitialized = false;
    }

    /// <summary>
    /// Rows need four fields: key, icon, color and description.
    /// </summary>
    static protected void Serialize() //根据字符格式解析
    {
        if (sInitialized) return;
        sInitialized = true;

        ConfigManager.Initialize();
        msData.Clear();

        string[] linereader = sCSV.Split(new string[] { "%-%\n" }, StringSplitOptions.None); //读取每一行

        for (int i = 0; i < linereader.Length; ++i) //对每一行进行处理
        {
            string[] infoReader = linereader[i].Split(new string[] { "%^%" }, StringSplitOptions.None); //读取每一行中的信息
            WeaponPropertyTemplate wea = new WeaponPropertyTemplate();

            wea.key = infoReader[0];
            wea.icon = infoReader[1];
            // The color field needs at least four comma-separated numbers, read with the invariant
            // culture as red, green, blue and alpha; "1,0.5,0,1" gives opaque orange. Unlike the
            // TryParse fields, a missing or unreadable component makes float.Parse throw and ends
            // the whole parse.
            var colorArr = infoReader[2].Split(',');
            wea.color = new Color(
                float.Parse(colorArr[0], CultureInfo.InvariantCulture),
                float.Parse(colorArr[1], CultureInfo.InvariantCulture),
                float.Parse(colorArr[2], CultureInfo.InvariantCulture),
                float.Parse(colorArr[3], CultureInfo.InvariantCulture)
                );
            var descriptionStrs = infoReader[3].Split(',');
            for (int j = 0; j < descriptionStrs.Length; j++)
            {
                if (descriptionStrs[j] == "") continue;
                wea.descriptionList.Add(StringTemplate.Tem(descriptionStrs[j]));
            }
            // description is the first resolved entry, or null when the field lists no keys.
            if (wea.descriptionList.Count > 0) wea.description = wea.descriptionList[0];
            msData.Add(wea.key, wea);
        }
    }

    static public List<WeaponPropertyTemplate> Lis(params object[] keys)
    {
        Serialize();
        string strKey = "";
        foreach (object key in keys)
        {
            strKey += key.ToString() + ":";
        }
        List<WeaponPropertyTemplate> list = new List<WeaponPropertyTemplate>();
        foreach (KeyValuePair<string, WeaponPropertyTemplate> kvp in msData)
        {
            if ((kvp.Key.ToString() + ":").StartsWith(strKey))
            {
                list.Add(kvp.Value);
            }
        }

        return list;
    }

    static public Dictionary<string, WeaponPropertyTemplate> Dic()
    {
        Serialize();
        return msData;
    }

    static public WeaponPropertyTemplate Tem(params object[] keys)
    {
        Serialize();
        string strKey = keys[0].ToString();
        if (keys.Length > 1)
        {
            for (int i = 1; i < keys.Length; i++)
            {
                strKey += ":" + keys[i].ToString();
            }
        }

        WeaponPropertyTemplate wea;
        if (msData.TryGetValue(strKey.ToString(), out wea))
            return wea;

        return null;
    }
    protected static Dictionary<string, WeaponPropertyTemplate> msData = new Dictionary<string, WeaponPropertyTemplate>();
    protected static string sCSV = "";
    protected static bool sInitialized = false;
}
#endregion
