/*
 * Base class for the three shop managers. It holds static events for preview, selection and
 * ad-watch changes, and static helpers that pick a weapon to offer the player. GetNewWeapon tries
 * a level's recommended primary item, then its secondary item, then its skill item, and stops at
 * the first whose lock state matches the request. GetWeaponRecommend gathers unlocked, unowned
 * items from all three managers and gives one recommendation per level index. The purchasable
 * helpers test one fixed entry per category against the gem balance.
 */
using System;
using System.Collections.Generic;

public abstract class IShopManager
	{
		/// <summary>
		/// These events are static, so one subscriber hears changes raised by the primary,
		/// secondary and skill managers alike; the handler tells them apart by the ShopData passed
		/// in.
		/// </summary>
		public static event Action<ShopData> onPreviewChanged;
		protected void NotifyPreviewChanged (ShopData sd)
		{
			if (onPreviewChanged != null) {
				onPreviewChanged (sd);
			}
		}
		public static event Action<ShopData> onSelectedChanged;
		protected void NotifySelectedChanged (ShopData sd)
		{
			if (onSelectedChanged != null) {
				onSelectedChanged (sd);
			}
		}
		public static event Action<ShopData.Type> onWatchAdsBroadcast;
		protected void NotifyWatchAdsBroadcast (ShopData.Type type)
		{
			if( onWatchAdsBroadcast!=null)
			{
				onWatchAdsBroadcast( type);

			}
		}
    public static ShopData GetNewWeapon(Level level,bool locked)
    {
        if (level == null) return null;
        SecondaryWeaponTemplate second = level.template.resultRecommendedSecondaryWeapon;
        PrimaryWeaponTemplate primary = level.template.resultRecommendedPrimaryWeapon;
        SkillTemplate skill = level.template.resultRecommendedSkill;
        ShopData weapon = null;
        if (primary != null && ShopManagerPrimaryWeapon.Instance.keyValues.ContainsKey(primary.key))
        {
            weapon = ShopManagerPrimaryWeapon.Instance.keyValues[primary.key];
            // XOR is true when the item's lock state differs from the one requested. For example,
            // with locked=true and an unlocked primary, the primary is dropped and the secondary
            // recommendation is tried.
            if (locked ^ weapon.isLocked)
            {
                weapon = null;
            }
        }

        if (weapon == null)
        {
            if (second != null && ShopManagerSecondaryWeapon.Instance.keyValues.ContainsKey(second.key))
            {
                weapon = ShopManagerSecondaryWeapon.Instance.keyValues[second.key];
                if (locked ^ weapon.isLocked)
                {
                    weapon = null;
                }
            }
        }

        if (weapon == null)
        {
            if (skill != null && ShopManagerSkill.Instance.keyValues.ContainsKey(skill.key))
            {

                weapon = ShopManagerSkill.Instance.keyValues[skill.key];
                if (locked ^ weapon.isLocked)
                {
                    weapon = null;
                }

            }
        }
        // The owned check runs once, on the item already chosen. An owned primary that matched the
        // lock state returns null; the secondary and skill candidates are not tried.
        if (weapon != null && weapon.getted)
        {
            weapon = null;

        }
        return weapon;
    }

    public static ShopData GetWeaponRecommend()
    {
        var levelmanager=LevelManager.instance;
        // The flag is stored per level index, so a recommendation is shown at most once per level.
        if (levelmanager.hasShowWeaponRecommend)
        {
            return null;
        }
        ShopData recommendWeapon = null;
        RecommendType recommendtype = levelmanager.level.template.recommendType;
        switch (recommendtype)
        {
            case RecommendType.buy:
                List<ShopData> candidates = new List<ShopData>();

                InsertValidWeapons(candidates, ShopManagerPrimaryWeapon.Instance.datas, ShopManagerPrimaryWeapon.Instance.selected);
                InsertValidWeapons(candidates, ShopManagerSecondaryWeapon.Instance.datas, ShopManagerSecondaryWeapon.Instance.selected);
                InsertValidWeapons(candidates, ShopManagerSkill.Instance.datas, ShopManagerSkill.Instance.selected);
                if (candidates.Count > 0)
                {
                    int lowestValue = int.MaxValue;
                    foreach (var item in candidates)
                    {
                        // The weight is the type's enum value (0, 1 or 2) plus 100 for each
                        // earlier recommendation. A primary recommended once scores 100, and an
                        // unrecommended secondary scores 1, so the secondary wins. Because the
                        // comparison is strict, ties go to the earlier candidate.
                        int value = (int)item.type + item.recommendTimes * 100;//权重
                        if (value < lowestValue)
                        {
                            recommendWeapon = item;
                            lowestValue = value;
                        }
                    }
                    // The flag and counter change only when a candidate was found, so a level with
                    // no candidates can try again later.
                    levelmanager.hasShowWeaponRecommend = true;

                    recommendWeapon.recommendTimes++;
                }
                break;
            default:
                break;
        }
    
        return recommendWeapon;
    
    }

    private static void InsertValidWeapons<D>(List<ShopData> output, List<D> input, ShopData selected) where D : ShopData
    {
        foreach (ShopData weapon in input)
        {
            if (!weapon.isLocked && !weapon.getted)
            {
                // A null selection sets no floor, so every unlocked, unowned item qualifies.
                // Otherwise items below the selected item's unlock level are skipped.
                if (selected == null || weapon.unlockLevel >= selected.unlockLevel)
                {
                    output.Add(weapon);
                }
            }
        }
    }

    #region 可购买的武器
    private static ShopData GetPurchasableWeapon(ShopData.Type type)
    {
        ShopData purchasable = null;
        switch (type)
        {
            case ShopData.Type.PrimaryWeapon:
                purchasable = ShopManagerPrimaryWeapon.Instance.datas[1];
                break;
            case ShopData.Type.SecondaryWeapon:
                purchasable = ShopManagerSecondaryWeapon.Instance.datas[0];
                break;
            case ShopData.Type.SkillWeapon:
                purchasable = ShopManagerSkill.Instance.datas[0];
                break;
            default:
                break;
        }
        // The item must be unlocked, not yet owned, and affordable with the current gem balance.
        if (!purchasable.isLocked && !purchasable.getted && GameManager.gem >= purchasable.getGemPrice)
        {
            return purchasable;
        }
        return null;
    }

    public static ShopData purchasablePrimaryWeapon
    {
        get
        {
            return GetPurchasableWeapon(ShopData.Type.PrimaryWeapon);
        }
    }
    public static ShopData purchasableSecondaryWeapon
    {
        get
        {
            return GetPurchasableWeapon(ShopData.Type.SecondaryWeapon);
        }
    }
    public static ShopData purchasableSkillWeapon
    {
        get
        {
            return GetPurchasableWeapon(ShopData.Type.SkillWeapon);
        }
    }
    public static bool canUpgradePrimaryWeapon
    {
        get
        {

            var primaryweapon = ShopManagerPrimaryWeapon.Instance.selected;
            if (!primaryweapon.isMaxLevel)
            {
                // At a break level the upgrade is paid in gems; at other levels it is paid in
                // coins. The amount comes from ShopData.upgradeCost.
                if (primaryweapon.currentLevelTemplate.level == primaryweapon.currentLevelTemplate.breakLevel)
                    return GameManager.gem>=primaryweapon.upgradeCost;
                else
                {
                    return GameManager.coin >= primaryweapon.upgradeCost;
                }
            }
     
            return false;  
        }
    }
    #endregion
}
