/*
 * Moves a height marker up the level as the camera climbs. Init parks it offscreen with Distance
 * as its label. In each frame that the sign sits more than one unit below the camera's bottom
 * edge, it moves to the current level part's y plus TopPos plus 1.5, or up by Distance if there is
 * no part, and shows that height in metres.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace CannonRun
{
    public class HeightSign : MonoBehaviour
    {
        public int Distance;
        public TextMeshPro HeightText;
        public GameObject MeterDude;

        private Vector3 m_position;
        private Com.LuisPedroFonseca.ProCamera2D.ProCamera2D m_camera;
        private Vector3 m_startPosition;
        /// <summary>
        /// Parking spot far from view; its y follows the hidden sign's height.
        /// </summary>
        private Vector3 m_offscreenPos = new Vector3(-1000, -1000, -1000);

        public void Init()
        {
            transform.position = m_startPosition;
            m_position = m_startPosition;
            m_position.y = Distance;
            m_position.z = -1;
            transform.position = m_offscreenPos;
            HeightText.text = Distance + "m";
        }

        private void Awake()
        {
            m_startPosition = transform.position;
        }

        private void Start()
        {
            m_camera = Camera.main.GetComponent<Com.LuisPedroFonseca.ProCamera2D.ProCamera2D>();
            MeterDude.transform.DOLocalMoveY(-0.25f, 1).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
        }

        private void Update()
        {
            var screenSize = m_camera.ScreenSizeInWorldCoordinates;
            // The bottom edge is the camera's y minus half the screen height in world units; the
            // extra unit lets the sign leave the screen fully before it moves.
            if (transform.position.y + 1 < m_camera.transform.position.y - screenSize.y * 0.5f)
            {
                var curr = Singleton<Game>.Instance.EndlessLevel.CurrentLevelPart;
                if (curr == null)
                    m_position.y += Distance;
                else
                {
                    m_position.y = curr.transform.position.y + curr.TopPos + 1.5f;
                }

                // Subtracting EndlessLevel.START_POS (40) makes the first part read as zero
                // metres; a negative height keeps the sign offscreen.
                var dist = (int)(m_position.y - EndlessLevel.START_POS);
                if (dist < 0)
                {
                    m_offscreenPos.y = m_position.y;
                    transform.position = m_offscreenPos;
                }
                else
                    transform.position = m_position;
                HeightText.text = dist + "m";
            }

        }
    }
}
