/*
 * Places one banner along the climb relative to the stored best height. The banner is either a
 * preview line a set number of meters before the record or, at index 0, the record itself. Init
 * reads the record and enables only the preview steps the record is large enough for. Update picks
 * the nearest step already in view and, when it changes, moves the banner, sets its text and UV
 * offset and re-arms BannerVisuals.
 */
using UnityEngine;
using GarneRa.utility;
using DarkTonic.MasterAudio;
using DG.Tweening;
using I2.Loc;
using TMPro;

namespace CannonRun
{
	public class RecordBanner : MonoBehaviour
	{
		const int RECORD_PREVIEW_0_M = 0;
		const int RECORD_COUNT = 9;
		const string PREVIEW_RECORD_TEXT = "Meters To New Record";
		const string CURRENT_RECORD_TEXT = "Current Record Meters";

		private readonly Vector3 m_offscreenPos = new Vector3(0, -2000, 0);

		private static readonly int[] PREVIEW_METERS =
		{
			0,
			25,
			50,
			100,
			150,
			200,
			250,
			500,
			750
		};

		private static readonly int[] RECORD_PREVIEW = {
			5,
			50,
			100,
			200,
			300,
			400,
			500,
			1000,
			1500
		};

		public TextMeshPro Text;
		public BannerVisuals Visual;

		private readonly bool[] m_recordPreview = new bool[RECORD_COUNT];
		private Vector3 m_position;
		private Com.LuisPedroFonseca.ProCamera2D.ProCamera2D m_camera;
		private float m_currentRecord;
		private int m_previewIndex;

		public void Init()
		{
			m_previewIndex = -1;
			transform.position = m_offscreenPos;
			Text.text = string.Empty;
			m_currentRecord = (int)Singleton<Game>.Instance.Player.PersistentData.MaxHeight;

			var player = Singleton<Game>.Instance.Player;
			// A record of 5 or less hides the banner entirely.
			gameObject.SetActive((int)player.PersistentData.MaxHeight > RECORD_PREVIEW[0]);

			for (int i = 0; i < RECORD_COUNT; ++i)
			{
				m_recordPreview[i] = (int)player.PersistentData.MaxHeight >= RECORD_PREVIEW[i];
			}
		}

		private void Start()
		{
			m_camera = Camera.main.GetComponent<Com.LuisPedroFonseca.ProCamera2D.ProCamera2D>();
		}

		private void Update()
		{
			var screenSize = m_camera.ScreenSizeInWorldCoordinates;
			var playerHeight = Singleton<Game>.Instance.Player.MaxHeight;
			var nextIndex = 0;
			
			for (int i = 0; i < RECORD_COUNT; ++i)
			{
				if (!m_recordPreview[i])
					continue;

				// Example: record 300, player height 180 and half screen 20 give 200; steps 0 to 2
				// need 300, 275 and 250, step 3 needs 200, so the 100 m preview is shown.
				if (playerHeight + screenSize.y * 0.5f >= m_currentRecord - PREVIEW_METERS[i])
				{
					nextIndex = i;
					break;
				}
			}

			// m_previewIndex starts at -1, so the first Update always places the banner.
			if (nextIndex == m_previewIndex)
				return;

			m_position.y = m_currentRecord - PREVIEW_METERS[nextIndex] + EndlessLevel.START_POS;
			transform.position = m_position;

			if (nextIndex > RECORD_PREVIEW_0_M)
			{
				Text.text = string.Format(ScriptLocalization.Get(PREVIEW_RECORD_TEXT), PREVIEW_METERS[nextIndex]);
				Visual.UvOffset = new Vector2(0, -.32f);
				Visual.IsNewRecord = false;
			}
			else
			{
				// New Record
				Text.text = string.Format(ScriptLocalization.Get(CURRENT_RECORD_TEXT), (int)m_currentRecord);
				Visual.UvOffset = Vector2.zero;
				Visual.IsNewRecord = true;
			}

			Visual.Init();
			m_previewIndex = nextIndex;
		}
	}
}
