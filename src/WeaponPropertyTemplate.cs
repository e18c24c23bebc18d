/*
 * Holds one weapon property row with an icon, a color and description texts; description is the
 * list's first entry.
 */
using System.Collections.Generic;
using UnityEngine;


public partial class WeaponPropertyTemplate
{
    public string key;
    public string icon;
    public Color color;
    public List<StringTemplate> descriptionList = new List<StringTemplate>();
    public StringTemplate description;
}
