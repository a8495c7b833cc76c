/*
 * Signs the player in to Google Play Games with a time limit and keeps the result in two flags.
 * SignIn first initialises the platform once, checking that Google Play services exist on the
 * device, then starts authentication and marks the attempt pending. Either
 * OnGooglePlayConnectionResult or the timeout in Update ends the pending attempt, whichever comes
 * first, and the stored callback is cleared after a timeout. Outcomes that change
 * ConnectToGameServices are written to PlayerPrefs through GameServiceManager.SaveStatus.
 */
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using I2.Loc;
using UnityEngine;

namespace CannonRun
{
	public class GooglePlayGameService : MonoBehaviour, IGameService
	{
		/// <summary>
		/// Seconds a sign-in attempt may stay pending before Update reports failure.
		/// </summary>
		public const float TIME_OUT = 7.50f;

		/// <summary>
		/// Held only for the pending attempt, and cleared on timeout so a late result does not call
		/// it.
		/// </summary>
		private Action<bool> m_signInCallback;
		private bool m_initalized;
		/// <summary>
		/// Set once by Initalize from IsServiceAvailable.
		/// </summary>
		private bool m_serviceAvailable;
		private float m_timer;
		/// <summary>
		/// True while an Authenticate call is waiting for its result; Update counts m_timer only
		/// while it is set.
		/// </summary>
		private bool m_signIn;

		//--------------------------------------------------------------------------------------------------

		public bool IsConnectedToCloud { get; set; }
		/// <summary>
		/// The player's opt-in, which GameServiceManager loads and saves.
		/// </summary>
		public bool ConnectToGameServices { get; set; }

		//--------------------------------------------------------------------------------------------------

		public bool IsConnected()
		{
			// Requires both the device check and Social authentication.
			return m_serviceAvailable && Social.localUser.authenticated;
		}

		//--------------------------------------------------------------------------------------------------

		public string GetName()
		{
			return ScriptLocalization.Get("Google Play Game Services");
		}

		//--------------------------------------------------------------------------------------------------

		public void SignIn(Action<bool> _signInCallback)
		{

			// Initialisation runs only on the first sign-in, and it turns ConnectToGameServices
			// off if the device lacks Google Play services.
			if (!m_initalized)
			{
				Initalize();
			}

			if (!m_serviceAvailable && _signInCallback != null)
			{
				_signInCallback(false);
			}

			if(!Social.localUser.authenticated)
			{
				if(Debug.isDebugBuild)
				{
					Debug.Log("Start Google Play Authentication...");
				}
				// Restarts the timeout for this attempt.
				m_timer = 0.0f;
				m_signIn = true;
				m_signInCallback = _signInCallback;
				Social.localUser.Authenticate(OnGooglePlayConnectionResult);
			}
			else if(_signInCallback != null)
			{
				// When already authenticated, the callback succeeds at once and no timer is
				// started.
				_signInCallback(true);
				if(Debug.isDebugBuild)
				{
					Debug.Log("Already signed into Google Play!");
				}
			}
		}

		//--------------------------------------------------------------------------------------------------

		private void Update()
		{
			if(!m_signIn)
			{
				return;
			}
			// Example: at 60 frames per second, about 450 frames pass before the 7.5 s limit
			// reports failure.
			m_timer += Time.deltaTime;
			if(m_timer < TIME_OUT)
			{
				return;
			}
			if(m_signInCallback != null)
			{
				m_signInCallback(false);
			}

			// Once timed out, the attempt is no longer pending, so a late result from Authenticate
			// is treated as a failure and its callback, already told, is not called again.
			m_signIn = false;
			m_signInCallback = null;
		}

		//--------------------------------------------------------------------------------------------------

		public void SignOut()
		{
			// Does nothing unless initialised, available and signed in; in those cases
			// ConnectToGameServices is left unchanged.
			if (!m_initalized)
			{
				return;
			}

			if (!m_serviceAvailable)
			{
				return;
			}

			if(!Social.localUser.authenticated)
			{
				return;
			}

			if(Debug.isDebugBuild)
			{
				Debug.Log("Signed out of Google Play!");
			}

			PlayGamesPlatform.Instance.SignOut();
			// Signing out also clears and saves the opt-in, so the next launch does not sign in
			// automatically.
			ConnectToGameServices = false;
			GameServiceManager.Instance.SaveStatus();
		}

		//--------------------------------------------------------------------------------------------------

		public bool IsServiceAvailable()
		{
			// Asks GoogleApiAvailability through the Android JNI bridge, where 0 is
			// ConnectionResult.SUCCESS. This only works in an Android player.
			var apiAvailability = new AndroidJavaClass("com.google.android.gms.common.GoogleApiAvailability");
			var instance = apiAvailability.CallStatic<AndroidJavaObject>("getInstance");
			var unityActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			var activity = unityActivity.GetStatic<AndroidJavaObject>("currentActivity");
			var resultCode = instance.Call<int>("isGooglePlayServicesAvailable", activity);
			if(Debug.isDebugBuild)
			{
				Debug.Log("Google Play Services is not available: " + resultCode);
			}
			return resultCode == 0;
		}

		//--------------------------------------------------------------------------------------------------

		private void Initalize()
		{
			if (m_initalized)
			{
				return;
			}
			// Marked before the check, so a device without the services is not probed again.
			m_initalized = true;
			m_serviceAvailable = IsServiceAvailable();
			if (!m_serviceAvailable)
			{
				if(Debug.isDebugBuild)
				{
					Debug.Log("Google Play services not available!");
				}
				ConnectToGameServices = false;
				GameServiceManager.Instance.SaveStatus();
				return;
			}
			// The client configuration enables saved games, and Activate makes Play Games the
			// platform behind Unity's Social calls.
			var config = new PlayGamesClientConfiguration.Builder().EnableSavedGames().Build();
			PlayGamesPlatform.DebugLogEnabled = false;
			PlayGamesPlatform.InitializeInstance(config);
			PlayGamesPlatform.Activate();
			if(Debug.isDebugBuild)
			{
				Debug.Log("Goolge Play services initalized!");
			}
		}

		//--------------------------------------------------------------------------------------------------

		private void OnGooglePlayConnectionResult(bool _success)
		{
			// A result after the timeout also turns off and saves the opt-in, so even a late
			// success stops the next launch from signing in.
			if(!m_signIn)
			{
				IsConnectedToCloud = false;
				ConnectToGameServices = false;
				_success = false;
			}
			else if(Application.isEditor)
			{
				// In the editor, both flags are always false, while the real _success is still
				// passed to the callback.
				IsConnectedToCloud = false;
				ConnectToGameServices = false;
			}
			else
			{
				IsConnectedToCloud = _success;
				ConnectToGameServices = _success;
				Debug.Log("Google Play services connection result: " + _success);
			}
			m_signIn = false;
			// The flags are saved on every result before the callback runs.
			GameServiceManager.Instance.SaveStatus();
			if(m_signInCallback != null)
			{
				m_signInCallback(_success);
			}
		}
	}
}
