/*
 * Base model for a shop item (primary weapon, secondary weapon or skill); subclasses supply the
 * template data through the abstract members. Ownership, level, use counts, recommend counts and
 * ad views are saved in PlayerPrefs under keys built from `id`. Init composes `id` from the type
 * name and key, loads and clamps the saved level, decides ownership, and builds the current and
 * max attribute sets. Init therefore needs the subclass to answer key, maxLevel and the level
 * templates first. Get and Upgrade change state, save it, raise their events and report to
 * analytics.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public abstract class ShopData
{
    public enum Type
    {
        PrimaryWeapon,
        SecondaryWeapon,
        SkillWeapon
    }
    public bool isTrial;
    public abstract string key { get; }
    public abstract ShopData.Type type { get; }
    public abstract string icon { get; }
    public abstract string name { get; }
    public abstract string description { get; }
    public abstract string previewResPath { get; }
    public abstract string unlockDescription { get; }
    public AttributeSet attributeSet { get; private set; }
    public AttributeSet maxAttributeSet { get; private set; }
    public string id { get; private set; }
    public int level { get; private set; }
    public int index { get;protected set; }
    public int currentLevelUseTimes
    {
        // The key joins id and level with no separator, so the count restarts at each item level.
        get { return PlayerPrefs.GetInt("currentLevelUseTimes" + id+level, 0); }
        set
        {
            PlayerPrefs.SetInt("currentLevelUseTimes" + id + level, value);
            PlayerPrefs.Save();
        }
    }

    public int recommendTimes
    {
        get { return PlayerPrefs.GetInt("recommendTimes" + id, 0); }
        set
        {
            PlayerPrefs.SetInt("recommendTimes" + id, value);
            PlayerPrefs.Save();
        }
    }
    public abstract QualityTemplate quality { get; }
    public abstract WeaponPropertyTemplate property { get; }
    public abstract int maxLevel { get; }
    public abstract List<AttributeUnitTemplate> attributeSlots { get; }
    public abstract WeaponLevelTemplate currentLevelTemplate { get; }
    public abstract WeaponLevelTemplate maxLevelTemplate { get; }
    public bool isMaxLevel { get { return level >= maxLevel; } }
    public int upgradeCost
    {
        get
        {
            // At a break level the template cost is charged with no discount.
            if (currentLevelTemplate.level == currentLevelTemplate.breakLevel)
            {
                return currentLevelTemplate.upgradeCost;
            }
            float currentLevelUpgradeDiscount = attributeSet[AttributeType.upgrade_discount].value;
            // The discount is a multiplier. A cost of 200 with 0.8 gives 160; values of 1 or more
            // leave the cost unchanged.
            if (currentLevelUpgradeDiscount < 1)
            {
                return Mathf.RoundToInt(currentLevelTemplate.upgradeCost * currentLevelUpgradeDiscount);
            }
            return currentLevelTemplate.upgradeCost;
        }
    }
    
    /// <summary>
    /// 解锁等级
    /// </summary>
    public abstract int unlockLevel { get; }
    /// <summary>
    /// 钻石价格
    /// </summary>
    public abstract int getGemPrice { get; }
    /// <summary>
    /// 0代表内购1 以此类推
    /// </summary>
    public abstract int getIAPIndex { get; }
    /// <summary>
    /// 广告次数
    /// </summary>
    public abstract int getAdsTimes { get; }
    /// <summary>
    /// 是否未解锁
    /// </summary>
    public bool isLocked
    {
        get
        {
            // levelIndex is zero-based, so adding 1 gives the level number. An item with
            // unlockLevel 3 stays locked while the index is below 2.
            return unlockLevel>LevelManager.instance.levelIndex+1;
        }
    }
    /// <summary>
    /// 是否内购
    /// </summary>
    public bool canIap { get { return getIAPIndex != -1 && getIAPIndex < GameApplication.Instance.IapProdcuts.Count; } }
    public string iapId { get { if (!canIap) return null; return GameApplication.Instance.IapProdcuts[getIAPIndex].productId; } }
    public string iapPrice { get { if (!canIap) return null; return GameApplication.Instance.IapProdcuts[getIAPIndex].price; } }

    private void OnIapRestored (string productIdentifier, string receipt)
    {
        // A restore grants this item only when the restored product matches its own IAP product.
        if (productIdentifier == iapId)
        {
            Get("iapRestored");
        }
    }
    public int watchAdsTimes
    {
        get { return PlayerPrefs.GetInt(id + "watchAdsTimes", 0); }
        private set
        {
            PlayerPrefs.SetInt(id + "watchAdsTimes", value);
            PlayerPrefs.Save();
        }
    }
    public event Action onWatchAds;
    public void WatchAds()
    {
        // The count persists across sessions. ShopManager listens to onWatchAds and grants any
        // item whose count has reached its getAdsTimes.
        ++watchAdsTimes;
        if (onWatchAds!=null)
        {
            onWatchAds();
        }    
    }

    public bool getted { get; private set; }
    public event Action<ShopData,string> onGetted;
    public void Get(string method)
    {
        // Ownership is saved under the bare id; Init reads it back from that key.
        PlayerPrefs.SetInt(id, 1);
        PlayerPrefs.Save();
        getted = true;
        if (onGetted!=null)
        {
            onGetted(this, method);
        }
        GameManager.TrackGetEqu(type,key,quality,method);
    }
    public AttributeSet playingAttributeSet
    {
        get
        {
            // Trial items play with max-level attributes and level rather than the owned ones.
            return isTrial ? maxAttributeSet : attributeSet;
        }
    }
    public int playingLevel
    {
        get
        {
            return isTrial ? maxLevel : level;
        }
    }
    public event Action<ShopData> onUpgraded;
    protected void Init()
    {
        id = type.ToString()+key;
        // A missing save defaults to level 1, and any saved value is kept within 1..maxLevel.
        level = Mathf.Clamp(PlayerPrefs.GetInt(id + "level", 1), 1, maxLevel);
        // Items with no gem price, no ad requirement and no IAP product are owned from the start.
        getted = (getGemPrice == 0 && getAdsTimes == 0 && !canIap) || PlayerPrefs.GetInt(id, 0) == 1;
        // Every item subscribes, so each restore is checked by all items.
        GameApplication.Instance.onIapRestored += OnIapRestored;
        attributeSet = new AttributeSet();
        maxAttributeSet = new AttributeSet();
        // The max set is built once here; the current set is rebuilt after each upgrade.
        maxAttributeSet.InitSlots(attributeSlots, maxLevelTemplate.attributeSetValues);
        ResetAttributeSet();
    }
    public void Upgrade(string upgradeType)
    {
        // At max level nothing happens: no save, no event and no tracking.
        if (level < maxLevel)
        {
            ++level;
            PlayerPrefs.SetInt(id + "level", level);
            PlayerPrefs.Save();

            ResetAttributeSet();
            if (onUpgraded!=null)
            {
                onUpgraded(this);
            }
            Dictionary<string, object> data = new Dictionary<string, object>();
            data["type"] = upgradeType;
            data["equ_id"] = key;
            data["equ_position"] = type.ToString();
            data["equ_qua"] = quality.level;
            data["equ_lev"] = level;
            GameManager.Track("gt_equ_growup", data);
        }
    }
    private void ResetAttributeSet()
    {
        attributeSet.InitSlots(attributeSlots, currentLevelTemplate.attributeSetValues);
    }
}
