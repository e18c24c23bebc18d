/*
 * Central static hub for global game state. It holds layer constants, local-time helpers, ad
 * gating, persisted coin and gem balances, analytics wrappers, settings, effect and sound
 * spawning, tutorial flags and daily sign-in. Init must run first: it loads the config that
 * currency defaults read, restores sign-in state, builds the attribute set, and builds one
 * ad-control entry per ad tag. Each ad request checks its entry's remote switch and today's
 * remaining count, spends one count, and passes the scene type to native code. It then shows the
 * ad, records show and end events, and always calls the caller's callback. Shared static state,
 * namely the ad table, the last played tag and the interstitial timer, ties these steps together.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 游戏管理器
/// 第一层级
/// 每个子模块应该有比较高的内聚，不同模块之间采用低耦合，即尽量少的消息和变量传递
/// 游戏状态发生变化时应通过通知相关模块更新
/// </summary>
public static class GameManager
{
    /// <summary>
    /// Each mask is one bit shifted by the layer number: Default is 1 &lt;&lt; 0, Monster 256 is 1
    /// &lt;&lt; 8 matching Layer_Monster, Player 512 is 1 &lt;&lt; 9, Bomb 1024 is 1 &lt;&lt; 10,
    /// and 2048 is bit 11.
    /// </summary>
    public const int LayerMask_Default = 1;
    public const int LayerMask_Monster = 256;
    public const int LayerMask_Player = 512;
    public const int LayerMask_Bomb = 1024;
    public const int LayerMask_SplatDecalCheckPoint = 2048;
    public const int Layer_Monster = 8;
    public const int Layer_Player = 9;
    public const int Layer_Bomb = 10;

    public static int nowDays {
        get {
            // The count of whole local days since year 1; it changes at local midnight and drives
            // the per-day ad counters.
            return (int)(DateTime.Now.Ticks / TimeSpan.TicksPerDay);
        }
    }
    public static long nowTime
    {
        get
        {
            // Whole seconds since year 1 in local time, the same unit as nextDay00Time and
            // sNextSigninTime.
            return DateTime.Now.Ticks / TimeSpan.TicksPerSecond;
        }
    }
    public static long nextDay00Time
      {
        get
        {
            // Rounds down to whole local days, adds one and converts to seconds, giving the next
            // local midnight in the same unit as nowTime; for example, at 15:00 the result is 9 ×
            // 3600 = 32400 seconds ahead of nowTime.
            return (DateTime.Now.Ticks / TimeSpan.TicksPerDay + 1) * TimeSpan.TicksPerDay / TimeSpan.TicksPerSecond;
        }
    }
    #region 视频广告
    /// <summary>
    /// Member names feed into PlayerPrefs keys, remote parameter names and analytics values through
    /// ToString, so renaming a member gives it fresh daily counters and remote settings; TrackAd
    /// also treats any name containing "inter" as an interstitial.
    /// </summary>
    public enum eAdsTag
    {
        none = 0,
        banner_game = 1,
        inter_continue = 2,
        inter_end = 3,
        reward_shop_buy_primaryweapon = 4,
        reward_shop_buy_secondaryweapon = 5,
        reward_shop_buy_skillweapon = 6,
        reward_gem_getfree = 7,
        reward_coin_getfree = 8,
        reward_game_continue = 9,
        reward_game_result_getfree = 10,
        reward_game_bonus_result_getfree = 11,
        reward_battery_upgrade = 12,
        reward_use_mecha = 13,
        reward_maxlevel_weapontrial = 14,
        reward_shop_upgrade_primaryweapon = 15,
        reward_shop_upgrade_secondaryweapon = 16,
        reward_shop_upgrade_skillweapon = 17,
        reward_shop_break_primaryweapon = 18,
        reward_shop_break_secondaryweapon = 19,
        reward_shop_break_skillweapon = 20,
        reward_talent_upgrade = 21,
        reward_home_upgrade_primaryweapon = 22,
        reward_home_upgrade_secondaryweapon = 23,
        reward_home_upgrade_skillweapon = 24,
        reward_home_break_primaryweapon = 25,
        reward_home_break_secondaryweapon = 26,
        reward_home_break_skillweapon = 27,
        reward_signin_getfree = 28,
    }
    /// <summary>
    /// Values start at 1 because AdType2Description indexes its array with value minus one, so the
    /// order here must match that array entry for entry.
    /// </summary>
    public enum eTrack_ad_position_type
    {
        lottery = 1,
        revive = 2,
        multipleRewards = 3,
        getPower = 4,
        unlockItem = 5,
        unlockLevel = 6,
        accelerate = 7,
        upgrade = 8,
        skip = 9,
        save = 10,
        task = 11,
        share = 12,
    }
    public static eTrack_ad_position_type AdsTag2AdType(eAdsTag tag)
    {
        // lottery is the fallback, so none, banner_game and any unmatched tag report as lottery.
        eTrack_ad_position_type type = eTrack_ad_position_type.lottery;
        switch (tag)
        {
            case eAdsTag.none:
                break;
            case eAdsTag.banner_game:
                break;
            case eAdsTag.inter_continue:
                // Several tags share one type; for example inter_continue, inter_end and
                // reward_use_mecha all map to unlockLevel, and every shop, home and talent upgrade
                // or break maps to upgrade.
                type = eTrack_ad_position_type.unlockLevel;
                break;
            case eAdsTag.inter_end:
                type = eTrack_ad_position_type.unlockLevel;
                break;
            case eAdsTag.reward_shop_buy_primaryweapon:
                type = eTrack_ad_position_type.unlockItem;
                break;
            case eAdsTag.reward_shop_buy_secondaryweapon:
                type = eTrack_ad_position_type.unlockItem;
                break;
            case eAdsTag.reward_shop_buy_skillweapon:
                type = eTrack_ad_position_type.unlockItem;
                break;
            case eAdsTag.reward_gem_getfree:
                type = eTrack_ad_position_type.getPower;
                break;
            case eAdsTag.reward_coin_getfree:
                type = eTrack_ad_position_type.getPower;
                break;
            case eAdsTag.reward_game_continue:
                type = eTrack_ad_position_type.revive;
                break;
            case eAdsTag.reward_game_result_getfree:
                type = eTrack_ad_position_type.multipleRewards;
                break;
            case eAdsTag.reward_game_bonus_result_getfree:
                type = eTrack_ad_position_type.multipleRewards;
                break;
            case eAdsTag.reward_battery_upgrade:
                type = eTrack_ad_position_type.upgrade;
                break;
            case eAdsTag.reward_use_mecha:
                type = eTrack_ad_position_type.unlockLevel;
                break;
            case eAdsTag.reward_maxlevel_weapontrial:
                type = eTrack_ad_position_type.upgrade;
                break;
            case eAdsTag.reward_shop_upgrade_primaryweapon:
                type = eTrack_ad_position_type.upgrade;
                break;
            case eAdsTag.reward_shop_upgrade_secondaryweapon:
                type = eTrack_ad_position_type.upgrade;
                break;
            case eAdsTag.reward_shop_upgrade_skillweapon:
                type = eTrack_ad_position_type.upgrade;
                break;
            case eAdsTag.reward_shop_break_primaryweapon:
                type = eTrack_ad_position_type.upgrade;
                break;
            case eAdsTag.reward_shop_break_secondaryweapon:
                type = eTrack_ad_position_type.upgrade;
                break;
            case eAdsTag.reward_shop_break_skillweapon:
                type = eTrack_ad_position_type.upgrade;
                break;
            case eAdsTag.reward_talent_upgrade:
                type = eTrack_ad_position_type.upgrade;
                break;
            case eAdsTag.reward_home_upgrade_primaryweapon:
                type = eTrack_ad_position_type.upgrade;
                break;
            case eAdsTag.reward_home_upgrade_secondaryweapon:
                type = eTrack_ad_position_type.upgrade;
                break;
            case eAdsTag.reward_home_upgrade_skillweapon:
                type = eTrack_ad_position_type.upgrade;
                break;
            case eAdsTag.reward_home_break_primaryweapon:
                type = eTrack_ad_position_type.upgrade;
                break;
            case eAdsTag.reward_home_break_secondaryweapon:
                type = eTrack_ad_position_type.upgrade;
                break;
            case eAdsTag.reward_home_break_skillweapon:
                type = eTrack_ad_position_type.upgrade;
                break;
            case eAdsTag.reward_signin_getfree:
                type = eTrack_ad_position_type.multipleRewards;
                break;
            default:
                break;
        }

        return type;
    }
    public static string AdType2Description(eTrack_ad_position_type type)
    {
        // Twelve entries, one per eTrack_ad_position_type value in declared order.
        string[] descriptions = new string[] {"抽奖","复活","多倍奖励","体力获取","解锁物品","解锁关卡",
        "加速","升级物品","跳过","保留进度","每日任务","分享"};
        // lottery (1) reads index 0 and share (12) reads index 11; any value outside 1..12 throws
        // IndexOutOfRangeException.
        return descriptions[(int)(type) - 1];
    }
    /// <summary>
    /// Per-tag ad limits: field values are defaults that remote parameters override, and the day
    /// counter lives in PlayerPrefs rather than in this object.
    /// </summary>
    public class AdsControlInformation
    {
        private string name = "";
        public bool open = true;
        public int maxTimes = 99999;
        public int cdSeconds = 60;
        public int openLevel = 5;
        public int dayRemainTimes
        {
            get
            {
                // A key that has not been written yet returns maxTimes, so each tag starts every
                // new day with its full allowance without any reset step.
                return PlayerPrefs.GetInt(dayKey, maxTimes);
            }
            set
            {
                PlayerPrefs.SetInt(dayKey, value);
                PlayerPrefs.Save();
            }
        }
        private string dayKey
        {
            get
            {
                // The day number is appended to the name, so the key changes at local midnight;
                // for example, a tag read on day 738000 uses a key ending in "738000".
                return name + GameManager.nowDays.ToString();
            }
        }
        public AdsControlInformation(eAdsTag _name)
        {
            // The A/B group value prefixes the tag name, so each group has its own remote settings
            // and its own daily counters.
            name = ABTestManager.abtValue + ("_" + _name.ToString());
            // Each remote lookup falls back to the current field value, so missing remote keys
            // keep the defaults declared above.
            open = GameApplication.Instance.GetRemoteBool((name + "_open"), open);
            maxTimes = GameApplication.Instance.GetRemoteInt(name + "_maxTimes", maxTimes);
            cdSeconds = GameApplication.Instance.GetRemoteInt(name + "_cdSeconds", cdSeconds);
            openLevel = GameApplication.Instance.GetRemoteInt(name + "_openLevel", openLevel);
            // Today's remaining count is not written here, so a rebuild at start-up or after
            // remote parameters arrive keeps what today's ads have used.
        }
    }
    /// <summary>
    /// Filled by InitAdsControlInformation; every ad method indexes it directly, so lookups before
    /// Init throw KeyNotFoundException.
    /// </summary>
    static Dictionary<eAdsTag, AdsControlInformation> AdsCIs = new Dictionary<eAdsTag, AdsControlInformation>();
    public static void InitAdsControlInformation()
    {
        // Clearing first lets the table be rebuilt when remote parameters arrive; Enum.GetValues
        // yields each value once, so Add never meets a duplicate key.
        AdsCIs.Clear();
        foreach (eAdsTag name in Enum.GetValues(typeof(eAdsTag)))
        {
            AdsCIs.Add(name, new AdsControlInformation(name));
        }
    }
    /// <summary>
    /// Remembers the tag of the last ad started, because the native click callback in
    /// OnADWasClicked carries no tag of its own.
    /// </summary>
    static eAdsTag sLastPlayAdsTag = eAdsTag.none;
    static void OnADWasClicked()
    {
        TrackAd(eTrackAdBehavior.gt_ad_click, sLastPlayAdsTag);
    }
    
    /// <summary>
    /// Unscaled time keeps the cooldown running while timeScale is zero; starting at 0 means the
    /// first interstitial needs cdSeconds (60 by default) of play since start-up.
    /// </summary>
    static float sLastInterstitialAdTime = 0.0f;

    public static void ResetInterstitialAdTime() {
        // Called after any completed interstitial or rewarded ad, so a rewarded view also delays
        // the next interstitial.
        sLastInterstitialAdTime = Time.unscaledTime;
    }
    public static void PlayInterstitialAd(eAdsTag adsTag, Action callback)
    {
        var ci = AdsCIs[adsTag];
        // All five gates must pass: SDK ready, remote switch on, uses left today, cooldown elapsed
        // and the player's level index at least openLevel (default 5).
        if (GameApplication.Instance.IsInterstitialAdAvailable() 
            && ci.open && ci.dayRemainTimes > 0 && Time.unscaledTime - sLastInterstitialAdTime > ci.cdSeconds
            &&LevelManager.instance.levelIndex>=ci.openLevel)
        {
            // One daily use is spent before the ad is shown, so it counts even if the ad never
            // calls back.
            ci.dayRemainTimes--;
            sLastPlayAdsTag = adsTag;

            // Sends the numeric position type before showing; for example inter_end maps to
            // unlockLevel and is sent as "6".
            GameApplication.Instance.SetKeyValue2NativeCode("rit_scene_describe",
                ((int)AdsTag2AdType(adsTag)).ToString());
            TrackAd(eTrackAdBehavior.gt_ad_show, adsTag);
            GameApplication.Instance.ShowInterstitialAd(() =>
            {
                // The cooldown restarts from when the ad closes, not from when it was requested.
                ResetInterstitialAdTime();
                TrackAd(eTrackAdBehavior.gt_ad_show_end, adsTag, "success");
                if (callback != null)
                {
                    callback();
                }
            });
        }
        else
        {
            // The callback runs in both branches, so the caller's flow continues whether or not an
            // ad played.
            TrackAd(eTrackAdBehavior.gt_ad_show_end, adsTag, "failed");
            if (callback != null)
            {
                callback();
            }
        }
    }

    
    /// <summary>
    /// Lifetime count of completed rewarded ads, kept in PlayerPrefs and only increased on success.
    /// </summary>
    private static int playRewardsVideoTimes
    {
        get
        {
            return PlayerPrefs.GetInt("playRewardsVideoTimes", 0);
        }
        set
        {
            PlayerPrefs.SetInt("playRewardsVideoTimes", value);
            PlayerPrefs.Save();
        }
    }
    public static bool CanPlayRewardsVideoAds(eAdsTag adsTag)
    {
        var ci = AdsCIs[adsTag];
        // Unlike interstitials, there is no cooldown or level gate here, only availability, the
        // remote switch and today's remaining count.
        return GameApplication.Instance.IsIncentivizedAdAvailable()
            && ci.open && ci.dayRemainTimes > 0;
    }

    public static void PlayRewardsVideoAds(eAdsTag adsTag, Action<bool> callback)
    {
        // The button click is recorded before any check, so refused requests still count as
        // clicks.
        TrackAd(eTrackAdBehavior.gt_ad_button_click, adsTag);

        if (CanPlayRewardsVideoAds(adsTag))
        {
            var ci = AdsCIs[adsTag];
            // The daily use is spent before the ad plays, so an interrupted view also uses one up.
            ci.dayRemainTimes--;
            sLastPlayAdsTag = adsTag;

            GameApplication.Instance.SetKeyValue2NativeCode("rit_scene_describe",
                ((int)AdsTag2AdType(adsTag)).ToString());
            TrackAd(eTrackAdBehavior.gt_ad_show, adsTag);
            GameApplication.Instance.ShowIncentivizedAd(delegate (bool success)
            {
                // success comes from the native rewarded-ad callback; only then is the reward
                // counter raised and the interstitial cooldown restarted, and the caller should
                // grant rewards only on true.
                if (success)
                {
                    ResetInterstitialAdTime();
                    TrackAd(eTrackAdBehavior.gt_ad_show_end, adsTag, "success");
                    playRewardsVideoTimes++;
                }
                else
                {
                    Tips.Show(GetText("@1005"), 500.0f, 32, 2.0f);
                    TrackAd(eTrackAdBehavior.gt_ad_show_end, adsTag, "interrupt");
                    
                }
                if (callback != null)
                {
                    callback(success);
                }
            });

        }
        else
        {
            if (callback != null)
            {
                // On refusal the callback gets false straight away, before the tip is shown and
                // the failure is recorded.
                callback(false);
            }

            Tips.Show(GetText("@1004"), 500.0f, 32, 2.0f);
            TrackAd(eTrackAdBehavior.gt_ad_show_end, adsTag, "failed");
        }
    }

    
    public static void ShowBanner()
    {
        // Any current banner is hidden first, so when the banner is switched off or out of daily
        // uses, the call leaves no banner on screen.
        GameApplication.Instance.HideBanner();

        var ci = AdsCIs[eAdsTag.banner_game];
        if (ci.open && ci.dayRemainTimes > 0)
        {
            // Each call spends one of the day's banner uses, not each impression.
            ci.dayRemainTimes--;
            GameApplication.Instance.ShowBanner(false);
        }
    }

    #endregion

    #region 货币类
    public static event Action<int> onCoinChanged = null;//货币数量改变时通知
    public static int coin {
        get
        {
            // The default comes from config, so reading the balance before Init sets config throws
            // a NullReferenceException.
            return PlayerPrefs.GetInt("coin", config.constant.initialCoin);
        }
        private set
        {
            // The setter is private so that every change goes through AddCoin or ReduceCoin, which
            // persist, notify listeners and then record the event with the new balance.
            PlayerPrefs.SetInt("coin", value);
            PlayerPrefs.Save();
            if (onCoinChanged != null)
            {
                onCoinChanged(value);
            }
        }
    }
    public static void AddCoin(int count, string type)//埋点方法，货币积累
    {
        // The balance is saved and listeners are notified before tracking, so the tracked
        // coin_left is the new total.
        coin += count;
        GameManager.TrackGetCoins("coin", type, count, coin);
    }

    public static void ReduceCoin(int count, string type)//埋点方法，货币花费
    {
        // No balance check is made here, so callers must test coin first.
        coin -= count;
        GameManager.TrackCostCoins("coin", type, count, coin);
    }
    public static event Action<int> onGemChanged = null;//宝石数量改变时通知
    public static int gem
    {
        get
        {
            // As with coin, the default comes from config and needs Init first.
            return PlayerPrefs.GetInt("gem", config.constant.initialGem);
        }
        private set
        {
            PlayerPrefs.SetInt("gem", value);
            PlayerPrefs.Save();
            if (onGemChanged != null)
            {
                onGemChanged(value);
            }
        }
    }
    public static void AddGem(int count,string type)//埋点方法，宝石积累
    {
        gem += count;
        GameManager.TrackGetCoins("diamond", type, count, gem);
    }

    public static void ReduceGem(int count,string type)//埋点方法，宝石花费
    {
        // Like ReduceCoin, this can leave a negative balance if the caller skips the check.
        gem -= count;
        GameManager.TrackCostCoins("diamond", type, count, gem);
    }
    #endregion

    #region 统一游戏运行中需要的一些方法
    /// <summary>
    /// 将数字转成简写展示，如1000-》1k
    /// </summary>
    public static string KM(this int target)
    {
        // Shows up to two decimals with trailing zeros dropped: 1500 gives "1.5K", 1234567 gives
        // "1.23M", and 999 stays "999". Because of rounding, 999999 gives "1000K", and negative
        // numbers are never shortened.
        if (target > 999999)
        {
            return $"{(target / 1000000.0f).ToString("0.##")}M";
        }
        if (target > 999)
        {
            return $"{(target / 1000.0f).ToString("0.##")}K";
        }
        return target.ToString();
    }
    #endregion

    #region 数据分析
    public static void Track(string eventName, Dictionary<string, object> parameters, string eventToken = null)
    {
        // With no event token, the common fields are written into the caller's dictionary,
        // overwriting any same-named keys. play_lev adds one to levelIndex, so index 0 reports 1.
        // With a token, the parameters are ignored entirely.
        if (eventToken == null)
        {
            parameters["ABT"] = ABTestManager.abtValue;
            parameters["AppTag"] = GameApplication.Instance.appTag;
            parameters["play_lev"] = LevelManager.instance.levelIndex + 1;
            GameApplication.Instance.AnalyticsCustom(eventName, parameters);
        }
        else
            GameApplication.Instance.AnalyticsCustomWithEventToken(eventName, eventToken);
    }
    public static void Track(string eventName, string key, object value)
    {
        // A new dictionary is built on every call because Track adds fields to the dictionary it
        // is given.
        Track(eventName, new Dictionary<string, object> { { key, value } });
    }
    public static void Track(string eventName)
    {
        Track(eventName, new Dictionary<string, object>());
    }
    //coin_type	金币类型，包括coin和diamond两种类型。
    //method string 获取金币方式
    //coin_num     int    获取金币数量
    //coin_left    int 获取行为发生后，玩家本身的金币总量
    public static void TrackGetCoins(string coin_type, string method, int coin_num, int coin_left)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters["coin_type"] = coin_type;
        parameters["method"] = method;
        parameters["coin_num"] = coin_num;
        parameters["coin_left"] = coin_left;
        Track("gt_get_coins", parameters);
    }
    //coin_type	金币类型，包括coin和diamond两种类型。
    //method string 消费金币方式
    //coin_num     int    消费金币数量
    //coin_left    int 消费行为发生后，玩家本身的金币总量
    public static void TrackCostCoins(string coin_type, string method, int coin_num, int coin_left)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters["coin_type"] = coin_type;
        parameters["method"] = method;
        parameters["coin_num"] = coin_num;
        parameters["coin_left"] = coin_left;
        Track("gt_cost_coins", parameters);
    }
    public enum eTrackAdBehavior
    {
        gt_ad_button_show,
        gt_ad_button_click,
        gt_ad_click,
        gt_ad_show,
        gt_ad_show_end,
    };

    public static void TrackAd(eTrackAdBehavior behavior, eAdsTag adsTag,string result="")
    {
        // Only inter_continue and inter_end contain "inter", so every other tag, including
        // banner_game and none, is reported as a rewarded video.
        bool inter = adsTag.ToString().Contains("inter");
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters["ad_type"] = inter ? "inter" : "rv";
        parameters["rit_id"] = inter ? "YOUR_INTER_RIT_ID" : "YOUR_REWARD_RIT_ID";
        parameters["ad_position"] = adsTag.ToString();
        // Goes through both mappings, so none and banner_game report the first description, the
        // one for lottery.
        parameters["ad_position_type"] = AdType2Description(AdsTag2AdType(adsTag));
        
        // Show and click events pass no result, so the key is left out; end events carry success,
        // failed or interrupt.
        if(result != "")
        {
            parameters["result"] = result;
        }
        Track(behavior.ToString(), parameters);
    }
    #region 启动事件
    public static void TrackStartPlay()
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        // Requires a loaded level on LevelManager; an empty weapon slot sends null for its id and
        // level through the null-conditional access.
        parameters["play_type"] = LevelManager.instance.level.template.levelType.ToString();
        parameters["equ1_id"] = playingPrimaryWeapon?.key;
        parameters["equ2_id"] = playingSecondaryWeapon?.key;
        parameters["equ3_id"] = playingSkillWeapon?.key;
        parameters["followeweaponlevel"] = playingPrimaryWeapon?.playingLevel;
        parameters["secondaryweaponlevel"] = playingSecondaryWeapon?.playingLevel;
        parameters["skilllevel"] = playingSkillWeapon?.playingLevel;
        Track("gt_start_play", parameters);
    }
    #endregion
    #region 局内事件
    public static void TrackEndPlay_Incomplete(float duration, int kill_num, float percentage,
        int continueTimes,int skillcast)
    {
        // An unfinished run has no death type, behaviour or rewards, so "none" and zeros fill
        // those slots.
        TrackEndPlay(EndPlayType.incomplete, duration, kill_num, percentage, "none", continueTimes, "none", 0,0,0,skillcast);
    }

    public enum EndPlayType
    {
        incomplete, success, fail
    }
    public static void TrackEndPlay(EndPlayType endPlayType, float duration, int kill_num, float percentage,
         string deathType, int continueTimes, string behavior, int leveldiamond, int multipleCoin,int levelEndCoin,int skillcast)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();

        parameters["play_type"] = LevelManager.instance.level.template.levelType.ToString();
        parameters["result"] = endPlayType.ToString();
        // Adding 0.5 before the int cast rounds non-negative durations to the nearest second: 12.5
        // becomes 13 and 12.4 becomes 12.
        parameters["duration"] = (int)(duration + 0.5f);
        parameters["kill_num"] = kill_num;
        // Truncates the progress fraction to a percent: 0.876 becomes 87, not 88.
        parameters["levelprogress"] = (int)(percentage * 100.0f);
        parameters["equ1_id"] = playingPrimaryWeapon?.key;
        parameters["equ2_id"] = playingSecondaryWeapon?.key;
        parameters["equ3_id"] = playingSkillWeapon?.key;
        parameters["equ1_trial"] = playingPrimaryWeapon?.isTrial;
        parameters["equ2_trial"] = playingSecondaryWeapon?.isTrial;
        parameters["equ3_trial"] = playingSkillWeapon?.isTrial;

        parameters["followeweaponlevel"] = playingPrimaryWeapon?.playingLevel;
        parameters["secondaryweaponlevel"] = playingSecondaryWeapon?.playingLevel;
        parameters["skilllevel"] = playingSkillWeapon?.playingLevel;
        parameters["skillcast"] = skillcast;
        parameters["deathType"] = deathType;
        parameters["continueTimes"] = continueTimes;
        parameters["behavior"] = behavior;
        parameters["leveldiamond"] = leveldiamond;
        parameters["multipleCoin"] = multipleCoin;
        parameters["levelEndCoin"]=levelEndCoin;
        parameters["failTimes"]= LevelManager.instance.currentLevelfailedTimes;
        Track("gt_end_play", parameters);
    }
    #endregion

    #region 玩家获得装备
    /// <summary>
    /// </summary>
    /// <param name="key">武器ID</param>
    /// <param name="method">获得方式</param>
    public static void TrackGetEqu(ShopData.Type type,string key,QualityTemplate quality,
        string method)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters["equ_id"] = key;
        parameters["equ_position"] = type.ToString();
        parameters["equ_qua"] = quality.level;
        // Newly obtained gear is always reported at level 1.
        parameters["equ_lev"] = 1;
        parameters["method"] = method;

        Track("gt_get_equ", parameters);
    }
    #endregion
    #region 天赋更新
    public static void TrackUpgradeTalent(string upgradeType,TalentData talentData)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters["type"] = upgradeType;
        parameters["talent_id"] = talentData.template.key;
        parameters["talent_lev"] = talentData.level;
        Track("gt_talent", parameters);
    }
    #endregion
    #region 按钮点击
    public enum eTrackClickButtonType
    {
        primaryweapon=1,
        secondaryweapon,
        skill,
        talent
    }
    public static void TrackClickButton(eTrackClickButtonType type)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        // Both the enum's number (primaryweapon 1 to talent 4) and the enum value itself are sent.
        parameters["button_id"] = (int)type;
        parameters["button_name"] = type;
        Track("gt_all_button_click", parameters);
    }
    #endregion
    #region 引导
    public enum eTrackGuideType
    {
        buyPrimaryWeapon=1 ,
         buySecondaryWeapon,
        buySkillWeapon,
        upgradeWeapon
    }
    public static void TrackGuide(eTrackGuideType step)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        // Numbering starts at 1, so buyPrimaryWeapon reports 1 and upgradeWeapon reports 4.
        parameters["guide_id"] = (int)step;
        parameters["guide_name"] = step;
        Track("gt_guide", parameters);
    }
    #endregion
    #endregion
    #region 设置
    public static event Action<float> onSensitivityChanged = null;//灵敏度改变时通知
    public static float sensitivity {
        get
        {
            return PlayerPrefs.GetFloat("sensitivity", 0.0f);
        }
        set
        {
            // The value is clamped before it is saved and broadcast, so 1.7 is stored and sent as
            // 1; the default when unset is 0.
            value = Mathf.Clamp(value, -1.0f, 1.0f);
            PlayerPrefs.SetFloat("sensitivity", value);
            PlayerPrefs.Save();
            if (onSensitivityChanged != null)
            {
                onSensitivityChanged(value);
            }
        }
    }

    //记录当前的装备
    public static ShopDataSkillWeapon playingSkillWeapon = null;
    /// <summary>
    /// Snapshots of the shop selections at the time RefreshPlayingWeapons last ran; analytics reads
    /// them, and they may be null.
    /// </summary>
    public static ShopDataPrimaryWeapon playingPrimaryWeapon = null;
    public static ShopDataSecondWeapon playingSecondaryWeapon = null;

    public static void RefreshPlayingWeapons()
    {
        playingSkillWeapon = ShopManagerSkill.Instance.selected;
        playingPrimaryWeapon = ShopManagerPrimaryWeapon.Instance.selected;
        playingSecondaryWeapon = ShopManagerSecondaryWeapon.Instance.selected;

        // The trial flag is cleared on every refresh, so any trial marking must be applied after
        // this call.
        if (playingSkillWeapon != null) playingSkillWeapon.isTrial = false;
        if (playingPrimaryWeapon != null) playingPrimaryWeapon.isTrial = false;
        if (playingSecondaryWeapon != null) playingSecondaryWeapon.isTrial = false;
    }
    #endregion

    #region 文本
    public static string GetText(string key)
    {
        return StringTemplate.Tem(key).text;
    }
    public static string GetText(string key, params object[] objs)
    {
        // The looked-up text is used as a format string, so any literal braces in it must be
        // doubled or Format throws.
        return string.Format(GetText(key), objs);
    }
    public static string GetTextWithAppendText(string key,string appendText, params object[] objs)
    {
        // The appended text joins the format string before formatting, so placeholders in
        // appendText are filled from objs as well.
        return string.Format(GetText(key)+appendText, objs);
    }
    #endregion
    #region 特效
    /// <summary>
    /// 播放特效
    /// </summary>
    public static Transform PlayEffect(string path, Color color, Transform parent, float delayDestroy)
    {
        Transform trans = PlayEffect(path, parent, delayDestroy);

        // Every particle system in the spawned object, including child systems, gets the same
        // start colour; the main module is a handle, so assigning through the copy changes the
        // system.
        ParticleSystem[] pss = trans.GetComponentsInChildren<ParticleSystem>();
        foreach (var ps in pss)
        {
            var main = ps.main;
            main.startColor = color;
        }
        return trans;
    }
    /// <summary>
    /// </summary>
    /// <param name="delayDestroy">0代表不会销毁</param>
    public static Transform PlayEffect(string path, Transform parent, float delayDestroy)
    {
        GameObject go = YHUtils.Instantiate(path, parent);
        // Zero or a negative delay leaves the effect alive; the caller or its parent must remove
        // it.
        if (delayDestroy > 0.0f)
        {
            GameObject.Destroy(go, delayDestroy);
        }
        return go.transform;
    }
    public static Transform PlayEffect(string path, Transform parent)
    {
        return PlayEffect(path, parent, 0.0f);
    }
    public static Transform PlayEffect(string path)
    {
        return PlayEffect(path, null);
    }
    public static Transform PlayITOEffect(string name, Color color, Transform parent, float delayDestroy)
    {
        // Prepends "Effect/ITO/" to the name, so callers pass only the asset name.
        return PlayEffect("Effect/ITO/" + name, color, parent, delayDestroy);
    }
    public static Transform PlayITOEffect(string name, Color color, Transform parent)
    {
        return PlayITOEffect(name, color, parent, 0.0f);
    }
    public static Transform PlayITOEffect(string name, Color color)
    {
        return PlayITOEffect(name, color, null);
    }
    public static Transform PlayITOEffect(string name, Transform parent, float delayDestroy)
    {
        return PlayEffect("Effect/ITO/" + name, parent, delayDestroy);
    }
    public static Transform PlayITOEffect(string name, Transform parent)
    {
        return PlayITOEffect(name, parent, 0.0f);
    }
    public static Transform PlayITOEffect(string name)
    {
        return PlayITOEffect(name, null);
    }

    /// <summary>
    /// 飞行效果
    /// </summary>
    public static void PlayFlyEffect(string path, Transform begin, Transform end)
    {
        {
            // Spawned without a parent and placed at the start point's world position, so later
            // movement of begin does not move it.
            ParticleSystemTarget ps =
               YHUtils.Instantiate(path).
               GetComponent<ParticleSystemTarget>();
            ps.transform.position = begin.position;
            ps.Target = end;
            // Removed after a fixed 2 seconds however far the target is.
            GameObject.Destroy(ps.gameObject, 2.0f);
        }
    }

    public static void FlyCoinFrom(Transform begin)
    {
        // Unity's bool conversion is false for a missing or destroyed token box, in which case
        // neither the effect nor the sound plays.
        if (TokenBox.instance)
        {
            PlayFlyEffect("Effect/gold/gold", begin, TokenBox.instance.cccoinIconTransform);
            SampleSound2D.PlayEffect("1001");
        }

    }

    public static void FlyGemFrom(Transform begin)
    {
        if (TokenBox.instance)
        {
            PlayFlyEffect("Effect/gold/gem", begin, TokenBox.instance.ccgemIconTransform);
            SampleSound2D.PlayEffect("1002");
        }
        
    }


    #endregion

    #region 光晕闪烁效果

    public static void Display(this Image target)
    {
        // Earlier tweens on the image and its transform are killed first so that repeated calls
        // don't stack bobbing or colour loops.
        target.DOKill();
        target.transform.DOKill();
        // Moves 8 units up and back forever relative to the current position, each half taking
        // 0.75 seconds.
        target.transform.DOLocalMoveY(8.0f, 0.75f).SetRelative(true).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InSine);
        target.material = Resources.Load<Material>("UI/Materials/highlight");
        target.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
        // The colour pulses between grey 0.5 and 0.65 every 0.6 seconds, on top of the highlight
        // material.
        target.DOColor(new Color(0.65f, 0.65f, 0.65f, 1.0f), 0.6f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InSine);
    }
    #endregion

    #region 依附特效
    public static void PlayFlash(Transform parent)
    {
        // GetComponentsInChildren includes the parent itself, so one flash is spawned for each
        // mesh renderer found, the parent's own included.
        MeshRenderer[] mrs = parent.GetComponentsInChildren<MeshRenderer>();
        foreach (var mr in mrs)
        {
            // Each flash is parented under the target and emits from that renderer's mesh; nothing
            // here destroys it.
            ParticleSystem ps =
                YHUtils.Instantiate("Effect/flash/flash", parent).
                GetComponent<ParticleSystem>();
            ParticleSystem.ShapeModule sm = ps.shape;
            sm.meshRenderer = mr;
        }

        SkinnedMeshRenderer[] smrs = parent.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (var smr in smrs)
        {
            ParticleSystem ps =
                YHUtils.Instantiate("Effect/flash/flash", parent).
                GetComponent<ParticleSystem>();
            ParticleSystem.ShapeModule sm = ps.shape;
            // Skinned meshes need the shape type set explicitly so that particles follow the
            // animated mesh.
            sm.shapeType = ParticleSystemShapeType.SkinnedMeshRenderer;
            sm.skinnedMeshRenderer = smr;
        }

        
    }

    public static void PlayEffect3D(string key, Vector3 position)
    {
        // When effect sounds are muted, nothing is spawned and no source is taken from the pool.
        if (SampleSound2D.IsSoundEffectMute) return;
        AudioSource sound = null;
        // The first source that is not playing is reused; a looping clip keeps its source busy
        // until someone stops it.
        foreach (AudioSource audio in sAudioSourceCache)
        {
            if (!audio.isPlaying)
            {
                sound = audio;
                break;
            }
        }

        if (!sound)
        {
            // The pool grows only when every source is busy, and new sources survive scene loads
            // so the cache stays valid.
            sound = YHUtils.Instantiate("Entities/Cache/AudioSource3D").GetComponent<AudioSource>();
            sAudioSourceCache.Add(sound);
            GameObject.DontDestroyOnLoad(sound.gameObject);
        }

        string path;
        bool loop;
        float lowPitchRange, volume;
        // Resolves the key to a clip path, loop flag and volume through the same table used for 2D
        // sounds.
        Sound2DKey2AudioProxy.OnKey2Audio(key, out path, out loop, out lowPitchRange, out volume);

        sound.clip = Resources.Load<AudioClip>(path);
        sound.loop = loop;
        sound.volume = volume;
        sound.transform.position = position;
        sound.Play();
    }
    static List<AudioSource> sAudioSourceCache = new List<AudioSource>();


    #endregion

    #region 进游戏统一初始化
    //游戏中一些固定的配置
    public static MainTemplate config { get; private set; }
    //游戏中统一的属性集
    public static AttributeSet commonAttributeSet { get; private set; }
    
    public static float commonAttributeSet_game_gold_factor {
        get {
            // Reads the attribute set built in Init, so it is only valid after Init.
            return commonAttributeSet[AttributeType.game_gold_factor].value;
        }
    }

    public static int gameResultRewardMultiple {
        get {
            // Read from remote parameters on each access, falling back to 3 when the key is
            // absent.
            return GameApplication.Instance.GetRemoteInt("gameResultRewardMultiple", 3);
        }
    }

    public static int signinRewardMultiple {
        get {
            return GameApplication.Instance.GetRemoteInt("signinRewardMultiple", 3);
        }
    }

    public static float adClickInterval {
        get {
            // Minimum gap in seconds between accepted ad clicks, read remotely with a default of
            // 1.
            return GameApplication.Instance.GetRemoteFloat("adClickInterval", 1.0f);
        }
    }
    /// <summary>
    /// Starts at 0, so ad clicks are allowed from start-up until the first reset.
    /// </summary>
    private static float adValidTime = 0.0f;

    public static bool canClickAd
    {
        get
        {
            // Real time since start-up ignores timeScale; for example, a reset at 10.0 seconds
            // with an interval of 1 blocks clicks until after 11.0.
            return Time.realtimeSinceStartup > adValidTime;
        }
    }
    public static void ResetAdValidTime()
    {
        adValidTime = Time.realtimeSinceStartup + adClickInterval;
    }
    #endregion

    #region 教程
    public static bool guideBuyPrimaryWeaponCompleted
    {
        get
        {
            return PlayerPrefs.GetInt("guideBuyPrimaryWeaponCompleted", 0) == 1;
        }
        set
        {
            // The guide event is sent on every assignment, including repeats and false.
            TrackGuide(eTrackGuideType.buyPrimaryWeapon);
            PlayerPrefs.SetInt("guideBuyPrimaryWeaponCompleted", value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }
    public static bool guideBuySecondaryWeaponCompleted
    {
        get
        {
            return PlayerPrefs.GetInt("guideBuySecondaryWeaponCompleted", 0) == 1;
        }
        set
        {
            TrackGuide(eTrackGuideType.buySecondaryWeapon);
            PlayerPrefs.SetInt("guideBuySecondaryWeaponCompleted", value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }
    public static bool guideBuySkillWeaponCompleted
    {
        get
        {
            return PlayerPrefs.GetInt("guideBuySkillWeaponCompleted", 0) == 1;
        }
        set
        {
            TrackGuide(eTrackGuideType.buySkillWeapon);
            PlayerPrefs.SetInt("guideBuySkillWeaponCompleted", value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }
    public static bool upgradeWeaponCompleted
    {
        get
        {
            return PlayerPrefs.GetInt("upgradeWeaponCompleted", 0) == 1;
        }
        set
        {
            TrackGuide(eTrackGuideType.upgradeWeapon);
            PlayerPrefs.SetInt("upgradeWeaponCompleted", value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }
    #endregion

    #region 工具方法
    public static Transform popupLayer
    {
        get
        {
            // The popup layer is looked up on every access, and the root canvas is used when it is
            // missing.
            Transform rootTransform = YHUtils.RootCanvas.transform;
            Transform popupLayer = rootTransform.Find("PopupLayer");
            return popupLayer ? popupLayer : rootTransform;
        }
    }
    #endregion

    #region 签到
    /// <summary>
    /// The next allowed sign-in as whole local seconds since year 1, in the same unit as nowTime; 0
    /// means a sign-in is allowed now.
    /// </summary>
    static long sNextSigninTime = 0;
    static int sSigninTimes = 0;
    
    public static Action onSignin = null;

    public static int signinTimes
    {
        get
        {
            return sSigninTimes;
        }
        set
        {
            sSigninTimes = value;
            // Any sign-in moves the next allowed time to the coming local midnight, which gives
            // one sign-in per calendar day.
            sNextSigninTime = nextDay00Time;
            if (onSignin != null)
            {
                // Listeners run before the new state is saved to PlayerPrefs.
                onSignin();
            }

            // Stored as a string because PlayerPrefs has no 64-bit integer type; Init parses it
            // back.
            PlayerPrefs.SetString("__next_signin_time__", sNextSigninTime.ToString());
            PlayerPrefs.SetInt("__signin__times__", value);
            PlayerPrefs.Save();
        }
    }

    public static int signinRemainingTimes
    {
        get
        {
            // Seconds until local midnight after the last sign-in, floored at 0; for example,
            // signing in at 22:00 gives 7200, which reaches 0 at midnight.
            return (int)Math.Max(0, sNextSigninTime - nowTime);
        }
    }

    public static bool canSignin
    {
        get
        {
            return signinRemainingTimes == 0;
        }
    }
    #endregion
    //游戏初始化时，所有的全局Manager的初始化
    public static void Init()
    {
        // Five groups with equal weights; this runs before the ad table is built because every ad
        // key includes ABTestManager.abtValue.
        ABTestManager.SetWithWeights(new int[] { 1, 1, 1, 1, 1 });

        // Config must be set before anything reads coin or gem, whose defaults come from it.
        config = MainTemplate.Lis()[0];
        // Parsing throws if the stored value is not a whole number; with nothing stored, "0" lets
        // the player sign in at once.
        sNextSigninTime = long.Parse(PlayerPrefs.GetString("__next_signin_time__", "0"));
        sSigninTimes = PlayerPrefs.GetInt("__signin__times__", 0);

        commonAttributeSet = new AttributeSet();
        commonAttributeSet.InitSlots(config.commonAttributeSetList, config.commonAttributeSetValues);

        TalentManager.instance.Init();
        
        InitAdsControlInformation();
        // Ad settings are built again once remote parameters arrive; today's ad counts are kept.
        GameApplication.Instance.onGetRemoteParamsCompleted += delegate ()
        {
            InitAdsControlInformation();
        };
        // Ad clicks from native code are recorded under the tag held in sLastPlayAdsTag.
        GameApplication.Instance.onADWasClicked += OnADWasClicked;

        // Sent last so that the common fields, such as level, are read after set-up.
        Track("gt_init_info");
    }
}
