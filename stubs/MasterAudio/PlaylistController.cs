// Stand-in for Master Audio's PlaylistController (DarkTonic.MasterAudio): a component in the scene that
// holds the current playlist and song; changes are recorded ("playlist") and the song's play position
// advances with unscaled game time, as music is not slowed by the time scale.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class PlaylistController : MonoBehaviour
    {
        /// <summary>Inspector value: the playlist PlayNextSong plays before any ChangePlaylist.</summary>
        public string startPlaylistName = "";

        private string m_playlistName;
        // The song playing, counted from 1 in its playlist; 0 while no song plays.
        private int m_songNumber;
        private float m_songTime;

        static PlaylistController()
        {
            Host.Resetting += () => Instance = null;
        }

        /// <summary>The controller of the scene, set when it awakes.</summary>
        public static PlaylistController Instance { get; private set; }

        /// <summary>Seconds the current song has played; 0 while no song plays.</summary>
        public float CurrentSongTime { get { return m_songTime; } }

        private void Awake()
        {
            Instance = this;
            m_playlistName = startPlaylistName;
        }

        private void Update()
        {
            if (m_songNumber > 0)
            {
                m_songTime += Time.unscaledDeltaTime;
            }
        }

        public void PlayNextSong()
        {
            PlaySong(m_songNumber + 1);
        }

        /// <summary>
        /// Switches playlist and starts its first song (the scripts never pass _playFirstClip
        /// false).
        /// </summary>
        public void ChangePlaylist(string _playlistName, bool _playFirstClip = true)
        {
            m_playlistName = _playlistName;
            PlaySong(1);
        }

        private void PlaySong(int _songNumber)
        {
            m_songNumber = _songNumber;
            m_songTime = 0f;
            Host.Record("playlist", m_playlistName + ", song " + m_songNumber);
        }
    }
}
