/*
 * Implements IGameService without contacting any service: it always reports itself available and
 * tracks connection only in ConnectToGameServices. SignIn sets that flag and SignOut clears it,
 * each then saving status through GameServiceManager.
 */
using System;
using UnityEngine;

namespace CannonRun
{
    public class StubGameService : MonoBehaviour, IGameService
    {
        #region Interface Implementation

        public bool IsConnectedToCloud { get; set; }
        public bool ConnectToGameServices { get; set; }

        public bool IsConnected()
        {
            return ConnectToGameServices;
        }

        public string GetName()
        {
            return "StubService";
        }

        public bool IsServiceAvailable()
        {
            return true;
        }

        public void SignIn(Action<bool> _signInCallback)
        {
            // The callback hears false before the flag becomes true.
            _signInCallback?.Invoke(false);
            ConnectToGameServices = true;
            Singleton<GameServiceManager>.Instance.SaveStatus();
        }

        public void SignOut()
        {
            ConnectToGameServices = false;
            Singleton<GameServiceManager>.Instance.SaveStatus();
        }

        #endregion
    }
}
