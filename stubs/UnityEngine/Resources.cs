// Stand-in for the engine's Resources and TextAsset (UnityEngine): assets the Host registered by path,
// else text files under the build output's Resources folder (path without extension, any case).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly string m_text;

        public TextAsset(string _text)
        {
            m_text = _text;
        }

        public string text { get { return m_text; } }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> s_assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        internal static void Register(string _path, Object _asset)
        {
            s_assets[_path] = _asset;
        }

        internal static void Reset()
        {
            s_assets.Clear();
        }

        public static T Load<T>(string _path) where T : Object
        {
            return Load(_path, typeof(T)) as T;
        }

        public static Object Load(string _path, Type _type)
        {
            if (s_assets.TryGetValue(_path, out Object asset))
            {
                if (_type.IsInstanceOfType(asset))
                {
                    return asset;
                }
                // Asking a prefab for one of its components, as the engine allows.
                if (asset is GameObject go && typeof(Component).IsAssignableFrom(_type))
                {
                    return go.GetComponent(_type);
                }
                return null;
            }
            if (!_type.IsAssignableFrom(typeof(TextAsset)))
            {
                return null;
            }
            string file = FindTextFile(_path);
            // Each call reads the file again and returns a new TextAsset, unlike the engine, which
            // hands back the same loaded asset object for the same path.
            return file == null ? null : new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
        }

        private static string FindTextFile(string _path)
        {
            string root = Path.Combine(AppContext.BaseDirectory, "Resources");
            if (!Directory.Exists(root))
            {
                return null;
            }
            string wanted = _path.Replace('\\', '/').Trim('/');
            foreach (string file in Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories))
            {
                string relative = Path.GetRelativePath(root, file).Replace('\\', '/');
                string withoutExtension = Path.Combine(Path.GetDirectoryName(relative) ?? "", Path.GetFileNameWithoutExtension(relative)).Replace('\\', '/');
                if (string.Equals(withoutExtension, wanted, StringComparison.OrdinalIgnoreCase))
                {
                    return file;
                }
            }
            return null;
        }
    }
}
