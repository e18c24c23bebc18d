/*
 * Adapts a SkillTemplate to ShopData, passing its key, texts, prices, unlock level, quality and
 * level list through the abstract members. The type is fixed as SkillWeapon, so the saved keys for
 * skills stay apart from weapons that share a template key. Skills report no weapon property.
 */
using System.Collections.Generic;
using System;
public class ShopDataSkillWeapon : ShopDataGenericity<SkillTemplate>
{
    public ShopDataSkillWeapon(SkillTemplate t,int indexInList)
        : base(t, indexInList)
    {
    }
    public override string key
    {
        get
        {
            return template.key;
        }
    }
    public override ShopData.Type type
    {
        get { return ShopData.Type.SkillWeapon; }
    }
    public override string icon
    {
        get { return template.icon; }
    }
    public override string name
    {
        get { return template.name.text; }
    }
    public override string description
    {
        get { return template.description.text; }
    }
    public override string previewResPath
    {
        get { return template.previewPath; }
    }
    public override string unlockDescription
    {
        // When the template has no unlock description, null is returned.
        get { return template.unlockDescription != null ? template.unlockDescription.text : null; }
    }
    public override int getAdsTimes
    {
        get { return template.getAdsTimes; }
    }
    public override int getGemPrice
    {
        get { return template.getGemPrice; }
    }
    public override int getIAPIndex
    {
        get { return template.getIAPIndex; }
    }
    public override int unlockLevel
    {
        get { return template.unlockLevel; }
    }
    public override QualityTemplate quality
    {
        get { return template.quality; }
    }
    public override WeaponPropertyTemplate property
    {
        get { return null; }
    }
    public override int maxLevel
    {
        // The level count gives the 1..Count range that Init clamps the stored level into.
        get { return template.levelList.Count; }
    }
    public override List<AttributeUnitTemplate> attributeSlots
    {
        get { return template.attributeSetList; }
    }
    public override WeaponLevelTemplate currentLevelTemplate
    {
        // Converts the 1-based level to a list index: level 1 reads element 0.
        get { return template.levelList[level - 1]; }
    }

    public override WeaponLevelTemplate maxLevelTemplate
    {
        get { return template.levelList[maxLevel-1]; }
    }

}
