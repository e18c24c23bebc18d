/*
 * Checks that TestGame.Boot fills every config table from the shipped Config text. It also checks
 * that keys, lists and cross-table references resolve to the same cached template objects. The
 * cell parser must cope with empty list items, unknown keys, unknown enum names, bad numbers and a
 * comma-decimal culture. Tests that feed a table their own text go through WithTable, which puts
 * the shipped text back so the other tests still see the shipped rows. The talent test saves
 * talent levels in PlayerPrefs, reruns TalentManager.Init and compares attribute values before and
 * after.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Config tables, the parse rules the rest of the game rests on, and talents.
/// </summary>
public class ConfigTests
{
    [Fact]
    public void ConfigManagerFeedsEveryTableAndReferencesResolve()
    {
        TestGame.Boot();

        int[] counts =
        {
            AttributeUnitTemplate.Dic().Count, ConstantTemplate.Dic().Count, LevelTemplate.Dic().Count,
            MainTemplate.Dic().Count, MessageTemplate.Dic().Count, MonsterTemplate.Dic().Count,
            ObstacleTemplate.Dic().Count, PrimaryWeaponTemplate.Dic().Count, QualityTemplate.Dic().Count,
            SceneRewardTemplate.Dic().Count, SecondaryWeaponTemplate.Dic().Count, SigninTemplate.Dic().Count,
            SkillTemplate.Dic().Count, SoundTemplate.Dic().Count, StringTemplate.Dic().Count,
            TalentLevelTemplate.Dic().Count, TalentLotteryTimesTemplate.Dic().Count, TalentTemplate.Dic().Count,
            VibrationTemplate.Dic().Count, WeaponLevelTemplate.Dic().Count, WeaponPropertyTemplate.Dic().Count,
        };
        // Every table is expected to hold at least one row after boot; an empty table means its
        // text was not fed.
        Assert.All(counts, count => Assert.True(count > 0));

        var config = GameManager.config;
        Assert.Equal(500, config.constant.initialCoin);
        Assert.Equal(new[] { "1", "2", "3" }, config.levelList.Select(l => l.key));
        Assert.Same(LevelTemplate.Tem("101"), config.loopLevelList[0]);
        // Slot 3 of the common attribute list is the gold factor; the culture test relies on that
        // order when it fills four slots.
        Assert.Equal(AttributeType.game_gold_factor, config.commonAttributeSetList[3].type);

        var rifle = PrimaryWeaponTemplate.Tem("1001");
        Assert.Same(rifle, config.shopPrimaryWeaponList[0]);
        Assert.Equal(PrimaryWeaponType.rifle, rifle.type);
        Assert.Equal("Rifle", rifle.name.text);
        Assert.Same(AttributeUnitTemplate.Tem("weapon:atk"), rifle.attributeSet);
        Assert.Same(WeaponLevelTemplate.Tem("1001:2"), rifle.levelList[1]);
        Assert.Equal(3, rifle.levelList[2].level);
        Assert.Same(QualityTemplate.Tem("1"), rifle.quality);
        Assert.Equal(new Color(1f, 0.5f, 0f, 1f), rifle.weaponProperty.color);
        Assert.Equal("Your paint is dry! Come back and play.", MessageTemplate.Tem("notify:nextday").text.text);
        Assert.Equal(MonsterType.umbrella, MonsterTemplate.Tem("1005").type);
    }

    [Fact]
    public void ListCellsSkipEmptyItemsAndUnknownKeysGiveNull()
    {
        TestGame.Boot();
        Assert.Null(StringTemplate.Tem("@no-such-key"));
        // Level 2 recommends only a primary weapon: its empty cells give empty lists and nulls.
        var level2 = LevelTemplate.Tem("2");
        Assert.Empty(level2.resultRecommendedSecondaryWeaponList);
        Assert.Null(level2.resultRecommendedSecondaryWeapon);

        // Rows are split by a newline and cells by %^%. Row a lists @1004, an empty item and an
        // unknown key. The empty item is dropped, so the list holds 2 entries, the second one
        // null, and text is the first entry. Row b has an empty cell, which gives a null text.
        WithTable(MessageTemplate.SetSerializeCsv, "Message",
            "a%^%@1004,,@no-such-key%-%\nb%^%", () =>
        {
            var a = MessageTemplate.Tem("a");
            Assert.Equal(2, a.textList.Count);
            Assert.Same(StringTemplate.Tem("@1004"), a.text);
            Assert.Null(a.textList[1]);
            Assert.Null(MessageTemplate.Tem("b").text);
        });
    }

    [Fact]
    public void UnknownEnumNamesFallBackToNoneAndBadNumbersToZero()
    {
        TestGame.Boot();
        // In this row, the unknown enum name dragon must read as MonsterType.None and the
        // unparsable number one as 0, while the other cells still parse (hp 10).
        WithTable(MonsterTemplate.SetSerializeCsv, "Monster",
            "x%^%Entities/Monster/x%^%%^%0%^%one%^%False%^%dragon%^%%^%10%^%1%^%1%^%1", () =>
        {
            var x = MonsterTemplate.Tem("x");
            Assert.Equal(MonsterType.None, x.type);
            Assert.Equal(0f, x.scale);
            Assert.Equal(10, x.hp);
        });
        // Once WithTable has put the shipped text back, row 1001 reads as shipped again.
        Assert.Equal(MonsterType.bomber, MonsterTemplate.Tem("1001").type);
    }

    // Rule: '.' is the decimal point of every cell, also on a device whose culture writes ','
    // for it and '.' between thousands.
    [Fact]
    public void DecimalCellsReadTheSameUnderACommaDecimalCulture()
    {
        TestGame.Boot();
        var culture = CultureInfo.CurrentCulture;
        // Under this culture a culture-sensitive parse of "1.5" would skip the '.' as a group
        // separator and give 15, so each assert below would catch such a parse.
        var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        comma.NumberFormat.NumberDecimalSeparator = ",";
        comma.NumberFormat.NumberGroupSeparator = ".";
        CultureInfo.CurrentCulture = comma;
        try
        {
            WithTable(SecondaryWeaponTemplate.SetSerializeCsv, "SecondaryWeapon", Shipped("SecondaryWeapon"),
                () => Assert.Equal(new Vector3(0, 1.5f, -1), SecondaryWeaponTemplate.Tem("2001").followPosition));
            // The Replace turns one cell into 10.5, so that the Skill table has a cell with a
            // decimal part to read.
            WithTable(SkillTemplate.SetSerializeCsv, "Skill", Shipped("Skill").Replace("%^%10%^%15%^%", "%^%10.5%^%15%^%"),
                () => Assert.Equal(10.5f, SkillTemplate.Tem("3001").minSpeed));
            WithTable(WeaponPropertyTemplate.SetSerializeCsv, "WeaponProperty", Shipped("WeaponProperty"),
                () => Assert.Equal(new Color(1f, 0.5f, 0f, 1f), WeaponPropertyTemplate.Tem("1").color));

            var set = new AttributeSet();
            // The four comma-separated values fill the common slots in order, so the fourth, 1.5,
            // lands on game_gold_factor.
            set.InitSlots(GameManager.config.commonAttributeSetList, "100,10,5,1.5");
            Assert.Equal(1.5f, set[AttributeType.game_gold_factor].value);
            set.Release();
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    /// <summary>
    /// Reads the shipped Config text through Resources, which caches one TextAsset per path, so
    /// every call gives the same text.
    /// </summary>
    static string Shipped(string table)
    {
        return Resources.Load<TextAsset>("Config/" + table).text;
    }

    [Fact]
    public void LisMatchesWholeKeyPartsAndTemJoinsParts()
    {
        TestGame.Boot();
        // Lis("1001") matches keys whose colon-separated first part is 1001. The partial word tal
        // matches nothing, while talent matches 4 rows.
        Assert.Equal(new[] { "1001:1", "1001:2", "1001:3", "1001:4" }, WeaponLevelTemplate.Lis("1001").Select(l => l.key));
        Assert.Equal("1001:2", WeaponLevelTemplate.Lis(1001, 2).Single().key);
        Assert.Equal(4, AttributeUnitTemplate.Lis("talent").Count);
        Assert.Empty(AttributeUnitTemplate.Lis("tal"));
        Assert.Equal(WeaponLevelTemplate.Dic().Count, WeaponLevelTemplate.Lis().Count);

        // Tem with several parts joins them with ':' before the lookup, so Tem(1001, 2) is the row
        // 1001:2. Tem(1001) alone names no row and gives null.
        Assert.Same(WeaponLevelTemplate.Tem("1001:2"), WeaponLevelTemplate.Tem(1001, 2));
        Assert.Same(MessageTemplate.Tem("notify:thirdday"), MessageTemplate.Tem("notify", "thirdday"));
        Assert.Null(WeaponLevelTemplate.Tem(1001));
    }

    [Fact]
    public void SavedTalentLevelsReachCommonAndWeaponAttributes()
    {
        var app = TestGame.Boot();
        var weapon = ShopManagerPrimaryWeapon.Instance.keyValues["1001"];
        // The first Init, with nothing saved, gives the baseline values the asserts compare
        // against.
        TalentManager.instance.Init();
        float commonAtk = GameManager.commonAttributeSet[AttributeType.atk].value;
        float weaponAtk = weapon.attributeSet[AttributeType.atk].value;
        float discount = weapon.attributeSet[AttributeType.upgrade_discount].value;

        // Talent 2 at level 3 adds 6 atk; talent 4 at level 2 multiplies the upgrade cost by 0.9.
        PlayerPrefs.SetInt("talent_2", 3);
        PlayerPrefs.SetInt("talent_4", 2);
        TalentManager.instance.Init();
        Assert.Equal(commonAtk + 6, GameManager.commonAttributeSet[AttributeType.atk].value);
        Assert.Equal(weaponAtk + 6, weapon.attributeSet[AttributeType.atk].value);
        // The discount is compared as a double to 4 decimal places, since 0.9 times a float is not
        // exact.
        Assert.Equal(discount * 0.9, weapon.attributeSet[AttributeType.upgrade_discount].value, 4);

        var talent = TalentManager.instance.talents.Single(t => t.template.key == "2");
        Assert.Equal(3, talent.level);
        // Tracking a talent upgrade is expected to append gt_talent as the newest analytics event.
        GameManager.TrackUpgradeTalent("lottery", talent);
        Assert.Equal("gt_talent", app.analyticsEvents.Last());

        // Init with the saves cleared takes the bonuses back.
        PlayerPrefs.DeleteAll();
        TalentManager.instance.Init();
        Assert.Equal(commonAtk, GameManager.commonAttributeSet[AttributeType.atk].value);
    }

    // Feeds a table test text, then gives it back its shipped text.
    static void WithTable(Action<string> setSerializeCsv, string table, string csv, Action test)
    {
        // The shipped text is fed back in finally, so a failing assert inside test still leaves
        // the table as shipped.
        setSerializeCsv(csv);
        try
        {
            test();
        }
        finally
        {
            setSerializeCsv(Shipped(table));
        }
    }
}
