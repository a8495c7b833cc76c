/*
 * Cannon that catches the player, counts how long the player stays, and fires. Its tween pause
 * state is toggled in step with the player: Init pauses the move and rotate tweens, SetHoldsPlayer
 * resumes them and Shoot pauses them again, unless the cannon is a TURN type or AlwaysActive.
 * While the cannon is loaded, Update forces a shot after MAX_CANNON_TIME. An AUTO cannon fires as
 * soon as the visual invokes the callback handed to Load. ShootComplete is passed to the visual as
 * the shot's completion callback.
 */
using System;
using GarneRa.utility;
using GarneRa.tween;
using UnityEngine;
using DarkTonic.MasterAudio;
using DG.Tweening;

namespace CannonRun
{
    /// <summary>
    /// Because of ExecuteInEditMode, Awake and so Init also run in the editor, where a missing
    /// Visuals child is instantiated from resources.
    /// </summary>
    [ExecuteInEditMode]
    public class Cannon : Rotateable
    {
        public enum CannonType
        {
            STANDARD,
            TURN,
            AUTO,
        }

        public const float STANDARD_FORCE = 250;
        public const float MAX_CANNON_TIME = 6.5f;
        /// <summary>
        /// After this many seconds in a cannon the phone vibrates once and the visual gets the
        /// seconds left; at MAX_CANNON_TIME the shot is forced.
        /// </summary>
        public const float WARN_CANNON_TIME = 3f;

        public bool IsFirstCannon { get; set; }
        public CannonType Type = CannonType.STANDARD;
        public float ResetTime = 0.25f;
        public float Force;
        public bool Explode;
        public int Bonus;
        public CannonVisual Visual { get; private set; }

        public bool AlwaysActive;

        public bool HasPlayer { get; set; }

        private float TimeInCannon { get; set; }

        private bool m_vibrateWarning;
        private float m_maxCannonTime;

        private Tweener m_resetRotationTween;
        private Tweener m_resetMoveTween;

		public static Vector3 PlayerPunchScale = Vector3.one * 1.05f;

        public override void Init()
        {
            gameObject.SetActive(true);
            base.Init();

            ControlRotate = Type == CannonType.TURN;
            // An existing child named Visuals is reused; otherwise the CannonVisuals prefab is
            // created under that name, so repeated Init calls do not stack visuals.
            var visual = transform.FindChild("Visuals");
            Visual = visual ? visual.GetComponent<CannonVisual>() : Utils.InstantiateFromResource<CannonVisual>("Cannons/CannonVisuals", transform, "Visuals");

            // Toggles rather than sets pause, so this call and the ones in SetHoldsPlayer and
            // Shoot must stay balanced: paused while empty, playing while loaded.
            if (!AlwaysActive && Type != CannonType.TURN)
                TweensTogglePause();

            Visual.Init(this);
        }

        public override void Reset()
        {
            gameObject.GetComponent<Collider>().enabled = true;
            gameObject.SetActive(true);

            base.Reset();
            KillResetTweens();
            m_vibrateWarning = false;
        }

        public static void OnKillAllTweens()
        {
            // Kills every tween with these ids on all objects without jumping them to their end
            // values.
            DOTween.Kill("resetTween", false);
            DOTween.Kill("moveTween", false);
            DOTween.Kill("rotateTween", false);
        }

        public void SetHoldsPlayer()
        {
            HasPlayer = true;

            if (!AlwaysActive && Type != CannonType.TURN)
                TweensTogglePause();

            Visual.Load(CheckForAutoCannon);

            m_maxCannonTime = MAX_CANNON_TIME;

            TimeInCannon = 0;

            if (Type == CannonType.TURN)
                Visual.TurnCannonVisual.ToggleCogwheel(true);

            MasterAudio.PlaySoundAndForget("loadCannon");
        }

        public void Shoot()
        {
            HasPlayer = false;

            if (Type != CannonType.TURN && !AlwaysActive)
                TweensTogglePause();

            Visual.Shoot(Force, ShootComplete);
            m_vibrateWarning = false;
            TimeInCannon = 0;
            GetComponent<Collider>().enabled = false;
            // The collider is off for 0.1 s after firing, so no contact with the cannon is
            // reported in that window.
            DOVirtual.DelayedCall(0.1f, () => GetComponent<Collider>().enabled = true);
            // An exploding cannon disables its collider and, when the visual's explosion ends,
            // deactivates itself until Reset re-enables it.
            if (Explode)
                ExplodeNow();

            if (IsFirstCannon)
                Singleton<GraphicsManager>.Instance.ChangeBGColors();

            MasterAudio.PlaySoundAndForget("Shot");
			MasterAudio.PlaySoundAndForget("Swoosh");
        }

        public void ShootComplete()
        {
            if (Type == CannonType.TURN)
            {
                DOVirtual.DelayedCall(0.5f, () => Visual.TurnCannonVisual.TurnCannonIsRotating(false));
				Visual.TurnCannonVisual.ToggleCogwheel(false);
            }
        }

        public void StopRotate()
        {
            TweensTogglePause();
        }

        public override void Rotate()
        {
            base.Rotate();

            Visual.TurnCannonVisual.TurnCannonIsRotating(true);
        }

        public override void ResetToDefault()
        {
            base.ResetToDefault();
            Force = STANDARD_FORCE;
        }

        private void Update()
        {
            if (!HasPlayer)
                return;

            // Time only counts while the game reports it is playing, so pauses do not eat into the
            // limit.
            if (!Singleton<Game>.Instance.IsPlaying())
                return;

            TimeInCannon += Time.deltaTime;
            // Example: with deltaTime 0.02 the warning fires when TimeInCannon first reaches 3.0
            // or more, say 3.02, and the visual is told 3.48 s remain; m_vibrateWarning keeps it
            // to once per load.
            if (TimeInCannon >= WARN_CANNON_TIME && !m_vibrateWarning)
            {
                Handheld.Vibrate();
                m_vibrateWarning = true;
                Visual.Vibrate(m_maxCannonTime - TimeInCannon);
            }

            if (TimeInCannon >= m_maxCannonTime)
            {
                Singleton<Game>.Instance.Player.OnShoot();
            }
        }

        private void ExplodeNow()
        {
            gameObject.GetComponent<Collider>().enabled = false;
            Visual.Explode(ExplosionDone);
        }

        private void ExplosionDone()
        {
            gameObject.SetActive(false);
        }

        void OnDisable()
        {
            KillTweens();
        }

        void KillResetTweens(bool _complete = false)
        {
            GameUtils.KillTween(ref m_resetMoveTween, _complete);
            GameUtils.KillTween(ref m_resetRotationTween, _complete);
        }

        protected override void Awake()
        {
            base.Awake();
            Init();
        }

        private void CheckForAutoCannon()
        {
            if (Type == CannonType.AUTO)
                Singleton<Game>.Instance.Player.OnShoot();
        }
    }
}
