/*
 * Shows a fruit pickup. Init loads two shared materials once, sets mesh, material and size from
 * the pickup type, spins the fruit forever, and starts a scale pulse timed to the audio system's
 * next beat. Each pulse's completion starts the next one, so pulses chain from beat to beat until
 * ResetBeatPulse or PickupFruit stops them. The collect effect is hidden on Init and shown on
 * pickup, tinted per type while the game is playing.
 */
using PrivoDor.GameFramework;
using DG.Tweening;
using GarneRa;
using System;
using UnityEngine;

namespace CannonRun
{
    [ExecuteInEditMode]
    public class PickupVisual : MonoBehaviour
    {
        public Mesh Pinapple;
        public Mesh Melon;
        public Mesh Strawberry;
        public Mesh Orange;
        public Mesh Cherry;
        public Mesh Grapes;
        public Mesh Papaya;
        public Mesh Lemon;
        public Mesh Apple;
        public Mesh SuperFruit;
        public Mesh Aim;
        public GameObject FruitAsset;
        public GameObject CollectFX;
        public SkinnedMeshRenderer MeshRenderer { get; set; }

        /// <summary>
        /// Static, so all pickups load these once and share them.
        /// </summary>
        static Material m_aimingHelpMaterial;
        static Material m_pickupMaterial;
        private Tweener m_bpmTweener;
        // Scale set by ChangeMesh for the current type; the beat pulse returns to it.
        private Vector3 m_meshScale = Vector3.one;

        public void Init(Pickup _pickup)
        {
            if(m_aimingHelpMaterial == null)
            {
                // Only the aiming material is checked, since both materials are loaded together.
                m_aimingHelpMaterial = Resources.Load("Pickups/Materials/AimingHelp", typeof(Material)) as Material;
                m_pickupMaterial = Resources.Load("Pickups/Materials/Pickup_Fruits", typeof(Material)) as Material;
            }

            ChangeMesh(_pickup.Type);
            CollectFX.SetActive(false);

            // Stops the previous spin so reuse does not stack rotations. The fruit turns once
            // every 5 s, and Incremental loops keep adding 360 degrees.
            FruitAsset.transform.DOKill(false);
            FruitAsset.transform.DOLocalRotate(Vector3.up * 360.0f, 5f, RotateMode.FastBeyond360).SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear).SetId("FruitRotation");

            transform.localScale = Vector3.one;

            ResetBeatPulse();

            TriggerBeatPulse();
        }

        public void ChangeMesh(Pickup.PickupType _type)
        {
            // Looked up again on every call, from any child renderer.
            MeshRenderer = gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
            transform.localScale = Vector3.one;
            switch (_type)
            {
                case Pickup.PickupType.CHERRY:
                    MeshRenderer.sharedMesh = Cherry;
                    break;
                case Pickup.PickupType.PINEAPPLE:
                    MeshRenderer.sharedMesh = Pinapple;
                    break;
                case Pickup.PickupType.MELON:
                    MeshRenderer.sharedMesh = Melon;
                    break;
                case Pickup.PickupType.GRAPES:
                    MeshRenderer.sharedMesh = Grapes;
                    break;
                case Pickup.PickupType.ORANGE:
                    MeshRenderer.sharedMesh = Orange;
                    break;
                case Pickup.PickupType.STRAWBERRY:
                    MeshRenderer.sharedMesh = Strawberry;
                    break;
                case Pickup.PickupType.APPLE:
                    MeshRenderer.sharedMesh = Apple;
                    break;
                case Pickup.PickupType.PAPAYA:
                    MeshRenderer.sharedMesh = Papaya;
                    break;
                case Pickup.PickupType.LEMON:
                    MeshRenderer.sharedMesh = Lemon;
                    break;
                case Pickup.PickupType.SUPERPICKUP:
                    MeshRenderer.sharedMesh = SuperFruit;
                    transform.localScale = Vector3.one * 1.25f;
                    break;
                case Pickup.PickupType.AIM:
                    MeshRenderer.sharedMesh = Aim;
                    break;
            }
            // Records 1.25 for SUPERPICKUP and 1 for every other listed type.
            m_meshScale = transform.localScale;
            // AIM gets the aiming material; every other type gets the fruit material.
            MeshRenderer.material = _type == Pickup.PickupType.AIM ? m_aimingHelpMaterial : m_pickupMaterial;


            if (Application.isPlaying)
            {
                // The color is indexed by the type's integer value, so FruitColors needs an entry
                // at each type's index. The GraphicsManager singleton is reached only during play.
                CollectFX.GetComponent<ParticleSystem>().startColor = Singleton<GraphicsManager>.Instance.FruitColors[(int)_type];
            }
        }

        public void PickupFruit()
        {
            ResetBeatPulse();
            CollectFX.SetActive(true);
        }

        public void ResetBeatPulse()
        {
            // With no pulse stored there is nothing to stop, and the scale is left untouched.
            if (m_bpmTweener == null)
            {
                return;
            }
            GameUtils.KillTween(ref m_bpmTweener, false);
            gameObject.transform.localScale = Vector3.one;
        }

        public void TriggerBeatPulse()
        {
            // After waiting until the next beat, adds 0.5 on each axis over 0.2 s with no
            // vibration and returns, so a scale of 1 swells toward 1.5. The pulse runs on Normal
            // update ignoring time scale, and its completion schedules the next pulse.
            m_bpmTweener = gameObject.transform.DOPunchScale(Vector3.one * 0.5f, 0.2f, 0).SetDelay(Singleton< AudioSystem >.Instance.GetTimeToNextBeat()).SetRecyclable(true).SetUpdate(UpdateType.Normal, true).OnComplete(RestartTriggerBeat);
        }

        void OnDisable()
        {
            FruitAsset.transform.DOKill(false);
        }

        void RestartTriggerBeat()
        {
            if (m_bpmTweener == null)
            {
                // No stored pulse means the chain was stopped, so it is not restarted.
                return;
            }

            m_bpmTweener.Kill(false);
            // Back to the scale ChangeMesh set, so a super pickup keeps its larger size.
            gameObject.transform.localScale = m_meshScale;
            TriggerBeatPulse();
        }
    }
}
