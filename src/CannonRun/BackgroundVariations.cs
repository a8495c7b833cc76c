/*
 * Randomly shows either the variation or the original object in each slot of this background, but
 * only while the background's box collider is outside the main camera's view, so a change is never
 * seen on screen.
 */
using UnityEngine;

namespace CannonRun
{
    public class BackgroundVariations : MonoBehaviour
    {
        public GameObject[] Variations;
        public GameObject[] Originals;

        public void Shuffle()
        {
            if (IsVisible()) return;
            for (int i = 0; i < Variations.Length; i++)
            {
                // Int Range excludes its upper bound, so each slot is an even pick between 0 and
                // 1.
                bool showVariation = Random.Range(0, 2) == 0;

                Variations[i].SetActive(showVariation);
                Originals[i].SetActive(!showVariation);
            }
        }

        public bool IsVisible()
        {
            BoxCollider collider = gameObject.GetComponent<BoxCollider>();
            var planes = GeometryUtility.CalculateFrustumPlanes(Camera.main);
            return GeometryUtility.TestPlanesAABB(planes, collider.bounds);
        }


    }
}
