/*
 * Holds one talent level row: a key and a float attribute value.
 */
using UnityEngine;


public partial class TalentLevelTemplate
{
    public string key;
    public float attributeValue;
}
