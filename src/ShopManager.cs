/*
 * Generic singleton manager for one shop category, created lazily on first Instance access. The
 * constructor wraps each configured template in a ShopData through CreateShopdata, indexes the
 * items by key, hooks each item's ad event and restores the saved selection. Categories that must
 * have a selection fall back to the first item. The selection and preview setters raise the shared
 * static events only when the value changes, and the selection is also saved. Three subclasses
 * supply the template list, the save key, and whether an empty selection is allowed.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class ShopManager<T,D,CLASS> : IShopManager
		where D:ShopData
		where CLASS :ShopManager <T,D,CLASS>,new()
	{
		private static CLASS sInstance;

        private D mSelected;
        protected abstract bool canSelectedNull { get; }
		protected abstract string selectedPlayerPrefsKey { get; }
		protected abstract List<T> shopTemplates { get; }
        protected abstract D CreateShopdata(T t, int index);
		public static CLASS Instance
		{
			get
			{
                if (sInstance == null)
                {
                    // The new() constraint lets the base create the concrete subclass, and its
                    // constructor builds all items.
                    sInstance = new CLASS();
                }
                return sInstance;
			}
		}
		protected ShopManager ()
		{
            this.datas = new List<D>();
            this.keyValues = new Dictionary<string, D>();
			var dataTemplates = this.shopTemplates;
			for (int i = 0,max=dataTemplates.Count; i <max ; ++i) 
			{
                var sd = CreateShopdata(dataTemplates[i], i);
                sd.onWatchAds += OnWatchAds;
				datas.Add(sd);
				// Dictionary.Add throws on a duplicate key, so template keys must be unique within
				// a category.
				keyValues.Add(sd.key,sd);
			}
			var selectedKey = PlayerPrefs.GetString (selectedPlayerPrefsKey,"");
			// A missing or unknown saved key leaves no selection.
			mSelected = keyValues.ContainsKey (selectedKey) ? keyValues [selectedKey] : null;
			if (mSelected == null && !canSelectedNull)
				selected = datas [0];
		}
        public List<D> datas { get; private set; }
        public Dictionary<string,D> keyValues { get; private set; }

        private void OnWatchAds()
        {
            foreach (var item in datas)
            {
                // Any ad view re-checks every item in the category. An unowned item with an ad
                // requirement is granted once its saved view count reaches that requirement; items
                // needing 0 views are skipped.
                if (!item.getted && item.getAdsTimes > 0 && item.watchAdsTimes >= item.getAdsTimes)
                {
                    item.Get("ad");

                }
            }
            // The category type is read from the first item, since every item in a manager shares
            // it.
            NotifyWatchAdsBroadcast(datas[0].type);
        }

        public D selected
        {
            get
            {
                return mSelected;
            }
            set
            {
                if (mSelected != value)
                {
                    mSelected = value;
                    // Saves the key so the constructor can restore this selection on the next run.
                    PlayerPrefs.SetString(selectedPlayerPrefsKey, value.key);
                    PlayerPrefs.Save();
                    NotifySelectedChanged(mSelected);
                }
            }
        }
        public int selectedIndex { get { return mSelected == null ? 0 : mSelected.index; } }
        private D mPreview;
        public D preview
        {
            get
            {
                return mPreview;
            }
            set
            {
                if (mPreview != value)
                {
                    mPreview = value;
                    NotifyPreviewChanged(mPreview);
                }
            }
        }
        /// <summary>
        /// 从当前选中项开始，第一个能用钻石购买的
        /// </summary>
        public D lastCanGemBuy
        {
            get
            {
                // Scans from the selected item forward, so items before it are never returned. A
                // zero gem price excludes items not sold for gems.
                for (int i = selectedIndex, max = datas.Count; i < max; i++)
                {
                    var data = datas[i];
                    if (!data.isLocked && !data.getted && data.getGemPrice>0 && GameManager.gem >= data.getGemPrice)
                    {
                        return data;
                    }
                }
                return null;
            }
        }

    }


	public class ShopManagerPrimaryWeapon :ShopManager<PrimaryWeaponTemplate,ShopDataPrimaryWeapon,ShopManagerPrimaryWeapon>
{
    protected override bool canSelectedNull
    {
        // The primary category always has a selection, falling back to the first item.
        get { return false; }
    }
    protected override string selectedPlayerPrefsKey
    {
        get { return "selected_primaryweapon_key"; }
    }
    protected override List<PrimaryWeaponTemplate> shopTemplates
    {
        get { return GameManager.config.shopPrimaryWeaponList; }
    }
    protected override ShopDataPrimaryWeapon CreateShopdata(PrimaryWeaponTemplate t, int index)
    {
        return new ShopDataPrimaryWeapon(t, index);
    }
}


	public class ShopManagerSecondaryWeapon : ShopManager<SecondaryWeaponTemplate,ShopDataSecondWeapon,ShopManagerSecondaryWeapon>
	{
        protected override bool canSelectedNull
        {
            // The player may have no secondary weapon selected.
            get { return true; }
        }
		protected override string selectedPlayerPrefsKey
		{
			get { return "selected_secondaryweapon_key";}
		}
		protected override System.Collections.Generic.List<  SecondaryWeaponTemplate > shopTemplates
		{
			get { return GameManager.config.shopSecondaryWeaponList; }
		}

        protected override ShopDataSecondWeapon CreateShopdata(SecondaryWeaponTemplate t, int index)
        {
            return new ShopDataSecondWeapon(t, index);
        }
	}


	public class ShopManagerSkill : ShopManager<SkillTemplate,ShopDataSkillWeapon,ShopManagerSkill>
	{
        protected override bool canSelectedNull
        {
            // The player may have no skill selected.
            get { return true; }
        }
		protected override string selectedPlayerPrefsKey
		{
			get { return "selected_skillweapon_key";}
		}
		protected override System.Collections.Generic.List< SkillTemplate> shopTemplates
		{
			get { return GameManager.config.shopSkillWeaponList; }
		}

        protected override ShopDataSkillWeapon CreateShopdata(SkillTemplate t, int index)
        {
            return new ShopDataSkillWeapon(t, index);
        }
	}
