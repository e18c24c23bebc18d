// Stand-in for the maker's 2D sound player SampleSound2D: a sound key is resolved through the game's delegates,
// its AudioClip loaded from Resources and played on pooled AudioSources of one object kept across scenes.
using System.Collections.Generic;
using UnityEngine;

public static class SampleSound2D
{
    public delegate void Key2Audio(string key, out string path, out bool loop, out float lowPitchRange, out float volume);
    public delegate string Key2AudioNoParam(string key);

    public static Key2Audio OnKey2Audio;
    // The clip path of a key (background music).
    public static Key2AudioNoParam OnKey2AudioNoParam;

    public static bool IsSoundEffectMute { get; set; }

    // Starts the delayed effects when they are due.
    class Host : MonoBehaviour
    {
        public readonly List<KeyValuePair<AudioSource, float>> delayed = new List<KeyValuePair<AudioSource, float>>();

        void Update()
        {
            foreach (var d in delayed.ToArray())
            {
                if (d.Value > Time.time) continue;
                delayed.Remove(d);
                d.Key.Play();
            }
        }
    }

    static Host sHost;
    static AudioSource sBackground;
    static readonly Dictionary<AudioSource, string> sKeys = new Dictionary<AudioSource, string>();

    // The pool's object, made again if a scene load or a test destroyed it.
    static Host Pool()
    {
        if (!sHost)
        {
            var go = new GameObject("SampleSound2D");
            Object.DontDestroyOnLoad(go);
            sHost = go.AddComponent<Host>();
            sBackground = go.AddComponent<AudioSource>();
            sKeys.Clear();
        }
        return sHost;
    }

    // The pitch is lowered at random by up to the larger of pitchRange and the key's own range.
    public static void PlayEffect(string key, bool loop = false, float delay = 0, float pitchRange = 0)
    {
        if (IsSoundEffectMute) return;
        OnKey2Audio(key, out string path, out bool keyLoop, out float lowPitchRange, out float volume);
        AudioSource source = FreeSource();
        source.clip = Resources.Load<AudioClip>(path);
        source.loop = loop || keyLoop;
        source.volume = volume;
        float range = Mathf.Max(pitchRange, lowPitchRange);
        source.pitch = range > 0f ? 1f - Random.Range(0f, range) : 1f;
        sKeys[source] = key;
        if (delay > 0f) Pool().delayed.Add(new KeyValuePair<AudioSource, float>(source, Time.time + delay));
        else source.Play();
    }

    public static void StopEffect(string key)
    {
        foreach (var pair in sKeys)
        {
            if (pair.Value != key || !pair.Key) continue;
            pair.Key.Stop();
            Pool().delayed.RemoveAll(d => d.Key == pair.Key);
        }
    }

    static AudioSource FreeSource()
    {
        Host h = Pool();
        foreach (AudioSource s in h.gameObject.GetComponents<AudioSource>())
        {
            if (s != sBackground && !s.isPlaying && !h.delayed.Exists(d => d.Key == s)) return s;
        }
        return h.gameObject.AddComponent<AudioSource>();
    }

    // The music starts at the volume at once (fade is not applied).
    public static void PlayBackground(string key, float volume, float fade)
    {
        Pool();
        sBackground.clip = Resources.Load<AudioClip>(OnKey2AudioNoParam(key));
        sBackground.loop = true;
        sBackground.volume = volume;
        sBackground.Play();
    }

    public static void StopBackground()
    {
        if (sHost) sBackground.Stop();
    }
}
