/*
 * Keeps stacked backgrounds, each BackgroundSizeY tall, arranged so the one holding the main
 * camera always has a neighbour directly above and below. Each Update finds the background that
 * contains the camera. When that background changes, Update moves the neighbours into place and
 * reshuffles the top one. If no background holds the camera, FixBackgroundPosition walks the first
 * background to the camera and rebuilds the stack around it, reading indices 0 to 2, so three
 * backgrounds are needed. StartLevel lays the backgrounds out from height zero and clears the
 * remembered background.
 */
using UnityEngine;

namespace CannonRun
{
    public class EndlessBackground : MonoBehaviour
    {
        public GameObject[] Backgrounds;
        public float BackgroundSizeX;
        public float BackgroundSizeY;

        public GameObject CurrentBackground { get; private set; }
        private GameObject m_lastBackground;
        private GameObject m_topBackground;
        private GameObject m_bottomBackground;
        private Rect m_backgroundRect;

        /// <summary>
        /// The transform marks the top-left corner: the rectangle runs BackgroundSizeX to the right
        /// and BackgroundSizeY downward from it. The Vector3 overload of Rect.Contains ignores the
        /// camera's z.
        /// </summary>
        public bool IsPlayerOnBackground(Transform _transform)
        {
            m_backgroundRect.x = _transform.position.x;
            m_backgroundRect.y = _transform.position.y - BackgroundSizeY;
            m_backgroundRect.xMax = _transform.position.x + BackgroundSizeX;
            m_backgroundRect.yMax = _transform.position.y;

            return m_backgroundRect.Contains(Camera.main.transform.position);
        }

        public void StartLevel()
        {
            for (int i = 0; i < Backgrounds.Length; i++)
            {
                var trans = Backgrounds[i].transform;
                var transPos = trans.position;
                // Stacks upward from zero; with a height of 20, backgrounds 0, 1 and 2 sit at y 0,
                // 20 and 40.
                transPos.y = i * BackgroundSizeY;
                trans.position = transPos;
            }
            // A null last background forces the next Update to place the neighbours even if the
            // camera is still on the same background.
            m_lastBackground = null;
            CurrentBackground = null;
        }

        public void Update()
        {
            // Reset every frame; when backgrounds overlap, the first match in array order wins.
            CurrentBackground = null;
            for (int i = 0; i < Backgrounds.Length; i++)
            {
                if (IsPlayerOnBackground(Backgrounds[i].transform))
                {
                    CurrentBackground = Backgrounds[i];
                    break;
                }
            }
            
            if (CurrentBackground == null)
            {
                FixBackgroundPosition();
                return;
            }

            // Neighbours only move when the camera has crossed into a different background.
            if (m_lastBackground == CurrentBackground) return;
            float currY = CurrentBackground.transform.position.y;

            GameObject freeBackground = null;
            for (int i = 0; i < Backgrounds.Length; i++)
            {
                if (Backgrounds[i] == CurrentBackground) continue;
                float otherY = Backgrounds[i].transform.position.y;
                // The first test matches otherY = currY + size, the background above; the second
                // matches the one below; one two heights away is left behind and can be reused.
                // Example: current at 40, size 20: 60 is top, 20 is bottom, 0 or 80 is free.
                if (System.Math.Abs(currY - otherY + BackgroundSizeY) < GarneRa.utility.Math.TOLERANCE)
                    m_topBackground = Backgrounds[i];
                else if (System.Math.Abs(currY - otherY - BackgroundSizeY) < GarneRa.utility.Math.TOLERANCE)
                    m_bottomBackground = Backgrounds[i];
                else if (System.Math.Abs(currY - otherY - 2 * BackgroundSizeY) < GarneRa.utility.Math.TOLERANCE ||
                         System.Math.Abs(currY - otherY + 2 * BackgroundSizeY) < GarneRa.utility.Math.TOLERANCE)
                {
                    freeBackground = Backgrounds[i];
                }
            }

            // After a crossing, one neighbour slot is empty, and the free background fills the top
            // slot first, otherwise the bottom.
            if (freeBackground != null)
            {
                if (m_topBackground == null)
                    m_topBackground = freeBackground;
                else if (m_bottomBackground == null)
                    m_bottomBackground = freeBackground;
            }

            // Both neighbours are snapped to exact offsets, which removes drift left within
            // TOLERANCE. Only the top one is reshuffled, and Shuffle does nothing while it is
            // visible.
            Vector3 topPos = m_topBackground.transform.position;
            topPos.y = currY + BackgroundSizeY;
            m_topBackground.transform.position = topPos;
            m_topBackground.GetComponent<BackgroundVariations>().Shuffle();

            Vector3 bottomPos = m_bottomBackground.transform.position;
            bottomPos.y = currY - BackgroundSizeY;
            m_bottomBackground.transform.position = bottomPos;

            // Cleared so the next background change starts its neighbour search empty.
            m_topBackground = null;
            m_bottomBackground = null;

            m_lastBackground = CurrentBackground;
        }

        /// <summary>
        /// Handles a camera outside every background, for example after a move larger than one
        /// height. Example: size 20, background 0 at 0, camera at 45: it steps to 20, 40 and 60,
        /// then stops because 40 &lt;= 45 &lt; 60.
        /// </summary>
        private void FixBackgroundPosition()
        {
            CurrentBackground = Backgrounds[0];
            m_topBackground = Backgrounds[1];
            m_bottomBackground = Backgrounds[2];
            float currY;
            Vector3 topPos;

            // Loops until the camera's height lies inside the first background, so it takes one
            // step per background height; a top edge belongs to the background above.
            float cameraY = Camera.main.transform.position.y;
            while (cameraY < CurrentBackground.transform.position.y - BackgroundSizeY || cameraY >= CurrentBackground.transform.position.y)
            {
                currY = CurrentBackground.transform.position.y;
                Vector3 currPos = CurrentBackground.transform.position;

                currPos.y = cameraY >= currY ? currY + BackgroundSizeY : currY - BackgroundSizeY;
                CurrentBackground.transform.position = currPos;
            }

            currY = CurrentBackground.transform.position.y;
            topPos = m_topBackground.transform.position;
            topPos.y = currY + BackgroundSizeY;
            m_topBackground.transform.position = topPos;
            m_topBackground.GetComponent<BackgroundVariations>().Shuffle();

            Vector3 bottomPos = m_bottomBackground.transform.position;
            bottomPos.y = currY - BackgroundSizeY;
            m_bottomBackground.transform.position = bottomPos;

            // Cleared as in Update, so the next change of background finds its neighbours afresh.
            m_topBackground = null;
            m_bottomBackground = null;
        }
    }
}
