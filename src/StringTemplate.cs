/*
 * Holds one text row, looked up by key, filled in by the parser.
 */
using UnityEngine;


public partial class StringTemplate
{
    public string key;
    public string text;
}
