/*
 * Controls the turn cannon's button and cogwheel. The button hides while the cannon rotates. The
 * wheel scales between 0 and 1 over 0.25 s and is deactivated only when a shrink finishes.
 */
using DG.Tweening;
using GarneRa;
using UnityEngine;

namespace CannonRun
{
    public class TurnCannonVisual : MonoBehaviour
    {
        public GameObject TurnCannonButton;
        public GameObject TurnCannonWheel;

        public void Init()
        {
            gameObject.SetActive(true);
            // The wheel starts hidden until ToggleCogwheel shows it.
            TurnCannonWheel.SetActive(false);
        }

        public void TurnCannonIsRotating(bool _isRotating)
        {
            TurnCannonButton.SetActive(!_isRotating);
        }

        public void ToggleCogwheel(bool _isActive)
        {
            var targetScale = _isActive ? 1 : 0;
            // A shrink still running would otherwise deactivate the wheel after it is shown again.
            TurnCannonWheel.transform.DOKill();
            if (_isActive)
            {
                TurnCannonWheel.SetActive(true);
                TurnCannonWheel.transform.DOScale(targetScale, 0.25f).SetEase(Ease.OutQuad);
                return;
            }

            // The wheel stays active while it shrinks and is switched off only when it reaches
            // zero.
            TurnCannonWheel.transform.DOScale(targetScale, 0.25f).SetEase(Ease.OutQuad).OnComplete(
                () => TurnCannonWheel.SetActive(false));

        }
    }
}
