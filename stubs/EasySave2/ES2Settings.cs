// Working replacement for Easy Save 2's ES2Settings: where a save entry is kept.

/// <summary>
/// Says where ES2 reads and writes an entry. The default is a file, as for the package itself.
/// </summary>
public class ES2Settings
{
    public enum SaveLocation
    {
        File,
        PlayerPrefs,
        Memory
    }

    public SaveLocation saveLocation = SaveLocation.File;
}
