/*
 * Holds one sound row, filled in by the partial class's parser.
 */
using UnityEngine;


public partial class SoundTemplate
{
    public string key;
    public string ClipPath;
    public float Delay;
    public float volume;
    public bool IsLoop;
}
