/*
 * Wraps the Google Play Games saved-game client to load, save, back up, list and delete cloud save
 * files for a signed-in user. Each operation first opens the file with automatic conflict
 * resolution favouring the longest playtime, then reads, commits or deletes from the open's
 * callback. Load and save each accept one request at a time: a flag and the caller's callbacks are
 * stored, and a completion callback or a countdown in Update clears them and reports the outcome.
 * FileExists, DeleteFile and NumSavedGamesAvailable read the list cached by FetchAllSavedGames, so
 * that fetch has to come first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;

using GooglePlayGames;
using GooglePlayGames.BasicApi.SavedGame;
using GooglePlayGames.BasicApi;

namespace TorvaTec
{
	public class GooglePlaySavedGame : MonoBehaviour,CannonRun.ISavedGames
	{
		/// <summary>
		/// Seconds. Update counts these down with Time.deltaTime, so a save or load still pending
		/// after five seconds of frame time is reported as failed.
		/// </summary>
		public const float			SAVE_TIMEOUT = 5f;
		public const float			LOAD_TIMEOUT = 5f;
		/// <summary>
		/// ReadCacheOrNetwork lets the client answer opens, fetches and reads from its local cache
		/// and go to the network otherwise.
		/// </summary>
		public const DataSource		DATA_SOURCE	= DataSource.ReadCacheOrNetwork;

		// ----- public properties ------------------------------

		public bool SavingInProgress
		{
			get;private set;
		}

		public bool LoadingInProgress
		{
			get;private set;
		}

		/// <summary>
		/// Set when the first fetch completes, whatever its status, and never cleared afterwards.
		/// </summary>
		public bool		FetchedAllSaves
		{
			get;private set;
		}

		// ----- public functions -------------------------------

		public void LoadGame(string _filename, Action<string,byte[]> _loadDataCallback, Action _loadGameDataFailed)
		{
			// A rejected call reports to its own caller and leaves the callbacks of a load already
			// running in place.
			if (!Social.localUser.authenticated)
			{
				// With no failure callback the call returns silently, without the debug log
				// either.
				if (_loadGameDataFailed != null)
				{
					_loadGameDataFailed();

					if (Debug.isDebugBuild)
					{
						Debug.Log("Loading game from cloud failed -> user not signed in");
					}
				}
				
				return;
			}

			// A second load while one runs, up to the end of its read, fails at once.
			if (LoadingInProgress)
			{
				if (Debug.isDebugBuild)
				{
					Debug.Log("Loading  in progress - cannot load again!");
				}

				if (_loadGameDataFailed != null)
				{
					_loadGameDataFailed();
				}

				return;
			}

			// Kept until the read finishes, the open fails or the timeout fires; each of those
			// paths calls the matching callback if it is set.
			m_gameDataLoaded	 = _loadDataCallback;
			m_gameDataLoadFailed = _loadGameDataFailed;

			// LoadingInProgress drives the Update timeout; it stays set until the read is done,
			// so opening and reading are timed together.
			LoadingInProgress = true;
			// Stored only so OnLoadGameDone can hand the filename back together with the data.
			m_fileName = _filename;
			m_loadWaitTimeOut = LOAD_TIMEOUT;

			ISavedGameClient		savedGames = PlayGamesPlatform.Instance.SavedGame;

			// On success OnSavedGameOpened stores the opened metadata in m_saveGame, where later
			// saves can reuse it, and starts the read.
			savedGames.OpenWithAutomaticConflictResolution(_filename, GooglePlaySavedGame.DATA_SOURCE, 
				ConflictResolutionStrategy.UseLongestPlaytime, OnSavedGameOpened);
		}

        /// <summary>
        /// Answers from the list cached by the last FetchAllSavedGames, not from the server, and
        /// returns false before any fetch; a file created since that fetch is reported as missing.
        /// </summary>
        public bool FileExists(string _fileName)
		{
			if (!Social.localUser.authenticated)
			{
				return false;
			}

			if (m_savedGameList == null)
			{
				return false;
			}

			foreach (ISavedGameMetadata saveGame in m_savedGameList)
			{
				if (saveGame.Filename == _fileName)
				{
					return true;
				}
			}

			return false;
		}

		public void DeleteFile(string _filename)
		{
			if (!Social.localUser.authenticated)
			{
				return;
			}

			if (m_savedGameList == null)
			{
				return;
			}

			
			

			// The cached list only decides whether to go on; the metadata passed to Delete comes
			// from a fresh open handled in OnDeleteOpenedSaveGame.
			ISavedGameClient		savedGames = PlayGamesPlatform.Instance.SavedGame;
			foreach (ISavedGameMetadata saveGame in m_savedGameList)
			{
				if (saveGame.Filename == _filename)
				{
					savedGames.OpenWithAutomaticConflictResolution(_filename, GooglePlaySavedGame.DATA_SOURCE, 
						ConflictResolutionStrategy.UseLongestPlaytime, OnDeleteOpenedSaveGame);

					return;
				}
			}

			if (Debug.isDebugBuild)
			{
				Debug.Log(_filename + " not found in cloud savelist");
			}
		}

		/// <summary>
		/// The callback must be non-null, since it is invoked directly on the signed-out path and
		/// on completion; only the latest one is kept, so overlapping fetches all report to the
		/// newest caller.
		/// </summary>
		public void FetchAllSavedGames(Action<bool> _fetchedAllSavedGames)
		{
			if (!Social.localUser.authenticated)
			{
				_fetchedAllSavedGames(false);
				return;
			}

			m_fetchedAllSavedGames = _fetchedAllSavedGames;
			ISavedGameClient		savedGames = PlayGamesPlatform.Instance.SavedGame;
			savedGames.FetchAllSavedGames(GooglePlaySavedGame.DATA_SOURCE, FetchedAllSavedGames);
		}

		/// <summary>
		/// Counts the list from the last fetch; 0 before any fetch has returned.
		/// </summary>
		public int NumSavedGamesAvailable()
		{
			if (m_savedGameList == null)
			{
				return 0;
			}

			return m_savedGameList.Count;
		}

		// ----- private functions -------------------------------

		void FetchedAllSavedGames(SavedGameRequestStatus _status, List<ISavedGameMetadata> _savedGameMetaData)
		{
			FetchedAllSaves = true;
			// The cache is replaced whatever the status, and FileExists and DeleteFile read this
			// list.
			m_savedGameList = _savedGameMetaData;
			m_fetchedAllSavedGames(_status == SavedGameRequestStatus.Success);
		}

		public void SaveGame(string _filename, Action<bool> _savedDataCallback, byte[] _data, float _playTime)
		{
			// As with loads, a call that is refused reports to its own caller and leaves the
			// callback of a save in progress in place.
			if (!Social.localUser.authenticated)
			{
				if (_savedDataCallback != null)
				{
					_savedDataCallback(false);

					if (Debug.isDebugBuild)
					{
						Debug.Log("Saving game to cloud failed -> user not signed in");
					}
				}
				
				return;
			}

			if (SavingInProgress)
			{
				if (Debug.isDebugBuild)
				{
					Debug.Log("Save still in progress - cannot save again!");
				}

				if (_savedDataCallback != null)
				{
					_savedDataCallback(false);
				}

				return;
			}

			m_gameDataSaved = _savedDataCallback;

			m_saveWaitTimeOut	 = SAVE_TIMEOUT;
			SavingInProgress = true;
			// The cast drops the fraction and the value is later read as milliseconds, so a
			// _playTime of 1234.9 becomes 1234 ms of played time.
			m_totalPlayTime		 =(long) _playTime;

			// A metadata handle of this file kept from an earlier open is reused, so later saves
			// skip the open step and commit straight away.
			if (m_saveGame == null || !m_saveGame.IsOpen || m_saveGame.Filename != _filename)
			{
				// Held until OnSavedGameOpenedForSave commits it after a successful open.
				m_saveData = _data;
				ISavedGameClient		savedGames = PlayGamesPlatform.Instance.SavedGame;

				savedGames.OpenWithAutomaticConflictResolution(_filename, GooglePlaySavedGame.DATA_SOURCE, 
					ConflictResolutionStrategy.UseLongestPlaytime, OnSavedGameOpenedForSave);
			}
			else
			{
				// The stored handle may come from a load's open as well as an earlier save, since
				// OnSavedGameOpened writes into the same field.
				SaveGameToCloud (m_saveGame, _data, TimeSpan.FromMilliseconds (m_totalPlayTime));
			}
			
		}

		/// <summary>
		/// Opens and commits in one lambda chain without touching SavingInProgress, m_saveGame or
		/// the timeout, so a backup can run beside a regular save and its callback is called only
		/// by the client; the callback must be non-null.
		/// </summary>
		public void SaveBackup(string _filename, Action<bool> _savedDataCallback, byte[] _data, float _playTime)
		{
			if (! Social.localUser.authenticated)
			{
				_savedDataCallback(false);
				return;
			}

			// Copied to a local so the nested callbacks use this call's play time, read as
			// milliseconds as in SaveGame.
			long 					totalPlayTime 	= (long) _playTime;
			ISavedGameClient savedGames = PlayGamesPlatform.Instance.SavedGame;
			savedGames.OpenWithAutomaticConflictResolution(_filename, GooglePlaySavedGame.DATA_SOURCE, 
				ConflictResolutionStrategy.UseLongestPlaytime, (SavedGameRequestStatus _status, ISavedGameMetadata _saveGame) =>
				{
					if (_status != SavedGameRequestStatus.Success)
					{
						if (Debug.isDebugBuild)
						{
							Debug.Log("Backup save failed! " + _status.ToString());
						}
						_savedDataCallback(false);
						return ;
					}
					SavedGameMetadataUpdate.Builder	builder = new SavedGameMetadataUpdate.Builder().WithUpdatedPlayedTime(TimeSpan.FromMilliseconds(totalPlayTime));
					// The description carries the local time of the commit, with the hour on a
					// 24-hour clock and no leading zero.
					builder = builder.WithUpdatedDescription("Backup save game at " + System.DateTime.Now.ToString("MM/dd/yyyy H:mm:ss"));
					SavedGameMetadataUpdate	updatedMetadata = builder.Build();

					savedGames.CommitUpdate(_saveGame, updatedMetadata, _data, (SavedGameRequestStatus _saveStatus, ISavedGameMetadata _gameData) =>
						{
							_savedDataCallback(_saveStatus == SavedGameRequestStatus.Success);
						});
				});
		}

		/// <summary>
		/// Reached only from SaveGame's open path; on success the handle is cached in m_saveGame so
		/// the next save of the same file skips the open.
		/// </summary>
		void OnSavedGameOpenedForSave(SavedGameRequestStatus _status, ISavedGameMetadata _saveGame)
		{
			if (_status == SavedGameRequestStatus.Success)
			{
				if (Debug.isDebugBuild)
				{
					Debug.Log("Saved game opened for saving!");
				}
				m_saveGame = _saveGame;
				SaveGameToCloud(m_saveGame,m_saveData,TimeSpan.FromMilliseconds ( m_totalPlayTime)); 
			}
			else
			{
				Debug.Log ("Error - opening for saving did not work!");
				// Clears the flag and reports false, so the countdown in Update has nothing left
				// to report for this save.
				SavingInProgress = false;
				if (m_gameDataSaved != null)
				{
					m_gameDataSaved(false);
					m_gameDataSaved = null;
				}
			}
		}
			
		/// <summary>
		/// Continues a load: the opened handle is stored and then read, while a failed open ends
		/// the load and calls the failure callback if set.
		/// </summary>
		void OnSavedGameOpened(SavedGameRequestStatus _status, ISavedGameMetadata _saveGame)
		{
			if (_status == SavedGameRequestStatus.Success)
			{
				m_saveGame = _saveGame;
				LoadGameFromCloud(m_saveGame); 
			}
			else
			{
				if (Debug.isDebugBuild)
				{
					Debug.Log("opening savegame failed: " + _status);
				}
				LoadingInProgress = false;
				if (m_gameDataLoadFailed != null)
				{
					m_gameDataLoadFailed();
					m_gameDataLoaded 	 = null;
					m_gameDataLoadFailed = null;
				}
			}
		}

		/// <summary>
		/// Delete is issued without a completion callback, and the cached list still holds the file
		/// until the next fetch, so FileExists keeps returning true for it.
		/// </summary>
		void OnDeleteOpenedSaveGame(SavedGameRequestStatus _status, ISavedGameMetadata _saveGame)
		{
			if (_status == SavedGameRequestStatus.Success)
			{
				PlayGamesPlatform.Instance.SavedGame.Delete(_saveGame);
			}
			else
			{
				Debug.Log("deleting file failed");
			}
		}

		/// <summary>
		/// Builds metadata with the played time and a timestamped description, then commits;
		/// OnSavedGameWritten ends the save.
		/// </summary>
		void SaveGameToCloud(ISavedGameMetadata _saveGame , byte[] _data, TimeSpan _totalPlayTime)
		{
			SavedGameMetadataUpdate.Builder	builder = new SavedGameMetadataUpdate.Builder().WithUpdatedPlayedTime(_totalPlayTime);
			builder = builder.WithUpdatedDescription("Saved game at " + System.DateTime.Now.ToString("MM/dd/yyyy H:mm:ss"));
			SavedGameMetadataUpdate	updatedMetadata = builder.Build();
			PlayGamesPlatform.Instance.SavedGame.CommitUpdate(_saveGame,updatedMetadata,_data,OnSavedGameWritten); 
		}




		/// <summary>
		/// Reports the commit status to the stored save callback and clears it; if the timeout
		/// already fired, the callback is gone and only the flag is reset.
		/// </summary>
		public void OnSavedGameWritten(SavedGameRequestStatus _status, ISavedGameMetadata _game)
		{
			if (_status != SavedGameRequestStatus.Success)
			{
				Debug.Log ("Error -" + _status.ToString());
			}
			SavingInProgress = false;
			if (m_gameDataSaved != null)
			{
				m_gameDataSaved(_status == SavedGameRequestStatus.Success);
				m_gameDataSaved = null;
			}
		}

		void LoadGameFromCloud(ISavedGameMetadata _saveGame)
		{
			// The flag stays set until OnLoadGameDone, so no second load can take over the
			// filename and callbacks while the read is pending.
			ISavedGameClient		savedGames = PlayGamesPlatform.Instance.SavedGame;
			savedGames.ReadBinaryData(_saveGame,OnLoadGameDone);
		}

		/// <summary>
		/// Ends a load in either outcome; on success the data is returned together with the
		/// filename stored by LoadGame.
		/// </summary>
		public void OnLoadGameDone(SavedGameRequestStatus _status, byte[] _data)
		{
			LoadingInProgress = false;

			if (_status == SavedGameRequestStatus.Success)
			{
				if (m_gameDataLoaded != null)
				{
					m_gameDataLoaded(m_fileName,_data);
					m_gameDataLoaded	 	= null;
					m_gameDataLoadFailed 	= null;
				}
			}
			else
			{
				if (Debug.isDebugBuild)
				{
					Debug.Log("loading of savegame failed: " + _status);
				}
				if (m_gameDataLoadFailed != null)
				{
					m_gameDataLoadFailed();
					m_gameDataLoaded	 = null;
					m_gameDataLoadFailed = null;
				}
			}


		}
	    #region MonoBehaviourFunctions

		/// <summary>
		/// Counts each timeout down only while its flag is set; at zero the request counts as
		/// failed and its callbacks are cleared, so a completion arriving later reports nothing.
		/// Time.deltaTime follows Time.timeScale, so at a timeScale of 0 the countdowns stop.
		/// </summary>
		void Update()
		{
			if (LoadingInProgress)
			{
				m_loadWaitTimeOut -= Time.deltaTime;
				if (m_loadWaitTimeOut <= 0)
				{
					LoadingInProgress = false;
					if (m_gameDataLoadFailed != null)
					{
						m_gameDataLoadFailed();
						m_gameDataLoadFailed = null;
						m_gameDataLoaded = null;
					}
				}
			}

			if (SavingInProgress)
			{
				m_saveWaitTimeOut -= Time.deltaTime;
				if (m_saveWaitTimeOut <= 0)
				{
					SavingInProgress = false;
					if (m_gameDataSaved != null)
					{
						m_gameDataSaved(false);
						m_gameDataSaved = null;
					}
				}
			}
		}

		/// <summary>
		/// Both flags start cleared so the first LoadGame and SaveGame calls are accepted.
		/// </summary>
		void Awake()
		{
			SavingInProgress = false;
			LoadingInProgress = false;
		}

		#endregion //MonoBehaviourFunctions


		// ----- private data -------------------------------

		private Action<string,byte[]>	m_gameDataLoaded		= null;
		private Action					m_gameDataLoadFailed	= null;
		private Action<bool>			m_gameDataSaved			= null;
		private Action<bool>			m_fetchedAllSavedGames	= null;


		float											m_saveWaitTimeOut	= 0;
		float											m_loadWaitTimeOut	= 0;
		/// <summary>
		/// Shared by loads and saves: the metadata of the last successfully opened file, reused by
		/// SaveGame while it is still open and has the same filename.
		/// </summary>
		ISavedGameMetadata								m_saveGame			= null;
		byte[]											m_saveData			= null;
		long											m_totalPlayTime		= 0;
		string											m_fileName			= null;

		/// <summary>
		/// Filled only by FetchedAllSavedGames; null until the first fetch returns.
		/// </summary>
		private List<ISavedGameMetadata>				m_savedGameList					= null;
	}
}
