/*
 * Loads and saves the player's PersistentPlayerData in three stores at once: PlayerPrefs, a local
 * file and a cloud saved-games service, with a backup copy kept under a second file name. A load
 * is a state machine stepped each frame. It fetches the cloud list, loads the cloud copy if there
 * is one, loads both local copies, then picks one entry of m_loadDecisionList by Juice, moving to
 * the backup states when none is valid or the chosen one has zero Juice. The result reaches the
 * callback given to Load or LoadBackup, and no new load is accepted until the machine is idle
 * again. Saving writes tagged data once to PlayerPrefs and reuses those bytes for the file and the
 * cloud. SaveBackup chains a backup load into a save that keeps whichever backup has more Hearts,
 * the new data winning a tie.
 */
using System;
using System.Collections.Generic;
using CannonRun;
using GarneRa.FSM;
using JetBrains.Annotations;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

namespace CannonRun
{
    public class SaveGameManager : Singleton<SaveGameManager>
    {
        /// <summary>
        /// Index of each store in m_loadDecisionList and the type code taken by DeleteFile and
        /// SaveCorrupted; NUM_DATA is the count ResetLoadData builds, so a new store needs an index
        /// below it and a case in both switches.
        /// </summary>
        public const int CLOUD_DATA = 0;
        public const int PREFS_DATA = 1;
        public const int FILE_DATA = 2;
        public const int NUM_DATA = 3;

        /// <summary>
        /// Main and backup file names, used unchanged in PlayerPrefs, on disk and in the cloud.
        /// </summary>
        public const string SAVE_GAME_FILE = "crsvg.dat";
        public const string BACKUP_SAVE_GAME_FILE = "crsvg.bak";
        /// <summary>
        /// Written as the Version tag of every save; LoadWithTags reads it back into Version,
        /// giving 0 when the tag is missing.
        /// </summary>
        public const int SAVE_GAME_VERSION = 3;
        public const long MAX_DIFF_TIME_STAMP = 5000L;

        public Texture2D SaveIcon;

        /// <summary>
        /// One settings object per location: memory parses cloud bytes, PlayerPrefs receives the
        /// tagged write, and file receives a raw copy of the same bytes.
        /// </summary>
        private ES2Settings m_memSettings;
        private ES2Settings m_prefSettings;
        private ES2Settings m_fileSettings;

        /// <summary>
        /// Cloud store, set in Awake and used to fetch, load, save, check and delete files.
        /// </summary>
        private ISavedGames m_savedGameInterface;

        /// <summary>
        /// One entry per store, indexed by CLOUD_DATA, PREFS_DATA and FILE_DATA; rebuilt at the
        /// start of each load and before each switch to the backup states.
        /// </summary>
        private List<LoadDecisionData> m_loadDecisionList;

        /// <summary>
        /// Set by the fetch callback and read by both fetch conditions.
        /// </summary>
        private bool m_fetchedAllSavedGames = false;
        private bool m_oldSavedGame = false;
        /// <summary>
        /// Set only when the cloud has no main file; StateLoadLocal keeps it true only if no save
        /// or backup exists anywhere.
        /// </summary>
        private bool m_firstSaveGame;

        /// <summary>
        /// The two flags that move STATE_LOAD_LOCAL on; each run of StateLoadLocal sets exactly one
        /// of them.
        /// </summary>
        private bool m_loadingDone = false;
        private bool m_loadingBackup;

        /// <summary>
        /// Callback of the running load, called with null when there is nothing to load, or with
        /// the chosen store's data.
        /// </summary>
        private Action<PersistentPlayerData> m_loadingFinished;

        private PersistentPlayerData m_saveData;
        /// <summary>
        /// Data handed to SaveBackup, kept until LoadBackup answers SaveBackupAll.
        /// </summary>
        private PersistentPlayerData m_newBackupData;
        
        /// <summary>
        /// Writers kept between a save and its cloud callback; the main writer is also used by
        /// SaveCorrupted.
        /// </summary>
        private ES2Writer m_es2Writer, m_es2BackupWriter;
        
        /// <summary>
        /// State ids registered in InitStateMachine; Load starts at STATE_FETCH_CLOUD, LoadBackup
        /// at STATE_LOADBACKUP_CLOUD, and both require STATE_IDLE.
        /// </summary>
        public static readonly int STATE_FETCH_CLOUD = GarneRa.utility.Enum.Init(0);
        public static readonly int STATE_LOAD_CLOUD = GarneRa.utility.Enum.Inc();
        public static readonly int STATE_LOAD_LOCAL = GarneRa.utility.Enum.Inc();
        public static readonly int STATE_LOADBACKUP_CLOUD = GarneRa.utility.Enum.Inc();
        public static readonly int STATE_LOADBACKUP_LOCAL = GarneRa.utility.Enum.Inc();
        public static readonly int STATE_IDLE = GarneRa.utility.Enum.Inc();

        public FSM Fsm { get; set; }
        /// <summary>
        /// Milliseconds taken from DateTime ticks, which count 100 ns each, so ticks / 10000:
        /// 25,000,000 ticks give 2,500. Each save sets it to now; each load replaces it with the
        /// file's tag, or 0 without one.
        /// </summary>
        public long TimeStamp { get; set; }
        public int Version { get; private set; }

        /// <summary>
        /// A call while any load runs gets null at once, the same answer as "no save". Every flag
        /// is cleared and the list rebuilt before the state change, so no condition fires on the
        /// previous run's values.
        /// </summary>
        public void Load([NotNull] Action<PersistentPlayerData> _loadingFinished)
        {
            if (Fsm.GetState() != STATE_IDLE)
            {
                _loadingFinished(null);
                return;
            }

            ResetLoadData();
            m_fetchedAllSavedGames = false;
            m_loadingDone = false;
            m_loadingBackup = false;
            m_oldSavedGame = false;
            m_firstSaveGame = false;
            m_loadingFinished = _loadingFinished;
            Fsm.SetState(STATE_FETCH_CLOUD);
        }

        /// <summary>
        /// Loads only the backup, cloud first, then local; it clears m_loadingDone but leaves the
        /// other load flags as they are.
        /// </summary>
        public void LoadBackup([NotNull] Action<PersistentPlayerData> _loadingFinished)
        {
            if (Fsm.GetState() != STATE_IDLE)
            {
                _loadingFinished(null);
                return;
            }

            ResetLoadData();
            m_loadingDone = false;
            m_loadingFinished = _loadingFinished;
            Fsm.SetState(STATE_LOADBACKUP_CLOUD);
        }

        /// <summary>
        /// Writes to all three stores through SaveAll, whatever state the load machine is in.
        /// </summary>
        public void Save(PersistentPlayerData _data)
        {
            m_saveData = _data;
            SaveAll(m_saveData);
        }

        /// <summary>
        /// Fresh entries start with LoadOk and Loaded false and an empty PersistentPlayerData, so
        /// LoadCloudDone waits again and no earlier result leaks into the next decision.
        /// </summary>
        private void ResetLoadData()
        {
            m_loadDecisionList = new List<LoadDecisionData>();
            for (int i = 0; i < NUM_DATA; i++)
            {
                m_loadDecisionList.Add(new LoadDecisionData(i));
            }
        }

        /// <summary>
        /// Fills _playerData from the named file in _settings when _data is null, otherwise from
        /// the given bytes, and answers whether parsing succeeded. A missing file gives false with
        /// no dialog; any exception is shown in a dialog and gives false. Each call that opens a
        /// file overwrites Version and TimeStamp, so after StateLoadLocal they hold the last file
        /// opened, which need not be the one chosen.
        /// </summary>
        private bool LoadWithTags(PersistentPlayerData _playerData, ES2Settings _settings, string _fileName, byte[] _data)
        {
            try
            {
                if (_data == null && !ES2.Exists(_fileName, _settings)) 
                    return false;
                
                // Disposed when the try block is left, also when reading throws.
                using ES2Reader reader = _data == null ? ES2Reader.Create(_fileName, _settings) : ES2Reader.Create(_data, _settings);

                TimeStamp = DateTime.UtcNow.Ticks / 10000;

                // A save without these tags still loads, with Version and TimeStamp read as 0.
                Version = reader.TagExists("Version") ? reader.Read<int>("Version") : 0;
                TimeStamp = reader.TagExists("TimeStamp") ? reader.Read<long>("TimeStamp") : 0;

                // Success comes only from PersistentPlayerData.LoadWithTags; Version is not
                // checked.
                bool success = _playerData.LoadWithTags(reader);
                
                if(Debug.isDebugBuild)
                {
                    string log = "loading new save file from: ";
                    if(_data != null)
                        log += "cloud";
                    else if(_settings.saveLocation == ES2Settings.SaveLocation.PlayerPrefs)
                        log += "playerprefs";
                    else
                        log += "file";
                    Debug.Log(log);
                }
                return success;
            }
            catch (Exception ex)
            {
                ShowMessage(ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Failure callback for cloud loads, also called directly when no cloud file exists;
        /// setting Loaded lets LoadCloudDone move the machine on.
        /// </summary>
        public void CloudDataFailedToLoad()
        {
            if (Debug.isDebugBuild)
                Debug.Log("load from cloud failed!");
            m_loadDecisionList[CLOUD_DATA].LoadOk = false;
            m_loadDecisionList[CLOUD_DATA].Loaded = true;
        }

        /// <summary>
        /// Success callback: null or empty bytes count as a failed load; otherwise the bytes are
        /// parsed with memory settings into the cloud entry.
        /// </summary>
        public void CloudDataLoaded(string _fileName, byte[] _dataLoaded)
        {
            if (_dataLoaded == null || _dataLoaded.Length == 0)
            {
                m_loadDecisionList[CLOUD_DATA].LoadOk = false;
            }
            else
                m_loadDecisionList[CLOUD_DATA].LoadOk = LoadWithTags(m_loadDecisionList[CLOUD_DATA].Data, m_memSettings, _fileName, _dataLoaded);

            if (Debug.isDebugBuild)
                Debug.Log("load from cloud:" + _fileName + " result: " + m_loadDecisionList[CLOUD_DATA].LoadOk);
            
            // Set after LoadOk, so the cloud entry is complete whenever LoadCloudDone reports it
            // loaded.
            m_loadDecisionList[CLOUD_DATA].Loaded = true;
        }

        /// <summary>
        /// Returns the raw bytes of the main save held in PlayerPrefs, or null when there is none.
        /// </summary>
        public byte[] GetSaveFileData()
        {
            if (!ES2.Exists(SAVE_GAME_FILE, m_prefSettings))
                return null;
            using ES2Reader reader = ES2Reader.Create(SAVE_GAME_FILE, m_prefSettings);
            return reader.stream.ReadAllBytes();
        }

        /// <summary>
        /// Refuses with false while a load runs. Otherwise it deletes main and backup from all
        /// three stores, and each DeleteFile shows its own dialog, found or not, so six dialogs
        /// appear.
        /// </summary>
        public bool StartNewSaveGame()
        {
            if (Fsm.GetState() != STATE_IDLE)
                return false;
            
            DeleteFile(SAVE_GAME_FILE, CLOUD_DATA);
            DeleteFile(SAVE_GAME_FILE, PREFS_DATA);
            DeleteFile(SAVE_GAME_FILE, FILE_DATA);

            DeleteFile(BACKUP_SAVE_GAME_FILE, CLOUD_DATA);
            DeleteFile(BACKUP_SAVE_GAME_FILE, PREFS_DATA);
            DeleteFile(BACKUP_SAVE_GAME_FILE, FILE_DATA);

            return true;
        }

        /// <summary>
        /// Deletes one file from one store; an unknown _type returns without a log. Local stores go
        /// through ES2 with the matching settings, cloud through m_savedGameInterface; a missing
        /// file is logged and, by default, shown, and nothing is deleted.
        /// </summary>
        public void DeleteFile(string _fileName, int _type, bool _showMessage = true)
        {
            ES2Settings settings;
            string message;

            switch(_type)
            {
            case CLOUD_DATA:
                message = "cloud";
                settings = m_memSettings;
                break;
            case PREFS_DATA:
                message = "prefs";
                settings = m_prefSettings;
                break;
            case FILE_DATA:
                message = "file";
                settings = m_fileSettings;
                break;
            default:
                return;
            }

            string msg;

            if (message != "cloud")
            {
                if (!ES2.Exists(_fileName, settings))
                {
                    msg = _fileName + " type:" + message + " not Found!";

                    Debug.Log(msg);
                    if (_showMessage)
                        ShowMessage(msg);
                    return;
                }
                
                msg = _fileName + " type:" + message + " deleted!";
                ES2.Delete(_fileName, settings);
                
                Debug.Log(msg);
                if (_showMessage)
                    ShowMessage(msg);
            }
            else
            {
                if (!m_savedGameInterface.FileExists(_fileName))
                {
                    msg = _fileName + " type:" + message + " not Found!";

                    Debug.Log(msg);
                    if (_showMessage)
                        ShowMessage(msg);
                    return;
                }
                m_savedGameInterface.DeleteFile(_fileName);

                msg = _fileName + " type:" + message + " deleted!";
                Debug.Log(msg);
                if (_showMessage)
                    ShowMessage(msg);
            }
        }
        
        /// <summary>
        /// Writes Version, a fresh TimeStamp and the player data through a new writer and commits
        /// it only when the player data reports success. The writer comes back through ref even on
        /// failure, so the caller can dispose it or copy its stream bytes to the other stores.
        /// </summary>
        private bool SaveWithTags(PersistentPlayerData _data, string _fileName, ES2Settings _settings, ref ES2Writer _writer)
        {
            try
            {
                // A writer still waiting for its cloud callback is replaced here; the cloud save
                // already has its bytes.
                if (_writer != null)
                    _writer.Dispose();
                _writer = ES2Writer.Create(_fileName, _settings);

                bool success;
                DateTime now = DateTime.UtcNow;
                
                TimeStamp = now.Ticks / 10000;

                _writer.Write(SAVE_GAME_VERSION, "Version");
                _writer.Write(TimeStamp, "TimeStamp");

                success = _data.SaveWithTags(_writer);

                // On failure nothing is committed, but TimeStamp has already moved to now.
                if (success)
                    _writer.Save(false);

                return success;
            }
            catch (Exception ex)
            {
                ShowMessage(ex.Message);  
            }
            return false;
        }

        /// <summary>
        /// Same as SaveWithTags, but writes the player data corrupted.
        /// </summary>
        private bool SaveWithTagsCorrupted(PersistentPlayerData _data, string _fileName, ES2Settings _settings, ref ES2Writer _writer, bool _corruptStars)
        {
            try
            {
                // A writer still waiting for its cloud callback is replaced here; the cloud save
                // already has its bytes.
                if (_writer != null)
                    _writer.Dispose();
                _writer = ES2Writer.Create(_fileName, _settings);

                bool success;
                DateTime now = DateTime.UtcNow;

                TimeStamp = now.Ticks / 10000;

                _writer.Write(SAVE_GAME_VERSION, "Version");
                _writer.Write(TimeStamp, "TimeStamp");
                
                // Same header as SaveWithTags, so a corrupted file still carries valid Version and
                // TimeStamp tags and only the player data part differs.
                success = _data.SaveWithTagsCorrupted(_writer, _corruptStars);

                if (success)
                    _writer.Save(false);

                return success;
            }
            catch (Exception ex)
            {
                ShowMessage(ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Marks the fetch finished; FetchCloudSuccessful and FetchCloudFailed then choose by
        /// NumSavedGamesAvailable.
        /// </summary>
        public void FetchedAllSavedGames(bool _success)
        {
            m_fetchedAllSavedGames = true;
        }

        /// <summary>
        /// Registers the load path: fetch, cloud load when cloud saves exist, then local load,
        /// which ends in idle or goes on to backup cloud and backup local before idle. The backup
        /// cloud state reuses LoadCloudDone, which is why the list is reset before m_loadingBackup
        /// is set. The machine starts idle.
        /// </summary>
        private void InitStateMachine()
        {
            Fsm = new FSM("SaveGameManager", false);

            //step 0 try cloud load
            Fsm.AddState(STATE_FETCH_CLOUD, StateFetchCloud, "Fetch Cloud");
            Fsm.AddTransition(STATE_FETCH_CLOUD, FetchCloudSuccessful, STATE_LOAD_CLOUD);
            Fsm.AddTransition(STATE_FETCH_CLOUD, FetchCloudFailed, STATE_LOAD_LOCAL);

            //step 1, if succesfully load data 
            Fsm.AddState(STATE_LOAD_CLOUD, StateLoadCloud, "Load Cloud");

            //step 2, load from all three possible sources
            Fsm.AddTransition(STATE_LOAD_CLOUD, LoadCloudDone, STATE_LOAD_LOCAL);
            Fsm.AddState(STATE_LOAD_LOCAL, StateLoadLocal, "Load Local");

            //if no file exists, ok state idle, else try loading from backup
            Fsm.AddTransition(STATE_LOAD_LOCAL, LoadingDone, STATE_IDLE);

            // Both exits of the local state depend on flags that StateLoadLocal sets one at a
            // time, so the order of these two lines does not decide between them.
            Fsm.AddTransition(STATE_LOAD_LOCAL, LoadingBackup, STATE_LOADBACKUP_CLOUD);
            //step 3, load backup from cloud
            Fsm.AddState(STATE_LOADBACKUP_CLOUD, StateLoadBackupCloud, "Load Backup Cloud");
            Fsm.AddTransition(STATE_LOADBACKUP_CLOUD, LoadCloudDone, STATE_LOADBACKUP_LOCAL);

            //step 4, load backup locally
            Fsm.AddState(STATE_LOADBACKUP_LOCAL, StateLoadBackupLocal, "Load Backup Local");
            Fsm.AddTransition(STATE_LOADBACKUP_LOCAL, LoadingDone, STATE_IDLE);



            Fsm.AddState(STATE_IDLE, StateIdle, "Idle");
            Fsm.SetState(STATE_IDLE);
        }

        /// <summary>
        /// Nothing happens while idle; Load, LoadBackup, StartNewSaveGame and SaveBackup all
        /// require this state.
        /// </summary>
        private void StateIdle(int _event)
        {
            
        }

        /// <summary>
        /// Like each state here, it acts only on entry: it asks the cloud store for its saved
        /// games, and the answer arrives in FetchedAllSavedGames.
        /// </summary>
        private void StateFetchCloud(int _event)
        {
            if (_event != FSM.ON_ENTER)
                return;

            m_savedGameInterface.FetchAllSavedGames(FetchedAllSavedGames);
        }

        private void StateLoadCloud(int _event)
        {
            if (_event != FSM.ON_ENTER)
                return;

            // A cloud without a main file is handled as a failed cloud load and marks this run as
            // a possible first game.
            if (m_savedGameInterface.FileExists(SAVE_GAME_FILE))
                m_savedGameInterface.LoadGame(SAVE_GAME_FILE, CloudDataLoaded, CloudDataFailedToLoad);
            else
            {
                CloudDataFailedToLoad();
                m_firstSaveGame = true;
            }
        }

        private void StateLoadLocal(int _event)
        {
            if (_event != FSM.ON_ENTER)
                return;

            // Both local loads run synchronously, so after these lines every entry is final; the
            // cloud entry was final before this state was entered, or still as reset after a
            // failed fetch.
            m_loadDecisionList[PREFS_DATA].LoadOk = LoadWithTags(m_loadDecisionList[PREFS_DATA].Data, m_prefSettings, SAVE_GAME_FILE, null);
            m_loadDecisionList[FILE_DATA].LoadOk = LoadWithTags(m_loadDecisionList[FILE_DATA].Data, m_fileSettings, SAVE_GAME_FILE, null);

            LoadDecisionData mostRecent = FindMostRecentAndValidSavedgame();

            if (mostRecent == null)
            {
                //sanity check did save files just vanish, but are there backup files?
                m_firstSaveGame &= (!m_loadDecisionList[PREFS_DATA].LoadOk && 
                                   !m_loadDecisionList[FILE_DATA].LoadOk &&
                                   !m_loadDecisionList[CLOUD_DATA].LoadOk &&
                                   !ES2.Exists(BACKUP_SAVE_GAME_FILE, m_fileSettings) &&
                                   !ES2.Exists(BACKUP_SAVE_GAME_FILE, m_prefSettings) &&
                                   !m_savedGameInterface.FileExists(BACKUP_SAVE_GAME_FILE));
                
                if(Debug.isDebugBuild)
                    Debug.Log("firstsaveGame:" +m_firstSaveGame);
                
                if (m_firstSaveGame)
                {
                    if(Debug.isDebugBuild)
                        Debug.Log("Very First SaveGame! -> player just started");
                    m_loadingDone = true;
                    m_loadingFinished(null);
                    return;
                }

                if(Debug.isDebugBuild)
                    Debug.Log("There were no valid savegames availabe! Trying to load backup now!");
                
                // Reset before the flag, so the backup cloud state waits for a new cloud result
                // instead of the old one.
                ResetLoadData();
                m_loadingBackup = true;
                return;
            }

            if(Debug.isDebugBuild)
                Debug.Log("most recent data is:" + mostRecent.DataType + " invalidCount: " + mostRecent.Data.InvalidCount);

            //the 0 juice save file is a bit suspicious, try loading backup file!
            bool backupExists = ES2.Exists(BACKUP_SAVE_GAME_FILE, m_fileSettings) ||
                                ES2.Exists(BACKUP_SAVE_GAME_FILE, m_prefSettings) ||
                                m_savedGameInterface.FileExists(BACKUP_SAVE_GAME_FILE);

            // A chosen save with Juice 0 gives way to a backup attempt when any backup file
            // exists: prefs at Juice 0 with a backup on disk goes to the backup states, while
            // Juice 0 with no backup anywhere is returned as it is.
            if (mostRecent.Data.Juice == 0 && backupExists)
            {
                ResetLoadData();
                m_loadingBackup = true;
                return;
            }
            
            // The callback runs before m_loadingDone is set and the machine is still in this
            // state, so a Load made from inside the callback gets null.
            m_loadingFinished(mostRecent.Data);
            m_loadingDone = true;

            //force these potential old saves to be deleted, and make sure all saves are happening
            if(m_oldSavedGame)
            {
                if (Debug.isDebugBuild)
                    Debug.Log("old savefiles are going to be deleted, new saves are created");
                SaveAll(mostRecent.Data);
            }
        }

        private void StateLoadBackupCloud(int _event)
        {
            if (_event != FSM.ON_ENTER)
                return;

            m_loadingDone = false;
            // Uses the same cloud entry and callbacks as the main cloud load; StateLoadBackupLocal
            // sets m_loadingDone again to leave for idle.
            if (m_savedGameInterface.FileExists(BACKUP_SAVE_GAME_FILE))
                m_savedGameInterface.LoadGame(BACKUP_SAVE_GAME_FILE, CloudDataLoaded, CloudDataFailedToLoad);
            else
                CloudDataFailedToLoad();
        }

        private void StateLoadBackupLocal(int _event)
        {
            if (_event != FSM.ON_ENTER)
                return;

            // Reads the backup from prefs and file as StateLoadLocal reads the main save, then
            // picks by the same rule, without the Juice or first-game checks.
            m_loadDecisionList[PREFS_DATA].LoadOk = LoadWithTags(m_loadDecisionList[PREFS_DATA].Data, m_prefSettings, BACKUP_SAVE_GAME_FILE, null);
            m_loadDecisionList[FILE_DATA].LoadOk = LoadWithTags(m_loadDecisionList[FILE_DATA].Data, m_fileSettings, BACKUP_SAVE_GAME_FILE, null);

            // Unlike StateLoadLocal, every outcome of this state ends the load.
            m_loadingDone = true;

            LoadDecisionData mostRecent = FindMostRecentAndValidSavedgame();
            if (mostRecent == null)
            {
                if (Debug.isDebugBuild)
                    Debug.Log("There was no valid backup available, start a new savegame");
                m_loadingFinished(null);
                return;
            }

            m_loadingFinished(mostRecent.Data);
        }

        /// <summary>
        /// Loads the current backup first; SaveBackupAll then decides whether to replace it. Skipped
        /// while a load runs, since LoadBackup would then answer null as if there were no backup.
        /// </summary>
        public void SaveBackup(PersistentPlayerData _newData)
        {
            if (_newData == null || Fsm.GetState() != STATE_IDLE)
                return;

            m_newBackupData = _newData;
            LoadBackup(SaveBackupAll);
        }

        /// <summary>
        /// Callback of the backup load: an existing backup with more Hearts than the new data is
        /// kept; equal or fewer Hearts, or no backup, lets the new data overwrite it. A backup with
        /// 12 Hearts against new data with 9 stays; new data with 12 replaces it.
        /// </summary>
        private void SaveBackupAll(PersistentPlayerData _backupData)
        {
            if(_backupData != null && _backupData.Hearts > m_newBackupData.Hearts)
                return;
            
            if (!SaveWithTags(m_newBackupData, BACKUP_SAVE_GAME_FILE, m_prefSettings, ref m_es2BackupWriter))
            {
                if(m_es2BackupWriter != null)
                    m_es2BackupWriter.Dispose();
                m_es2BackupWriter = null;
                return;
            }
            // The bytes written to PlayerPrefs are copied raw to the file store and then sent to
            // the cloud, so all three backups match.
            ES2.SaveRaw(m_es2BackupWriter.stream.ReadAllBytes(), BACKUP_SAVE_GAME_FILE, m_fileSettings);
            
            // Juice is passed as the cloud store's play-time value.
            m_savedGameInterface.SaveBackup(BACKUP_SAVE_GAME_FILE, CloudBackupDataSaved, m_es2BackupWriter.stream.ReadAllBytes(), m_newBackupData.Juice);
        }

        /// <summary>
        /// Both fetch conditions stay false until FetchedAllSavedGames has run, so the fetch state
        /// waits for the callback; after that exactly one of them holds.
        /// </summary>
        private bool FetchCloudSuccessful()
        {
            return m_fetchedAllSavedGames && m_savedGameInterface.NumSavedGamesAvailable() > 0;
        }

        private bool FetchCloudFailed()
        {
            return m_fetchedAllSavedGames && m_savedGameInterface.NumSavedGamesAvailable() == 0;
        }
        
        /// <summary>
        /// Serves both cloud states and reads only the cloud entry's Loaded flag.
        /// </summary>
        private bool LoadCloudDone()
        {
            return m_loadDecisionList[CLOUD_DATA].Loaded;
        }

        private bool LoadingBackup()
        {
            return m_loadingBackup;
        }

        private bool LoadingDone()
        {
            return m_loadingDone;
        }

        /// <summary>
        /// Writes the main save to PlayerPrefs, copies the bytes to the file store, then sends them
        /// to the cloud. A failed write disposes the writer and stops before the file and cloud
        /// copies, so they keep their old contents.
        /// </summary>
        private void SaveAll(PersistentPlayerData _data)
        {
            if (!SaveWithTags(_data, SAVE_GAME_FILE, m_prefSettings, ref m_es2Writer))
            {
                if(m_es2Writer != null)
                    m_es2Writer.Dispose();
                m_es2Writer = null;
                return;
            }
            ES2.SaveRaw(m_es2Writer.stream.ReadAllBytes(), SAVE_GAME_FILE, m_fileSettings);


            // The writer is disposed in CloudDataSaved, or by a second save that comes before that
            // callback; either way the cloud save keeps its own copy of the bytes.
            m_savedGameInterface.SaveGame(SAVE_GAME_FILE, CloudDataSaved, m_es2Writer.stream.ReadAllBytes(), _data.Juice);
            
        }

        /// <summary>
        /// Writes corrupted data to one store under any file name. Prefs and file writers are
        /// disposed right after writing; for cloud the data is written to memory and its bytes sent
        /// on, with disposal in CloudDataSaveCorrupted. An unknown _type returns without a dialog;
        /// otherwise the dialog appears whether the write worked or not.
        /// </summary>
        public void SaveCorrupted(PersistentPlayerData _data, string _fileName, int _type, bool _corruptStars)
        {
            ES2Settings settings;
            string message;
            switch (_type)
            {
            case CLOUD_DATA:
                message = "cloud";
                settings = m_memSettings;
                break;
            case PREFS_DATA:
                message = "prefs";
                settings = m_prefSettings;
                break;
            case FILE_DATA:
                message = "file";
                settings = m_fileSettings;
                break;
            default:
                return;
            }
            if (message != "cloud")
            {
                SaveWithTagsCorrupted(_data, _fileName, settings, ref m_es2Writer, _corruptStars);
                m_es2Writer.Dispose();
                m_es2Writer = null;
            }
            else
            {
                SaveWithTagsCorrupted(_data, _fileName, settings, ref m_es2Writer, _corruptStars);
                m_savedGameInterface.SaveGame(_fileName, CloudDataSaveCorrupted, m_es2Writer.stream.ReadAllBytes(), _data.Juice);
            }
            
            ShowMessage("game data is now currupted and save to " + _fileName + " Type:" + message);
        }

        private void CloudDataSaveCorrupted(bool _success)
        {
            if (Debug.isDebugBuild)
                Debug.Log(_success ? "corrupted save game was saved in cloud successfully" : "save game failed to save in cloud!");
            if(m_es2Writer != null)
                m_es2Writer.Dispose();
            m_es2Writer = null;

        }

        /// <summary>
        /// Cloud callback of SaveAll; the save result goes only to the debug log.
        /// </summary>
        private void CloudDataSaved(bool _success)
        {
            if (Debug.isDebugBuild)
                Debug.Log(_success ? "save game was saved in cloud successfully" : "save game failed to save in cloud!");
            if(m_es2Writer != null)
                m_es2Writer.Dispose();
            m_es2Writer = null;
        }

        private void CloudBackupDataSaved(bool _success)
        {
            if(Debug.isDebugBuild)
                Debug.Log(_success ? "backup save game was saved in cloud successfully" : "backup save game failed to save in cloud!");
            if(m_es2BackupWriter != null)
                m_es2BackupWriter.Dispose();
            m_es2BackupWriter = null;
        }

        /// <summary>
        /// Chooses by highest Juice, not by TimeStamp. Among stores with LoadOk it finds the
        /// largest Juice, then returns the first store in cloud, prefs, file order with that Juice
        /// and an InvalidCount of 0. Cloud 120/0, prefs 150/2 and file 150/0 give file; if file
        /// were 150/1, the answer is null. With no LoadOk store, longestJuice stays int.MinValue
        /// and the answer is null.
        /// </summary>
        private LoadDecisionData FindMostRecentAndValidSavedgame()
        {
            int longestJuice = int.MinValue;

            foreach (LoadDecisionData data in m_loadDecisionList)
            {
                if (!data.LoadOk)
                    continue;
                if (data.Data.Juice > longestJuice)
                    longestJuice = (int)data.Data.Juice;
            }

            List<LoadDecisionData> mostRecentValidGames = new List<LoadDecisionData>();
            foreach (LoadDecisionData data in m_loadDecisionList)
            {
                if (!data.LoadOk)
                    continue;
                if (longestJuice == (int)data.Data.Juice && data.Data.InvalidCount == 0)
                    mostRecentValidGames.Add(data);
            }

            if (mostRecentValidGames.Count > 0)
                return mostRecentValidGames[0];


            foreach (LoadDecisionData data in m_loadDecisionList)
            {
                if (!data.LoadOk)
                    continue;
                if (longestJuice == (int)data.Data.Juice)
                    mostRecentValidGames.Add(data);
            }
            return null;
        }
        
        /// <summary>
        /// Steps the load state machine once per frame.
        /// </summary>
        private void Update()
        {
            Fsm.Update();
        }

        /// <summary>
        /// Builds the machine, already idle, then the three settings and the cloud component; all
        /// must exist before Load, because the states use them on entry.
        /// </summary>
        private void Awake()
        {
            InitStateMachine();
            m_memSettings = new ES2Settings()
            {
                saveLocation = ES2Settings.SaveLocation.Memory
            };

            m_prefSettings = new ES2Settings()
            {
                saveLocation = ES2Settings.SaveLocation.PlayerPrefs
            };

            m_fileSettings = new ES2Settings()
            {
                saveLocation = ES2Settings.SaveLocation.File
            };

            // The cloud store is a component added to this same object.
            m_savedGameInterface = gameObject.AddComponent<TorvaTec.GooglePlaySavedGame>();
        }

        /// <summary>
        /// Shows a native Android dialog; _title defaults to Error, even for delete results.
        /// </summary>
        private void ShowMessage(string _message, string _title = "Error")
        {
            MNAndroidNative.showMessage(_title, _message, MNAndroidDialogTheme.ThemeDeviceDefaultLight);
        }

        /// <summary>
        /// Result slot for one store: LoadWithTags fills Data in place and LoadOk tells whether it
        /// worked. Loaded matters only for the cloud entry, whose load ends in a callback; DataType
        /// is the store index printed in the debug log.
        /// </summary>
        public class LoadDecisionData
        {
            public LoadDecisionData(int _dataType)
            {
                Data = new PersistentPlayerData();
                LoadOk = false;
                Loaded = false;
                DataType = _dataType;
            }

            public PersistentPlayerData Data { get; set; }
            public bool LoadOk { get; set; }
            public bool Loaded { get; set; }
            public int DataType { get; set; }
        }
    }
}
