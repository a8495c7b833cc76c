/*
 * Drives the on-screen look of a cannon. Init binds it to a Cannon model, finds the child asset
 * once, and caches that asset's scale, renderer and animator; it then picks a mesh and muzzle
 * effect from the cannon's type and flags. Shoot, Load and Explode play animator triggers and
 * DOTween punches, and for cannons other than AUTO they stop or start the BonusStarMeter
 * singleton. Completion callbacks are handed to the AnimationStateChange behaviour on the
 * animator, which Init points back at this visual. Init must run before the other methods, since
 * they use the cached cannon, asset and animator.
 */
using PrivoDor.GameFramework;
using DG.Tweening;
using GarneRa;
using System;
using UnityEngine;

namespace CannonRun
{
    [ExecuteInEditMode]
    public class CannonVisual : MonoBehaviour, IVisual
    {
        public Mesh StandardCannon;
        public Mesh TurnCannon;
        public Mesh AutoCannon;
        public Mesh ExplodingCannon;
        public Mesh BonusCannon;
        public GameObject ShootExplosion;
        public GameObject BarrelExplosion;
        public GameObject BonusShotFX;
        public GameObject FXRoot;
        public TurnCannonVisual TurnCannonVisualPrefab;
        public TurnCannonVisual TurnCannonVisual { get; private set; }
        public SkinnedMeshRenderer MeshRenderer { get; private set; }
        
        /// <summary>
        /// Child named "Cannon_Asset". While it is null, nothing has been cached yet, so a repeated
        /// Init reuses the cached renderer, animator and start scale.
        /// </summary>
        private GameObject m_cannonAsset;
        private Animator m_animator;
        /// <summary>
        /// Captured on the first Init and restored on every Init, because Explode tweens the
        /// asset's scale to zero.
        /// </summary>
        private Vector3 m_startScale;
        private GameObject m_shootFX;
        private Cannon m_cannon;
        /// <summary>
        /// The running shake from Vibrate. Shoot and Vibrate complete it with Kill(true) before
        /// starting new motion, so shakes never overlap.
        /// </summary>
        private Tweener m_vibrateTweener;
        public void Init(Moveable _moveable)
        {
            m_cannon = _moveable as Cannon;
            if(m_cannon == null)
            {
                throw new ApplicationException("cannon visual can only be initalized with a cannon object!");
            }

            if (m_cannonAsset == null)
            {
                m_cannonAsset = transform.FindChild("Cannon_Asset").gameObject;
                if(m_cannonAsset == null)
                {
                    throw new ApplicationException("this should never happen, cannon has no cannon asset!");
                }
                m_startScale = m_cannonAsset.transform.localScale;
                this.MeshRenderer = m_cannonAsset.GetComponent<SkinnedMeshRenderer>();
                m_animator = m_cannonAsset.GetComponent<Animator>();
                // Gives the animator behaviour a way back to this visual; Shoot and Load later
                // pass their callbacks to the same behaviour.
                var stateChange = m_animator.GetBehaviour<AnimationStateChange>();
                if (stateChange != null)
                {
                    stateChange.CannonVisual = this;
                }
            }

            if(m_cannonAsset != null)
            {
                // A pooled visual that exploded earlier comes back at full size.
                m_cannonAsset.transform.localScale = m_startScale;
            }

            // The turn wheel is created at most once per visual and only for TURN cannons. It is
            // parented here with its local placement kept (worldPositionStays false).
            if (m_cannon.Type == Cannon.CannonType.TURN && TurnCannonVisual == null)
            {
                TurnCannonVisual = Instantiate(TurnCannonVisualPrefab, transform, false);
                if (TurnCannonVisual != null)
                {
                    TurnCannonVisual.Init();
                }
            }

            // Explode cannons use the barrel effect and the rest use the shoot effect; the chosen
            // one stays hidden until Shoot activates it.
            m_shootFX = m_cannon.Explode ? BarrelExplosion : ShootExplosion;
            m_shootFX.SetActive(false);

            ExchangeMesh(m_cannon);
        }

        public void ResetCannonAssetPosition()
        {
            m_cannonAsset.transform.localPosition = Vector3.zero;
        }

        /// <summary>
        /// For STANDARD cannons Explode wins over Bonus, so Explode true with Bonus 3 gives
        /// ExplodingCannon. AUTO and TURN ignore both flags, and any other type leaves the mesh as
        /// it is.
        /// </summary>
        public void ExchangeMesh(Cannon _cannon)
        {
            if(MeshRenderer == null)
            {
                this.MeshRenderer = m_cannonAsset.GetComponent<SkinnedMeshRenderer>();
            }

            // An asset without a SkinnedMeshRenderer makes this method do nothing.
            if(MeshRenderer == null)
            {
                return;
            }

            switch(_cannon.Type)
            {
                case Cannon.CannonType.STANDARD:
                    if (_cannon.Explode)
                    {
                        MeshRenderer.sharedMesh = this.ExplodingCannon;
                        return;
                    }
                    else if (_cannon.Bonus > 0)
                    {
                        MeshRenderer.sharedMesh = this.BonusCannon;
                        return;
                    }
                    MeshRenderer.sharedMesh = this.StandardCannon;
                    return;
                case Cannon.CannonType.AUTO:
                    MeshRenderer.sharedMesh = this.AutoCannon;
                    return;
                case Cannon.CannonType.TURN:
                    MeshRenderer.sharedMesh = this.TurnCannon;
                    return;
            }
        }

        public void Shoot(float _force, Action _onComplete = null)
        {
            if (m_vibrateTweener != null)
            {
                m_vibrateTweener.Kill(true);
            }

            m_shootFX.SetActive(true);
            m_animator.SetTrigger("Shoot");
            // Both punches point down and scale with the force: 200 moves the asset 2 units and
            // the effect about 1.33, with 10 vibrations over 0.25 s.
            m_cannonAsset.transform.DOPunchPosition(new Vector3(0, -1 * _force / 100, 0), 0.25f, 10, 1f, false).SetId("CannonVisual");
            m_shootFX.transform.DOPunchPosition(new Vector3(0, -1 * _force / 150, 0), 0.25f, 10, 1f, false).SetId("CannonVisual"); ;

            // AUTO cannons take no part in the bonus meter; for the others, Load starts it and
            // firing stops it.
            if (m_cannon.Type != Cannon.CannonType.AUTO)
            {
                BonusStarMeter.Instance.StopBonusMeter();
            }

            // With no state behaviour, the callback runs at once so the caller still gets it; Load
            // throws in that case instead.
            if (_onComplete != null)
            {
                var stateChange = m_animator.GetBehaviour<AnimationStateChange>();
                if (stateChange != null)
                {
                    stateChange.SetOnComplete( _onComplete );
                }
                else
                {
                    _onComplete.Invoke();
                }
            }
        }

        public void Explode(Action _onComplete = null)
        {
            // Punches by 1.5 on each axis for 0.25 s, then shrinks to zero in 0.1 s, so the
            // callback fires after about 0.35 s.
            m_cannonAsset.transform.DOPunchScale(Vector3.one * 1.5f, 0.25f, 50, 0.5f);
            m_cannonAsset.transform.DOScale(Vector3.zero, 0.1f)
                .SetDelay(0.25f)
                .OnComplete(() =>
                {
                    if (_onComplete != null)
                    {
                        _onComplete.Invoke();
                    }
                });

            // Needs a ProCamera2DShake component on the main camera.
            Camera.main.GetComponent<Com.LuisPedroFonseca.ProCamera2D.ProCamera2DShake>().Shake();

            if (m_cannon.Type != Cannon.CannonType.AUTO)
            {
                BonusStarMeter.Instance.StopBonusMeter();
            }
        }

        public void ShowBonusEffect()
        {
            BonusShotFX.SetActive(true);
        }

        public void Vibrate(float _duration)
        {
            if (m_vibrateTweener != null)
            {
                m_vibrateTweener.Kill(true);
            }
            // Shakes the scale by 0.5 on each axis with 100 vibrations and randomness 90, for the
            // given duration.
            m_vibrateTweener = m_cannonAsset.transform.DOShakeScale(_duration, Vector3.one * 0.5f, 100, 90f).SetId("CannonVisual"); 
        }

        /// <summary>
        /// Unlike Shoot, this passes the callback on even when it is null, and it throws if the
        /// animator lacks the state behaviour.
        /// </summary>
        public void Load(Action _onComplete = null)
        {
            if (m_cannon.Type != Cannon.CannonType.AUTO)
            {
                BonusStarMeter.Instance.StartBonusMeter();
            }

            m_animator.SetTrigger("Loading");
            var stateChange = m_animator.GetBehaviour<AnimationStateChange>();
            if (stateChange != null)
            {
                stateChange.SetOnComplete(_onComplete);
            }
            else
            {
                throw new ApplicationException("this should never happen!");
            }
        }

        bool AnimatorIsPlaying(string _stateName)
        {
            // Checks only the current state of animator layer 0.
            return m_animator.GetCurrentAnimatorStateInfo(0).IsName(_stateName);
        }
    }
}
