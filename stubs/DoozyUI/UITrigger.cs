// Working replacement for DoozyUI's UITrigger (DoozyUI): listens for the game events sent through
// UIManager.SendGameEvent and hands them to its callback while its object is active.
using System;
using UnityEngine;

namespace DoozyUI
{
    public class UITrigger : MonoBehaviour
    {
        /// <summary>The one event this trigger reacts to, unless dispatchAll is set.</summary>
        public string gameEvent = string.Empty;
        /// <summary>React to every game event.</summary>
        public bool dispatchAll;
        /// <summary>Called with the event name (e.g. Game.OnGameEvent, ResultPanel.OnUITrigger).</summary>
        public Action<string> onTriggerEvent;

        internal bool Listens(string _gameEvent)
        {
            return isActiveAndEnabled && (dispatchAll || gameEvent == _gameEvent);
        }

        internal void TriggerEvent(string _gameEvent)
        {
            if (onTriggerEvent != null)
            {
                onTriggerEvent(_gameEvent);
            }
        }
    }
}
