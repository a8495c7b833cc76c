/*
 * Checks which stored copy of the player data SaveGameManager loads, and how PersistentPlayerData
 * writes and reads its tagged fields. WriteCopy can put a juice and hearts pair, unreadable bytes,
 * or nothing into PlayerPrefs, the main file and the backup file; Start then relaunches, and the
 * loaded Juice and Hearts are asserted. The Save and Load helpers round-trip data through ES2,
 * either in PlayerPrefs or in memory. Describe flattens most fields into one invariant-culture
 * string so that one comparison covers them all.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GarneRa;
using Xunit;

namespace CannonRun.Tests.Rules
{
    /// <summary>Which saved copy the game loads, the backup, and the player data's tags.</summary>
    public class SaveTests : GameTest
    {
        private const string MAIN = SaveGameManager.SAVE_GAME_FILE;
        private const string BACKUP = SaveGameManager.BACKUP_SAVE_GAME_FILE;

        /// <summary>
        /// PlayerPrefs and memory locations are set explicitly; s_file keeps the default settings
        /// used for the files.
        /// </summary>
        private static readonly ES2Settings s_prefs = new ES2Settings { saveLocation = ES2Settings.SaveLocation.PlayerPrefs };
        private static readonly ES2Settings s_memory = new ES2Settings { saveLocation = ES2Settings.SaveLocation.Memory };
        private static readonly ES2Settings s_file = new ES2Settings();

        // Copies: "juice/hearts", "x" for damaged bytes, "" for none. The backup is a file copy.
        [Theory]
        [InlineData("30/3", "50/4", "", 50, 4)]
        [InlineData("80/-1", "50/4", "40/7", 40, 7)]
        [InlineData("0/2", "0/2", "40/7", 40, 7)]
        [InlineData("0/2", "", "", 0, 2)]
        [InlineData("x", "x", "40/7", 40, 7)]
        public void LoadTakesTheValidCopyWithMostJuiceElseTheBackupElseAFreshSave(string _prefs, string _file, string _backup, float _juice, int _hearts)
        {
            // The first Start boots normally; the copies are written afterwards, and the second
            // Start loads from them.
            Start();
            WriteCopy(_prefs, MAIN, s_prefs);
            WriteCopy(_file, MAIN, s_file);
            WriteCopy(_backup, BACKUP, s_file);

            Start();

            // Row one takes the file's 50/4 over the prefs' 30/3 by juice; in row five both main
            // copies are unreadable, so the backup's 40/7 is loaded.
            Assert.Equal(_juice, (float)Player.PersistentData.Juice);
            Assert.Equal(_hearts, (int)Player.PersistentData.Hearts);
        }

        [Theory]
        [InlineData(9, 9)]
        [InlineData(2, 4)]
        public void BackupKeepsTheCopyWithMoreHearts(int _backupHearts, int _expected)
        {
            Start();
            WriteCopy("50/4", MAIN, s_prefs);
            // The backup has 40 juice, less than the prefs' 50; with 9 hearts the backup keeps its
            // own copy, and with 2 it is replaced by 50/4 and reads back 4.
            WriteCopy("40/" + _backupHearts, BACKUP, s_file);
            // Loading 50/4 backs it up; then only the backup is left to load.
            Start();
            SaveGameManager.Instance.DeleteFile(MAIN, SaveGameManager.PREFS_DATA);
            Start();

            Assert.Equal(_expected, (int)Player.PersistentData.Hearts);
        }

        [Fact]
        public void PlayerDataRoundTripsThroughPrefs()
        {
            Start();
            // The data object never sets volumes, so the loaded 0.25 and 0.5 must come from
            // AudioSystem at save time.
            AudioSystem.Instance.SetMusicVolume(0.25f);
            AudioSystem.Instance.SetSfxVolume(0.5f);
            var data = new PersistentPlayerData
            {
                Hearts = 7, HeartsCollected = 3, Juice = 12.5f, JuiceLevel = 2, AimHelper = 4, MaxHeight = 120, MaxHeight1X = 60,
                SuperFruits = 5, AdsWatched = 6, AdsRemoved = true, LastInterstitial = 2, TutorialPartsPlayed = 5,
                BestQuality = false, PowerSave = true, RatingPopup = 1, LastDailyReward = 1234.5, PlayTime = 3.5f
            };
            data.AddAchievementTriggered("achievement_ad_fan");

            PersistentPlayerData loaded = Load(Save(data, s_prefs), s_prefs);

            // Describe covers every field except PlayTime, which is checked separately below.
            Assert.Equal(Describe(data), Describe(loaded));
            Assert.Equal(new[] { "achievement_ad_fan" }, Ids(loaded));
            Assert.Equal((0.25f, 0.5f), (loaded.TempMusicVolume, loaded.TempSfxVolume));
            Assert.Equal(3.5f, (float)loaded.PlayTime);
            // No value was out of range, so InvalidCount stays 0.
            Assert.Equal(0, loaded.InvalidCount);
        }

        [Fact]
        public void PlayerDataSaveClampsNegativesAndDropsUnknownAchievements()
        {
            Start();
            var data = new PersistentPlayerData { Hearts = -2 };
            data.AddAchievementTriggered("achievement_ad_fan");
            data.AddAchievementTriggered("no_such_achievement");

            PersistentPlayerData loaded = Load(Save(data, s_memory), s_memory);

            // Saving counts the negative Hearts and the unknown id on the source object, 2 in all,
            // yet its own set keeps both ids; only the loaded copy has Hearts clamped to 0 and the
            // unknown id dropped.
            Assert.Equal(2, data.InvalidCount);
            Assert.Equal(2, data.Achievements.Count);
            Assert.Equal(0, (int)loaded.Hearts);
            Assert.Equal(new[] { "achievement_ad_fan" }, Ids(loaded));
        }

        [Fact]
        public void PlayerDataLoadCountsInvalidValuesAndDefaultsMissingTags()
        {
            Start();
            ES2Writer writer = ES2Writer.Create(MAIN, s_memory);
            writer.Write(-3, "Hearts");
            writer.Write(-1.5f, "Juice");
            writer.Write(new HashSet<string> { "achievement_ad_fan", "no_such_achievement" }, "Achievements");

            PersistentPlayerData loaded = Load(writer, s_memory);

            // Three invalid values: Hearts −3, Juice −1.5 and the unknown id.
            Assert.Equal(3, loaded.InvalidCount);
            Assert.Equal(new[] { "achievement_ad_fan" }, Ids(loaded));
            // Every field reads as its default, with invalid Hearts and Juice as 0: zeros
            // throughout, AdsRemoved False, BestQuality True and PowerSave False.
            Assert.Equal("0 0 0 0 0 0 0 0 False 0 0 0 True False 0 0", Describe(loaded));
            // A missing music volume defaults to 1.
            Assert.Equal(1f, loaded.TempMusicVolume);
        }

        private static void WriteCopy(string _copy, string _name, ES2Settings _settings)
        {
            if (_copy == "x")
            {
                // Three arbitrary bytes make a copy that cannot be read as a save.
                ES2.SaveRaw(new byte[] { 1, 2, 3 }, _name, _settings);
            }
            else if (_copy != string.Empty)
            {
                string[] values = _copy.Split('/');
                ES2Writer writer = ES2Writer.Create(_name, _settings);
                // Only Juice and Hearts are written, leaving other fields to their defaults; the
                // invariant culture makes a decimal point read the same under any device culture.
                writer.Write(float.Parse(values[0], CultureInfo.InvariantCulture), "Juice");
                writer.Write(int.Parse(values[1]), "Hearts");
                writer.Save(false);
            }
        }

        private static ES2Writer Save(PersistentPlayerData _data, ES2Settings _settings)
        {
            ES2Writer writer = ES2Writer.Create("player", _settings);
            // SaveWithTags must report success; the writer is returned so a memory load can read
            // its stream.
            Assert.True(_data.SaveWithTags(writer));
            writer.Save(false);
            return writer;
        }

        private static PersistentPlayerData Load(ES2Writer _writer, ES2Settings _settings)
        {
            var data = new PersistentPlayerData();
            // Memory copies are read from the writer's bytes, the others from where they were stored.
            ES2Reader reader = _settings == s_memory ? ES2Reader.Create(_writer.stream.ReadAllBytes(), _settings) : ES2Reader.Create("player", _settings);
            Assert.True(data.LoadWithTags(reader));
            return data;
        }

        private static string[] Ids(PersistentPlayerData _data)
        {
            // Each entry is cast to string and sorted, so comparisons ignore the set's order.
            return _data.Achievements.Select(_id => (string)_id).OrderBy(_id => _id).ToArray();
        }

        private static string Describe(PersistentPlayerData _d)
        {
            // The invariant culture makes 12.5 and 1234.5 format with a point on any device.
            return string.Join(" ", (int)_d.Hearts, (int)_d.HeartsCollected, ((float)_d.Juice).ToString(CultureInfo.InvariantCulture), (int)_d.JuiceLevel,
                (int)_d.AimHelper, (int)_d.MaxHeight, (int)_d.MaxHeight1X, (int)_d.SuperFruits, (bool)_d.AdsRemoved, (int)_d.AdsWatched,
                (int)_d.LastInterstitial, (int)_d.TutorialPartsPlayed, (bool)_d.BestQuality, (bool)_d.PowerSave, (int)_d.RatingPopup,
                ((double)_d.LastDailyReward).ToString(CultureInfo.InvariantCulture));
        }
    }
}
