/*
 * Animates an obstacle enemy. Init caches the asset's animator and starts an endless up-and-down
 * hover. PlayHitAnimation fires the hit trigger and hands the callback to the animator's
 * AnimationStateChange behaviour. Disabling rewinds and kills the hover.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using DG.Tweening;
using GarneRa;
using System;
using UnityEngine;

namespace CannonRun
{
    public class ObstacleEnemyVisual : MonoBehaviour, IVisual
    {
        public GameObject ObstacleEnemyAsset;
        public GameObject ObstacleEnemyHover;

        private Animator m_animator;
        private Tweener m_hoverTween;

        /// <summary>
        /// Called again on reuse; the old hover is rewound to its rest position and killed first so
        /// loops don't stack and drift.
        /// </summary>
        public void Init(Moveable _moveable)
        {
            if(m_animator == null)
            {
                m_animator = ObstacleEnemyAsset.GetComponent<Animator>();
            }
            m_hoverTween?.Rewind(true);
            ObstacleEnemyHover.transform.DOKill();
            // Moves to local Y 0.25 and back, taking 1 s each way with cubic easing.
            m_hoverTween = ObstacleEnemyHover.transform.DOLocalMoveY(0.25f, 1).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutCubic).SetId("ObstacleHover");
        }

        public void PlayHitAnimation(Action _onComplete = null)
        {
            m_animator.SetTrigger("HitPlayer");
            // Assumes Init has run and the animator has an AnimationStateChange behaviour.
            m_animator.GetBehaviour<AnimationStateChange>().SetOnComplete(_onComplete);
        }
        
        void Start()
        {
            
        }

        void OnDisable()
        {
            m_hoverTween?.Rewind(true);
            ObstacleEnemyHover.transform.DOKill();
        }
    }
}
