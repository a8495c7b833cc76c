/*
 * Panel for exercising SaveGameManager. Each button passes a numeric string to PressedButton,
 * which deletes the main or backup save from one store or all stores, or writes the current
 * player's data corrupted into one or several stores. Show fades the panel in from transparent.
 * After a 0.25 s delay, a tap outside any UI element fades it out and then deactivates it.
 * OnEnable and OnDisable attach and remove the tap handler, so it listens only while the panel is
 * active.
 */
using CannonRun;
using HedgehogTeam.EasyTouch;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace CannonRun
{
    public class TestSaveGamePanel : MonoBehaviour
    {
        /// <summary>
        /// Codes 0 to 6 delete and 7 to 13 corrupt, and the buttons' string arguments must match
        /// them; each group runs all stores, then backup cloud, prefs and file, then main cloud,
        /// prefs and file.
        /// </summary>
        private const int BUTTON_DEL_ALL = 0;
        private const int BUTTON_DEL_BK_CLOUD = 1;
        private const int BUTTON_DEL_BK_PREF = 2;
        private const int BUTTON_DEL_BK_FILE = 3;
        private const int BUTTON_DEL_CLOUD = 4;
        private const int BUTTON_DEL_PREF = 5;
        private const int BUTTON_DEL_FILE = 6;

        private const int BUTTON_CRR_ALL = 7;
        private const int BUTTON_CRR_BK_CLOUD = 8;
        private const int BUTTON_CRR_BK_PREF = 9;
        private const int BUTTON_CRR_BK_FILE = 10;
        private const int BUTTON_CRR_CLOUD = 11;
        private const int BUTTON_CRR_PREF = 12;
        private const int BUTTON_CRR_FILE = 13;

        private CanvasGroup m_canvasGroup;
        /// <summary>
        /// Delayed call that attaches the tap handler, kept so OnDisable can kill it if the panel
        /// closes within the delay.
        /// </summary>
        private Tween m_attachTap;

        public void Show(Vector3 _position)
        {
            // The CanvasGroup is fetched on the first Show, and Hide relies on it, so Show has to
            // run before Hide.
            if (m_canvasGroup == null)
            {
                m_canvasGroup = GetComponent<CanvasGroup>();
            }

            gameObject.SetActive(true);
            // Alpha is set to 0 before the 0.25 s fade, so each Show starts from transparent.
            m_canvasGroup.alpha = 0.0f;
            m_canvasGroup.DOFade(1.0f, 0.25f);
        }

        public void PressedButton(string _button)
        {
            // int.Parse throws on a non-numeric argument; a number outside 0 to 13 matches no case
            // and does nothing.
            int button = int.Parse(_button);
            // Read for every button, delete buttons included, so Game.Instance.Player must exist
            // whenever the panel is used.
            PersistentPlayerData data = Game.Instance.Player.PersistentData;

            switch (button)
            {
            case BUTTON_DEL_ALL:
                SaveGameManager.Instance.StartNewSaveGame();
                break;
            case BUTTON_DEL_BK_CLOUD:
                SaveGameManager.Instance.DeleteFile(SaveGameManager.BACKUP_SAVE_GAME_FILE, SaveGameManager.CLOUD_DATA);
                break;
            case BUTTON_DEL_BK_PREF:
                SaveGameManager.Instance.DeleteFile(SaveGameManager.BACKUP_SAVE_GAME_FILE, SaveGameManager.PREFS_DATA);
                break;
            case BUTTON_DEL_BK_FILE:
                SaveGameManager.Instance.DeleteFile(SaveGameManager.BACKUP_SAVE_GAME_FILE, SaveGameManager.FILE_DATA);
                break;
            case BUTTON_DEL_CLOUD:
                SaveGameManager.Instance.DeleteFile(SaveGameManager.SAVE_GAME_FILE, SaveGameManager.CLOUD_DATA);
                break;
            case BUTTON_DEL_PREF:
                SaveGameManager.Instance.DeleteFile(SaveGameManager.SAVE_GAME_FILE, SaveGameManager.PREFS_DATA);
                break;
            case BUTTON_DEL_FILE:
                SaveGameManager.Instance.DeleteFile(SaveGameManager.SAVE_GAME_FILE, SaveGameManager.FILE_DATA);
                break;
            case BUTTON_CRR_ALL:
                // Corrupts five copies: backup in cloud and file, and main in file, with stars
                // left alone; main and backup in prefs with stars corrupted. The main cloud copy
                // is left untouched.
                SaveGameManager.Instance.SaveCorrupted(data, SaveGameManager.BACKUP_SAVE_GAME_FILE, SaveGameManager.CLOUD_DATA, false);
                SaveGameManager.Instance.SaveCorrupted(data, SaveGameManager.BACKUP_SAVE_GAME_FILE, SaveGameManager.FILE_DATA, false);
                SaveGameManager.Instance.SaveCorrupted(data, SaveGameManager.SAVE_GAME_FILE, SaveGameManager.FILE_DATA, false);
                SaveGameManager.Instance.SaveCorrupted(data, SaveGameManager.SAVE_GAME_FILE, SaveGameManager.PREFS_DATA, true);
                SaveGameManager.Instance.SaveCorrupted(data, SaveGameManager.BACKUP_SAVE_GAME_FILE, SaveGameManager.PREFS_DATA, true);
                break;
            case BUTTON_CRR_BK_CLOUD:
                SaveGameManager.Instance.SaveCorrupted(data, SaveGameManager.BACKUP_SAVE_GAME_FILE, SaveGameManager.CLOUD_DATA, false);
                break;
            case BUTTON_CRR_BK_PREF:
                SaveGameManager.Instance.SaveCorrupted(data, SaveGameManager.BACKUP_SAVE_GAME_FILE, SaveGameManager.PREFS_DATA, true);
                break;
            case BUTTON_CRR_BK_FILE:
                SaveGameManager.Instance.SaveCorrupted(data, SaveGameManager.BACKUP_SAVE_GAME_FILE, SaveGameManager.FILE_DATA, true);
                break;
            case BUTTON_CRR_CLOUD:
                SaveGameManager.Instance.SaveCorrupted(data, SaveGameManager.SAVE_GAME_FILE, SaveGameManager.CLOUD_DATA, true);
                break;
            case BUTTON_CRR_PREF:
                SaveGameManager.Instance.SaveCorrupted(data, SaveGameManager.SAVE_GAME_FILE, SaveGameManager.PREFS_DATA, true);
                break;
            case BUTTON_CRR_FILE:
                SaveGameManager.Instance.SaveCorrupted(data, SaveGameManager.SAVE_GAME_FILE, SaveGameManager.FILE_DATA, false);
                break;
            }
        }

        public void Hide()
        {
            // Returns at once when the panel is inactive; the object is deactivated only when the
            // 0.25 s fade ends.
            if (!gameObject.activeSelf)
                return;

            m_canvasGroup.DOFade(0.0f, 0.25f).OnComplete(OnHideComplete);
        }

        private void OnHideComplete()
        {
            gameObject.SetActive(false);
        }

        private void OnEnable()
        {
            // The handler is attached 0.25 s after enabling, the length of the fade-in; true makes
            // the delay ignore Time.timeScale, so it still fires while the game is paused.
            m_attachTap = DOVirtual.DelayedCall(0.25f, () => { EasyTouch.On_SimpleTap += OnSimpleTap; }, true);
        }

        /// <summary>
        /// Hidden or destroyed: the pending attach is dropped and the tap handler removed, so
        /// handlers don't pile up over shows.
        /// </summary>
        private void OnDisable()
        {
            m_attachTap.Kill();
            EasyTouch.On_SimpleTap -= OnSimpleTap;
        }

        private void OnSimpleTap(Gesture _gesture)
        {
            // Taps on UI elements, buttons included, are left to the UI; any other tap starts
            // Hide.
            if (_gesture.IsOverUIElement())
                return;
            Hide();
        }
    }
}
