using System;

namespace CannonRun
{
    /// <summary>
    /// Saved games on the platform's game service, as SaveGameManager uses them. Results come
    /// back through the callbacks.
    /// </summary>
    public interface ISavedGames
    {
        void SaveGame(string _fileName, Action<bool> _savedDataCallback, byte[] _data, float _playTime);
        void SaveBackup(string _fileName, Action<bool> _savedDataCallback, byte[] _data, float _playTime);
        void LoadGame(string _fileName, Action<string, byte[]> _loadDataCallback, Action _loadGameDataFailed);
        void FetchAllSavedGames(Action<bool> _fetchedAllSavedGames);
        bool FileExists(string _fileName);
        void DeleteFile(string _fileName);
        int NumSavedGamesAvailable();
    }
}
