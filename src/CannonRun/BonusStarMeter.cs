/*
 * Shows a spinning, pulsing star on the player's current cannon. Start builds a paused
 * punch-and-shrink sequence and a paused endless rotation, then hides the star, so Start must run
 * before either public method is called. StartBonusMeter moves this object under the current
 * cannon's FX root and plays both tweens. StopBonusMeter moves it under the start cannon's FX
 * root, hides it and rewinds both tweens for the next use.
 */
using UnityEngine;
using DG.Tweening;

namespace CannonRun
{
	public class BonusStarMeter : Singleton<BonusStarMeter>
	{
		#region Public Variables

		public GameObject BonusMeterStar;
		
		#endregion

		#region Private Variables

		private Sequence m_bonusMeterSequence;
		private Tweener m_starRotate;
		/// <summary>
		/// Final scale the sequence settles the star at after its second punch.
		/// </summary>
		private readonly Vector3 m_bonusMeterScale = Vector3.one * 0.5f;

		#endregion

		#region Unity Methods

		void Start()
		{
			// Steps: a 0.25 punch over 0.625 s, a pause of about 1.67 s, a 0.5 punch over 0.625 s,
			// then a scale to 0.5 over 0.5 s. The InOutCubic ease is set on the whole sequence.
			m_bonusMeterSequence = DOTween.Sequence( );
			m_bonusMeterSequence.SetId( "BonusMeterSequence" )
				.Append(  BonusMeterStar.transform.DOPunchScale( Vector3.one * 0.25f, 0.125f * 5.0f, 1 ) )
				.AppendInterval( 1.0f / 0.6f )
				.Append( BonusMeterStar.transform.DOPunchScale( Vector3.one * 0.5f, 0.125f * 5.0f, 1 ) )
				.Append( BonusMeterStar.transform.DOScale( m_bonusMeterScale, 0.5f ) )
				.SetEase( Ease.InOutCubic ).OnComplete( ( ) =>
					{
						// Rewinding on completion puts the star back at its start state, so each
						// Play runs the whole sequence once more from the beginning.
						m_bonusMeterSequence.Rewind( true );
					} );
			m_bonusMeterSequence.Pause( );

			// One full turn about the local Y axis every 3 s, looping forever at constant speed
			// until it is rewound.
			m_starRotate = BonusMeterStar.transform.DOLocalRotate( Vector3.up * 360.0f, 3.0f, RotateMode.LocalAxisAdd ).SetLoops( -1, LoopType.Restart ).SetEase( Ease.Linear );
			m_starRotate.Pause( );

			BonusMeterStar.SetActive( false );
		}

		#endregion

		#region Public Methods

		public void StartBonusMeter()
		{
			// With no current cannon there is no FX root to attach to, so nothing is shown.
			if ( Game.Instance.Player.CurrentCannon == null )
			{
				return;
			}

			BonusMeterStar.SetActive( true );

			// The local transform is reset after reparenting so the meter sits at the cannon's FX
			// root and keeps no offset, scale or rotation from its previous parent.
			gameObject.transform.parent = Game.Instance.Player.CurrentCannon.Visual.FXRoot.transform;
			gameObject.transform.localScale = Vector3.one;
			gameObject.transform.localPosition = Vector3.zero;
			gameObject.transform.localRotation = Quaternion.Euler( 0, 0, 0 );

			BonusMeterStar.SetActive( true );
			m_starRotate.Play( );
			m_bonusMeterSequence.Play( );
		}

		public void StopBonusMeter()
		{
			// StopBonusMeter needs no cannon check, because it always returns the meter to the
			// start cannon's FX root.
			gameObject.transform.parent = Game.Instance.Player.StartCannon.Visual.FXRoot.transform;
			BonusMeterStar.SetActive( false );
			m_starRotate.Rewind( true );
			m_bonusMeterSequence.Rewind( true );
		}

		#endregion
	}
}
