using DarkTonic.MasterAudio;

namespace GarneRa
{
    /// <summary>
    /// Front for Master Audio: music and sound effect volumes (0 to 1), and the music's beat, so
    /// that UI pulses can land on it.
    /// </summary>
    public class AudioSystem : Singleton<AudioSystem>
    {
        /// <summary>
        /// Tempo of the music; every song is assumed to share it and to start on a beat.
        /// </summary>
        public float BeatsPerMinute = 120f;

        public float GetMusicVolume()
        {
            return MasterAudio.PlaylistMasterVolume;
        }

        public void SetMusicVolume(float _volume)
        {
            MasterAudio.PlaylistMasterVolume = _volume;
        }

        public float GetSfxVolume()
        {
            return MasterAudio.MasterVolumeLevel;
        }

        public void SetSfxVolume(float _volume)
        {
            MasterAudio.MasterVolumeLevel = _volume;
        }

        /// <summary>
        /// Seconds from now to the next beat of the current song, above zero and at most one beat
        /// long. Without a playlist or song the beat is counted from now.
        /// </summary>
        public float GetTimeToNextBeat()
        {
            float beatLength = 60f / BeatsPerMinute;
            var playlist = PlaylistController.Instance;
            float songTime = playlist != null ? playlist.CurrentSongTime : 0f;

            return beatLength - songTime % beatLength;
        }
    }
}
