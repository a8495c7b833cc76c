/*
 * Measures a level section and resets its contents. Init scans the children: the lowest cannon
 * becomes FirstCannon and is flagged, the highest becomes LastCannon, and BottomPos, TopPos and
 * SizeY come from the lowest and highest Moveable children. Reset runs Reset and then Init on the
 * children of four level object kinds and moves the part to the world origin. ResetForContinue
 * leaves out the pickups and the move.
 */
using GarneRa.utility;
using UnityEngine;

namespace CannonRun
{
    [ExecuteInEditMode]
    public class LevelPart : MonoBehaviour
    {
        public bool ShowGizmos;
        public bool IsTutorial;
        public int TutorialIndex;
        public bool MidForwardFocus;

        [Range(0,4)]
        public int Difficulty = 1;
        public float BottomPos { get; private set; }
        public float TopPos { get; private set; }
        public float SizeY { get; private set; }

        public int Used { get; set; }
        public Cannon FirstCannon { get; private set; }
        public Cannon LastCannon { get; private set; }

        private bool m_gizmosUpdated;

        public void Init()
        {
            // Values are world y at the time Init runs; the bounds start at MaxValue and MinValue
            // so the first child sets both.
            BottomPos = float.MaxValue;
            TopPos = float.MinValue;
            Cannon[] cannons = GetComponentsInChildren<Cannon>(true);
            foreach (var cannon in cannons)
            {
                float y = cannon.transform.position.y;
                if (BottomPos > y)
                {
                    BottomPos = y;
                    // Only the lowest cannon keeps the flag; one replaced by a lower one loses it.
                    if (FirstCannon != null)
                        FirstCannon.IsFirstCannon = false;
                    FirstCannon = cannon;
                    FirstCannon.IsFirstCannon = true;
                }
                if (TopPos < y)
                {
                    TopPos = y;
                    LastCannon = cannon;
                }
            }


            // The cannon pass only picks FirstCannon and LastCannon; the bounds restart here so
            // that only Moveable children set them.
            BottomPos = float.MaxValue;
            TopPos = float.MinValue;
            Moveable[] moveables = GetComponentsInChildren<Moveable>(true);
            foreach (var moveable in moveables)
            {
                float y = moveable.transform.position.y;
                if (BottomPos > y)
                {
                    BottomPos = y;
                }
                if (TopPos < y)
                {
                    TopPos = y;
                }
            }

            SizeY = TopPos - BottomPos;
        }

        public void Reset()
        {
            Reset<Cannon>();
            Reset<Pickup>();
            Reset<Group>();
            Reset<Obstacle>();


            transform.position = Vector3.zero;
        }

        public void ResetForContinue()
        {
            Reset<Cannon>();
            Reset<Group>();
            Reset<Obstacle>();
        }


        public void Reset<T>() where T : ILevelObject
        {
            // Passing true includes inactive children.
            var reSetables = GetComponentsInChildren<T>(true);
            foreach (var reSetable in reSetables)
            {
                reSetable.Reset();
                reSetable.Init();        
            }
        }

        private void OnDrawGizmos()
        {

        }
    }
}
