/*
 * Wraps the platform game-service component behind a singleton and persists whether the player
 * wants to use it. Awake adds a GooglePlayGameService component, and most other methods forward to
 * it, so they must not be called before Awake. The opt-in flag is stored in PlayerPrefs under
 * CONNECT_GAME_SERVICE as 1 or 0.
 */
using System;
using I2.Loc;
using UnityEngine;

namespace CannonRun
{
	public class GameServiceManager : Singleton<GameServiceManager>
	{
		/// <summary>
		/// PlayerPrefs key for the opt-in flag.
		/// </summary>
		public const string CONNECT_GAME_SERVICE = "ConnectToGameServices";

		public Sprite GooglePlayIcon;
		public Sprite GameCenterIcon;
		public Sprite GameCircleIcon;

		//--------------------------------------------------------------------------------------------------

		private IGameService m_gameServiceInterface;

		//--------------------------------------------------------------------------------------------------

		public bool IsInitalized()
		{
			// True once Awake has created the service component.
			return !(m_gameServiceInterface == null);
		}

		//--------------------------------------------------------------------------------------------------

		public void SaveStatus()
		{
			// Writes and flushes immediately. The service component calls this after each sign-in
			// result, each sign-out, and a failed availability check.
			PlayerPrefs.SetInt(CONNECT_GAME_SERVICE, m_gameServiceInterface.ConnectToGameServices ? 1 : 0);
			PlayerPrefs.Save();
		}

		//--------------------------------------------------------------------------------------------------

		public void LoadStatus()
		{
			// A missing key reads as 0, so game services count as disabled until the flag is set
			// and saved as 1.
			m_gameServiceInterface.ConnectToGameServices = PlayerPrefs.GetInt(CONNECT_GAME_SERVICE) > 0;
		}

		//--------------------------------------------------------------------------------------------------

		public bool IsConnected()
		{
			return m_gameServiceInterface.IsConnected();
		}

		//--------------------------------------------------------------------------------------------------

		public bool ConnectToGameServices()
		{
			// Returns the stored opt-in, not the connection state; IsConnected gives the
			// connection state.
			return m_gameServiceInterface.ConnectToGameServices;
		}

		//--------------------------------------------------------------------------------------------------

		public bool IsConnectedToCloud()
		{
			return m_gameServiceInterface.IsConnectedToCloud;
		}

		//--------------------------------------------------------------------------------------------------

		public void SignIn(Action<bool> _action)
		{
			m_gameServiceInterface.SignIn(_action);
		}

		//--------------------------------------------------------------------------------------------------

		public void SignOut()
		{
			m_gameServiceInterface.SignOut();
		}

		//--------------------------------------------------------------------------------------------------

		public string GetName()
		{
			return m_gameServiceInterface.GetName();
		}

		//--------------------------------------------------------------------------------------------------

		public Sprite GetIconSprite()
		{
			// Always returns the Google Play icon, matching the only service component Awake
			// creates.
			return GooglePlayIcon;
		}

		//--------------------------------------------------------------------------------------------------


		private void Awake()
		{
			m_gameServiceInterface = gameObject.AddComponent<GooglePlayGameService>();
		}
	}
}
