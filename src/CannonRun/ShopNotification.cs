/*
 * Runs the shop popup for in-app purchases of consumable packs and a remove-ads product. Awake
 * caches the product list and the remove-ads product from InAppPurchasesManager, enables the
 * buttons to match, fills the price and balance labels, and starts a pulse loop timed to the music
 * beat. A purchase saves and mutes the audio volumes, shows the wait panel and submits to the
 * manager. The completion callback restores audio, hides the panel, checks the product and credits
 * the player, then refreshes the labels. m_currentProductId and the saved volumes must be set by
 * the purchase call before its callback reads them.
 */
using TMPro;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using DoozyUI;
using GarneRa;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace CannonRun
{
	public class ShopNotification : MonoBehaviour
	{
		/// <summary>
		/// Enabled or disabled together by UpdateProducts, depending on whether the full product
		/// list is loaded and no purchase is in progress.
		/// </summary>
		public Button[] BuyProductButtons;
		public Button RemoveAdsButton;
		public Button RestorePurchasesButton;
		/// <summary>
		/// Filled in Products order with the remove-ads product skipped, so the n-th other product
		/// sets PriceTexts[n]; needs at least as many entries as those products.
		/// </summary>
		public TextMeshProUGUI[] PriceTexts;
		public TextMeshProUGUI RemoveAdsPriceText;
		public GameObject WaitPanel;
		public TextMeshProUGUI HeartsAmount;
		public TextMeshProUGUI AimAmount;

		/// <summary>
		/// Reference to the manager's product list, set once by UpdateProducts and read by
		/// PurchaseProduct and UpdateButtons.
		/// </summary>
		public List<Product> Products { get; private set; }
		/// <summary>
		/// Hearts and aim helpers granted per consumable, indexed by the same number as
		/// ProductIdsConsumable; product "2" adds 200 of each.
		/// </summary>
		public ObscuredInt[] PackageItems = new ObscuredInt[] { 25, 60, 200 };

		/// <summary>
		/// Volumes saved before a purchase mutes audio, restored in the completion callback.
		/// </summary>
		private float m_musicVolume;
		private float m_sfxVolume;
		/// <summary>
		/// Set by PurchaseProduct and read in PurchaseProductDone to pick the PackageItems entry.
		/// </summary>
		private int m_currentProductId;
		/// <summary>
		/// True only between OnPurchaseRemoveAds and its callback, so only that path restores audio
		/// and hides the wait panel in OnPurchaseRemoveAdsDone.
		/// </summary>
		private bool m_purchaseAds;

		public Product RemoveAdsProduct { get; private set; }

		public Transform[] BeatPulseObjects;
		private Tweener m_bpmTweenerBeat;

		private Transform m_notificationTransform;

		/// <summary>
		/// Each notification whose container parent's name contains Notification_Shop is moved far
		/// off screen once its out animation time and delay have passed.
		/// </summary>
		public void OnClose()
		{
			UINotification[] allNotifications = Game.Instance.UIContainer.GetComponentsInChildren<UINotification>();

			for (int i = 0; i < allNotifications.Length; i++)
			{
				UINotification notification = allNotifications[i];

				if (notification.notificationContainer.transform.parent.name.Contains("Notification_Shop"))
				{
					m_notificationTransform = notification.notificationContainer.transform.parent.transform;

					DOVirtual.DelayedCall(allNotifications[i].GetOutAnimationsTimeAndDelay(), RespositionNotification);
				}
			}
		}

		private void RespositionNotification()
		{
			m_notificationTransform.position = new Vector3(-10000, -10000, 0);
		}

		public void PurchaseProduct(string _product)
		{
			// The argument is the pack index as text, such as "1"; int.Parse throws on non-numeric
			// text.
			m_currentProductId = int.Parse(_product);


			// Saves the current volumes before muting so PurchaseProductDone can restore them.
			m_musicVolume = AudioSystem.Instance.GetMusicVolume();
			m_sfxVolume = AudioSystem.Instance.GetSfxVolume();
			AudioSystem.Instance.SetMusicVolume(0);
			AudioSystem.Instance.SetSfxVolume(0);


			Product product = null;

			// Looks for the product whose id equals the consumable id at that index; if several
			// match, the last one is used.
			for (int i = 0; i < Products.Count; i++)
			{
				if (Products[i].definition.id == InAppPurchasesManager.Instance.ProductIdsConsumable[m_currentProductId])
				{
					product = Products[i];
				}
			}

			// With no match the method ends in an exception before the wait panel is shown.
			if (product == null)
			{
				throw new ApplicationException("product is null, this should never happen!");
			}



			WaitPanel.gameObject.SetActive(true);

			// In the editor the same submission runs after a 1.5 second delay.
			if (!Application.isEditor)
			{
				InAppPurchasesManager.Instance.SubmitPurchase(product, PurchaseProductDone);
			}
			else
			{
				DOVirtual.DelayedCall(1.5f, () =>
				{
					InAppPurchasesManager.Instance.SubmitPurchase(product, PurchaseProductDone);
				});
			}
		}

		/// <summary>
		/// If ads are already removed on the player, success is reported without asking the store;
		/// otherwise the manager's restore result is passed to OnRestorePurchaseDone.
		/// </summary>
		public void OnRestorePurchases()
		{
			if (Game.Instance.Player.PersistentData.AdsRemoved)
			{
				OnRestorePurchaseDone(true);
			}
			else
			{
				InAppPurchasesManager.Instance.RestoreTransactions(OnRestorePurchaseDone);
			}
		}

		public void OnRestorePurchaseDone(bool _restored)
		{
			if (_restored)
			{
				Game.Instance.Player.RestoreAdsRemovedPurchase(false);
			}

			// Shows one of two notifications for 3 seconds, then refreshes labels and buttons.
			UIManager.ShowNotification(_restored ? "UI/Notification_PurchasesRestored" : "UI/Notification_NoPurchases", 3.0f, true);

			UpdateButtons();
		}

		public void OnPurchaseRemoveAds()
		{
			m_purchaseAds = true;


			m_musicVolume = AudioSystem.Instance.GetMusicVolume();
			m_sfxVolume = AudioSystem.Instance.GetSfxVolume();
			AudioSystem.Instance.SetMusicVolume(0);
			AudioSystem.Instance.SetSfxVolume(0);


			WaitPanel.gameObject.SetActive(true);


			InAppPurchasesManager.Instance.SubmitPurchase(RemoveAdsProduct, OnPurchaseRemoveAdsDone);
		}

		/// <summary>
		/// Checks run in order: null product, an id other than the first non-consumable id, then
		/// the failure flag; each logs and returns without touching player data.
		/// </summary>
		public void OnPurchaseRemoveAdsDone(Product _product, bool _success)
		{
			if (m_purchaseAds)
			{
				AudioSystem.Instance.SetMusicVolume(m_musicVolume);
				AudioSystem.Instance.SetSfxVolume(m_sfxVolume);

				m_purchaseAds = false;

				WaitPanel.gameObject.SetActive(false);
			}

			if (_product == null)
			{
				Debug.Log("Purchase not valid, no valid product!");
				return;
			}

 			if (_product.definition.id != InAppPurchasesManager.Instance.ProductIdsNonConsumable[0])
			{
				Debug.Log("Purchase not valid, product id is wrong! " + _product.definition.id);
				return;
			}

			if (_success == false)
			{
				Debug.Log("Purchase failed, check IAP Manager: " + _product.definition.id);
				return;
			}

			Player player = Game.Instance.Player;
			// UpdateButtons below reads this flag and hides the remove-ads button.
			player.PersistentData.AdsRemoved = true;
			player.Save();

			UIManager.ShowNotification("UI/Notification_ThankYou", 2.0f, true);

			UpdateButtons();
		}

		/// <summary>
		/// Does nothing once RemoveAdsProduct is cached. The list counts as ready only if it holds
		/// at least consumable plus non-consumable id counts, for example 3 + 1 = 4 products.
		/// </summary>
		private void UpdateRemoveAdsIAP()
		{
			if (RemoveAdsProduct != null)
			{
				return;
			}

			List<Product> products = InAppPurchasesManager.Instance.Products;
			int productsCount = InAppPurchasesManager.Instance.ProductIdsConsumable.Length + InAppPurchasesManager.Instance.ProductIdsNonConsumable.Length;
			if (products == null || products.Count < productsCount)
			{
				Debug.Log("IAP products not available!");

				RemoveAdsButton.interactable = false;
			}
			else
			{
				RemoveAdsButton.interactable = !InAppPurchasesManager.Instance.PurchaseInProgress;

				foreach (Product product in products)
				{
					if (product.definition.id == InAppPurchasesManager.Instance.ProductIdsNonConsumable[0])
					{
						RemoveAdsProduct = product;
					}
				}
			}
		}

		/// <summary>
		/// Audio and the wait panel are restored on every outcome, before a null product or the
		/// remove-ads id is rejected and before success is checked.
		/// </summary>
		private void PurchaseProductDone(Product _product, bool _success)
		{
			AudioSystem.Instance.SetMusicVolume(m_musicVolume);
			AudioSystem.Instance.SetSfxVolume(m_sfxVolume);

			WaitPanel.gameObject.SetActive(false);

			if (_product == null)
			{
				Debug.Log("Purchase not valid, no valid product!");
				return;
			}

			if (_product.definition.id == InAppPurchasesManager.Instance.ProductIdsNonConsumable[0])
			{
				Debug.Log("Purchase not valid, product id is wrong! " + _product.definition.id);
				return;
			}

			if (_success == false)
			{
				Debug.Log("Purchase failed, check IAP Manager" + _product.definition.id);
				return;
			}


			Player player = Game.Instance.Player;
			PersistentPlayerData persistentData = player.PersistentData;

			// Both balances grow by the same pack amount; with m_currentProductId 0 each rises by
			// 25.
			persistentData.Hearts += PackageItems[m_currentProductId];
			persistentData.AimHelper += PackageItems[m_currentProductId];
			player.Save();


			// Includes inactive children; when found, the animation calls UpdateButtons again when
			// it completes.
			HeartAnimation heartAnimation = Game.Instance.UIContainer.GetComponentInChildren<HeartAnimation>(true);
			if (heartAnimation)
			{
				heartAnimation.PlayAnimation(UpdateButtons,1, false);
				UIManager.ShowNotification("UI/Notification_ThankYou", 2.0f, true);

			}
			 
			UpdateButtons();
		}

		/// <summary>
		/// Refreshes each die-or-live notification, the price labels, the heart and aim balances
		/// and button visibility; RestorePurchasesButton is hidden on every call.
		/// </summary>
		private void UpdateButtons()
		{
			UINotification[] allNotifications = Game.Instance.UIContainer.GetComponentsInChildren<UINotification>();

			for (int i = 0; i < allNotifications.Length; i++)
			{
				UINotification notification = allNotifications[i];

				if (notification.notificationContainer.transform.parent.name.Contains("Notification_DieOrLive"))
				{
					DieOrLiveNotification dieOrLiveNotification = notification.notificationContainer.transform.parent.GetComponent<DieOrLiveNotification>();
					dieOrLiveNotification.UpdateButtons();
				}
			}

			// j counts only products other than remove-ads, so PriceTexts are filled without a
			// gap.
			int j = 0;
			if (Products != null)
			{
				for (int i = 0; i < Products.Count; i++)
				{
					if (Products[i].definition.id == InAppPurchasesManager.Instance.ProductIdsNonConsumable[0])
					{
						RemoveAdsPriceText.text = Products[i].metadata.localizedPriceString;
					}
					else
					{
						PriceTexts[j].text = Products[i].metadata.localizedPriceString;
						j++;
					}
				}
			}

			Player player = Game.Instance.Player;

			HeartsAmount.text = player.PersistentData.Hearts.ToString();
			AimAmount.text = player.PersistentData.AimHelper.ToString();

			bool adsRemoved = player.PersistentData.AdsRemoved;
			RemoveAdsButton.gameObject.SetActive(!adsRemoved);

			RestorePurchasesButton.gameObject.SetActive(false);
		}

		/// <summary>
		/// The body runs only while Products is null; if the manager returns null, a later call
		/// tries again. Buy buttons are enabled only when the list is complete and no purchase is
		/// in progress.
		/// </summary>
		private void UpdateProducts()
		{
			if (Products != null)
			{
				return;
			}

			Products = InAppPurchasesManager.Instance.Products;

			int productsCount = InAppPurchasesManager.Instance.ProductIdsConsumable.Length + InAppPurchasesManager.Instance.ProductIdsNonConsumable.Length;
			if (Products == null || Products.Count < productsCount)
			{
				Debug.Log("IAP products not available!");

				for (int i = 0; i < BuyProductButtons.Length; i++)
				{
					BuyProductButtons[i].interactable = false;
				}
			}
			else if (InAppPurchasesManager.Instance.PurchaseInProgress)
			{
				for (int i = 0; i < BuyProductButtons.Length; i++)
				{
					BuyProductButtons[i].interactable = false;
				}
			}
			else
			{
				for (int i = 0; i < BuyProductButtons.Length; i++)
				{
					BuyProductButtons[i].interactable = true;
				}
			}
		}


		/// <summary>
		/// UpdateProducts must cache the list before UpdateButtons fills price labels from it.
		/// </summary>
		void Awake()
		{
			UpdateRemoveAdsIAP();
			UpdateProducts();
			UpdateButtons();

			GoogleAnalyticsV4.instance.LogScreen("Shop");

			TriggerBeatPulse();
		}

		/// <summary>
		/// Resets a random pulse object's scale and punches it at the next music beat. The tween
		/// ignores time scale, so it also runs while paused, and starts the next pulse on
		/// completion. Random.Range(0, 5) yields 0 to 4, so about one call in five also pulses the
		/// player visual.
		/// </summary>
		void TriggerBeatPulse()
		{
			Transform obj = BeatPulseObjects[UnityEngine.Random.Range(0, BeatPulseObjects.Length)];

			obj.localScale = Vector3.one;

			m_bpmTweenerBeat = obj
				.DOPunchScale(Vector3.one * 0.5f, 0.3f, 0, 1f)
				.SetRecyclable()
				.SetDelay(AudioSystem.Instance.GetTimeToNextBeat())
				.SetUpdate(true)
				.OnComplete(RestartTriggerBeat);

			if (UnityEngine.Random.Range(0, 5) == 0)
			{
				Game.Instance.Player.Visual.TriggerSingleBeatPulse();
			}
		}


		/// <summary>
		/// Kills the finished tween before starting the next, so one pulse tween runs at a time.
		/// </summary>
		void RestartTriggerBeat()
		{
			if (m_bpmTweenerBeat != null)
			{
				m_bpmTweenerBeat.Kill(false);
			}

			TriggerBeatPulse();
		}

		/// <summary>
		/// Stops the pulse loop so its completion callback cannot start a new pulse after this
		/// object is destroyed.
		/// </summary>
		void OnDestroy()
		{
			if (m_bpmTweenerBeat != null)
			{
				m_bpmTweenerBeat.Kill(false);
			}
		}
	}
}
