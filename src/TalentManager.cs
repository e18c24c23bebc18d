using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Singleton holding the player's talents. Init reads each talent's saved level and adds its bonus
/// as a global attribute unit, so it reaches the common attribute set and every weapon's set.
/// </summary>
public class TalentManager
{
    private static TalentManager sInstance;
    public static TalentManager instance
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = new TalentManager();
            }
            return sInstance;
        }
    }

    public List<TalentData> talents { get; private set; } = new List<TalentData>();
    private List<AttributeUnit> mUnits = new List<AttributeUnit>();

    public void Init()
    {
        // Units of an earlier Init are taken back first, so calling it again does not stack them.
        foreach (var unit in mUnits)
        {
            AttributeNotifier.instance.RemoveAttributeUnit(unit);
        }
        mUnits.Clear();
        talents.Clear();

        foreach (var template in TalentTemplate.Lis())
        {
            // The level is kept under "talent_<key>" and clamped to the level list, like ShopData
            // levels. A level's row holds its whole bonus: level 2 of a 10/20/30 talent adds 20.
            int level = Mathf.Clamp(PlayerPrefs.GetInt("talent_" + template.key, 0), 0, template.levelList.Count);
            var talent = new TalentData(template, level);
            talents.Add(talent);
            if (talent.level > 0)
            {
                var unit = new AttributeUnit(template.attributeUnit, template.levelList[talent.level - 1].attributeValue);
                mUnits.Add(unit);
                AttributeNotifier.instance.AddAttributeUnit(unit);
            }
        }
    }
}
