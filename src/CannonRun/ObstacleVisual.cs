/*
 * Holds a reference to an obstacle's asset; Init does nothing.
 */
using UnityEngine;

namespace CannonRun
{
    public class ObstacleVisual : MonoBehaviour, IVisual
    {
        public GameObject ObstacleAsset;

        public void Init(Moveable _moveable)
        {
        }
    }
}
