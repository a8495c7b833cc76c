/*
 * Base for level objects that slide back and forth. Awake records the local start position, Init
 * starts an endless yoyo tween toward the start plus MoveToPosition, and Reset kills that tween
 * and restores the start position without starting it again. Subclasses override these members and
 * chain to them.
 */
using GarneRa.tween;
using GarneRa.utility;
using UnityEngine;
using DG.Tweening;

namespace CannonRun
{
    public class Moveable : MonoBehaviour, ILevelObject
    {
        public Ease MoveEaseType = Ease.InOutQuad;
        public Vector2 MoveToPosition;
        public float MoveDuration;
        public float Delay;

        public Group Group { get; private set; }

        /// <summary>
        /// Stored as Vector2, so Reset also puts the local z at 0.
        /// </summary>
        private Vector2 m_startPosition;
        private Tweener m_moveTween;

        public virtual void Init()
        {
            InitMovement();
            if (transform.parent != null)
                Group = transform.parent.GetComponent<Group>();
        }

        public virtual void Reset()
        {
            KillTweens(true);

            transform.localPosition = m_startPosition;
        }

        public virtual void ResetToDefault()
        {
            MoveDuration = 0;
            MoveToPosition = Vector2.zero;
        }

        public virtual bool IsMoving()
        {
            bool isMoving = m_moveTween != null && m_moveTween.IsPlaying();
            if (Group != null)
                return isMoving || Group.IsMoving();
            return isMoving;
        }

        /// <summary>
        /// Mover movement
        /// </summary>
        void InitMovement()
        {
            if (MoveDuration <= 0)
                return;

            // Skips a zero offset; for example (0, 0) gives 0, but (3, -2) gives 5 and starts a
            // tween.
            if (Mathf.Abs(MoveToPosition.x) + Mathf.Abs(MoveToPosition.y) <= 0)
                return;

            m_moveTween = transform.DOLocalMove(m_startPosition + MoveToPosition, MoveDuration).SetLoops(-1, LoopType.Yoyo).SetEase(MoveEaseType).SetId("moveTween").SetDelay(Delay);
        }

        protected virtual void Awake()
        {
            m_startPosition = transform.localPosition;
        }

        public virtual void KillTweens(bool _complete = false)
        {
                GameUtils.KillTween(ref m_moveTween, _complete);
        }

        public virtual void TweensTogglePause()
        {
            if (m_moveTween != null)
                m_moveTween.TogglePause();
        }
    }
}
