/*
 * Runs the end-of-run result screen. On the ResultMenu trigger it counts up the run's meters and
 * juice with tweens and fills a juice meter drawn by a shader UV offset. When the meter passes
 * full, it grants the tier's reward, advances the tier and carries the leftover into the next
 * tier. CountJuice, ChangeItemAnimation and JuiceAnimationDone call each other in a loop until no
 * juice is left; only then is the run's bottle count added to persistent Juice and saved. Time
 * scale 25 speeds the tweens, SpeedUpAll skips them, and DoubleJuice (directly or after a rewarded
 * ad) repeats the count once with the same bottle total.
 */
using System;
using DarkTonic.MasterAudio;
using DG.Tweening;
using DoozyUI;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace CannonRun
{
    public class ResultPanel : MonoBehaviour
    {
        /// <summary>
        /// UV offset bounds for the meter: an empty meter uses MIN_UV_OFFSET, and fuller meters
        /// scale toward MAX_UV_OFFSET.
        /// </summary>
        private const float MIN_UV_OFFSET = 0.01F;
        private const float MAX_UV_OFFSET = -0.5F;

        /// <summary>
        /// Below this fill the bubble particles stop; above it their lifetime scales up to
        /// MAX_LIFE_TIME at full.
        /// </summary>
        private const float MIN_BUBBLES_VALUE = 0.15F;
        private const float MAX_LIFE_TIME = 2.25F;

        /// <summary>
        /// Slots in Items for the aim and heart rewards; other pickup sprites are indexed by
        /// PickupsUnlocked minus one.
        /// </summary>
        private const int AIM_ICON = 8;
        private const int HEART_ICON = 9;

        public Button ButtonContinueBig;
        public Button ButtonContinueSmall;
        public Button ButtonDouble;
        public GameObject FakeButton;
        public GameObject Hearts;
        public GameObject Aims;

        public TextMeshProUGUI BottlesText;
        public TextMeshProUGUI MetersText;
        public TextMeshProUGUI RecordText;
        public TextMeshProUGUI HeartsCollected;
        public TextMeshProUGUI AimsCollected;

        public UNOShaderHelper UnoShaderHelper;
        public Sprite[] Items;
        public Image CurrentItem;
        public ParticleSystem Bubbles;
        public GameObject ExplosionFX;
        public float CountDuration;
        public float MinJuicePerSecond;
        public float MinMetersPerSecond;

        /// <summary>
        /// Meter fill for the current juice tier, from 0 to 1; the bar tween animates it, and it is
        /// reset to 0 after a tier unlock.
        /// </summary>
        private float m_currentFill = 0F;
        private float m_newFill;
        /// <summary>
        /// Juice left over after the current tier fills; a positive value makes JuiceAnimationDone
        /// run CountJuice again for the next tier.
        /// </summary>
        private float m_remainingJuice;
        private Sequence m_newItemSequence;
        private float m_metersGained = 0;
        private float m_juiceCollected = 0f;
        /// <summary>
        /// Juice counted so far on screen; it is not reset between tier loops or before the doubled
        /// count, so the shown total keeps growing.
        /// </summary>
        private float m_juiceCount = 0F;
        private float m_allJuiceCount = 0f;
        private float m_meterCount = 0F;
        private Tweener m_countJuiceTween;
        private Tweener m_juiceBarTween;
        private Tweener m_countMetersTween;
        /// <summary>
        /// True while counting runs; speed-up requests do nothing once it is false.
        /// </summary>
        private bool m_counting;
        private bool m_doubled;
        /// <summary>
        /// Set by SpeedUpAll; later tier loops then apply values at once, skip the unlock animation
        /// and do not show the result buttons.
        /// </summary>
        private bool m_speedUpAll;

        public void OnUITrigger(string _event)
        {
            // Only the ResultMenu event starts the screen; other UI triggers are ignored.
            if(_event != "ResultMenu")
                return;
            
            ExplosionFX.SetActive(false);
            // The fill comes from persistent Juice, which at this point does not yet include this
            // run's bottles.
            m_currentFill = GetCurrentFill();

            UpdateFillStatus(m_currentFill);

            ChangeItem();

            BottlesText.text = string.Empty;
            MetersText.text = string.Empty;
            RecordText.text = ((int)Game.Instance.Player.PersistentData.MaxHeight).ToString();

            m_juiceCount = 0F;
            m_meterCount = 0F;
            m_allJuiceCount = 0.0F;
            m_counting = true;
            m_doubled = false;
            m_speedUpAll = false;
            ButtonContinueSmall.gameObject.SetActive(true);
            ButtonDouble.gameObject.SetActive(true);

            Player player = Game.Instance.Player;
            
            m_juiceCollected = player.NumBottles;
            m_metersGained = player.MaxHeight;

            AimsCollected.text = player.PersistentData.AimHelper.ToString();
            HeartsCollected.text = player.PersistentData.Hearts.ToString();

            FakeButton.SetActive(true);

            DOVirtual.DelayedCall(1F, CountMeters);
            DOVirtual.DelayedCall(1F, CountJuice);
        }

        public void SpeedUpTweens()
        {
            if (m_counting)
            {
                // Time scale 25 makes every scaled tween run 25 times faster; it goes back to 1 at
                // a tier unlock or when counting ends.
                UnityEngine.Time.timeScale = 25;
            }
        }

        public void SpeedUpAll()
        {
            if (m_counting)
            {
                UnityEngine.Time.timeScale = 25;
            }

            // m_speedUpAll takes effect at the next CountJuice or ChangeItemAnimation call; tweens
            // already running are only sped up, not skipped.
            MasterAudio.StopAllOfSound("pouringJuice");

            m_speedUpAll = true;
        }

        public void DoubleJuice()
        {
            m_doubled = true;

            // The buttons stay disabled until JuiceAnimationDone enables them again after the
            // second count.
            ChangeButtonInteraction(false);

            UIManager.ShowUiElement("Continue");
            
            ButtonContinueSmall.gameObject.SetActive(false);
            ButtonDouble.gameObject.SetActive(false);
            
            CountDoubleJuice();
        }

        public void ShowRewardedAd()
        {
            // DoubleJuice runs only if the ad callback reports success.
            AdMediation.Instance.ShowRewardedAd(ShowRewardedAdDone);
        }

        private void UpdateJuice()
        {
            BottlesText.text = "+ " + ((int)(m_allJuiceCount + m_juiceCount)).ToString();
        }

        private void UpdateMeters()
        {
            MetersText.text = ((int)m_meterCount).ToString();
        }

        private void CountJuice()
        {
            Player player = Game.Instance.Player;

            var currentJuiceLevel = player.JuiceDataList[player.PersistentData.JuiceLevel];

            // The new fill adds the collected juice as a fraction of the tier's requirement: fill
            // 0.5 with 80 collected and 100 needed gives 1.3, which overflows the tier.
            m_newFill = m_currentFill + (m_juiceCollected / currentJuiceLevel.ValueNeeded);
            
            if (m_newFill > 1F)
            {
                // On overflow, accum is the persistent Juice already inside this tier. With 250
                // Juice, AccumulatedValue 300 and ValueNeeded 100, accum is 50, so remaining is 50
                // + 80 - 100 = 30 and 50 is counted into this tier.
                var accum = (player.PersistentData.Juice) - (currentJuiceLevel.AccumulatedValue - currentJuiceLevel.ValueNeeded);

                if (accum > 0)
                {
                    m_remainingJuice = accum + m_juiceCollected - currentJuiceLevel.ValueNeeded;
                }
                else
                {
                    // With no stored juice inside this tier, the whole requirement is taken from
                    // the collected amount.
                    m_remainingJuice = m_juiceCollected - currentJuiceLevel.ValueNeeded;
                }

                m_newFill = 1F;
            }
            else
            {
                m_remainingJuice = 0F;
            }

            // Duration is the amount over MinJuicePerSecond, capped at CountDuration; 50 juice at
            // 20 per second takes 2.5 seconds unless CountDuration is smaller.
            var duration = Math.Min((m_juiceCollected - m_remainingJuice) / MinJuicePerSecond, CountDuration);
            
            if (m_speedUpAll)
            {
                // The skipped count jumps straight to its end values and goes on to the unlock
                // check without animation.
                m_juiceCount = m_juiceCount + m_juiceCollected - m_remainingJuice;

                m_currentFill = m_newFill;
                
                ChangeItemAnimation();
            }
            else
            {
                m_countJuiceTween = DOTween.To(x => m_juiceCount = x, m_juiceCount, m_juiceCount + m_juiceCollected - m_remainingJuice, duration).OnUpdate(UpdateJuice);
                // The bar tween's completion drives the next step; the counting tween only updates
                // the text.
                m_juiceBarTween = DOTween.To(x => m_currentFill = x, m_currentFill, m_newFill, duration).OnUpdate(() => UpdateFillStatus(m_currentFill)).OnComplete(ChangeItemAnimation);
                
                MasterAudio.PlaySound("pouringJuice");
            }
        }

        private void CountMeters()
        {
            // Meters always count up in 0.25 seconds, whatever the distance.
            m_countMetersTween = DOTween.To(x => m_meterCount = x, m_meterCount, m_metersGained, 0.25F).OnUpdate(UpdateMeters).OnComplete(CountingMetersDone);
        }

        private void CountingMetersDone()
        {
            var player = Game.Instance.Player;

            // The record changes and is submitted only when this run beat it; the stored height is
            // truncated to an int.
            if (player.MaxHeight > player.PersistentData.MaxHeight)
            {
                player.PersistentData.MaxHeight = (int)player.MaxHeight;
                
                LeaderboardManager.Instance.SubmitScoreToLeaderboard("<best-distance-leaderboard-id>" , (int)player.PersistentData.MaxHeight);

                RecordText.transform.DOShakeScale(0.5F);
                RecordText.text = ((int)player.PersistentData.MaxHeight).ToString();
            }
            
            // Submits persistent Juice as it stands when the meters finish; the run's bottles are
            // added to it only in JuiceAnimationDone.
            LeaderboardManager.Instance.SubmitScoreToLeaderboard("<most-collected-total-leaderboard-id>" , (int)player.PersistentData.Juice);
            
            GoogleAnalyticsV4.instance.LogScreen("ResultMenu");
            GoogleAnalyticsV4.instance.LogEvent("GameEvent", "Result", string.Empty, (long)player.MaxHeight);
            
        }

        private void CountDoubleJuice()
        {
            Game.Instance.Player.NumBottles.RandomizeCryptoKey();

            FakeButton.SetActive(true);

            m_counting = true;
            // The second count reuses the same NumBottles value, and JuiceAnimationDone adds it to
            // persistent Juice again, which doubles the run's juice.
            m_juiceCollected = Game.Instance.Player.NumBottles;

            CountJuice();
        }

        private void KillTweens()
        {
            // Kill(true) completes each tween before killing it, so its OnComplete callbacks still
            // fire.
            if (m_countJuiceTween != null)
            {
                m_countJuiceTween.Kill(true);
            }

            if (m_juiceBarTween != null)
            {
                m_juiceBarTween.Kill(true);
            }

            if (m_countMetersTween != null)
            {
                m_countMetersTween.Kill(true);
            }

            if (m_newItemSequence != null)
            {
                m_newItemSequence.Kill(true);
            }
        }

        private void ChangeItemAnimation()
        {
            if (m_currentFill < 1f)
            {
                JuiceAnimationDone();
                return;
            }

            // The tier is read before JuiceLevel advances, so the reward granted is the one of the
            // tier just filled.
            var currentJuiceLevel = Game.Instance.Player.JuiceDataList[Game.Instance.Player.PersistentData.JuiceLevel];

            // Advances the tier only while JuiceLevel is below the last tier, which it then stays on.
            if (Game.Instance.Player.JuiceDataList.Count - 1 > Game.Instance.Player.PersistentData.JuiceLevel)
            {
                Game.Instance.Player.PersistentData.JuiceLevel++;
            }

            // Hearts and aims add to their counters; any other unlock counts as a pickup unlock
            // and is logged with the new pickup count.
            if (currentJuiceLevel.ItemUnlock == "heart")
            {
                Game.Instance.Player.PersistentData.Hearts++;
                Game.Instance.Player.PersistentData.HeartsCollected++;
                HeartsCollected.text = Game.Instance.Player.PersistentData.Hearts.ToString();
                Hearts.transform.DOPunchScale(Vector3.one, 0.5f);
            }
            else if (currentJuiceLevel.ItemUnlock == "aim")
            {
                Game.Instance.Player.PersistentData.AimHelper++;
                AimsCollected.text = Game.Instance.Player.PersistentData.AimHelper.ToString();
                Aims.transform.DOPunchScale(Vector3.one, 0.5f);
            }
            else
            {
                Game.Instance.Player.UpdatePickupsUnlocked();
                GoogleAnalyticsV4.instance.LogEvent("GameEvent", "PickupUnlocked" + Game.Instance.Player.PickupsUnlocked, string.Empty , 1);
            }

            if (!m_speedUpAll)
            {
                MasterAudio.StopAllOfSound("pouringJuice");
                MasterAudio.PlaySoundAndForget("unlockJuicemeter");

                Camera.main.GetComponent<Com.LuisPedroFonseca.ProCamera2D.ProCamera2DShake>().Shake();

                ExplosionFX.SetActive(true);

                // Time scale returns to normal so the unlock plays at full length even after
                // SpeedUpTweens.
                UnityEngine.Time.timeScale = 1F;

                // Sequence timeline: the fill drains in 0.1 s, the item punches at 0.5 s, shrinks
                // to zero at 0.75 s and swaps its sprite when that shrink ends, grows back at 1 s,
                // and punches again at 1.25 s, ending at 1.5 s.
                m_newItemSequence = DOTween.Sequence();
                m_newItemSequence.Insert(0, DOTween.To(x => m_currentFill = x, m_currentFill, 0F, 0.1F).OnUpdate(() => UpdateFillStatus(m_currentFill)));
                m_newItemSequence.Insert(0.5F, CurrentItem.transform.DOPunchScale(Vector3.one * 1.5f, 0.25f));
                m_newItemSequence.Insert(0.75F, CurrentItem.transform.DOScale(Vector3.zero, 0.25f).OnComplete(ChangeItem));
                m_newItemSequence.Insert(1F, CurrentItem.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack));
                m_newItemSequence.Insert(1.25F, CurrentItem.transform.DOPunchScale(Vector3.one * 1.25f, 0.25f));
                m_newItemSequence.OnComplete(JuiceAnimationDone);
            }
            else
            {
                // With everything sped up, the meter only empties; the item sprite is not changed
                // here.
                m_currentFill = 0F;
                JuiceAnimationDone();
            }
        }

        private void JuiceAnimationDone()
        {
            MasterAudio.StopAllOfSound("pouringJuice");

            // Counting ends only once no juice is left over; otherwise the leftover becomes the
            // collected amount for the next tier.
            if (m_remainingJuice <= 0F)
            {
                FakeButton.SetActive(false);

                m_counting = false;
                UnityEngine.Time.timeScale = 1;

                Player player = Game.Instance.Player;
                
                // This runs at the end of every full count, so after a doubled count the run's
                // bottles have been added twice.
                player.PersistentData.Juice += Game.Instance.Player.NumBottles;
                
                player.Save();

                ChangeButtonInteraction(true);

                // After SpeedUpAll no buttons are shown from here, and after doubling ShowButtons
                // is skipped because DoubleJuice already showed Continue.
                if(m_speedUpAll) return;

                if (!m_doubled)
                {
                    ShowButtons();
                }
            }
            else
            {
                m_juiceCollected = m_remainingJuice;
                CountJuice();
            }
        }

        private void ShowButtons()
        {
            UIManager.ShowUiElement("ResultMenuTopBar");

            // With a rewarded ad ready, the ad offer appears next to ContinueSmall; otherwise only
            // Continue is shown.
            if (AdMediation.Instance.IsRewardedAdReady())
            {
                UIManager.ShowUiElement("ShowRewardedAd");
                UIManager.ShowUiElement("ContinueSmall");
            }
            else
            {
                UIManager.ShowUiElement("Continue");
            }
        }

        private void ChangeButtonInteraction(bool _enable)
        {
            ButtonContinueBig.interactable = _enable;
            ButtonContinueSmall.interactable = _enable;
            ButtonDouble.interactable = _enable;
        }

        private float GetCurrentFill()
        {
            Player player = Game.Instance.Player;

            // A JuiceLevel past the end of JuiceDataList counts as a full meter.
            if (player.PersistentData.JuiceLevel < player.JuiceDataList.Count)
            {
                var currentData = player.JuiceDataList[player.PersistentData.JuiceLevel];
                
                float juiceTotal = player.PersistentData.Juice;
                
                // Juice needed to reach this tier's start. With AccumulatedValue 300 and
                // ValueNeeded 100 the tier begins at 200, so 250 stored Juice gives a fill of (250
                // - 200) / 100 = 0.5.
                float juiceAreRequiredBeforeTier = currentData.AccumulatedValue - currentData.ValueNeeded;
                
                if (juiceAreRequiredBeforeTier > juiceTotal)
                {
                    // Stored juice below the tier's start throws in debug builds; otherwise Juice
                    // is raised to the tier start, which gives fill 0.
                    if (Debug.isDebugBuild)
                        throw new ApplicationException("this should never happen!");
                    
                    player.PersistentData.Juice = juiceTotal = juiceAreRequiredBeforeTier;
                }

                return (juiceTotal - juiceAreRequiredBeforeTier) / currentData.ValueNeeded;
            }

            return 1;
        }


        private void OnDisable()
        {
            // Kill(true) completes the sequence, so its pending ChangeItem and JuiceAnimationDone
            // callbacks run when the panel is disabled mid-animation.
            if(m_newItemSequence == null) return;

            m_newItemSequence.Kill(true);
            m_newItemSequence = null;
        }

        private void ChangeItem()
        {
            JuiceData currentJuiceLevel = Game.Instance.Player.JuiceDataList[Game.Instance.Player.PersistentData.JuiceLevel];

            if (currentJuiceLevel.ItemUnlock == "heart")
            {
                CurrentItem.sprite = Items[HEART_ICON];
            }
            else if (currentJuiceLevel.ItemUnlock == "aim")
            {
                CurrentItem.sprite = Items[AIM_ICON];
            }
            else
            {
                // Other pickups map to Items by unlock count, so 3 unlocked pickups show Items[2].
                CurrentItem.sprite = Items[Game.Instance.Player.PickupsUnlocked - 1];
            }

            CurrentItem.SetNativeSize();
        }

        private void UpdateFillStatus(float _value)
        {
            _value = Mathf.Min(1F, Mathf.Max(_value, 0F));
            
            var materialInfo = UnoShaderHelper.materialsList[0].animate[0];

            var uvOffset = _value * MAX_UV_OFFSET;
            // Fill 0.4 gives an offset of -0.2; an empty meter gives 0, which is replaced by
            // MIN_UV_OFFSET.
            materialInfo.UVOffset.y = uvOffset >= 0F ? MIN_UV_OFFSET : uvOffset;

            if (_value < MIN_BUBBLES_VALUE)
            {
                Bubbles.Stop();
            }
            else
            {
                if (!Bubbles.isPlaying)
                {
                    Bubbles.Play();
                }
                
                // Bubble lifetime grows with fill: at 0.5 it is 1.125 seconds.
                Bubbles.startLifetime = MAX_LIFE_TIME * _value;
            }
        }

        private void ShowRewardedAdDone(bool _success)
        {
            if (_success) DoubleJuice();
        }
    }
}
