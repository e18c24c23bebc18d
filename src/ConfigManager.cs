using System;
using UnityEngine;

/// <summary>
/// Feeds every config table its text, once. Each table's text is the TextAsset
/// "Config/&lt;Table&gt;", where Table is the class name without "Template" (e.g. Config/Monster for
/// MonsterTemplate). Every template's Serialize calls Initialize first, so the first lookup of any
/// table sets all of them before any parsing resolves references. That first table has its loaded
/// flag cleared by its own SetSerializeCsv, so its next lookup parses it once more (new row
/// objects); no table references MainTemplate, the one GameManager.Init touches first.
/// </summary>
public static class ConfigManager
{
    private static bool sInitialized = false;

    public static void Initialize()
    {
        if (sInitialized)
        {
            return;
        }
        sInitialized = true;

        Load("AttributeUnit", AttributeUnitTemplate.SetSerializeCsv);
        Load("Constant", ConstantTemplate.SetSerializeCsv);
        Load("Level", LevelTemplate.SetSerializeCsv);
        Load("Main", MainTemplate.SetSerializeCsv);
        Load("Message", MessageTemplate.SetSerializeCsv);
        Load("Monster", MonsterTemplate.SetSerializeCsv);
        Load("Obstacle", ObstacleTemplate.SetSerializeCsv);
        Load("PrimaryWeapon", PrimaryWeaponTemplate.SetSerializeCsv);
        Load("Quality", QualityTemplate.SetSerializeCsv);
        Load("SceneReward", SceneRewardTemplate.SetSerializeCsv);
        Load("SecondaryWeapon", SecondaryWeaponTemplate.SetSerializeCsv);
        Load("Signin", SigninTemplate.SetSerializeCsv);
        Load("Skill", SkillTemplate.SetSerializeCsv);
        Load("Sound", SoundTemplate.SetSerializeCsv);
        Load("String", StringTemplate.SetSerializeCsv);
        Load("TalentLevel", TalentLevelTemplate.SetSerializeCsv);
        Load("TalentLotteryTimes", TalentLotteryTimesTemplate.SetSerializeCsv);
        Load("Talent", TalentTemplate.SetSerializeCsv);
        Load("Vibration", VibrationTemplate.SetSerializeCsv);
        Load("WeaponLevel", WeaponLevelTemplate.SetSerializeCsv);
        Load("WeaponProperty", WeaponPropertyTemplate.SetSerializeCsv);
    }

    private static void Load(string table, Action<string> setSerializeCsv)
    {
        setSerializeCsv(Resources.Load<TextAsset>("Config/" + table).text);
    }
}
