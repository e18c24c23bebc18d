/// <summary>
/// Resolves a sound key through SoundTemplate for SampleSound2D and GameManager.PlayEffect3D.
/// </summary>
public static class Sound2DKey2AudioProxy
{
    /// <summary>
    /// The sound table has no pitch column, so lowPitchRange is always 0 (no pitch variation).
    /// </summary>
    public static void OnKey2Audio(string key, out string path, out bool loop, out float lowPitchRange, out float volume)
    {
        SoundTemplate sound = SoundTemplate.Tem(key);
        path = sound.ClipPath;
        loop = sound.IsLoop;
        lowPitchRange = 0.0f;
        volume = sound.volume;
    }

    /// <summary>
    /// Returns the clip path of the key.
    /// </summary>
    public static string OnKey2AudioNoParam(string key)
    {
        return SoundTemplate.Tem(key).ClipPath;
    }
}
