/*
 * Holds a player's progress, settings and ad counters in memory and moves them to and from tagged
 * ES2 save data. The constructor calls ResetSaveGame to set defaults. LoadWithTags or SaveWithTags
 * then reads or writes each value under its own string tag. Negative numbers are clamped to zero
 * on the way in and out, unknown achievement IDs are dropped, and InvalidCount tallies each
 * correction so callers can see how many were made. Update must run every frame for PlayTime to
 * grow.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using RateboxPro;
using GarneRa;
using UnityEngine;
using Random = UnityEngine.Random;
#pragma warning disable 0618

namespace CannonRun
{
    public class PersistentPlayerData
    {

        #region LifeCycle

        /// <summary>
        /// Running ResetSaveGame here means Achievements is never null, which LoadWithTags relies
        /// on when it calls Clear before reading.
        /// </summary>
        public PersistentPlayerData()
        {
            ResetSaveGame();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Only this class can replace the set; outside code adds entries through
        /// AddAchievementTriggered.
        /// </summary>
        public HashSet<ObscuredString> Achievements { get; private set; }

        public ObscuredInt Hearts { get; set; }

        public ObscuredInt HeartsCollected { get; set; }

        public ObscuredFloat Juice { get; set; }

        public ObscuredInt MaxHeight { get; set; }

        public ObscuredInt MaxHeight1X { get; set; }

        public ObscuredInt JuiceLevel { get; set; }

        public ObscuredInt AimHelper { get; set; }

        public ObscuredInt SuperFruits { get; set; }

        public ObscuredInt AdsWatched { get; set; }

        public ObscuredBool AdsRemoved { get; set; }

        public ObscuredInt LastInterstitial { get; set; }

        public ObscuredInt TutorialPartsPlayed { get; set; }

        public ObscuredBool BestQuality { get; set; }

        public ObscuredFloat PlayTime { get; set; }

        public ObscuredBool PowerSave { get; set; }

        public ObscuredInt RatingPopup { get; set; }

        public ObscuredDouble LastDailyReward { get; set; }

        /// <summary>
        /// Reset to zero at the start of every save or load. It rises by one for each clamped
        /// number, null set or unknown achievement found during that call.
        /// </summary>
        public int InvalidCount { get; set; }

        /// <summary>
        /// Filled from the save by LoadWithTags. Saving takes the volumes from AudioSystem instead,
        /// so these only carry loaded values until other code applies them.
        /// </summary>
        public float TempMusicVolume { get; set; }

        public float TempSfxVolume { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Puts every field back to a fresh-game value, including starting Hearts at 10. JuiceLevel
        /// and InvalidCount are not touched here.
        /// </summary>
        public void ResetSaveGame()
        {
            Achievements = new HashSet<ObscuredString>();

            BestQuality = true;
            TempMusicVolume = 1f;
            TempSfxVolume = 1f;

            PlayTime = 0;

            Hearts = 10;
            HeartsCollected = 0;

            TutorialPartsPlayed = 0;
            Juice = 0;

            AimHelper = 0;
            SuperFruits = 0;

            AdsWatched = 0;
            AdsRemoved = false;
            PowerSave = false;

            RatingPopup = 0;

            MaxHeight = 0;
            MaxHeight1X = 0;
            LastInterstitial = 0;
            // Stores the current local time as milliseconds elapsed since DateTime.MinValue, so a
            // later time stamp can be compared by plain subtraction.
            LastDailyReward = (DateTime.Now - DateTime.MinValue).TotalMilliseconds;
        }

        /// <summary>
        /// The string is converted to an ObscuredString for the set; an ID already present is
        /// ignored, so repeated triggers keep a single entry.
        /// </summary>
        public void AddAchievementTriggered(string _id)
        {
            if (!Achievements.Contains(_id))
            {
                Achievements.Add(_id);
            }
        }

        public bool SaveWithTags(ES2Writer _writer)
        {
            InvalidCount = 0;
            // The obscured entries are copied into plain strings so they can be validated and
            // written. Filtering this copy leaves the in-memory Achievements unchanged.
            var tempAchievementList = new HashSet<string>();

            foreach (var achievement in Achievements)
            {
                tempAchievementList.Add(achievement);
            }

            // Any writer exception ends the save part-way, logs its message and returns false.
            // Tags written before the failure stay in the writer.
            try
            {
                _writer.Write(ValidateAchievements(tempAchievementList), "Achievements");

                // Casting unwraps each obscured value before clamping. For example, Hearts of -3
                // is written as 0 and InvalidCount becomes 1.
                _writer.Write(ValidateBelowZero((int)Hearts), "Hearts");
                _writer.Write(ValidateBelowZero((int)HeartsCollected), "HeartsCollected");

                _writer.Write(ValidateBelowZero((float)Juice), "Juice");

                _writer.Write(ValidateBelowZero((int)JuiceLevel), "JuiceLevel");
                _writer.Write(ValidateBelowZero((int)AimHelper), "AimHelper");
                _writer.Write(ValidateBelowZero((int)MaxHeight), "MaxHeight");
                _writer.Write(ValidateBelowZero((int)MaxHeight1X), "MaxHeight1X");
                _writer.Write(ValidateBelowZero((int)SuperFruits), "SuperFruits");

                _writer.Write(ValidateBelowZero((int)AdsWatched), "AdsWatched");
                _writer.Write((bool)AdsRemoved, "AdsRemoved");

                _writer.Write(ValidateBelowZero((int)LastInterstitial), "LastInterstitial");

                _writer.Write(ValidateBelowZero((int)TutorialPartsPlayed), "TutorialPartsPlayed");

                _writer.Write(ValidateBelowZero((float)PlayTime), "PlayTime");

                _writer.Write((bool)BestQuality, "BestQuality");
                _writer.Write((bool)PowerSave, "PowerSave");

                // Volumes come straight from the live AudioSystem, not from TempMusicVolume or
                // TempSfxVolume.
                var musicVol = Singleton<AudioSystem>.Instance.GetMusicVolume();
                var sfxVol = Singleton<AudioSystem>.Instance.GetSfxVolume();

                _writer.Write(musicVol, "MusicVolume");
                _writer.Write(sfxVol, "SfxVolume");

                _writer.Write(ValidateBelowZero((int)RatingPopup), "RatingPopup");
                _writer.Write(ValidateBelowZero((double)LastDailyReward), "LastDailyReward");
                
                return true;
            }
            catch (Exception exception)
            {
                Debug.LogError(exception.Message);
                return false;
            }
        }

        /// <summary>
        /// Adds the last frame's duration in seconds, so PlayTime only counts time when this is
        /// called once per frame.
        /// </summary>
        public void Update()
        {
            PlayTime += Time.deltaTime;
        }

        public bool LoadWithTags(ES2Reader _reader)
        {
            InvalidCount = 0;
            // Achievements is emptied first and only refilled at the end. If a read throws, it
            // stays empty while the properties assigned before the failure keep their new values.
            Achievements.Clear();

            try
            {
                var tempAchievementList = _reader.TagExists("Achievements")
                    ? ValidateAchievements(_reader.ReadHashSet<string>("Achievements"))
                    : new HashSet<string>();

                // Each missing tag falls back to a default. Here it is 0, not the 10 that
                // ResetSaveGame gives a new game.
                Hearts = _reader.TagExists("Hearts") ? ValidateBelowZero(_reader.Read<int>("Hearts")) : 0;
                HeartsCollected = _reader.TagExists("HeartsCollected")
                    ? ValidateBelowZero(_reader.Read<int>("HeartsCollected"))
                    : 0;
                Juice = _reader.TagExists("Juice") ? ValidateBelowZero(_reader.Read<float>("Juice")) : 0f;

                JuiceLevel = _reader.TagExists("JuiceLevel") ? ValidateBelowZero(_reader.Read<int>("JuiceLevel")) : 0;
                AimHelper = _reader.TagExists("AimHelper") ? ValidateBelowZero(_reader.Read<int>("AimHelper")) : 0;
                MaxHeight = _reader.TagExists("MaxHeight") ? ValidateBelowZero(_reader.Read<int>("MaxHeight")) : 0;
                MaxHeight1X = _reader.TagExists("MaxHeight1X") ? ValidateBelowZero(_reader.Read<int>("MaxHeight1X")) : 0;
                SuperFruits = _reader.TagExists("SuperFruits") ? ValidateBelowZero(_reader.Read<int>("SuperFruits")) : 0;

                AdsWatched = _reader.TagExists("AdsWatched") ? ValidateBelowZero(_reader.Read<int>("AdsWatched")) : 0;
                // Short-circuit evaluation skips the read when the tag is absent, so a missing
                // flag loads as false.
                AdsRemoved = (_reader.TagExists("AdsRemoved") && _reader.Read<bool>("AdsRemoved"));

                LastInterstitial = _reader.TagExists("LastInterstitial")
                    ? ValidateBelowZero(_reader.Read<int>("LastInterstitial"))
                    : 0;

                TutorialPartsPlayed = _reader.TagExists("TutorialPartsPlayed")
                    ? ValidateBelowZero(_reader.Read<int>("TutorialPartsPlayed"))
                    : 0;

                // Volumes and PlayTime are taken as stored, with no negative clamping.
                TempMusicVolume = _reader.TagExists("MusicVolume") ? _reader.Read<float>("MusicVolume") : 1f;
                TempSfxVolume = _reader.TagExists("SfxVolume") ? _reader.Read<float>("SfxVolume") : 1f;

                PlayTime = _reader.TagExists("PlayTime") ? _reader.Read<float>("PlayTime") : 0f;

                PowerSave = (_reader.TagExists("PowerSave") && _reader.Read<bool>("PowerSave"));

                // Unlike PowerSave, a missing BestQuality tag loads as true, which matches the
                // ResetSaveGame default.
                BestQuality = !_reader.TagExists("BestQuality") || _reader.Read<bool>("BestQuality");

                RatingPopup = _reader.TagExists("RatingPopup")
                    ? ValidateBelowZero(_reader.Read<int>("RatingPopup"))
                    : 0;

                // A missing time stamp loads as 0, not the current time that ResetSaveGame uses.
                LastDailyReward = _reader.TagExists("LastDailyReward")
                    ? ValidateBelowZero(_reader.Read<Double>("LastDailyReward"))
                    : 0;

                foreach (var tempAchievement in tempAchievementList)
                {
                    Achievements.Add(tempAchievement);
                }

                return true;
            }
            catch (Exception exception)
            {
                Debug.LogError(exception.Message);
                return false;
            }
        }

        /// <summary>
        /// Writes the same tags as SaveWithTags except MusicVolume, SfxVolume and LastDailyReward.
        /// The achievement set gets an extra fixed string and is written without going through
        /// ValidateAchievements.
        /// </summary>
        public bool SaveWithTagsCorrupted(ES2Writer _writer, bool _corruptStars)
        {
            InvalidCount = 0;
            var tempAchievementList = new HashSet<string>();

            foreach (var achievement in Achievements)
            {
                tempAchievementList.Add(achievement);
            }

            tempAchievementList.Add("asdfjasdlkfjasdfkl");

            try
            {
                _writer.Write(tempAchievementList, "Achievements");
                _writer.Write(ValidateBelowZero((int)Hearts), "Hearts");
                _writer.Write(ValidateBelowZero((int)HeartsCollected), "HeartsCollected");

                _writer.Write(ValidateBelowZero((float)Juice), "Juice");
                _writer.Write(ValidateBelowZero((int)JuiceLevel), "JuiceLevel");
                _writer.Write(ValidateBelowZero((int)AimHelper), "AimHelper");
                _writer.Write(ValidateBelowZero((int)MaxHeight), "MaxHeight");
                _writer.Write(ValidateBelowZero((int)MaxHeight1X), "MaxHeight1X");
                _writer.Write(ValidateBelowZero((int)SuperFruits), "SuperFruits");

                _writer.Write(ValidateBelowZero((int)AdsWatched), "AdsWatched");
                _writer.Write((bool)AdsRemoved, "AdsRemoved");

                _writer.Write(ValidateBelowZero((int)LastInterstitial), "LastInterstitial");

                _writer.Write(ValidateBelowZero((int)TutorialPartsPlayed), "TutorialPartsPlayed");

                _writer.Write(ValidateBelowZero((float)PlayTime), "PlayTime");

                _writer.Write((bool)BestQuality, "BestQuality");
                _writer.Write((bool)PowerSave, "PowerSave");

                _writer.Write(ValidateBelowZero((int)RatingPopup), "RatingPopup");

                return true;
            }
            catch (Exception exception)
            {
                Debug.LogError(exception.Message);
                return false;
            }
        }

        /// <summary>
        /// Each overload returns the value unchanged when it is zero or above. Otherwise it returns
        /// zero and counts one correction.
        /// </summary>
        private int ValidateBelowZero(int _value)
        {
            if (_value < 0)
            {
                InvalidCount++;
            }

            return _value < 0 ? 0 : _value;
        }

        private float ValidateBelowZero(float _value)
        {
            if (_value < 0)
            {
                InvalidCount++;
            }

            return _value < 0 ? 0 : _value;
        }

        /// <summary>
        /// The double overload lets LastDailyReward, a millisecond count too large for int, be
        /// checked without narrowing.
        /// </summary>
        private double ValidateBelowZero(double _value)
        {
            if (_value < 0)
            {
                InvalidCount++;
            }

            return _value < 0 ? 0 : _value;
        }

        /// <summary>
        /// Raises anything under 1 to 1 and counts it, so 0 or -5 both become 1 with one correction
        /// each.
        /// </summary>
        private int ValidateBelowOne(int _value)
        {
            if (_value < 1)
            {
                InvalidCount++;
            }

            return _value < 1 ? 1 : _value;
        }

        /// <summary>
        /// Removes any achievements that are not in the achievement library.
        /// </summary>
        private HashSet<string> ValidateAchievements(HashSet<string> _achievements)
        {
            // A null set from the reader is replaced with an empty one and counted before
            // iteration, so the loop below never sees null.
            _achievements = Validate(_achievements);

            // Unknown IDs are collected first and removed after the loop, because changing a
            // HashSet while enumerating it throws.
            var tempList = new List<string>();
            var library = Singleton<AchievementManager>.Instance.AllAchievements;

            foreach (var achievement in _achievements)
            {
                var isValid = false;

                // Every library entry is compared by Id with ordinary string equality, so matching
                // is case-sensitive. An ID counts as valid if any entry matches.
                for (int i = 0; i < library.Count; i++)
                {
                    var data = library[i];

                    if (achievement == data.Id)
                    {
                        isValid = true;
                    }
                }

                if (!isValid)
                {
                    tempList.Add(achievement);
                }
            }

            // Each removed ID adds one to InvalidCount. The same set that was passed in is changed
            // and returned.
            foreach (var achievement in tempList)
            {
                _achievements.Remove(achievement);

                InvalidCount++;
            }

            return _achievements;
        }

        /// <summary>
        /// Returns a default if the object was null and increments the InvalidCount.
        /// </summary>
        private T Validate<T>(T _param) where T : new()
        {
            if (_param == null)
            {
                InvalidCount++;
                return new T();
            }

            return _param;
        }

        #endregion
    }
}
