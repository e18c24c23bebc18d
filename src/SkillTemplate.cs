/*
 * Holds one row of skill configuration, filled in by the parser in the other part of this partial
 * class. Each single reference field, such as name, quality or level, is the first entry of its
 * matching list and stays null when that list is empty. The lists keep every key from the row, in
 * order.
 */
using System.Collections.Generic;
using UnityEngine;


public partial class SkillTemplate
{
    public string key;
    public SkillType type;
    public string prefabPath;
    public string previewPath;
    public float minSpeed;
    public float maxSpeed;
    public float angularSpeed;
    public string flyEffect;
    public string bombEffect;
    public string soundKey;
    public SightType sightType;
    public int sightWidth;
    public int sightHeight;
    public int unlockLevel;
    public StringTemplate unlockDescription;
    public int getIAPIndex;
    public int getGemPrice;
    public int getAdsTimes;
    public StringTemplate name;
    public StringTemplate description;
    public QualityTemplate quality;
    public string icon;
    public AttributeUnitTemplate attributeSet;
    public WeaponLevelTemplate level;
    public List<StringTemplate> unlockDescriptionList = new List<StringTemplate>();
    public List<StringTemplate> nameList = new List<StringTemplate>();
    public List<StringTemplate> descriptionList = new List<StringTemplate>();
    public List<QualityTemplate> qualityList = new List<QualityTemplate>();
    public List<AttributeUnitTemplate> attributeSetList = new List<AttributeUnitTemplate>();
    public List<WeaponLevelTemplate> levelList = new List<WeaponLevelTemplate>();
}
