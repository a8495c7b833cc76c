/*
 * Pulses a UI element's RectTransform size between its original size and ScaleTo times that size.
 * The pulse loops back and forth forever on unscaled time and may first grow in from zero.
 * Disabling kills both tweens and puts the size back.
 */
using PrivoDor.GameFramework;
using DG.Tweening;
using GarneRa;
using UnityEngine;

namespace CannonRun
{
    public class LoopScaling : MonoBehaviour
    {
        public float ScaleTo;
        public float ScaleTime;
        public bool Loop;
        public bool PopIn;
        public float PopInTime;
        public float PopInDelay;

        Vector2 m_originalSize;
        Vector2 m_TargetSize;
        RectTransform m_RectTransform;
        Tweener m_popInTween;
        Tweener m_scalingTween;

	    // Use this for initialization
	    void Awake ()
        {
            m_RectTransform = gameObject.GetComponent<RectTransform>();
            m_originalSize = m_RectTransform.sizeDelta;
            // Example: a size of 100×40 with ScaleTo 1.2 gives a target of 120×48. The size is
            // read once here, so later size changes are not picked up.
            m_TargetSize = new Vector2(m_RectTransform.sizeDelta.x * ScaleTo, m_RectTransform.sizeDelta.y * ScaleTo);
	    }

        void StartScaling()
        {
            m_scalingTween = m_RectTransform.DOSizeDelta(m_TargetSize, ScaleTime).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear).SetUpdate(true).SetId("Scaling");
        }
	
        void OnEnable()
        {
            Debug.Log("Enable");
            if(PopIn)
            {
                Debug.Log("Popin");
                // From() starts the size at zero and grows it to the current size, overshooting
                // with OutBack after PopInDelay. Completing the pop-in starts the loop.
                m_popInTween = m_RectTransform.DOSizeDelta(Vector2.zero, PopInTime).From().OnComplete(StartScaling).SetEase(Ease.OutBack).SetUpdate(true).SetId("PopIn").SetDelay(PopInDelay);
            }
            else
            {
                StartScaling();
            }
        }

        void OnDisable()
        {
            // Only this instance's tweens are killed; completing the pop-in starts the loop, so the
            // loop is killed after it.
            GameUtils.KillTween(ref m_popInTween, true);
            GameUtils.KillTween(ref m_scalingTween, true);

            // Killing can leave the size mid-pulse, so it is reset to the size read in Awake.
            m_RectTransform.sizeDelta = m_originalSize;
        }
	
    }
}
