/*
 * Animates the player character: Animator triggers for shoot, load, idle and fall, a blinking face
 * cycle, beat-timed scale pulses and a death effect with a fading paint splat. Faces are switched
 * by offsetting the main texture of the shared material. While m_isHappy is set, a chain of
 * coroutines alternates blink and open eyes, and each step starts the next one. StartLoad sets
 * m_isHappy and restarts the chain, and StartShoot and StartIdle clear it so the chain ends at its
 * next step. m_isDead is set by StartDie and cleared by StartLoad; it blocks falling and shows or
 * hides the character model.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;
using DG.Tweening;
using GarneRa;

namespace CannonRun
{
	public class PlayerVisual : MonoBehaviour
	{
		#region Public Variables

		public GameObject PlayerAsset;
		public GameObject DieFX;
		public TrailRenderer TrailRenderer;
		public GameObject PaintSplat;

		#endregion

		#region Private Variables

		private Animator m_animator;
		private Material m_material;
		private bool m_isFalling;
		private bool m_isHappy;
		private bool m_isblinking;
		private bool m_isDead;
		// The blink coroutine that is running or waiting; each step starts the next one.
		private IEnumerator m_blinking;
		private Tweener m_bpmTweener;
		private Tweener m_splatFade;

		/// <summary>
		/// Magenta; Color takes 0..1 components, so the fade toward black is visible from its start.
		/// </summary>
		private readonly Color m_paintSplatColor = new Color( 1, 0, 1 );

		#endregion

		#region Public Methods

		public void StartShoot()
		{
			m_isHappy = false;
			m_animator.SetTrigger( "Shoot" );
			// Turning off the trail for loading and back on for shooting limits the trail to
			// flight.
			StopCoroutine( Blinking( ) );
			TrailRenderer.enabled = true;
		}

		public void StartLoad()
		{
			// Loading after a death shows the character model again.
			if ( m_isDead )
			{
				PlayerAsset.SetActive( true );
				m_isDead = false;
			}

			m_isFalling = false;
			m_animator.SetTrigger( "Load" );
			m_isHappy = true;
			// The waiting blink chain is stopped first, so loading twice without a shot between
			// still runs one chain.
			if ( m_blinking != null )
			{
				StopCoroutine( m_blinking );
			}
			StartCoroutine( m_blinking = Blinking( ) );
			TrailRenderer.enabled = false;
		}

		public void StartIdle()
		{
			m_animator.SetTrigger( "Idle" );
			m_isFalling = false;
			m_isHappy = false;
		}

		public void StartFall()
		{
			if ( m_isDead )
			{
				return;
			}

			// The fall trigger and sound fire once per fall. StartLoad and StartIdle clear the
			// flag again.
			if ( m_isFalling )
			{
				return;
			}

			m_isFalling = true;
			m_animator.SetTrigger( "Fall" );
			ChangeFace( "Surprised" );

			MasterAudio.PlaySoundAndForget( "falling" );
		}

		public void TriggerBeatPulse( )
		{
			transform.localScale = Vector3.one;

			// Continuous pulse: each punch waits for the next beat and, on completion,
			// RestartTriggerBeat starts another one.
			m_bpmTweener = transform.DOPunchScale( Vector3.one * 0.5f, 0.2f, 0, 1 ).SetDelay( Singleton<AudioSystem>.Instance.GetTimeToNextBeat( ) ).SetRecyclable( true ).SetUpdate( UpdateType.Normal, true ).OnComplete( RestartTriggerBeat );
		}

		public void TriggerSingleBeatPulse( )
		{
		 	// A single beat pulse. On completion, ResetBeatPulse also kills the continuous pulse.
		 	transform.DOPunchScale( Vector3.one * 0.5f, 0.3f, 0, 1 ).SetDelay( Singleton<AudioSystem>.Instance.GetTimeToNextBeat( ) ).SetRecyclable( true ).SetUpdate( UpdateType.Normal, true ).OnComplete( ResetBeatPulse );
		}

		public void ResetBeatPulse( )
		{
			transform.localScale = Vector3.one;

			if ( m_bpmTweener == null )
			{
				return;
			}

			m_bpmTweener.Kill( );

		}

		private void RestartTriggerBeat( )
		{
			transform.localScale = Vector3.one;
			TriggerBeatPulse( );
		}

		#endregion

		#region Unity Methods

		private void Awake()
		{
			m_animator = PlayerAsset.GetComponent<Animator>( );
			// Because sharedMaterial is used, face offsets change the material for every renderer
			// that shares it.
			m_material = PlayerAsset.GetComponent<Renderer>( ).sharedMaterial;
		}

		// Use this for initialization
		void Start( )
		{
			m_isFalling = false;
			m_isHappy = true;
			m_isblinking = false;
			DieFX.SetActive( false );
			TrailRenderer.enabled = true;
			StartCoroutine( m_blinking = Blinking( ) );
			PaintSplat.SetActive( false );
		}

		#endregion

		#region Private Methods

		private void ChangeFace( string _face )
		{
			Vector2 offset = Vector2.zero;

			// An unknown face name leaves the offset at zero, which looks the same as Happy.
			switch ( _face )
			{
				case "Surprised":
					{
						offset = new Vector2( 0.3f, 0.0f );
						break;
					}
				case "Happy":
					{
						offset = Vector2.zero;
						break;
					}
				case "Blink":
					{
						offset = new Vector2( 0.0f, -0.305f );
						break;
					}
			}

			m_material.SetTextureOffset( "_MainTex", offset );
		}

		public void StartDie( )
		{
			DieFX.SetActive( true );
			DieFX.GetComponent<ParticleSystem>( ).Play( );
			PlayerAsset.SetActive( false );
			m_isDead = true;
			TrailRenderer.enabled = false;

			Projector paintProjector = PaintSplat.GetComponent<Projector>( );
			paintProjector.material.color = m_paintSplatColor;

			// The previous fade is completed before the splat is activated, because its completion
			// hides the splat. Done afterwards, it would hide the new splat.
			if ( m_splatFade != null )
			{
				m_splatFade.Kill( true );
			}

			PaintSplat.SetActive( true );
			PaintSplat.transform.position = transform.parent.transform.position;
			// Random whole-degree spin about Z, from 0 to 359, since integer Random.Range excludes
			// its maximum.
			PaintSplat.transform.rotation = Quaternion.AngleAxis( Random.Range( 0, 360 ), Vector3.forward );

			// Fades the projector color to black over 1.5 s, then hides the splat.
			m_splatFade = paintProjector.material.DOColor( Color.black, 1.5f ).OnComplete( ( ) =>
				{
					PaintSplat.SetActive( false );
				} );
		}

		private IEnumerator Blinking()
		{
			// Once m_isHappy is cleared, the chain ends at its next step.
			if ( !m_isHappy )
			{
				yield break;
			}

			if ( !m_isblinking )
			{
				ChangeFace( "Blink" );
				m_isblinking = true;
				// Eyes stay closed for 0.15–0.25 s. Then the eyes stay open for 0.75–2 s in the
				// other branch.
				yield return new WaitForSeconds( Random.Range( 0.15f, 0.25f ) );
				StartCoroutine( m_blinking = Blinking( ) );
			}
			else
			{
				ChangeFace( "Happy" );
				m_isblinking = false;
				yield return new WaitForSeconds( Random.Range( 0.75f, 2.0f ) );
				StartCoroutine( m_blinking = Blinking( ) );
			}
		}

		#endregion
	}
}
