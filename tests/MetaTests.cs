/*
 * Each test boots the game through TestGame.Boot and drives it through GameManager's static API,
 * the shop manager singletons and LevelManager. It then checks the results in PlayerPrefs, in the
 * recorded analytics and in the popup layer. Fresh and Dispose surround every test, so cached
 * singletons and ad flags do not carry over to the next one. Analytics checks record
 * app.analytics.Count before acting and read only the later events through Since, so events from
 * boot or earlier steps are not counted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The meta game as GameManager.Init joins it: wallet, ads, analytics, sign-in, settings and
/// texts, shop, upgrades, recommendations, attributes, levels and the weapons a run plays with
/// (talents are in ConfigTests). Each test starts from a fresh
/// install: cleared saves, a level manager and shop managers rebuilt from them; and leaves none of
/// its cached state or ad outcomes to the next.
/// </summary>
public class MetaTests : IDisposable
{
    /// <summary>
    /// Caches are dropped only after the first frame. The next access to LevelManager.instance or a
    /// shop Instance then builds from the saves as they stand once boot and the remote parameters
    /// have settled.
    /// </summary>
    static GameApplication Fresh()
    {
        var app = TestGame.Boot();
        // The remote parameters arrive on the first frame.
        TestGame.Frames(1);
        ForgetCaches();
        return app;
    }

    // The level manager and the shop managers keep the level index, the selection and the items'
    // ownership and level in cached instances; the next access rebuilds them from the saves.
    static void ForgetCaches()
    {
        LevelManager.sInstance = null;
        foreach (var type in new[] { typeof(ShopManagerPrimaryWeapon), typeof(ShopManagerSecondaryWeapon), typeof(ShopManagerSkill) })
        {
            // sInstance is a non-public static field on each manager's base type, so it is cleared
            // with a null target. If the field were renamed, GetField would return null and
            // SetValue would throw a NullReferenceException.
            type.BaseType.GetField("sInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }
    }

    /// <summary>
    /// xUnit calls Dispose after each test. Clearing the three ad flags means a later test starts
    /// with no ad available and no reward granted unless it sets them itself.
    /// </summary>
    public void Dispose()
    {
        ForgetCaches();
        var app = GameApplication.Instance;
        app.interstitialAvailable = app.incentivizedAvailable = app.incentivizedRewarded = false;
    }

    /// <summary>
    /// Writing the save alone would not be enough, because a cached LevelManager keeps its old
    /// index. Dropping it makes the next access read the new value.
    /// </summary>
    static void SetLevelIndex(int index)
    {
        PlayerPrefs.SetInt("levelIndex", index);
        LevelManager.sInstance = null;
    }

    /// <summary>
    /// The tag and the day number are joined with no separator. For example, group "B", tag
    /// inter_end and day 19500 give "B_inter_end19500".
    /// </summary>
    static string DayKey(GameManager.eAdsTag tag, int day)
    {
        return ABTestManager.abtValue + "_" + tag + day;
    }

    /// <summary>
    /// Counts matching names over every event since boot, so callers compare counts taken before
    /// and after an action.
    /// </summary>
    static int Count(GameApplication app, string eventName)
    {
        return app.analyticsEvents.Count(e => e == eventName);
    }

    /// <summary>
    /// Each analytics entry pairs an event name (Key) with its parameter dictionary (Value).
    /// Skip(from) drops the entries that existed when the caller took the count.
    /// </summary>
    static List<Dictionary<string, object>> Since(GameApplication app, int from, string eventName)
    {
        return app.analytics.Skip(from).Where(e => e.Key == eventName).Select(e => e.Value).ToList();
    }

    /// <summary>
    /// The true argument includes inactive Text components, so a tip is found even if it has
    /// already been hidden. The match is on the exact string.
    /// </summary>
    static bool TipShown(string text)
    {
        return GameManager.popupLayer.GetComponentsInChildren<Text>(true).Any(t => t.text == text);
    }

    // Wallet
    [Fact]
    public void WalletStartsAtTheConstantsAndKeepsNotifiesAndTracksChanges()
    {
        var app = Fresh();
        Assert.Equal(GameManager.config.constant.initialCoin, GameManager.coin);
        Assert.Equal(GameManager.config.constant.initialGem, GameManager.gem);

        // -1 is never a coin balance here, so a value that stays -1 shows that the event never
        // fired.
        int notified = -1;
        Action<int> onCoin = value => notified = value;
        GameManager.onCoinChanged += onCoin;
        int from = app.analytics.Count;
        // The event is static, so the handler is removed in finally; otherwise it would outlive
        // this test if AddCoin threw.
        try
        {
            GameManager.AddCoin(250, "test");
        }
        finally
        {
            GameManager.onCoinChanged -= onCoin;
        }
        GameManager.ReduceGem(30, "test");

        int coin = GameManager.config.constant.initialCoin + 250;
        Assert.Equal(coin, GameManager.coin);
        Assert.Equal(coin, notified);
        Assert.Equal(coin, PlayerPrefs.GetInt("coin"));
        Assert.Equal(GameManager.config.constant.initialGem - 30, GameManager.gem);
        // coin_left reports the balance after the gain, not the amount added.
        Assert.Equal(coin, Since(app, from, "gt_get_coins").Single()["coin_left"]);
        // Gem spending is tracked under the coin cost event, marked with coin_type "diamond".
        Assert.Equal("diamond", Since(app, from, "gt_cost_coins").Single()["coin_type"]);
    }

    // Interstitial ads
    [Fact]
    public void InterstitialShowsOnlyWhenAvailableUnderQuotaPastCooldownAndAtTheOpenLevel()
    {
        var app = Fresh();
        var tag = GameManager.eAdsTag.inter_end;
        string today = DayKey(tag, GameManager.nowDays);
        // The saved value counts the ads left today: 2 here, reduced by one per ad shown.
        PlayerPrefs.SetInt(today, 2);
        app.interstitialAvailable = true;
        // One frame of 61 seconds moves time past the interstitial cooldown.
        TestGame.Frames(1, 61f);
        int callbacks = 0;
        // The callback runs on every call, shown or not. The eight calls below end at callbacks ==
        // 8, while the quota only drops on the two ads actually shown.
        Action play = () => GameManager.PlayInterstitialAd(tag, () => callbacks++);

        play(); // level 1 is below the open level 5
        Assert.Equal(2, PlayerPrefs.GetInt(today));

        // With index 5 the level passes the open-level check, so the first ad shows and the quota
        // drops from 2 to 1.
        SetLevelIndex(5);
        play();
        Assert.Equal(1, PlayerPrefs.GetInt(today));

        play(); // the cooldown restarted when the ad closed
        Assert.Equal(1, PlayerPrefs.GetInt(today));

        // Time passes the cooldown here, so this attempt fails only because no interstitial is
        // available.
        TestGame.Frames(1, 61f);
        app.interstitialAvailable = false;
        play();
        Assert.Equal(1, PlayerPrefs.GetInt(today));

        app.interstitialAvailable = true;
        play();
        TestGame.Frames(1, 61f);
        // The quota is at 0, so this call shows nothing even though the cooldown has passed.
        play(); // today's quota is used up
        Assert.Equal(0, PlayerPrefs.GetInt(today));
        // Re-reading the remote parameters does not refill a quota that is already saved for
        // today.
        GameManager.InitAdsControlInformation(); // as at a restart or when remote parameters arrive
        TestGame.Frames(1, 61f);
        play();
        Assert.Equal(0, PlayerPrefs.GetInt(today));

        // The switch key is built as group + "_" + tag + "_open". Turning it off blocks the ad
        // even with a quota of 1 and the cooldown long past.
        string open = ABTestManager.abtValue + "_" + tag + "_open";
        app.SetRemote(open, false);
        try
        {
            GameManager.InitAdsControlInformation();
            PlayerPrefs.SetInt(today, 1);
            play();
            Assert.Equal(1, PlayerPrefs.GetInt(today));
        }
        finally
        {
            // The switch is turned back on and re-read so later tests see ads enabled.
            app.SetRemote(open, true);
            GameManager.InitAdsControlInformation();
        }
        Assert.Equal(8, callbacks);
    }

    // Rewarded ads
    [Fact]
    public void RewardedAdsReportTheOutcomeWithTipsAndTracking()
    {
        var app = Fresh();
        var tag = GameManager.eAdsTag.reward_coin_getfree;
        var outcomes = new List<bool>();
        int from = app.analytics.Count;

        // With no ad available the call still reports false to the caller and shows tip @1004.
        app.incentivizedAvailable = false;
        Assert.False(GameManager.CanPlayRewardsVideoAds(tag));
        GameManager.PlayRewardsVideoAds(tag, outcomes.Add);
        Assert.True(TipShown(GameManager.GetText("@1004")));

        app.incentivizedAvailable = true;
        // The ad plays but grants no reward: the outcome is false, tip @1005 shows, and the result
        // is tracked as "interrupt".
        app.incentivizedRewarded = false;
        GameManager.PlayRewardsVideoAds(tag, outcomes.Add);
        Assert.True(TipShown(GameManager.GetText("@1005")));

        app.incentivizedRewarded = true;
        GameManager.PlayRewardsVideoAds(tag, outcomes.Add);

        Assert.Equal(new[] { false, false, true }, outcomes);
        // Only the rewarded view raises playRewardsVideoTimes; the failed and interrupted attempts
        // leave it at 1.
        Assert.Equal(1, PlayerPrefs.GetInt("playRewardsVideoTimes"));
        Assert.Equal(new[] { "failed", "interrupt", "success" }, Since(app, from, "gt_ad_show_end").Select(p => p["result"]));
        // Every press is tracked as a button click, whatever its outcome.
        Assert.Equal(3, Since(app, from, "gt_ad_button_click").Count);
        app.ClickAd();
        // The click is credited to the tag of the ad last played.
        Assert.Equal(tag.ToString(), Assert.Single(Since(app, from, "gt_ad_click"))["ad_position"]);
    }

    // Banner and ad clicks
    [Fact]
    public void BannerAndAdClicksFollowTheirLimitsAndRemoteValues()
    {
        var app = Fresh();
        string today = DayKey(GameManager.eAdsTag.banner_game, GameManager.nowDays);
        // A quota of one banner allows exactly one ShowBanner. The second call leaves bannerShown
        // false.
        PlayerPrefs.SetInt(today, 1);
        GameManager.ShowBanner();
        Assert.True(app.bannerShown);
        GameManager.ShowBanner(); // today's banners are used up
        Assert.False(app.bannerShown);

        app.SetRemote("adClickInterval", 2.0f);
        app.SetRemote("gameResultRewardMultiple", 5);
        try
        {
            Assert.Equal(5, GameManager.gameResultRewardMultiple);
            // Resetting starts the wait of adClickInterval, here 2 seconds. After 1.5 seconds
            // clicks are still blocked; after 2.5 seconds they are allowed.
            GameManager.ResetAdValidTime();
            Assert.False(GameManager.canClickAd);
            TestGame.Frames(1, 1.5f);
            Assert.False(GameManager.canClickAd);
            TestGame.Frames(1, 1.0f);
            Assert.True(GameManager.canClickAd);
        }
        finally
        {
            // The remote values are put back to 1.0 and 3 so later tests see these numbers.
            app.SetRemote("adClickInterval", 1.0f);
            app.SetRemote("gameResultRewardMultiple", 3);
        }
    }

    // Rule: the daily ad quota is kept under A/B group + tag + day number.
    [Fact]
    public void DailyAdQuotaIsKeptPerGroupTagAndDay()
    {
        var app = Fresh();
        app.incentivizedAvailable = true;
        var tag = GameManager.eAdsTag.reward_gem_getfree;
        // A zero quota saved for yesterday, or for another tag today, does not block this tag.
        // Only a key with this group, tag and today's day number counts.
        PlayerPrefs.SetInt(DayKey(tag, GameManager.nowDays - 1), 0);
        PlayerPrefs.SetInt(DayKey(GameManager.eAdsTag.reward_coin_getfree, GameManager.nowDays), 0);
        Assert.True(GameManager.CanPlayRewardsVideoAds(tag));
        // Until this key exists the tag can still play; a saved 0 for today blocks it.
        PlayerPrefs.SetInt(DayKey(tag, GameManager.nowDays), 0);
        Assert.False(GameManager.CanPlayRewardsVideoAds(tag));
    }

    // Analytics
    [Fact]
    public void TrackedEventsCarryGroupAppTagAndOneBasedLevel()
    {
        var app = Fresh();
        SetLevelIndex(2);
        // Track adds its fields into the caller's dictionary itself, which is why parameters is
        // read back after the call.
        var parameters = new Dictionary<string, object> { { "k", 1 } };
        GameManager.Track("gt_meta_test", parameters);
        Assert.Equal(ABTestManager.abtValue, parameters["ABT"]);
        Assert.Equal(app.appTag, parameters["AppTag"]);
        // levelIndex 2 is reported as play_lev 3 because tracking numbers levels from one.
        Assert.Equal(3, parameters["play_lev"]);
        Assert.Equal(3, app.analytics.Last().Value["play_lev"]);
        // When a token is passed, the recorded event carries only eventToken and none of the usual
        // fields.
        GameManager.Track("gt_meta_token", null, "token");
        Assert.Equal(new[] { "eventToken" }, app.analytics.Last().Value.Keys);
    }

    // Daily sign-in
    [Fact]
    public void SigninLocksUntilTheNextLocalMidnightAcrossARestart()
    {
        Fresh();
        // Running Init again on a fresh install leaves sign-in available.
        GameManager.Init(); // a restart on a fresh install
        Assert.True(GameManager.canSignin);
        int signins = 0;
        var onSignin = GameManager.onSignin;
        // onSignin is replaced, not added to, so the original handler is saved and put back in
        // finally.
        GameManager.onSignin = () => signins++;
        try
        {
            // Setting the count is what fires onSignin, once.
            GameManager.signinTimes = 1;
        }
        finally
        {
            GameManager.onSignin = onSignin;
        }
        Assert.Equal(1, signins);

        // After a second Init the count comes back from the saves, and sign-in is locked until the
        // next local midnight.
        GameManager.Init(); // restart
        Assert.Equal(1, GameManager.signinTimes);
        Assert.False(GameManager.canSignin);
        long left = GameManager.nextDay00Time - GameManager.nowTime;
        // The clock may advance between the two reads, so up to two seconds of difference are
        // allowed. The value must also be between one second and one day (86400 seconds).
        Assert.InRange(GameManager.signinRemainingTimes, left - 2, left);
        Assert.InRange(GameManager.signinRemainingTimes, 1, 86400);
    }

    // Settings, guides and texts
    [Fact]
    public void SettingsGuidesAndTexts()
    {
        var app = Fresh();
        float notified = 0;
        Action<float> onChanged = value => notified = value;
        GameManager.onSensitivityChanged += onChanged;
        try
        {
            // 3.0 is above the allowed range. The stored value and the notified value are both the
            // clamped 1.0.
            GameManager.sensitivity = 3.0f;
        }
        finally
        {
            GameManager.onSensitivityChanged -= onChanged;
        }
        Assert.Equal(1.0f, notified);
        Assert.Equal(1.0f, GameManager.sensitivity);

        int guides = Count(app, "gt_guide");
        Assert.False(GameManager.guideBuyPrimaryWeaponCompleted);
        // Marking the guide as done records one gt_guide event.
        GameManager.guideBuyPrimaryWeaponCompleted = true;
        Assert.True(GameManager.guideBuyPrimaryWeaponCompleted);
        Assert.Equal(guides + 1, Count(app, "gt_guide"));

        Assert.Equal("HP 5", GameManager.GetText("@6001", 5));
        // The appended " ({1})" takes the second argument. So 0.9 fills the text's own placeholder
        // and 2 becomes " (2)".
        Assert.Equal("Upgrade cost x0.9 (2)", GameManager.GetTextWithAppendText("@6008", " ({1})", 0.9f, 2));
    }

    // Rule: KM shortens thousands and millions to two decimals.
    [Fact]
    public void KMShortensLargeNumbers()
    {
        Assert.Equal("999", 999.KM());
        // Trailing zeros are dropped (1.50K is shown as 1.5K), and 1234567 rounds to two decimals
        // as 1.23M.
        Assert.Equal("1.5K", 1500.KM());
        Assert.Equal("1.23M", 1234567.KM());
        // Negative values are not shortened, even past a thousand.
        Assert.Equal("-5000", (-5000).KM());
    }

    // Shop catalogue
    [Fact]
    public void ShopCatalogueKeepsTheSelectionAndNotifiesThePreview()
    {
        Fresh();
        var primary = ShopManagerPrimaryWeapon.Instance;
        // The catalogue keeps the order of the config list.
        Assert.Equal(GameManager.config.shopPrimaryWeaponList.Select(t => t.key), primary.datas.Select(d => d.key));
        Assert.Equal(GameManager.config.shopSkillWeaponList.Count, ShopManagerSkill.Instance.datas.Count);
        // By default the first primary weapon is selected, while no secondary weapon is selected
        // yet selectedIndex still reads 0.
        Assert.Same(primary.datas[0], primary.selected);
        Assert.Null(ShopManagerSecondaryWeapon.Instance.selected);
        Assert.Equal(0, ShopManagerSecondaryWeapon.Instance.selectedIndex);

        var seen = new List<ShopData>();
        Action<ShopData> onSeen = seen.Add;
        // These events are static on IShopManager and shared by every manager, so one handler
        // catches both kinds of change.
        IShopManager.onSelectedChanged += onSeen;
        IShopManager.onPreviewChanged += onSeen;
        try
        {
            primary.selected = primary.datas[2];
            primary.preview = primary.datas[1];
        }
        finally
        {
            IShopManager.onSelectedChanged -= onSeen;
            IShopManager.onPreviewChanged -= onSeen;
        }
        // The selection is reported before the preview, in the order they were set.
        Assert.Equal(new ShopData[] { primary.datas[2], primary.datas[1] }, seen);
        Assert.Equal(2, primary.selectedIndex);
        // A new manager reads the selection back from the saves.
        Assert.Equal(primary.datas[2].key, new ShopManagerPrimaryWeapon().selected.key);
    }

    // Getting items
    [Fact]
    public void ItemsAreGotFreeByGemsByAdsAndByIapRestore()
    {
        var app = Fresh();
        var datas = ShopManagerPrimaryWeapon.Instance.datas;
        // Three items are picked by how they are got: gems only, several ad views, or in-app
        // purchase. Another item with no price of any kind is owned from the start.
        var gemItem = datas.First(d => d.getGemPrice > 0 && !d.canIap && d.getAdsTimes == 0);
        var adItem = datas.First(d => d.getAdsTimes > 1);
        var iapItem = datas.First(d => d.canIap);
        Assert.True(datas.First(d => d.getGemPrice == 0 && d.getAdsTimes == 0 && !d.canIap).getted);
        Assert.False(gemItem.getted || adItem.getted || iapItem.getted);
        int from = app.analytics.Count;

        gemItem.Get("gem");
        // With getAdsTimes of 3, two views leave the item unowned and the third gets it.
        for (int i = 1; i < adItem.getAdsTimes; i++)
        {
            adItem.WatchAds();
        }
        Assert.False(adItem.getted);
        adItem.WatchAds();
        // A restored purchase is matched to its item by iapId.
        app.RestoreIap(iapItem.iapId, "receipt");

        Assert.True(gemItem.getted && adItem.getted && iapItem.getted);
        // Each entry reads equ_id:method, for example "<key>:ad" for the item got by ads.
        var methods = Since(app, from, "gt_get_equ").Select(p => p["equ_id"] + ":" + p["method"]).ToList();
        Assert.Contains(gemItem.key + ":gem", methods);
        Assert.Contains(adItem.key + ":ad", methods);
        Assert.Contains(iapItem.key + ":iapRestored", methods);
        // A new manager reloads ownership from the saves, so all three purchases were saved.
        var reloaded = new ShopManagerPrimaryWeapon().keyValues;
        Assert.True(reloaded[gemItem.key].getted && reloaded[adItem.key].getted && reloaded[iapItem.key].getted);
    }

    // An item is locked until the level before its unlock level is passed.
    [Fact]
    public void ItemsUnlockAtTheirLevel()
    {
        Fresh();
        var item = ShopManagerPrimaryWeapon.Instance.datas.First(d => d.unlockLevel > 1);
        // For unlockLevel 4, index 2 is the one-based level 3. Completing it moves to level 4 and
        // unlocks the item.
        SetLevelIndex(item.unlockLevel - 2);
        Assert.True(item.isLocked);
        LevelManager.instance.CompleteGame();
        Assert.False(item.isLocked);
    }

    // Upgrades
    [Fact]
    public void UpgradesRaiseTheLevelUpToTheLastAndRecomputeAttributes()
    {
        var app = Fresh();
        var weapon = ShopManagerPrimaryWeapon.Instance.selected;
        var template = ((ShopDataPrimaryWeapon)weapon).template;
        Assert.Equal(1, weapon.level);
        Assert.True(IShopManager.canUpgradePrimaryWeapon);
        int from = app.analytics.Count;

        // The loop runs one more time than there are levels. From level 1 only levelList.Count - 1
        // upgrades succeed, and the calls made at the last level change nothing.
        for (int i = 0; i < template.levelList.Count + 1; i++)
        {
            weapon.Upgrade("coin");
        }

        Assert.True(weapon.isMaxLevel);
        Assert.Equal(template.levelList.Count, weapon.level);
        Assert.False(IShopManager.canUpgradePrimaryWeapon);
        // Each successful upgrade tracks its new level, so the events read 2, 3, … up to the last
        // level.
        Assert.Equal(Enumerable.Range(2, weapon.level - 1), Since(app, from, "gt_equ_growup").Select(p => (int)p["equ_lev"]));
        // attributeSetValues is a comma list whose first value is attack. level - 1 turns the
        // one-based level into a list index.
        float atk = float.Parse(template.levelList[weapon.level - 1].attributeSetValues.Split(',')[0]);
        Assert.Equal(atk, weapon.attributeSet[AttributeType.atk].value);
        // A new manager reads the upgraded level back from the saves.
        Assert.Equal(weapon.level, new ShopManagerPrimaryWeapon().keyValues[weapon.key].level);
    }

    // Rule: the upgrade discount applies except on a break level, which costs full price in gems.
    [Fact]
    public void BreakLevelCostsFullPriceInGems()
    {
        Fresh();
        var weapon = ShopManagerPrimaryWeapon.Instance.selected;
        Assert.NotEqual(weapon.currentLevelTemplate.level, weapon.currentLevelTemplate.breakLevel);
        float discount = weapon.attributeSet[AttributeType.upgrade_discount].value;
        Assert.True(discount < 1);
        // The discounted cost is rounded to a whole number: a cost of 100 with a discount of 0.9
        // gives 90.
        Assert.Equal(Mathf.RoundToInt(weapon.currentLevelTemplate.upgradeCost * discount), weapon.upgradeCost);

        while (weapon.currentLevelTemplate.level != weapon.currentLevelTemplate.breakLevel)
        {
            weapon.Upgrade("coin");
        }
        // At the break level the discount is dropped and the full template cost applies.
        Assert.Equal(weapon.currentLevelTemplate.upgradeCost, weapon.upgradeCost);
        // The amount removed is gem - cost + 1, which leaves exactly cost - 1 gems.
        GameManager.ReduceGem(GameManager.gem - weapon.upgradeCost + 1, "test");
        // Coins would cover the cost, so the upgrade is refused only for lack of gems.
        Assert.True(GameManager.coin >= weapon.upgradeCost);
        Assert.False(IShopManager.canUpgradePrimaryWeapon);
    }

    // Recommendations
    [Fact]
    public void RecommendationsOfferNewWeaponsOnceALevelLowestScoreFirst()
    {
        Fresh();
        var level = LevelManager.instance.level;
        // The first level's template names the primary weapon it recommends, and it is looked up
        // by key in the shop.
        var first = ShopManagerPrimaryWeapon.Instance.keyValues[level.template.resultRecommendedPrimaryWeapon.key];
        Assert.Same(first, IShopManager.GetNewWeapon(level, false));
        Assert.Null(IShopManager.GetNewWeapon(level, true));
        // For the next level the call returns the weapon that level recommends.
        var locked = IShopManager.GetNewWeapon(level.next, true);
        Assert.Same(level.next.template.resultRecommendedPrimaryWeapon, ((ShopDataPrimaryWeapon)locked).template);
        Assert.Same(ShopManagerPrimaryWeapon.Instance.datas[1], IShopManager.purchasablePrimaryWeapon);
        Assert.Same(ShopManagerSecondaryWeapon.Instance.datas[0], IShopManager.purchasableSecondaryWeapon);
        Assert.Same(ShopManagerSkill.Instance.datas[0], IShopManager.purchasableSkillWeapon);
        Assert.Same(ShopManagerPrimaryWeapon.Instance.datas[1], ShopManagerPrimaryWeapon.Instance.lastCanGemBuy);

        // Only one recommendation is given per level. A second call returns null until
        // hasShowWeaponRecommend is cleared, and then a different primary weapon is offered.
        var recommended = IShopManager.GetWeaponRecommend();
        Assert.Equal(ShopData.Type.PrimaryWeapon, recommended.type);
        Assert.Equal(1, recommended.recommendTimes);
        Assert.Null(IShopManager.GetWeaponRecommend());
        LevelManager.instance.hasShowWeaponRecommend = false;
        var next = IShopManager.GetWeaponRecommend();
        Assert.NotSame(recommended, next);
        Assert.Equal(ShopData.Type.PrimaryWeapon, next.type);

        // Once the weapon is owned it is no longer offered as new.
        first.Get("gem");
        Assert.Null(IShopManager.GetNewWeapon(level, false));
        // With no gems left, nothing is reported as purchasable with gems.
        GameManager.ReduceGem(GameManager.gem, "test");
        Assert.Null(IShopManager.purchasableSecondaryWeapon);
        Assert.Null(ShopManagerPrimaryWeapon.Instance.lastCanGemBuy);
    }

    // Rule: units apply in priority order, each by its own algorithm.
    [Fact]
    public void SlotAppliesUnitsInPriorityOrder()
    {
        var slot = new AttributeUnitTemplate { type = AttributeType.atk, tag = "weapon", algorithm = AlgorithmType.plus };
        var plus = new AttributeUnitTemplate { type = AttributeType.atk, tag = "weapon", algorithm = AlgorithmType.plus, priority = 1 };
        var times = new AttributeUnitTemplate { type = AttributeType.atk, tag = "weapon", algorithm = AlgorithmType.multiply, priority = 2 };

        // The base unit (priority 0) gives 10, and units apply in rising priority whatever their
        // Add order. So plus 5 (priority 1) comes before times 2 (priority 2): (10 + 5) × 2 = 30.
        var plusFirst = new AttributeSlot(new AttributeUnit(slot, 10));
        plusFirst.Add(new AttributeUnit(times, 2));
        plusFirst.Add(new AttributeUnit(plus, 5));
        Assert.Equal(30, plusFirst.value);

        // The template object is shared, so raising plus to priority 3 moves it after times: 10 ×
        // 2 + 5 = 25.
        plus.priority = 3;
        var timesFirst = new AttributeSlot(new AttributeUnit(slot, 10));
        timesFirst.Add(new AttributeUnit(plus, 5));
        timesFirst.Add(new AttributeUnit(times, 2));
        Assert.Equal(25, timesFirst.value);
    }

    // Rule: a slot takes units of its type whose tag is one of its tags.
    [Fact]
    public void SlotTakesOnlyUnitsOfItsTypeAndTags()
    {
        // The slot's tag field is a comma list. Only the hp unit tagged talent joins, giving 100 +
        // 20 = 120. The hp unit tagged weapon and the atk unit tagged talent are ignored.
        var slot = new AttributeSlot(new AttributeUnit(new AttributeUnitTemplate { type = AttributeType.hp, tag = "player,talent" }, 100));
        slot.Add(new AttributeUnit(new AttributeUnitTemplate { type = AttributeType.hp, tag = "talent", algorithm = AlgorithmType.plus }, 20));
        slot.Add(new AttributeUnit(new AttributeUnitTemplate { type = AttributeType.hp, tag = "weapon", algorithm = AlgorithmType.plus }, 1000));
        slot.Add(new AttributeUnit(new AttributeUnitTemplate { type = AttributeType.atk, tag = "talent", algorithm = AlgorithmType.plus }, 1000));
        Assert.Equal(120, slot.value);
    }

    // Attributes
    [Fact]
    public void GlobalUnitsReachSetsRegisteredBeforeAndAfter()
    {
        Fresh();
        var slots = new List<AttributeUnitTemplate> { AttributeUnitTemplate.Tem("weapon:atk") };
        var bonus = new AttributeUnit(AttributeUnitTemplate.Tem("talent:atk"), 3);
        var before = new AttributeSet();
        before.InitSlots(slots, "10");
        var after = new AttributeSet();
        // The bonus is registered after before has its slots and before after gets them, so both a
        // set that already exists and a later one must pick it up.
        AttributeNotifier.instance.AddAttributeUnit(bonus);
        try
        {
            after.InitSlots(slots, "1500");
            Assert.Equal(13, before[AttributeType.atk].value);
            Assert.Equal("Attack 13", before[AttributeType.atk].description);
            // details shows the base value plus each bonus in bold green.
            Assert.Equal("Attack 13 (10+<b><color=#00AF00FF>3</color></b>)", before[AttributeType.atk].details);
            // The value is 1500 + 3 = 1503, which KM shortens to 1.5K.
            Assert.Equal("Attack 1.5K", after[AttributeType.atk].descriptionKM);
        }
        finally
        {
            // Removing the unit and releasing both sets in finally keeps the global bonus from
            // reaching later tests.
            AttributeNotifier.instance.RemoveAttributeUnit(bonus);
            before.Release();
            after.Release();
        }
        Assert.Equal(10, before[AttributeType.atk].value);
        // A set only has slots for the types it was given, so an hp lookup returns null.
        Assert.Null(before[AttributeType.hp]);
    }

    // Levels
    [Fact]
    public void LevelsAdvanceAndStepBackWithTheirOwnCounters()
    {
        Fresh();
        var levels = GameManager.config.levelList;
        var manager = LevelManager.instance;
        Assert.Same(levels[0], manager.level.template);
        // Stepping back from the first level keeps the index at 0.
        manager.JumpToPreLevel();
        Assert.Equal(0, manager.levelIndex);

        manager.CompleteGame();
        // These counters are saved for the level and come back after a restart.
        manager.currentLevelfailedTimes = 2;
        manager.hasShowUnlockWeapon = true;
        LevelManager.sInstance = null; // restart
        manager = LevelManager.instance;
        Assert.Equal(1, manager.levelIndex);
        Assert.Same(levels[1], manager.level.template);
        Assert.Equal(2, manager.currentLevelfailedTimes);
        Assert.True(manager.hasShowUnlockWeapon);

        // Moving to a new level starts its counters fresh.
        manager.CompleteGame();
        Assert.Equal(0, manager.currentLevelfailedTimes);
        Assert.False(manager.hasShowUnlockWeapon);
        // Stepping back brings back the earlier level's saved failure count of 2, so counters are
        // kept per level.
        manager.JumpToPreLevel();
        Assert.Equal(2, manager.currentLevelfailedTimes);
    }

    // Rule: past the normal levels, the index cycles through the loop levels.
    [Fact]
    public void LoopLevelsFollowTheNormalOnesAndCycle()
    {
        Fresh();
        var normal = GameManager.config.levelList;
        var loop = GameManager.config.loopLevelList;
        SetLevelIndex(normal.Count - 1);
        LevelManager.instance.CompleteGame();
        Assert.Same(loop[0], LevelManager.instance.level.template);
        // Past the normal levels the index wraps over the loop list. With 20 normal and 5 loop
        // levels, index 26 is 6 steps into the loop, and 6 mod 5 = 1, so it picks loop[1].
        SetLevelIndex(normal.Count + loop.Count + 1);
        Assert.Same(loop[1], LevelManager.instance.level.template);
    }

    // Playing weapons
    [Fact]
    public void PlayingWeaponsComeFromTheSelectionAndTrialsPlayAtMax()
    {
        var app = Fresh();
        var primary = ShopManagerPrimaryWeapon.Instance.selected;
        ShopManagerSecondaryWeapon.Instance.selected = ShopManagerSecondaryWeapon.Instance.datas[0];
        // Refreshing the playing weapons clears the trial flag, so the weapon plays at its own
        // level 1.
        primary.isTrial = true;
        GameManager.RefreshPlayingWeapons();
        Assert.Same(primary, GameManager.playingPrimaryWeapon);
        Assert.Same(ShopManagerSecondaryWeapon.Instance.datas[0], GameManager.playingSecondaryWeapon);
        Assert.Null(GameManager.playingSkillWeapon);
        Assert.False(primary.isTrial);
        Assert.Equal(1, primary.playingLevel);

        // A trial weapon plays at its maximum level, with its maximum attribute set.
        primary.isTrial = true;
        Assert.Equal(primary.maxLevel, primary.playingLevel);
        Assert.Same(primary.maxAttributeSet, primary.playingAttributeSet);
        Assert.True(primary.maxAttributeSet[AttributeType.atk].value > primary.attributeSet[AttributeType.atk].value);

        int from = app.analytics.Count;
        LevelManager.instance.currentLevelfailedTimes = 2;
        GameManager.TrackStartPlay();
        // The duration of 12.6 is tracked rounded as 13, and progress 0.734 is tracked as a
        // percentage, 73.
        GameManager.TrackEndPlay_Incomplete(12.6f, 3, 0.734f, 1, 0);
        var start = Since(app, from, "gt_start_play").Single();
        Assert.Equal(LevelManager.instance.level.template.levelType.ToString(), start["play_type"]);
        Assert.Equal(primary.key, start["equ1_id"]);
        Assert.Equal(ShopManagerSecondaryWeapon.Instance.datas[0].key, start["equ2_id"]);
        Assert.Null(start["equ3_id"]);
        // The trial weapon reports its maximum level, not the level it is owned at.
        Assert.Equal(primary.maxLevel, start["followeweaponlevel"]);
        var end = Since(app, from, "gt_end_play").Single();
        Assert.Equal("incomplete", end["result"]);
        Assert.Equal(13, end["duration"]);
        Assert.Equal(73, end["levelprogress"]);
        Assert.Equal(true, end["equ1_trial"]);
        Assert.Equal(2, end["failTimes"]);
    }
}
