/*
 * Turns EasyTouch touches into cannon input. A touch while seated fires at once, except in a TURN
 * cannon, where touch-down starts rotating and touch-up stops it and fires. The cannon touched
 * first is remembered so the release acts on it. Handlers are added in Start and removed in
 * OnDestroy.
 */
using HedgehogTeam.EasyTouch;
using UnityEngine;

namespace CannonRun
{
    public class PlayerControl : MonoBehaviour
    {
        private Cannon m_touchStartCannon;

        private void Start()
        {
            EasyTouch.On_TouchStart += OnTouchStart;
            EasyTouch.On_TouchUp += OnTouchUp;
        }

        private void OnDestroy()
        {
            EasyTouch.On_TouchStart -= OnTouchStart;
            EasyTouch.On_TouchUp -= OnTouchUp;
        }

        private void OnTouchStart( Gesture _gesture )
        {
            if ( !Game.Instance.IsPlaying() ) return;

            // Cleared first, so a touch made while not seated leaves nothing for the later
            // touch-up to fire.
            m_touchStartCannon = null;
            Cannon cannon = GetCannon();
            if ( cannon == null ) return;
            m_touchStartCannon = cannon;

            if ( cannon.Type != Cannon.CannonType.TURN )
            {
                Game.Instance.Player.OnShoot();
                return;
            }

            cannon.Rotate();
        }

        private void OnTouchUp( Gesture _gesture )
        {
            if ( !Game.Instance.IsPlaying() ) return;
            if ( m_touchStartCannon == null ) return;
            if ( m_touchStartCannon.Type != Cannon.CannonType.TURN ) return;

            m_touchStartCannon.StopRotate();
            Game.Instance.Player.OnShoot();
            m_touchStartCannon = null;
        }

        private Cannon GetCannon()
        {
            Player player = Game.Instance.Player;
            return player.InCannon ? player.CurrentCannon : null;
        }

        private void Update()
        {
        }
    }
}
