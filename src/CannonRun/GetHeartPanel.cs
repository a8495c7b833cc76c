/*
 * Drives the extra-heart menu from string game events. Opening it pauses the game and spins the
 * heart. A rewarded ad then either plays a heart shake that grants one heart or closes the menu.
 * Closing unpauses the game, kills both heart tweens by id and restores the heart's transform
 * using the scale captured in Awake.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace CannonRun
{
    public class GetHeartPanel : MonoBehaviour
    {
        #region Public Variables

        public GameObject HeartAsset;
        public GameObject TakeHeartFx;
        public Button ContinueButton;
        public Button GetHeartButton;
        public GameObject Title;
        public float SpinTime;

        #endregion

        #region Private Variables

        private Vector3 m_originalScale;

        #endregion

        #region Public Methods

        public void OnGameEvent( string _gameEvent )
        {
            // Unrecognized event names are ignored.
            if ( _gameEvent == "OpenExtraHeartMenu" )
            {
                OnUITriggerOpen();
            }
            else if ( _gameEvent == "ShowRewardedAd" )
            {
                // The pause is set before the ad starts. RewardedAdDone always ends in
                // OnUITriggerClose, either directly on failure or after the shake completes, and
                // that call unpauses.
                if ( !DoozyUI.UIManager.gamePaused )
                {
                    DoozyUI.UIManager.TogglePause( );
                }

                AdMediation.Instance.ShowRewardedAd( RewardedAdDone );
            }
            else if ( _gameEvent == "CloseExtraHeartMenu" )
            {
                OnUITriggerClose( );
            }
        }

        #endregion

        #region Private Method

        private void OnUITriggerOpen()
        {
            // No menu is opened for a dead player.
            if ( Game.Instance.Player.Dead )
            {
                return;
            }

            if ( !DoozyUI.UIManager.gamePaused )
            {
                DoozyUI.UIManager.TogglePause( );
            }

            Title.gameObject.SetActive( true );
            ContinueButton.gameObject.SetActive( true );
            GetHeartButton.gameObject.SetActive( true );

            TakeHeartFx.SetActive( false );
            // Endless spin with id "HeartSpin" in late update, independent of time scale so it
            // keeps turning while paused.
            HeartAsset.transform.DORotate( Vector3.up * 360.0f, SpinTime, RotateMode.FastBeyond360 ).SetLoops( -1, LoopType.Restart ).SetId( "HeartSpin" ).SetEase( Ease.Linear ).SetUpdate( UpdateType.Late, true );
        }

        private void OnUITriggerClose()
        {
            if ( DoozyUI.UIManager.gamePaused )
            {
                DoozyUI.UIManager.TogglePause( );
            }
           

            // The tweens are killed by id so they can be stopped without holding references.
            DOTween.Kill( "HeartSpin", true );
            DOTween.Kill( "HeartShake", true );

            // The shake and spin change scale and rotation, so both are restored to the values
            // from Awake and to zero.
            HeartAsset.transform.localScale = m_originalScale;
            HeartAsset.transform.eulerAngles = Vector3.zero;
            
        }

        private void ShowHeart( )
        {
            Title.gameObject.SetActive( false );
            ContinueButton.gameObject.SetActive( false );
            GetHeartButton.gameObject.SetActive( false );
            
            // Shakes the scale for 1.5 s, and its completion grants the heart. The buttons are
            // hidden first so the player cannot trigger them again mid-animation.
            HeartAsset.transform.DOShakeScale( 1.5f, 2.5f, 10, 90 ).OnComplete( OnCompleteShowHeart ).SetId( "HeartShake" ).SetUpdate( UpdateType.Late, true );
            TakeHeartFx.SetActive( true );
            TakeHeartFx.GetComponentInChildren<ParticleSystem>( ).Play( );
        }

        private void OnCompleteShowHeart()
        {
            // The heart is added before the UI is hidden and the menu closes.
            Game.Instance.Player.AddHeart( );
            DoozyUI.UIManager.HideUiElement( "GetExtraHeart" );
            OnUITriggerClose( );
        }

        #endregion

        #region Unity Methods

        private void Awake()
        {
            // Baseline scale that OnUITriggerClose restores after the shake.
            m_originalScale = HeartAsset.transform.localScale;
        }

        #endregion

        private void RewardedAdDone( bool _success )
        {
            if ( _success )
            {
                DoozyUI.UIManager.ShowUiElement( "GetExtraHeart" );
                ShowHeart( );
            }
            else
            {
                OnUITriggerClose( );
            }
        }
    }
}
