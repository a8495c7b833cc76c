// Stand-in for Master Audio's sound API (DarkTonic.MasterAudio.MasterAudio): sounds are recorded
// ("sound"), nothing is heard; the master volumes for sound effects and playlists are held here.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public static class MasterAudio
    {
        static MasterAudio()
        {
            Host.Resetting += OnResetting;
        }

        /// <summary>Volume of every sound effect, 0 to 1.</summary>
        public static float MasterVolumeLevel { get; set; } = 1f;

        /// <summary>Volume of every playlist's music, 0 to 1.</summary>
        public static float PlaylistMasterVolume { get; set; } = 1f;

        public static void PlaySoundAndForget(string _soundGroupName)
        {
            Host.Record("sound", "PlaySoundAndForget " + _soundGroupName);
        }

        public static void PlaySound(string _soundGroupName)
        {
            Host.Record("sound", "PlaySound " + _soundGroupName);
        }

        public static void StopAllOfSound(string _soundGroupName)
        {
            Host.Record("sound", "StopAllOfSound " + _soundGroupName);
        }

        private static void OnResetting()
        {
            MasterVolumeLevel = 1f;
            PlaylistMasterVolume = 1f;
        }
    }
}
