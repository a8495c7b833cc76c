/*
 * Builds the notification prefabs and registers them under UI/ paths for the game to show. Create
 * makes the common frame and registers it, and Simple adds a title, an optional icon and a close
 * button. The other builders add the game's notification component and wire buttons to its methods
 * by name. Several buttons chain a second call to HideNotification through Call, after their own
 * handler.
 */
using CannonRun;
using DoozyUI;
using TMPro;
using UnityEngine;
using static Example.SceneKit;

namespace Example
{
    /// <summary>
    /// The notification prefabs under the Resources paths the game shows them by. Each is a root
    /// named as its path with the UINotification and the game's own component, and one container
    /// element holding the title, message, icon and buttons.
    /// </summary>
    internal static class Notifications
    {
        public static void Register()
        {
            // Only the plain Notification gets an icon and an empty title.
            Simple("Notification", "", true);
            Simple("Notification_Record", "New record!", false);
            Simple("Notification_PurchasesRestored", "Purchases restored", false);
            Simple("Notification_NoPurchases", "No purchases found", false);
            Simple("Notification_ThankYou", "Thank you!", false);
            DieOrLive();
            Shop();
            Rating();
            Tutorial();
        }

        private static UINotification Create(string _name, out Transform _container)
        {
            var root = Obj(_name, null);
            var notification = Add<UINotification>(root);
            var container = Element(_name + "Container", root.transform, true);
            notification.notificationContainer = container.GetComponent<UIElement>();
            notification.title = Text("Title", container.transform);
            // message is created here, but no builder in this class sets its text.
            notification.message = Text("Message", container.transform);
            _container = container.transform;
            // The name passed in becomes the load path after the UI/ prefix.
            Host.RegisterAsset("UI/" + _name, root);
            return notification;
        }

        private static void Simple(string _name, string _title, bool _icon)
        {
            var notification = Create(_name, out Transform container);
            notification.title.text = _title;
            if (_icon)
            {
                notification.icon = Image("Icon", container);
            }
            // HideNotification is named as a string, so renaming that method means changing this
            // string too.
            Button("NotificationClose", container, notification, "HideNotification");
        }

        private static void DieOrLive()
        {
            var notification = Create("Notification_DieOrLive", out Transform t);
            var popup = Add<DieOrLiveNotification>(notification.gameObject);
            popup.NumHeartsText = Text("HeartCost", t);
            popup.MetersToRecord = Text("MetersToRecord", t);
            popup.GiveUpText = Text("GiveUpText", t);
            popup.HeartsCollected = Text("Hearts", t);
            popup.AimsCollected = Text("Aims", t);
            popup.RecordColor = Color.yellow;
            popup.NormalColor = Color.white;
            popup.WaitPanel = Obj("WaitPanel", t, 0f, 0f, false);
            popup.ContinueButton = Button("DieContinue", t, popup, "ContinueWithHeart");
            var giveUp = Button("DieGiveUp", t, popup, "OnClose");
            // Give up first runs OnClose on the popup, then Call adds HideNotification on the
            // notification.
            Call(giveUp, notification, "HideNotification");
            // ShowRewardedVideo receives the string argument "0".
            popup.ShowRewardedAdAimButton = Button("DieWatchAd", t, popup, "ShowRewardedVideo", "0").transform;
            popup.PurchaseButtons = Button("DieShop", t, popup, "OpenShop").transform;
            popup.BeatPulseObjects = new[] { popup.NumHeartsText.transform, popup.PurchaseButtons };
        }

        private static void Shop()
        {
            var notification = Create("Notification_Shop", out Transform t);
            var shop = Add<ShopNotification>(notification.gameObject);
            shop.BuyProductButtons = new UnityEngine.UI.Button[3];
            shop.PriceTexts = new TextMeshProUGUI[3];
            for (int i = 0; i < 3; i++)
            {
                // Button i passes the string i to PurchaseProduct and sits beside Price i, so the
                // two arrays stay aligned by index from 0 to 2.
                shop.BuyProductButtons[i] = Button("ShopBuy" + i, t, shop, "PurchaseProduct", i.ToString());
                shop.PriceTexts[i] = Text("Price" + i, t);
            }
            shop.RemoveAdsButton = Button("ShopRemoveAds", t, shop, "OnPurchaseRemoveAds");
            shop.RemoveAdsPriceText = Text("RemoveAdsPrice", t);
            shop.RestorePurchasesButton = Button("ShopRestore", t, shop, "OnRestorePurchases");
            shop.WaitPanel = Obj("WaitPanel", t, 0f, 0f, false);
            shop.HeartsAmount = Text("Hearts", t);
            shop.AimAmount = Text("Aims", t);
            shop.BeatPulseObjects = new[] { shop.HeartsAmount.transform, shop.AimAmount.transform };
            var close = Button("ShopClose", t, shop, "OnClose");
            Call(close, notification, "HideNotification");
        }

        private static void Rating()
        {
            var notification = Create("Notification_Rating", out Transform t);
            var rating = Add<RatingNotification>(notification.gameObject);
            var rate = Button("RateNow", t, rating, "RateGame");
            // Both rating buttons also hide the notification after their own handler.
            Call(rate, notification, "HideNotification");
            var later = Button("RateLater", t, rating, "OnLater");
            Call(later, notification, "HideNotification");
        }

        private static void Tutorial()
        {
            var notification = Create("Notification_Tutorial", out Transform t);
            var tutorial = Add<TutorialNotification>(notification.gameObject);
            tutorial.GeneralContent = Text("TapToShoot", t, "Tap to shoot").gameObject;
            tutorial.TurnContent = Text("HoldToTurn", t, "Hold to turn, release to shoot").gameObject;
            tutorial.StarContent = Text("Stars", t, "Land quickly for stars").gameObject;
            // TutorialOk only calls OnClose; unlike the other closing buttons, no HideNotification
            // call is added here.
            Button("TutorialOk", t, tutorial, "OnClose");
        }
    }
}
