/*
 * Adds rotation around the local z axis to Moveable. When ControlRotate is off and a direction is
 * set, InitRotation starts either a smooth linear tween that loops forever or, with a
 * RotationStep, a sequence of quick 0.1 s steps that each wait RotateTime. When ControlRotate is
 * on, Rotate builds the tween on its first call and later calls pause or resume it. Awake records
 * the start rotation and Reset restores it. KillTweens, IsMoving and TweensTogglePause cover the
 * rotation tweens as well as the base move tween.
 */
using GarneRa.tween;
using UnityEngine;
using DG.Tweening;

namespace CannonRun
{
    public class Rotateable : Moveable
    {
        public enum RotateDirectionType
        {
            NONE,
            ROTATE_TO,
            ENDLESS_LEFT,
            ENDLESS_RIGHT,
        }

        public RotateDirectionType RotateDirection = RotateDirectionType.NONE;

        [Range(.05f, 5f)]
        [HideInInspector]
        public float RotateTime;
        [Range(0, 360)]
        [HideInInspector]
        public float RotateTo;
        [Range(0, 180)]
        [HideInInspector]
        public float RotationStep = 0;

		/// <summary>
		/// True only while one of the 0.1 s step tweens runs.
		/// </summary>
		public bool IsFastRotating { get; private set; }
        /// <summary>
        /// When this is true at the time InitRotation runs, InitRotation returns at once and
        /// rotation is left to Rotate.
        /// </summary>
        protected bool ControlRotate { get; set; }

        private Vector3 m_startRotation;
        private Vector3 m_rotation = Vector3.zero;
        private Tweener m_rotateTween;
        private Sequence m_rotationSequence;

        public override void Init()
        {
            base.Init();
            InitRotation();
        }

        public override void Reset()
        {
            base.Reset();
            transform.localEulerAngles = m_startRotation;
            m_rotation = m_startRotation;
        }

        public override void ResetToDefault()
        {
            base.ResetToDefault();
            RotateTime = 1f;
            RotateDirection = RotateDirectionType.NONE;
        }

        public override void KillTweens(bool _complete = false)
        {
            base.KillTweens(_complete);
            GameUtils.KillSequence(ref m_rotationSequence, _complete);
            GameUtils.KillTween(ref m_rotateTween, _complete);
        }

        public override bool IsMoving()
        {
            // True if the step sequence, the smooth rotate tween or any base movement is playing.
            return m_rotationSequence != null && m_rotationSequence.IsPlaying() || (m_rotateTween != null && m_rotateTween.IsPlaying()) || base.IsMoving();
        }

        public virtual void Rotate()
        {
            // After the first call the tween already exists, so later calls pause or resume every
            // tween on this object instead of building a new one.
            if (m_rotateTween != null)
            {
                TweensTogglePause();
                return;
            }

            float duration = RotateTime;
            LoopType loopType;
            if (RotateDirection == RotateDirectionType.ENDLESS_RIGHT)
            {
                // Endless spins target 359 degrees past the start and use Incremental loops, so
                // each loop turns another 359 degrees in the same direction.
                m_rotation.z = m_startRotation.z - 359f;
                loopType = LoopType.Incremental;
            }
            else if (RotateDirection == RotateDirectionType.ENDLESS_LEFT)
            {
                m_rotation.z = m_startRotation.z + 359f;
                loopType = LoopType.Incremental;
            }
            else
            {
                m_rotation.z = RotateTo;
                // Each Yoyo loop is one half, there or back, so each half keeps RotateTime.
                loopType = LoopType.Yoyo;
            }

            m_rotateTween = transform.DOLocalRotate(m_rotation, duration, RotateMode.FastBeyond360).SetLoops(-1, loopType).SetEase(Ease.Linear).SetId("cannonTween");
        }

        protected void InitRotation()
        {
            if (ControlRotate)
                return;
            if (RotateDirection == RotateDirectionType.NONE)
                return;

            LoopType loopType = LoopType.Incremental;
            int numSteps = 0;
            if (RotateDirection == RotateDirectionType.ROTATE_TO)
            {
                m_rotation = m_startRotation;
                m_rotation.z = RotateTo;
                if (RotationStep > 0)
                    numSteps = (int)(Mathf.Abs(RotateTo - m_startRotation.z) / RotationStep);
                loopType = LoopType.Yoyo;
            }
            else if (RotateDirection == RotateDirectionType.ENDLESS_RIGHT)
            {
                if (RotationStep > 0)
                {
                    // A full turn is split into whole steps; for example, step 45 gives 8.
                    numSteps = (int)(360 / RotationStep);
                    m_rotation.z = m_startRotation.z - 359f;
                }
                else
                {
                    m_rotation.z = m_startRotation.z - 359f;
                }
            }
            else if (RotateDirection == RotateDirectionType.ENDLESS_LEFT)
            {
                m_rotation = m_startRotation;
                // With steps, m_rotation.z stays at the start, so the direction test below adds
                // each step and the spin goes toward positive z.
                if (RotationStep > 0)
                {
                    numSteps = (int)(360 / RotationStep);
                }
                else
                {
                    m_rotation.z = m_startRotation.z + 359f;
                }
            }

            if (numSteps > 0)
            {
                m_rotationSequence = DOTween.Sequence();
                // last holds the far target only to choose the step sign; stepping restarts from
                // the start rotation.
                var last = m_rotation.z;
                m_rotation = m_startRotation;

                for (int i = 0; i < numSteps; ++i)
                {
                    if (m_startRotation.z > last)
                        m_rotation.z -= RotationStep;
                    else
                        m_rotation.z += RotationStep;

                    // Each step waits RotateTime, then turns by one RotationStep in 0.1 s.
                    var tween = transform.DOLocalRotate(m_rotation, 0.1f, RotateMode.Fast).SetEase(Ease.InOutQuad)
                        .OnStart(() => IsFastRotating = true)
                        .OnComplete(() => IsFastRotating = false)
                        .SetDelay(RotateTime)
                        .SetId("rotateTween");
                    m_rotationSequence.Append(tween);
                }

                // ROTATE_TO appends the way back: with start 0, RotateTo 90 and step 30 the steps
                // run 30, 60, 90, then 60, 30, 0.
                if (RotateDirection == RotateDirectionType.ROTATE_TO)
                {
                    m_rotation.z = RotateTo;
                    for (int i = 0; i < numSteps; ++i)
                    {
                        if (m_startRotation.z < last)
                            m_rotation.z -= RotationStep;
                        else
                            m_rotation.z += RotationStep;

						var tween = transform.DOLocalRotate(m_rotation, 0.1f, RotateMode.Fast).SetEase(Ease.InOutQuad)
                             .OnStart(() => IsFastRotating = true)
                             .OnComplete(() => IsFastRotating = false)
                             .SetDelay(RotateTime)
                             .SetId("rotateTween");

                        m_rotationSequence.Append(tween);
                    }
                }

                // For endless spins with a step that divides 360, for example 45, the last step
                // lands 360 degrees from the start, which shows the same angle as the first step's
                // start.
                m_rotationSequence.SetLoops(-1, LoopType.Restart).SetId("rotateTween");
                return;
            }

            m_rotateTween = transform.DOLocalRotate(m_rotation, RotateTime, RotateMode.FastBeyond360).SetLoops(-1, loopType).SetEase(Ease.Linear).SetId("rotateTween");
            // Set here so a smooth rotation never reports fast rotating.
            IsFastRotating = false;
        }

        protected override void Awake()
        {
            base.Awake();
            // Captured after base.Awake and before subclasses call Init, so both start values
            // exist when tweens are built.
            m_startRotation = transform.localEulerAngles;
        }

        public override void TweensTogglePause()
        {
            base.TweensTogglePause();
            if (m_rotationSequence != null)
                m_rotationSequence.TogglePause();
            if (m_rotateTween != null)
                m_rotateTween.TogglePause();
        }
    }
}
