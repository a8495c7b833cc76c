/*
 * Drives a level banner that the player flies through. Init re-arms the trigger, resets both
 * animators to Idle and applies the texture offset. The first entry by the object named "Player"
 * plays the passing animation and sounds, then disarms the trigger until Init runs again.
 */
using UnityEngine;
using DG.Tweening;
using DarkTonic.MasterAudio;

namespace CannonRun
{
	public class BannerVisuals : MonoBehaviour
	{
		public Animator BannerTextAnimator;
		public Animator BannerAnimator;
		public BoxCollider BannerTrigger;
		public GameObject BannerAsset;
		public Vector2 UvOffset;
		public bool IsStartCannon;
		public bool DoUVOffset = false;
		[HideInInspector] public bool IsNewRecord;
		public GameObject RecordParticles;

		private Material m_material;

		public void Init()
		{
			m_material = BannerAsset.GetComponent<Renderer>().sharedMaterial;
			gameObject.SetActive(true);
			BannerTrigger.enabled = true;
			BannerAnimator.SetTrigger("Idle");
			BannerTextAnimator.SetTrigger("Idle");
			// Edits sharedMaterial, so every renderer using this material shows the new offset.
			m_material.SetTextureOffset("_MainTex", UvOffset);
			RecordParticles.SetActive(false);
		}

		void OnTriggerEnter(Collider _collider)
		{
			if (_collider.gameObject.name != "Player")
				return;
			
			BannerAnimator.SetTrigger("PlayerPassing");
			BannerTextAnimator.SetTrigger("PlayerPassing");
			BannerTrigger.enabled = false;
			MasterAudio.PlaySoundAndForget("Banner");

			if (IsNewRecord)
			{
				MasterAudio.PlaySoundAndForget("unlockJuicemeter");
				RecordParticles.SetActive(true);
			}

			if (IsStartCannon)
			{
				DOVirtual.DelayedCall(2, () => gameObject.SetActive(false));
			}
		}
	}
}
