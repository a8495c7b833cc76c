/*
 * Debug toggle on the P key. The first press saves the current time scale. Each press then
 * switches between 0 and that saved scale.
 */
using UnityEngine;

public class TimeFreeze : MonoBehaviour
{
	private float m_oldTimeScale;
	private bool m_paused = false;
	
	void Update()
	{
		if ( Input.GetKeyUp("p") )
		{
			if ( m_paused == false )
			{
				m_oldTimeScale = Time.timeScale;
				m_paused = !m_paused;
			}
			// Any positive scale becomes 0. A scale of 0 is restored to the saved value.
			Time.timeScale = Time.timeScale > 0.0f ? 0.0f : m_oldTimeScale;
		}
	}
}
