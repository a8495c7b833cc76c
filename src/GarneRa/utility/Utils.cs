using System.Collections.Generic;
using UnityEngine;

namespace GarneRa.utility
{
    public static class Utils
    {
        /// <summary>
        /// Reads the text asset at the Resources path _path as a table: one row per line, columns
        /// split on ';', tabs dropped, blank lines skipped (the same rules as the achievement
        /// table). Each row is parsed into a new T, in file order.
        /// </summary>
        public static List<T> LoadTextData<T>(string _path) where T : IData, new()
        {
            var list = new List<T>();
            var file = Resources.Load<TextAsset>(_path);
            foreach (var line in file.text.Split('\n'))
            {
                var columns = line.Replace("\t", string.Empty).Split(';');
                // A bare "\r" is what a blank line of a CRLF file leaves.
                if (columns[0] == string.Empty || columns[0] == "\r")
                {
                    continue;
                }

                var data = new T();
                data.ParseData(columns);
                list.Add(data);
            }

            return list;
        }

        /// <summary>
        /// Destroys every child object of _parent; as with Destroy, they are gone at the end of
        /// the frame.
        /// </summary>
        public static void DestroyChildren(Transform _parent)
        {
            foreach (Transform child in _parent)
            {
                Object.Destroy(child.gameObject);
            }
        }

        /// <summary>
        /// The T on _transform or on its nearest parent that has one, else null.
        /// </summary>
        public static T FindObject<T>(Transform _transform) where T : Component
        {
            for (var current = _transform; current != null; current = current.parent)
            {
                var found = current.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        /// <summary>
        /// Instantiates the prefab at the Resources path _path under _parent, keeping the
        /// prefab's local placement, names the copy _name and returns its T.
        /// </summary>
        public static T InstantiateFromResource<T>(string _path, Transform _parent, string _name) where T : Component
        {
            var prefab = Resources.Load<GameObject>(_path);
            var instance = Object.Instantiate(prefab, _parent, false);
            instance.name = _name;
            return instance.GetComponent<T>();
        }

        public static void SetLayerRecursively(GameObject _gameObject, int _layer)
        {
            _gameObject.layer = _layer;
            foreach (Transform child in _gameObject.transform)
            {
                SetLayerRecursively(child.gameObject, _layer);
            }
        }
    }
}
