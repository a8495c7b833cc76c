/*
 * Drives the in-game HUD. Each LateUpdate it copies the player's bottle count, hearts and height
 * into the text fields and sets whether the pause button works. Callers trigger the punch
 * animations for hearts and stars. Stars are hidden in OnEnable, and their local positions are
 * recorded in Awake. m_stars counts the stars shown since StartLevel or RemoveStars.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DarkTonic.MasterAudio;
using DG.Tweening;

namespace CannonRun
{
	public class InGameHud : MonoBehaviour
	{
		public TextMeshProUGUI 	JuiceText;
		public TextMeshProUGUI 	HeartsText;
		public TextMeshProUGUI 	MeterText;
		public GameObject 		Heart;
		public UnityEngine.UI.Button PauseButton;

		public Color 			MeterRecordColor;
		public Color 			MeterNormalColor;
		public PunchScale		JuiceBarPunchScale;
		public GameObject[]		Stars;

		/// <summary>
		/// Index of the next star slot AddStar fills, which is also the number of stars shown since
		/// the last reset.
		/// </summary>
		private int m_stars = 0;
		/// <summary>
		/// Local positions read in Awake, one per entry in Stars; AddStar uses them to put a star
		/// back after RemoveStars moved it down.
		/// </summary>
		private Vector3[] m_startPositions;

		public void StartLevel()
		{
			m_stars = 0;
			JuiceBarPunchScale.Reset();
		}

		public void AddHeart()
		{
			// Scale is reset first so a punch started during an earlier one does not build on a
			// partly scaled transform.
			Heart.transform.localScale = Vector3.one;
			HeartsText.transform.localScale = Vector3.one;

			// Unlike RemoveHeart, both punches wait half a second before starting.
			HeartsText.transform.DOPunchScale(Vector3.one * 1.5F, 0.5F).SetDelay(0.5F);
			Heart.transform.DOPunchScale(Vector3.one * 1.5F, 0.5F).SetDelay(0.5F);
		}

		public void RemoveHeart()
		{
			Heart.transform.localScale = Vector3.one;
			HeartsText.transform.localScale = Vector3.one;

			HeartsText.transform.DOPunchScale(Vector3.one * 1.5F, 0.5F);
			Heart.transform.DOPunchScale(Vector3.one * 1.5F, 0.5F);
		}


		public void AddStar()
		{
			// Calls beyond the number of slots are ignored, so with three stars a fourth AddStar
			// does nothing.
			if(m_stars >= Stars.Length)
				return;

			// Fly-out, fade or punch tweens still running on this star are killed before it is
			// reset, so they cannot keep moving it.
			Stars[m_stars].transform.DOKill();
			Stars[m_stars].GetComponent<Image>().DOKill();
			Stars[m_stars].SetActive(true);
			// Full white restores the alpha that DOFade in RemoveStars took to zero.
			Stars[m_stars].GetComponent<Image>().color = Color.white;
			Stars[m_stars].transform.localPosition = m_startPositions[m_stars];
			Stars[m_stars].transform.localScale = Vector3.one;
			Stars[m_stars].transform.DOPunchScale(Vector3.one * 2.5F, 0.5F);

			m_stars++;

			MasterAudio.PlaySoundAndForget("bing");
		}

		public void RemoveStars()
		{
			for(int i=0; i<Stars.Length; ++i)
			{
				if(!Stars[i].activeSelf)
					continue;

				Stars[i].transform.DOPunchScale(Vector3.one * 2F, 0.25F).SetEase(Ease.InBack);
				// Stars drop 1000 units, staggered by slot, so slot 2 starts 0.2 seconds after
				// slot 0; they stay active and are only moved and faded.
				Stars[i].transform.DOLocalMoveY(-1000F, 1f).SetDelay(i * 0.1F);
				Stars[i].GetComponent<Image>().DOFade(0F, 1F);
			}

			m_stars = 0;
		}

		public void OnEnable()
		{
			for(int i=0; i<Stars.Length; ++i)
			{
				Stars[i].SetActive(false);
			}
		}
		
		private void LateUpdate()
		{
			var player = Game.Instance.Player;

			if(player.PersistentData == null) return;

			PauseButton.interactable = !player.Dying;
			
			JuiceText.text = player.NumBottles.ToString();
			HeartsText.text = player.PersistentData.Hearts.ToString();
			
			SetHeightText(MeterText, player.MaxHeight, player.PersistentData.MaxHeight);
		}
		
		private void SetHeightText(TextMeshProUGUI _textField, float _currentHeight, float _persistentHeight)
		{
			// Shows the larger of the run's height and the record. For example, record 120 and
			// current 80 shows 120m in the normal color, current 130 shows 130m in the record
			// color, and equal values also use the record color.
			float shownHeight = _persistentHeight < _currentHeight ? _currentHeight : _persistentHeight;

			_textField.color = _persistentHeight > _currentHeight ? MeterNormalColor : MeterRecordColor;
			
			_textField.text = ((int)shownHeight).ToString() + "m";
		}

		void Awake()
		{
			// Runs before OnEnable, so the positions are read before any star is hidden or moved.
			m_startPositions = new Vector3[Stars.Length];

			for(int i=0; i<Stars.Length; ++i)
			{
				m_startPositions[i] = Stars[i].transform.localPosition;
			}
		}
	}
}
