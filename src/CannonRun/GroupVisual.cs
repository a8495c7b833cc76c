/*
 * Holds a reference to a group's asset; Init does nothing.
 */
using UnityEngine;

namespace CannonRun
{
    public class GroupVisual : MonoBehaviour, IVisual
    {
        public GameObject GroupAsset;

        public void Init(Moveable _moveable)
        {
        }
    }
}
