// Stand-in for Unity's Resources and TextAsset (UnityEngine): a TextAsset is the file "<directory>/<path>.txt";
// a GameObject is the prefab a host or test put at the path (stand-in-only Put), else a blank placeholder;
// any other asset is a blank instance. Loads of one path and type give the same object.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public sealed class Resources
    {
        static readonly Dictionary<(Type, string), Object> sAssets = new Dictionary<(Type, string), Object>();

        public static string directory = Path.Combine(AppContext.BaseDirectory, "Resources");

        // The prefab becomes an asset: it leaves the scene (no updates, not found, kept across scene loads);
        // components added to it afterwards do not wake until a clone of it does.
        public static void Put(string path, GameObject prefab)
        {
            prefab.mAsset = true;
            sAssets[(typeof(GameObject), path)] = prefab;
        }

        public static T Load<T>(string path) where T : Object
        {
            if (sAssets.TryGetValue((typeof(T), path), out Object found) && found) return (T)found;
            string shortName = path.Substring(path.LastIndexOf('/') + 1);
            Object asset;
            if (typeof(T) == typeof(TextAsset))
            {
                string file = Path.Combine(directory, path + ".txt");
                if (!File.Exists(file)) return null;
                asset = new TextAsset(File.ReadAllText(file));
            }
            else if (typeof(T) == typeof(GameObject))
            {
                var placeholder = new GameObject(shortName);
                placeholder.mAsset = true;
                asset = placeholder;
            }
            else
            {
                asset = (Object)Activator.CreateInstance(typeof(T), true);
            }
            asset.name = shortName;
            sAssets[(typeof(T), path)] = asset;
            return (T)asset;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset() : this("")
        {
        }

        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }
}
