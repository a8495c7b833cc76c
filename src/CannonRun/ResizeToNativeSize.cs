/*
 * Resizes the attached Image to its sprite's native pixel size once, on Start.
 */
using UnityEngine;
using UnityEngine.UI;



namespace CannonRun
{
    [RequireComponent(typeof(Image))]
    public class ResizeToNativeSize : MonoBehaviour
    {
        void Start()
        {
            gameObject.GetComponent<Image>().SetNativeSize();
        }
    }
}
