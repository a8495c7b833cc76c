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
        private int m_songNumber;
        private float m_songTime;

        static PlaylistController()
        {
            Host.Resetting += () => Instance = null;
        }

        /// <summary>The controller of the scene, set when it awakes.</summary>
        public static PlaylistController Instance { get; private set; }

        /// <summary>The playlist it plays from.</summary>
        public string PlaylistName { get { return m_playlistName; } }

        /// <summary>The song playing, counted from 1 in its playlist; 0 while no song plays.</summary>
        public int CurrentSongNumber { get { return m_songNumber; } }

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

        /// <summary>Switches playlist; with _playFirstClip its first song starts, else the music stops.</summary>
        public void ChangePlaylist(string _playlistName, bool _playFirstClip = true)
        {
            m_playlistName = _playlistName;
            if (_playFirstClip)
            {
                PlaySong(1);
            }
            else
            {
                m_songNumber = 0;
                m_songTime = 0f;
                Host.Record("playlist", m_playlistName + ", stopped");
            }
        }

        private void PlaySong(int _songNumber)
        {
            m_songNumber = _songNumber;
            m_songTime = 0f;
            Host.Record("playlist", m_playlistName + ", song " + m_songNumber);
        }
    }
}
