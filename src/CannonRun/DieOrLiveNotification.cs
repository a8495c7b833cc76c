/*
 * Runs the popup shown when the player is about to die, which offers to spend hearts to continue,
 * watch a rewarded ad or give up. Awake pauses the game, fills the record and cost texts and
 * starts a looping pulse that is timed to the music beat. Continuing, closing and the ad result
 * all read and change the player's persistent hearts. Each exit path calls UnpauseGame, which
 * undoes PauseGame. The heart cost is recomputed in UpdateButtons and stored in
 * m_numHeartsNeededForRespawn, which ContinueWithHeart and the pulse target choice then read.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using I2.Loc;
using GarneRa;
using CodeStage.AntiCheat.ObscuredTypes;

namespace CannonRun
{
    public class DieOrLiveNotification : MonoBehaviour
    {
        #region Public Variables

        public Transform ShowRewardedAdAimButton;
        public Button ContinueButton;

        public GameObject WaitPanel;

        public TextMeshProUGUI NumHeartsText;

        public TextMeshProUGUI MetersToRecord;
        public TextMeshProUGUI GiveUpText;
        public Color RecordColor;
        public Color NormalColor;

        public TextMeshProUGUI HeartsCollected;
        public TextMeshProUGUI AimsCollected;

        public Transform PurchaseButtons;

        public Transform[] BeatPulseObjects;

        #endregion

        #region Private variables

        /// <summary>
        /// Heart cost per respawn, indexed by the player's respawn count. From the ninth respawn
        /// on, the last entry is used.
        /// </summary>
        private static readonly ObscuredInt[] RESPAWN_COSTS =
        {
            1, 2, 4, 6, 8, 10, 12, 14, 16
        };

        private const string PREVIEW_RECORD_TEXT = "Meters To New Record";
		private const string NEW_RECORD_TEXT = "Current Record Meters";
		private const string GIVE_UP_TEXT = "Give Up";
		private const string BACK_TEXT = "Back";

		private Tweener m_bpmTweenerBeat;
		private Transform m_beatTransform;

		private bool m_heartRewardedAd;
        private int m_numHeartsNeededForRespawn;

        #endregion

        #region Public Methods

        /// <summary>
        /// Giving up unpauses first and clears the popup flag before Die is called.
        /// </summary>
        public void OnClose()
        {
            var player = Game.Instance.Player;

            UnpauseGame();

            player.DieOrLiveNotification = false;
            player.Die();
        }

        public void ShowRewardedVideo( string _index )
        {
        	m_heartRewardedAd = true;
        	AdMediation.Instance.ShowRewardedAd( ShowRewardedAdDone );
        }

        /// <summary>
        /// If the player has too few hearts, the shop opens and the popup stays open and paused.
        /// </summary>
        public void ContinueWithHeart()
        {
            var player = Game.Instance.Player;

            if ( m_numHeartsNeededForRespawn > player.PersistentData.Hearts )
            {
                OpenShop();
                return;
            }
            
            Game.Instance.HideAllNotifications();

            // Hearts are deducted and saved before the game is unpaused.
            player.PersistentData.Hearts -= m_numHeartsNeededForRespawn;
            player.DieOrLiveNotification = false;
            player.Save();
            
            UnpauseGame();

            player.RemoveHeart();
        }

        public void OpenShop()
        {
            DoozyUI.UIManager.ShowNotification( "UI/Notification_Shop" );
        }

        public void UpdateButtons()
        {
            var player = Game.Instance.Player;

            // For example, Respawns = 3 gives a cost of 6, and Respawns = 12 is past the table's
            // end, so the cost is 16.
            m_numHeartsNeededForRespawn = player.Respawns < RESPAWN_COSTS.Length ? RESPAWN_COSTS[player.Respawns] : RESPAWN_COSTS[RESPAWN_COSTS.Length - 1];
            NumHeartsText.text = m_numHeartsNeededForRespawn.ToString( );

            // The ad button is shown only when an ad is ready at the moment of this refresh.
            ShowRewardedAdAimButton.gameObject.SetActive( AdMediation.Instance.IsRewardedAdReady() );

            HeartsCollected.text = player.PersistentData.Hearts.ToString( );
            AimsCollected.text= player.PersistentData.AimHelper.ToString( );

            RestartTriggerBeat( );
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The game is paused again before the result is checked, so the popup stays paused after
        /// the ad returns, whether or not the ad succeeded.
        /// </summary>
        private void ShowRewardedAdDone( bool _success )
        {
        	PauseGame( );

            if ( !_success )
            {
                return;
            }

            var player = Game.Instance.Player;
            // A successful ad grants 3 hearts and 3 aim helpers together.
            player.PersistentData.Hearts += 3;
            player.PersistentData.AimHelper += 3;

            GoogleAnalyticsV4.instance.LogEvent( "GameEvent", "AdRewardedVideoAimsAndHearts", Game.Instance.GameFsm.GetStateName( ), 1 );

            if ( m_heartRewardedAd )
            {
                // The search includes inactive children, so the animation is found even while its
                // object is switched off.
                var heartAnimation = Game.Instance.UIContainer.GetComponentInChildren<HeartAnimation>( true );

                if ( heartAnimation )
                {
                    heartAnimation.PlayAnimation( HeartAnimationDone, 1.0f, false );
                }
            }

            // The counters and the pulse target are refreshed, because the new heart count can
            // make Continue affordable.
            UpdateButtons( );
        }

        void HeartAnimationDone()
        {
            NumHeartsText.transform.DOPunchScale( Vector3.one * 1.5f, 0.5f, 10 );

            DoozyUI.UIManager.ShowNotification( "UI/Notification_ThankYou", 2.0f, true );
        }

        #endregion

        #region Unity Methods

        private void Awake()
        {
            PauseGame();

            var player = Game.Instance.Player;

            // Both heights are truncated to whole meters before they are compared.
            int recordHeight = (int) player.PersistentData.MaxHeight;
            int currentHeight = (int) (float) player.MaxHeight;

            ChangeText( currentHeight, recordHeight );
            UpdateButtons( );
            // UpdateButtons already started a pulse; restarting kills it instead of leaving it
            // running unreferenced.
            RestartTriggerBeat( );

            GoogleAnalyticsV4.instance.LogScreen( "LiveOrDiePopup" );
        }

    	private void ChangeText( int _currentHeight, int _currentRecord )
        {
    		// Below the record, the gap is shown. For example, record 120 and current 100 fills
    		// the localized text with "20". Otherwise the current height is shown in RecordColor.
    		if ( _currentHeight < _currentRecord )
            {
                MetersToRecord.gameObject.SetActive( true );
                string meters = ( _currentRecord - _currentHeight ).ToString( );
                MetersToRecord.text = string.Format( ScriptLocalization.Get( PREVIEW_RECORD_TEXT ), meters );
            }
            else
            {
                MetersToRecord.text = string.Format( ScriptLocalization.Get( NEW_RECORD_TEXT ), _currentHeight );
            }

			GiveUpText.text = string.Format( ScriptLocalization.Get(  GIVE_UP_TEXT ) );
            
            MetersToRecord.color = _currentHeight < _currentRecord ? NormalColor : RecordColor;
        }

        /// <summary>
        /// The pause is toggled only if it is set, so repeated calls do not flip it back. The
        /// pickup beat pulse is turned back on.
        /// </summary>
        private void UnpauseGame()
        {
            Game.Instance.EndlessLevel.SetPickupBeatPulse( true );

            if ( DoozyUI.UIManager.gamePaused )
            {
                DoozyUI.UIManager.TogglePause( );
            }
        }

        /// <summary>
        /// The mirror of UnpauseGame: the pickup pulse is stopped and the pause is toggled only if
        /// not already paused.
        /// </summary>
        private void PauseGame()
        {
        	Game.Instance.EndlessLevel.SetPickupBeatPulse( false );
        	
        	if ( !DoozyUI.UIManager.gamePaused )
            {
                DoozyUI.UIManager.TogglePause( );
            }
        }
        
        /// <summary>
        /// The pulse restarts itself on completion, so it is killed here to stop the loop once the
        /// popup is gone.
        /// </summary>
        private void OnDestroy()
        {
            if ( m_bpmTweenerBeat != null )
            {
            	m_bpmTweenerBeat.Kill( );
            }
        }

        /// <summary>
        /// One pulse per music beat. The Continue button pulses when the player can afford the
        /// cost; otherwise a random entry from BeatPulseObjects is chosen, with the upper bound
        /// exclusive.
        /// </summary>
        void TriggerBeatPulse( )
        {
        	if ( m_beatTransform != null )
        	{
        		// The previous target is reset to unit scale so an interrupted punch does not
        		// leave it enlarged.
        		m_beatTransform.localScale = Vector3.one;
        		m_beatTransform = null;
        	}

        	m_beatTransform = m_numHeartsNeededForRespawn <= Game.Instance.Player.PersistentData.Hearts ? ContinueButton.gameObject.transform : BeatPulseObjects[Random.Range( 0, BeatPulseObjects.Length  )];
			m_beatTransform.localScale = Vector3.one;
 		
 			// The delay lines the punch up with the next beat. Independent update keeps it running
 			// while time is paused, and OnComplete starts the next pulse.
 			m_bpmTweenerBeat = m_beatTransform.DOPunchScale( Vector3.one * 0.25f, 0.3f, 0, 1 ).SetDelay( AudioSystem.Instance.GetTimeToNextBeat( ) ).SetRecyclable( true ).SetUpdate( UpdateType.Normal, true ).OnComplete( RestartTriggerBeat );
		}

        /// <summary>
        /// Kills any pending pulse and resets its target before starting a new one, so only one
        /// pulse chain runs at a time.
        /// </summary>
        void RestartTriggerBeat( )
        {
        	if ( m_bpmTweenerBeat != null )
			{
				m_bpmTweenerBeat.Kill( );
			}

			if ( m_beatTransform != null )
        	{
        		m_beatTransform.localScale = Vector3.one;
        	}
        		
        	TriggerBeatPulse( );
        }
        #endregion
    }
}
