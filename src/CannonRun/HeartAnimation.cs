/*
 * Plays a spinning heart with a particle effect, either from a UI trigger or from code with a
 * callback and a duration. The overload with arguments shows the UI element, stores the callback
 * and the time, then runs the plain PlayAnimation. When a positive time is stored,
 * SwitchOffAnimation is scheduled after that time; otherwise the animation runs until the
 * "HeartAnimationDone" trigger. SwitchOffAnimation stops the spin, fires the callback once, clears
 * the stored state and hides the element.
 */
using System;
using TMPro;
using UnityEngine;
using DG.Tweening;
using DoozyUI;

namespace CannonRun
{
	public class HeartAnimation : MonoBehaviour
	{
		#region Public Variables

		public GameObject HeartAsset;
		public GameObject TakeHeartFx;
		public TextMeshProUGUI Text;
		
		#endregion

		#region Private Variables
		
		private Action m_callback;
		private float m_time;
		private Quaternion m_startRotation;

		#endregion

		#region Public Methods

		public void OnUITrigger( string _gameEvent )
		{
			if ( _gameEvent == "HeartAnimation" )
			{
				PlayAnimation( );
			}
			else if ( _gameEvent == "HeartAnimationDone" )
			{
				SwitchOffAnimation( );
			}
		}

		public void PlayAnimation()
		{
			TakeHeartFx.SetActive( true );
			TakeHeartFx.GetComponentInChildren<ParticleSystem>( ).Play( );

			// The rotation captured in Awake is restored so every play starts from the same pose.
			HeartAsset.transform.rotation = m_startRotation;
            HeartAsset.transform.DOLocalRotate( Vector3.up * 360.0f, 0.5f, RotateMode.FastBeyond360 ).SetLoops( -1, LoopType.Restart ).SetEase( Ease.Linear ).SetUpdate( UpdateType.Normal, true );

            // The stored time stays 0 unless the overload set it, so a trigger-started play never
            // stops by itself.
            if ( m_time > 0.0f )
            {
				DOVirtual.DelayedCall( m_time, SwitchOffAnimation );
            }
        }

		public void PlayAnimation( Action _callback, float _time, bool _showText )
		{
			UIManager.ShowUiElement( "HeartAnimation" );

			m_callback = _callback;
			m_time = _time;

			Text.gameObject.SetActive( _showText );
			PlayAnimation( );
		}
		
		#endregion

		#region Unity Methods
		
		private void Awake( )
		{
			m_startRotation = HeartAsset.transform.rotation;
		}

		#endregion

		#region Private Methods
		
		private void SwitchOffAnimation( )
		{
			TakeHeartFx.SetActive( false );

			// Kills every tween on the heart transform, which includes the endless spin.
			HeartAsset.transform.DOKill( );

			if ( m_callback != null )
			{
				m_callback( );
			}

			// Callback and time are cleared so a later trigger-started play neither reuses them
			// nor fires the callback again.
			m_time = 0.0f;
			m_callback = null;
			UIManager.HideUiElement( "HeartAnimation" );
		}

		#endregion
	}
}
