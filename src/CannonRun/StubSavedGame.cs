    /*
     * Implements ISavedGames with no storage: every save and load reports failure through its
     * callback, the fetch reports false, no file exists and the count is zero. Callbacks run
     * before the call returns. Given to SaveGameManager, it would send Load from fetching straight
     * to the local stores, because FetchCloudFailed sees zero saves.
     */
    using System;
    using JetBrains.Annotations;
    using UnityEngine;

    namespace CannonRun
    {
        public class StubSavedGame : MonoBehaviour, ISavedGames
        {
        public void SaveGame(string _fileName, [NotNull] Action<bool> _savedDataCallback, byte[] _data, float _playTime)
        {
            _savedDataCallback(false);
        }

        public void SaveBackup(string _filename, [NotNull] Action<bool> _savedDataCallback, byte[] _data, float _playTime)
        {
            _savedDataCallback(false);
        }

        public void LoadGame(string _fileName, [NotNull] Action<string, byte[]> _loadDataCallback, [NotNull] Action _loadGameDataFailed)
        {
            _loadGameDataFailed();
        }

        public void FetchAllSavedGames([NotNull] Action<bool> _fetchedAllSaveGames)
        {
            _fetchedAllSaveGames(false);
        }

        public bool FileExists(string _fileName)
        {
            return false;
        }

        public void DeleteFile(string _fileName)
        {
          
        }

        public int NumSavedGamesAvailable()
        {
            return 0;
        }
        }
    }
