/*
 * Holds one weapon level row; attributeSetValues keeps its field text unparsed.
 */
using UnityEngine;


public partial class WeaponLevelTemplate
{
    public string key;
    public int star;
    public int level;
    public int breakLevel;
    public int upgradeCost;
    public string attributeSetValues;
}
