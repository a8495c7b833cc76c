// Stand-in for Google Play Games' saved games (GooglePlayGames.BasicApi.SavedGame): snapshots are
// files in the game server's folder, open and committed by name; calls are recorded ("service") and
// answered at once. Signed out, every call fails with AuthenticationError.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace GooglePlayGames.BasicApi.SavedGame
{
    /// <summary>
    /// The plugin's status enum also has TimeoutError, which this stub lacks and never reports, so
    /// a timeout branch in the game cannot be reached here.
    /// </summary>
    public enum SavedGameRequestStatus
    {
        Success = 1,
        InternalError = -2,
        AuthenticationError = -3,
        BadInputError = -4,
    }

    public enum ConflictResolutionStrategy
    {
        /// <summary>
        /// The plugin offers several more strategies; here the one value is accepted and ignored,
        /// since an open never meets a conflicting copy.
        /// </summary>
        UseLongestPlaytime,
    }

    /// <summary>
    /// The plugin's metadata also gives the description, total played time and last-modified time;
    /// this stub exposes only these two.
    /// </summary>
    public interface ISavedGameMetadata
    {
        bool IsOpen { get; }
        string Filename { get; }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string _filename, DataSource _source,
            ConflictResolutionStrategy _resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> _callback);
        void FetchAllSavedGames(DataSource _source, Action<SavedGameRequestStatus, List<ISavedGameMetadata>> _callback);
        void ReadBinaryData(ISavedGameMetadata _metadata, Action<SavedGameRequestStatus, byte[]> _completedCallback);
        void CommitUpdate(ISavedGameMetadata _metadata, SavedGameMetadataUpdate _updateForMetadata, byte[] _updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> _callback);
        void Delete(ISavedGameMetadata _metadata);
    }

    /// <summary>
    /// The metadata a commit would change. The stand-in keeps only a snapshot's data, so the
    /// description and played time are taken and dropped.
    /// </summary>
    public class SavedGameMetadataUpdate
    {
        public class Builder
        {
            public Builder WithUpdatedDescription(string _description)
            {
                return this;
            }

            public Builder WithUpdatedPlayedTime(TimeSpan _newPlayedTime)
            {
                return this;
            }

            public SavedGameMetadataUpdate Build()
            {
                return new SavedGameMetadataUpdate();
            }
        }
    }

    internal sealed class SavedGameMetadata : ISavedGameMetadata
    {
        public SavedGameMetadata(string _filename, bool _isOpen)
        {
            Filename = _filename;
            IsOpen = _isOpen;
        }

        public bool IsOpen { get; set; }
        public string Filename { get; private set; }
    }

    internal sealed class SavedGameClient : ISavedGameClient
    {
        private readonly PlayGamesPlatform m_platform;
        private readonly bool m_enabled;

        public SavedGameClient(PlayGamesPlatform _platform, bool _enabled)
        {
            m_platform = _platform;
            m_enabled = _enabled;
        }

        /// <summary>
        /// The data source and strategy are not read here, unlike the plugin, which uses them to
        /// choose cache or network and to settle conflicts.
        /// </summary>
        public void OpenWithAutomaticConflictResolution(string _filename, DataSource _source,
            ConflictResolutionStrategy _resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> _callback)
        {
            Host.Record("service", "OpenWithAutomaticConflictResolution " + _filename);
            // A snapshot that does not exist yet opens empty; it is created by its first commit.
            SavedGameRequestStatus status = Check(null, false);
            _callback(status, status == SavedGameRequestStatus.Success ? new SavedGameMetadata(_filename, true) : null);
        }

        /// <summary>
        /// The data source is ignored here as well: files are listed straight from the saves
        /// folder, each closed, in ordinal name order.
        /// </summary>
        public void FetchAllSavedGames(DataSource _source, Action<SavedGameRequestStatus, List<ISavedGameMetadata>> _callback)
        {
            Host.Record("service", "FetchAllSavedGames");
            List<ISavedGameMetadata> games = new List<ISavedGameMetadata>();
            SavedGameRequestStatus status = Check(null, false);
            if (status == SavedGameRequestStatus.Success && Directory.Exists(GameServer.SavesFolder))
            {
                string[] files = Directory.GetFiles(GameServer.SavesFolder);
                Array.Sort(files, StringComparer.Ordinal);
                foreach (string file in files)
                {
                    games.Add(new SavedGameMetadata(Path.GetFileName(file), false));
                }
            }
            _callback(status, games);
        }

        public void ReadBinaryData(ISavedGameMetadata _metadata, Action<SavedGameRequestStatus, byte[]> _completedCallback)
        {
            Host.Record("service", "ReadBinaryData " + NameOf(_metadata));
            SavedGameRequestStatus status = Check(_metadata, true);
            if (status != SavedGameRequestStatus.Success)
            {
                _completedCallback(status, null);
                return;
            }
            string path = PathOf(_metadata);
            _completedCallback(status, File.Exists(path) ? File.ReadAllBytes(path) : new byte[0]);
        }

        public void CommitUpdate(ISavedGameMetadata _metadata, SavedGameMetadataUpdate _updateForMetadata, byte[] _updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> _callback)
        {
            Host.Record("service", "CommitUpdate " + NameOf(_metadata) + " (" + _updatedBinaryData.Length + " bytes)");
            SavedGameRequestStatus status = Check(_metadata, true);
            if (status != SavedGameRequestStatus.Success)
            {
                _callback(status, null);
                return;
            }
            Directory.CreateDirectory(GameServer.SavesFolder);
            File.WriteAllBytes(PathOf(_metadata), _updatedBinaryData);
            // A commit closes the snapshot, as on the service: the next write opens it again.
            ((SavedGameMetadata)_metadata).IsOpen = false;
            _callback(status, new SavedGameMetadata(_metadata.Filename, false));
        }

        public void Delete(ISavedGameMetadata _metadata)
        {
            Host.Record("service", "Delete " + NameOf(_metadata));
            if (Check(_metadata, false) == SavedGameRequestStatus.Success && File.Exists(PathOf(_metadata)))
            {
                File.Delete(PathOf(_metadata));
            }
        }

        private SavedGameRequestStatus Check(ISavedGameMetadata _metadata, bool _mustBeOpen)
        {
            if (!m_platform.localUser.authenticated)
            {
                return SavedGameRequestStatus.AuthenticationError;
            }
            if (!m_enabled)
            {
                return SavedGameRequestStatus.InternalError;
            }
            if (_mustBeOpen && (_metadata == null || !_metadata.IsOpen))
            {
                return SavedGameRequestStatus.BadInputError;
            }
            return SavedGameRequestStatus.Success;
        }

        private static string NameOf(ISavedGameMetadata _metadata)
        {
            return _metadata != null ? _metadata.Filename : "(none)";
        }

        private static string PathOf(ISavedGameMetadata _metadata)
        {
            return Path.Combine(GameServer.SavesFolder, _metadata.Filename);
        }
    }
}
