/*
 * Obstacle whose visual prefab is chosen by Type and whose physics layer depends on motion. Init
 * turns ControlRotate off before base Init, so InitRotation can start looping rotation. It then
 * swaps in the visual and sets layer 9 if IsMoving is true at that moment, otherwise layer 12.
 */
using System;
using System.Collections.Generic;
using GarneRa.utility;
using GarneRa.tween;
using UnityEngine;

namespace CannonRun
{
    [ExecuteInEditMode]
    public class Obstacle : Rotateable
    {
        public enum ObstacleType
        {
            SLURPY,
            SMALL,
            MEDIUM,
            BIG,
            NUM
        }

        public IVisual Visual { get; private set; }
        public ObstacleType Type = ObstacleType.SLURPY;

        public const int MOVING_OBSTACLE_LAYER = 9;
        public const int STATIC_OBSTACLE_LAYER = 12;

        public static List<PickupData> DataList;

        /// <summary>
        /// Indexed by ObstacleType, so the order must match SLURPY, SMALL, MEDIUM, BIG; NUM has no
        /// entry.
        /// </summary>
        private static readonly string[] FILE_NAMES =
        {
            "Enemy",
            "Small",
            "Medium",
            "Big"
        };

        private string m_currentFile;

        public override void Init()
        {
            ControlRotate = false;
            base.Init();
            ChangeVisual();
            Visual.Init(this);
            Utils.SetLayerRecursively(gameObject, IsMoving() ? MOVING_OBSTACLE_LAYER : STATIC_OBSTACLE_LAYER);
        }

        public void ChangeVisual()
        {
            // Example: Type MEDIUM builds Obstacles/ObstacleMediumVisual; if that path is already
            // loaded the current visual is kept.
            var newFile = "Obstacles/Obstacle" + FILE_NAMES[(int)Type] + "Visual";
            if (newFile == m_currentFile)
                return;

            m_currentFile = newFile;
            var visual = transform.FindChild("Visuals");

            // The old Visuals child is destroyed at once, so the ternary below sees a destroyed
            // object and instantiates the prefab for the new type.
            if (visual)
                DestroyImmediate(visual.gameObject);

            switch (Type)
            {
                case ObstacleType.SLURPY:
                    Visual = visual ? visual.GetComponent<ObstacleEnemyVisual>() : Utils.InstantiateFromResource<ObstacleEnemyVisual>(m_currentFile, transform, "Visuals");
                    break;

                case ObstacleType.SMALL:
                case ObstacleType.MEDIUM:
                case ObstacleType.BIG:
                    Visual = visual ? visual.GetComponent<ObstacleVisual>() : Utils.InstantiateFromResource<ObstacleVisual>(m_currentFile, transform, "Visuals");
                    break;
            }
        }

        public void TriggerHitAnimation(Action _action = null)
        {
            // Only the SLURPY visual has a hit animation; for other types the callback is never
            // invoked.
            if (Type != ObstacleType.SLURPY)
                return;

            var customVis = Visual as ObstacleEnemyVisual;
            if (customVis != null)
                customVis.PlayHitAnimation(_action);
        }

        void OnDisable()
        {
            KillTweens();
        }

        protected override void Awake()
        {
            base.Awake();
            Init();
        }
    }
}
