// Working replacement for Easy Save 2's static ES2 class: whether an entry exists, deleting it,
// storing raw bytes, and the storage all readers and writers go through.
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Entries live under their name: in PlayerPrefs as base64 text, as a file under
/// Application.persistentDataPath, or nowhere for the Memory location (bytes only).
/// </summary>
public static class ES2
{
    public static bool Exists(string _name)
    {
        return Exists(_name, new ES2Settings());
    }

    public static bool Exists(string _name, ES2Settings _settings)
    {
        switch (_settings.saveLocation)
        {
        case ES2Settings.SaveLocation.PlayerPrefs:
            return PlayerPrefs.HasKey(_name);
        case ES2Settings.SaveLocation.File:
            return File.Exists(FilePath(_name));
        default:
            return false;
        }
    }

    public static void Delete(string _name, ES2Settings _settings)
    {
        switch (_settings.saveLocation)
        {
        case ES2Settings.SaveLocation.PlayerPrefs:
            PlayerPrefs.DeleteKey(_name);
            PlayerPrefs.Save();
            break;
        case ES2Settings.SaveLocation.File:
            File.Delete(FilePath(_name));
            break;
        }
    }

    /// <summary>
    /// Stores the bytes as they are, e.g. a writer's bytes copied to a second location.
    /// </summary>
    public static void SaveRaw(byte[] _bytes, string _name, ES2Settings _settings)
    {
        switch (_settings.saveLocation)
        {
        case ES2Settings.SaveLocation.PlayerPrefs:
            PlayerPrefs.SetString(_name, Convert.ToBase64String(_bytes));
            // Written through at once so a crash or a second run still finds the entry.
            PlayerPrefs.Save();
            break;
        case ES2Settings.SaveLocation.File:
            string path = FilePath(_name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, _bytes);
            break;
        }
    }

    /// <summary>
    /// The stored bytes, or null when the entry does not exist (always for Memory).
    /// </summary>
    internal static byte[] LoadRaw(string _name, ES2Settings _settings)
    {
        if (!Exists(_name, _settings))
        {
            return null;
        }

        if (_settings.saveLocation == ES2Settings.SaveLocation.PlayerPrefs)
        {
            // Text that is not base64 throws here, which callers treat as an unusable entry.
            return Convert.FromBase64String(PlayerPrefs.GetString(_name));
        }

        return File.ReadAllBytes(FilePath(_name));
    }

    private static string FilePath(string _name)
    {
        return Path.Combine(Application.persistentDataPath, _name);
    }
}
