using System;

namespace CannonRun
{
    /// <summary>
    /// The platform's game service sign-in, as GameServiceManager uses it. ConnectToGameServices
    /// is the stored wish to sign in on launch.
    /// </summary>
    public interface IGameService
    {
        bool IsConnectedToCloud { get; }
        bool ConnectToGameServices { get; set; }

        bool IsConnected();
        string GetName();
        void SignIn(Action<bool> _signInCallback);
        void SignOut();
    }
}
