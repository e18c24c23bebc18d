/*
 * Holds one vibration row with a duration, a strength and a vibrato count.
 */
using UnityEngine;


public partial class VibrationTemplate
{
    public string key;
    public float duration;
    public float strength;
    public int vibrato;
}
