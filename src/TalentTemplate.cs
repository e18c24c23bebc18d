/*
 * Holds one talent row, filled in by the partial class's parser. The single name, description,
 * attributeUnit and level fields hold the first entry of their lists, or null when a list is
 * empty.
 */
using System.Collections.Generic;
using UnityEngine;


public partial class TalentTemplate
{
    public string key;
    public string icon;
    public int upgradeLotteryWeight;
    public int unlockLotteryWeight;
    public List<StringTemplate> nameList = new List<StringTemplate>();
    public List<StringTemplate> descriptionList = new List<StringTemplate>();
    public List<AttributeUnitTemplate> attributeUnitList = new List<AttributeUnitTemplate>();
    public List<TalentLevelTemplate> levelList = new List<TalentLevelTemplate>();
    public StringTemplate name;
    public StringTemplate description;
    public AttributeUnitTemplate attributeUnit;
    public TalentLevelTemplate level;
}
