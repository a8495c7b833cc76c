/*
 * Builds the whole game scene in code between Host.BeginScene and Host.EndScene. It first
 * registers the Resources-path prefabs from Levels and Notifications, then creates the Game
 * object, touch input, the main camera, the managers, the UI, the player, the endless level and
 * the background. Several steps read what an earlier one created, so the order in Build matters:
 * the player looks up a PunchScale in the finished UI, the camera targets the finished player, and
 * the UI listeners hook into the Game and the panels built just before them. Menu buttons hide and
 * show elements by name and send named game events through UIManager, so the names given to
 * Element reappear as strings in those calls.
 */
using CannonRun;
using Com.LuisPedroFonseca.ProCamera2D;
using DarkTonic.MasterAudio;
using DoozyUI;
using GarneRa;
using GarneRa.UI.Tooltip;
using HedgehogTeam.EasyTouch;
using TMPro;
using TorvaTec.UI;
using UnityEngine;
using UnityEngine.UI;
using static Example.SceneKit;

namespace Example
{
    /// <summary>
    /// The game's scene as the engine loads it: managers, camera, player, level, backgrounds and the
    /// UI with its panels, buttons and notification prefabs, with the inspector values the code reads.
    /// </summary>
    internal static class GameScene
    {
        public static void Build()
        {
            Host.BeginScene();

            // The visual and notification prefabs are registered under their Resources paths
            // before any scene object is created.
            Levels.RegisterVisuals();
            Notifications.Register();

            var gameObject = Obj("Game", null);
            // Game and TimeFreeze share one object. The Game reference is passed to the builders
            // below, which fill its fields.
            var game = Add<Game>(gameObject);
            Add<TimeFreeze>(gameObject);
            Add<EasyTouch>(Obj("EasyTouch", null));

            var camera = Obj("Main Camera", null);
            camera.tag = "MainCamera";
            // A z of -15 is the same value BuildPlayer gives MainMenuCamPos, while StartGameCamPos
            // is -20.
            camera.transform.position = new Vector3(0f, 0f, -15f);
            Add<Camera>(camera);
            // ProCamera2D and its ForwardFocus and Shake extensions sit on the same object as the
            // Camera. The player becomes the camera's target only after BuildPlayer has returned.
            var proCamera = Add<ProCamera2D>(camera);
            Add<ProCamera2DForwardFocus>(camera);
            Add<ProCamera2DShake>(camera);

            BuildManagers(game);
            // BuildUi must run before BuildPlayer, because the player's JuiceCounter is found by
            // searching the UI transform returned here.
            var ui = BuildUi(game);
            game.Player = BuildPlayer(ui);
            proCamera.AddCameraTarget(game.Player.transform);
            // The level and background are built last and are only stored on Game; nothing else in
            // Build reads them.
            game.EndlessLevel = BuildLevel();
            game.EndlessBackground = BuildBackground();

            Host.EndScene();
        }

        /// <summary>
        /// Creates one top-level object per manager and sets the inspector values they read. Only
        /// the playlist controller is stored back on the Game passed in.
        /// </summary>
        private static void BuildManagers(Game _game)
        {
            // SaveIcon gets a new, empty texture, and the three service icons below are empty
            // sprites told apart only by their names.
            Add<SaveGameManager>(Obj("SaveGameManager", null)).SaveIcon = new Texture2D();
            Add<AchievementManager>(Obj("AchievementManager", null));
            var service = Add<GameServiceManager>(Obj("GameServiceManager", null));
            service.GooglePlayIcon = new Sprite { name = "GooglePlayIcon" };
            service.GameCenterIcon = new Sprite { name = "GameCenterIcon" };
            service.GameCircleIcon = new Sprite { name = "GameCircleIcon" };
            Add<LeaderboardManager>(Obj("LeaderboardManager", null));

            var graphics = Add<GraphicsManager>(Obj("GraphicsManager", null));
            graphics.BG_Material = new Material { name = "Background" };
            graphics.BG_Colors = new[] { Color.white, Color.yellow, Color.cyan };
            graphics.BarrelColors = new[] { Color.red, Color.green };
            // The array has one entry per PickupType below NUM, and every entry is left at the
            // default Color with all channels 0. Indexing it with any PickupType cast to int stays
            // in range as long as that type's value is below NUM.
            graphics.FruitColors = new Color[(int)Pickup.PickupType.NUM];

            var starMeter = Obj("BonusStarMeter", null);
            // The star is created as a child of the meter object, so it moves with the meter.
            Add<BonusStarMeter>(starMeter).BonusMeterStar = Obj("Star", starMeter.transform);

            Add<AudioSystem>(Obj("AudioSystem", null));
            Add<InAppPurchasesManager>(Obj("InAppPurchasesManager", null));
            _game.PlaylistController = Add<PlaylistController>(Obj("PlaylistController", null));
            // startPlaylistName names the playlist the controller begins with, so this string has
            // to match a playlist name exactly.
            _game.PlaylistController.startPlaylistName = "menu playlist";
        }

        /// <summary>
        /// Assembles the player with physics, control and visual children, sets its tuning values
        /// and gives it a start cannon. _ui must already contain the HUD, or the JuiceCounter
        /// lookup below fails.
        /// </summary>
        private static Player BuildPlayer(Transform _ui)
        {
            var go = Obj("Player", null);
            Add<Rigidbody>(go);
            Add<SphereCollider>(go);
            var player = Add<Player>(go);
            Add<PlayerControl>(go);

            // Visual is a child of the player, so the asset, death effect and trail follow it.
            // PaintSplat and the trajectory line are created at the top level and do not follow
            // it.
            var visual = Obj("Visual", go.transform);
            player.Visual = Add<PlayerVisual>(visual);
            player.Visual.PlayerAsset = Obj("PlayerAsset", visual.transform);
            Add<Animator>(player.Visual.PlayerAsset);
            Add<MeshRenderer>(player.Visual.PlayerAsset).sharedMaterial = new Material { name = "Player" };
            player.Visual.DieFX = Particles("DieFX", visual.transform).gameObject;
            player.Visual.TrailRenderer = Add<TrailRenderer>(Obj("Trail", visual.transform));
            player.Visual.PaintSplat = Obj("PaintSplat", null);
            Add<Projector>(player.Visual.PaintSplat).material = new Material { name = "Splat" };

            player.TrajectoryVisual = Add<TrajectoryVisual>(go);
            player.TrajectoryVisual.Line = Add<LineRenderer>(Obj("Trajectory", null));

            player.MultipliersForStar = 3;
            player.MaxRatingPopups = 3;
            // UnlockedPickupsForRating holds Anti-Cheat Toolkit ObscuredInt values, and each int
            // literal converts to one implicitly.
            player.UnlockedPickupsForRating = new CodeStage.AntiCheat.ObscuredTypes.ObscuredInt[] { 3, 5, 7 };
            player.MinPickupsUnlockedForDailyReward = 2;
            // 24 * 60 * 60 * 1000 gives 86,400,000, the number of milliseconds in 24 hours. The L
            // suffix makes the whole product a long.
            player.NextDailyReward = 24L * 60 * 60 * 1000;
            player.DailyReward = 2;
            player.MaxLostHeartsToInterstitial = 3;
            // MainMenuCamPos matches the camera's starting z of -15 in Build, and StartGameCamPos
            // lies 5 units further along negative z.
            player.MainMenuCamPos = -15f;
            player.StartGameCamPos = -20f;
            // Searches the UI with inactive objects included (the true argument) and takes the
            // first PunchScale found; the HUD's JuiceBar carries one. If the UI were built after
            // the player, the search would return null and .gameObject would throw.
            player.JuiceCounter = _ui.GetComponentInChildren<PunchScale>(true).gameObject;

            // The start cannon uses START_CANNON_FORCE of 1600 instead of the standard 750, and
            // sits under a top-level Start object. AddCannon names it Cannon0 from the child
            // count, so it is renamed on the next line.
            player.StartCannon = Levels.AddCannon(Obj("Start", null).transform, 0f, Cannon.CannonType.STANDARD, Levels.START_CANNON_FORCE);
            player.StartCannon.name = "StartCannon";
            return player;
        }

        /// <summary>
        /// Creates the EndlessLevel with the tutorial and random part prefabs from Levels, plus the
        /// height-sign and record-banner objects, which are marked as assets.
        /// </summary>
        private static EndlessLevel BuildLevel()
        {
            var level = Add<EndlessLevel>(Obj("EndlessLevel", null));
            level.TutorialLevelPrefabs = Levels.Tutorial();
            level.LevelPartPrefabs = Levels.Random();
            // HeightLevels and JuiceLevels each hold four rising thresholds, spaced 150 and 5
            // apart.
            level.HeightLevels = new[] { 150, 300, 450, 600 };
            level.JuiceLevels = new[] { 5, 10, 15, 20 };
            level.AimProbablity = 0.2f;

            var sign = Obj("HeightSign", null);
            level.HeightSignPrefab = Add<HeightSign>(sign);
            level.HeightSignPrefab.Distance = 25;
            level.HeightSignPrefab.HeightText = WorldText("Text", sign.transform);
            level.HeightSignPrefab.MeterDude = Obj("MeterDude", sign.transform);
            Host.MarkAsset(sign);

            var banner = Obj("RecordBanner", null);
            level.RecordBannerPrefab = Add<RecordBanner>(banner);
            level.RecordBannerPrefab.Text = WorldText("Text", banner.transform);
            level.RecordBannerPrefab.Visual = Banner("Visual", banner.transform, 0f, false);
            Host.MarkAsset(banner);

            // The start banner sits at y 20 and is the only banner built with IsStartCannon true;
            // the record banner's visual sits at y 0 inside its parent.
            level.StartBanners = new[] { Banner("StartBanner", null, 20f, true) };
            return level;
        }

        /// <summary>
        /// Builds one banner at (0, _y) under _parent, with an animator on the banner and another
        /// on its Text child, a trigger box, a mesh asset and a record-particles child.
        /// </summary>
        private static BannerVisuals Banner(string _name, Transform _parent, float _y, bool _startCannon)
        {
            var go = Obj(_name, _parent, 0f, _y);
            var banner = Add<BannerVisuals>(go);
            banner.BannerAnimator = Add<Animator>(go);
            banner.BannerTextAnimator = Add<Animator>(Obj("Text", go.transform));
            banner.BannerTrigger = Add<BoxCollider>(go);
            banner.BannerTrigger.isTrigger = true;
            // The trigger is 20 wide, the same as SIZE_X in BuildBackground, so it spans the full
            // background width.
            banner.BannerTrigger.size = new Vector3(20f, 1f, 2f);
            banner.BannerAsset = Obj("Asset", go.transform);
            Add<MeshRenderer>(banner.BannerAsset).sharedMaterial = new Material { name = "Banner" };
            banner.RecordParticles = Obj("RecordParticles", go.transform);
            banner.IsStartCannon = _startCannon;
            return banner;
        }

        /// <summary>
        /// Builds three background tiles stacked 25 apart, each with a trigger covering the whole
        /// tile and one original and one variation child.
        /// </summary>
        private static EndlessBackground BuildBackground()
        {
            const float SIZE_X = 20f;
            const float SIZE_Y = 25f;
            var go = Obj("EndlessBackground", null);
            var background = Add<EndlessBackground>(go);
            background.BackgroundSizeX = SIZE_X;
            background.BackgroundSizeY = SIZE_Y;
            background.Backgrounds = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                // Tile i's pivot is at x -10 and y i * 25, so the three pivots sit at y 0, 25 and
                // 50.
                var bg = Obj("Background" + i, go.transform, -SIZE_X * 0.5f, i * SIZE_Y);
                var box = Add<BoxCollider>(bg);
                box.isTrigger = true;
                // The box is offset half a tile right and down from the pivot. For tile 1, the
                // pivot (-10, 25) plus the centre (10, -12.5) gives (0, 12.5); with a size of 20
                // by 25, the trigger spans x -10 to 10 and y 0 to 25, and tile 0's spans y -25 to
                // 0.
                box.center = new Vector3(SIZE_X * 0.5f, -SIZE_Y * 0.5f, 0f);
                box.size = new Vector3(SIZE_X, SIZE_Y, 1f);
                var variations = Add<BackgroundVariations>(bg);
                variations.Originals = new[] { Obj("Original", bg.transform) };
                variations.Variations = new[] { Obj("Variation", bg.transform, 0f, 0f, false) };
                background.Backgrounds[i] = bg;
            }
            return background;
        }

        /// <summary>
        /// Creates the UIContainer root, stores it on Game and builds each panel under it.
        /// Afterwards it wires event listeners to the Game and to the panels returned by Result,
        /// HeartAnimation and ExtraHeart.
        /// </summary>
        private static Transform BuildUi(Game _game)
        {
            var root = Obj("UIContainer", null);
            _game.UIContainer = root;
            Add<UIManager>(root);
            var ui = root.transform;

            // TestSaveGame is built after MainMenu, which is why the main menu's SaveTools button
            // looks up its panel at click time.
            MainMenu(ui);
            InGameHud(ui);
            Pause(ui);
            Settings(ui);
            Feedback(ui);
            var result = Result(ui);
            var heartAnimation = HeartAnimation(ui);
            var heartPanel = ExtraHeart(ui);
            TestSaveGame(ui);
            Ads(ui);

            // The game-event listeners sit on the always active UI root, so they also hear events
            // sent right after their panel is hidden.
            Listener(root, true, null).onTriggerEvent += _game.OnGameEvent;
            // This listener clears dispatchAll and names the ResultMenu event. The other three set
            // dispatchAll and leave the event name empty.
            Listener(root, false, "ResultMenu").onTriggerEvent += result.OnUITrigger;
            Listener(root, true, null).onTriggerEvent += heartAnimation.OnUITrigger;
            Listener(root, true, null).onTriggerEvent += heartPanel.OnGameEvent;
            return ui;
        }

        /// <summary>
        /// Adds a separate UITrigger to the root on each call, so one root can hold several
        /// listeners. A null event name is stored as an empty string, never as null.
        /// </summary>
        private static UITrigger Listener(GameObject _root, bool _all, string _event)
        {
            var trigger = _root.AddComponent<UITrigger>();
            trigger.dispatchAll = _all;
            trigger.gameEvent = _event ?? string.Empty;
            return trigger;
        }

        /// <summary>
        /// Builds the main menu panel with its texts, icons, tooltip and buttons. Panel methods are
        /// wired to buttons directly, while the settings and feedback buttons go through Open.
        /// </summary>
        private static void MainMenu(Transform _ui)
        {
            var go = Element("MainMenu", _ui);
            var panel = Add<MainMenuPanel>(go);
            var t = go.transform;
            panel.ScoreText = Text("ScoreText", t);
            // HighScore is the same object as ScoreText, not a separate one.
            panel.HighScore = panel.ScoreText.gameObject;
            panel.HeartIcon = new Sprite { name = "Heart" };
            panel.GameServiceIcon = Image("GameServiceIcon", t);
            panel.GameServicesSignedInBg = Obj("SignedIn", t, 0f, 0f, false);
            panel.WaitPanel = Obj("WaitPanel", t, 0f, 0f, false);
            panel.ToolTip = Add<UIToolTip>(Obj("ToolTip", t));
            panel.ToolTip.Text = Text("ToolTipText", panel.ToolTip.transform);
            panel.ToolTip.gameObject.SetActive(false);

            // Play hides the menu and sends StartGame, but shows no other element itself.
            var play = Button("Play", t, () =>
            {
                UIManager.HideUiElement("MainMenu");
                UIManager.SendGameEvent("StartGame");
            });
            Button("Shop", t, panel.OpenShop);
            Button("GameService", t, panel.OnGameServiceButton);
            panel.AchievementButton = Button("Achievements", t, panel.ShowAchievements);
            panel.LeaderboardButton = Button("Leaderboards", t, panel.ShowLeaderboard);
            Button("Settings", t, () => Open("MainMenu", "SettingsMenu", "SettingsMenu"));
            Button("Feedback", t, () => Open("MainMenu", "FeedbackMenu", "FeedbackMenu"));
            // The TestSaveGamePanel does not exist yet when this lambda is created, so the search
            // runs on every click. The true argument includes inactive objects.
            Button("SaveTools", t, () => _ui.GetComponentInChildren<TestSaveGamePanel>(true).Show(Vector3.zero));
            // Reaches the player through Game.Instance at click time instead of a captured
            // reference.
            Button("ResetSave", t, () => Game.Instance.Player.ResetSave());
            panel.BeatPulseObjects = Transforms(play.gameObject, panel.ScoreText.gameObject);
        }

        /// <summary>
        /// Builds the HUD with three counters, the heart, three stars, the pause and extra-heart
        /// buttons, and the juice bar whose PunchScale BuildPlayer later finds.
        /// </summary>
        private static void InGameHud(Transform _ui)
        {
            var go = Element("InGameHud", _ui);
            var hud = Add<InGameHud>(go);
            var t = go.transform;
            hud.JuiceText = Text("JuiceText", t);
            hud.HeartsText = Text("HeartsText", t);
            hud.MeterText = Text("MeterText", t);
            hud.Heart = Obj("Heart", t);
            hud.MeterRecordColor = Color.yellow;
            hud.MeterNormalColor = Color.white;
            var juiceBar = Obj("JuiceBar", t);
            hud.JuiceBarPunchScale = Add<PunchScale>(juiceBar);
            hud.Stars = new GameObject[3];
            for (int i = 0; i < hud.Stars.Length; i++)
            {
                // The stars are laid out 40 apart, at x 0, 40 and 80.
                hud.Stars[i] = Obj("Star" + i, t, i * 40f, 0f);
                Add<Image>(hud.Stars[i]);
            }
            hud.PauseButton = Button("Pause", t, () => Open("InGameHud", "PauseMenu", "PauseMenu"));
            // Shows the extra-heart panel without hiding the HUD, then sends OpenExtraHeartMenu.
            Button("ExtraHeart", t, () =>
            {
                UIManager.ShowUiElement("GetExtraHeart");
                UIManager.SendGameEvent("OpenExtraHeartMenu");
            });
        }

        /// <summary>
        /// Each pause button hides the pause menu and shows another panel. Continue returns to the
        /// HUD but sends ContinueGame instead of the panel's name.
        /// </summary>
        private static void Pause(Transform _ui)
        {
            var t = Element("PauseMenu", _ui).transform;
            Button("PauseContinue", t, () => Open("PauseMenu", "InGameHud", "ContinueGame"));
            Button("PauseMainMenu", t, () => Open("PauseMenu", "MainMenu", "MainMenu"));
            Button("PauseSettings", t, () => Open("PauseMenu", "SettingsMenu", "SettingsMenu"));
        }

        private static void Settings(Transform _ui)
        {
            var t = Element("SettingsMenu", _ui).transform;
            // Settings opens from both the main menu and the pause menu. Its close button hides
            // and shows nothing itself and only sends CloseSettingsMenu.
            Button("SettingsClose", t, () => UIManager.SendGameEvent("CloseSettingsMenu"));
        }

        private static void Feedback(Transform _ui)
        {
            var go = Element("FeedbackMenu", _ui);
            var feedback = Add<FeedbackPanel>(go);
            feedback.TextInput = Add<TMP_InputField>(Obj("TextInput", go.transform));
            Button("FeedbackSend", go.transform, feedback.SendEmail);
            Button("FeedbackSendWithoutText", go.transform, feedback.SendMailWithoutText);
            // Back returns to the main menu, where the Feedback button that opens this panel
            // lives.
            Button("FeedbackBack", go.transform, () => Open("FeedbackMenu", "MainMenu", "MainMenu"));
        }

        /// <summary>
        /// Builds the result panel plus three separate top-level elements for its continue and
        /// double buttons. Those elements are not children of ResultMenu, so closing must hide each
        /// one by name.
        /// </summary>
        private static ResultPanel Result(Transform _ui)
        {
            var go = Element("ResultMenu", _ui);
            var result = Add<ResultPanel>(go);
            var t = go.transform;
            result.BottlesText = Text("BottlesText", t);
            result.MetersText = Text("MetersText", t);
            result.RecordText = Text("RecordText", t);
            result.Hearts = Obj("Hearts", t);
            result.HeartsCollected = Text("HeartsCollected", result.Hearts.transform);
            result.Aims = Obj("Aims", t);
            result.AimsCollected = Text("AimsCollected", result.Aims.transform);
            // The juice meter's material with its one UV animation.
            result.UnoShaderHelper = Add<UNOShaderHelper>(Obj("JuiceMeter", t));
            var meter = new UNOShaderHelper.MaterialSettings();
            meter.animate.Add(new UNOShaderHelper.AnimateSettings());
            result.UnoShaderHelper.materialsList.Add(meter);
            // Ten sprites are created, named Item0 to Item9.
            result.Items = new Sprite[10];
            for (int i = 0; i < result.Items.Length; i++)
            {
                result.Items[i] = new Sprite { name = "Item" + i };
            }
            result.CurrentItem = Image("CurrentItem", t);
            result.Bubbles = Particles("Bubbles", t);
            result.ExplosionFX = Obj("ExplosionFX", t, 0f, 0f, false);
            result.CountDuration = 2f;
            result.MinJuicePerSecond = 10f;
            result.MinMetersPerSecond = 50f;
            // The speed-up button is wired to SpeedUpTweens but starts inactive, and ResultPanel
            // keeps its object in FakeButton.
            result.FakeButton = Button("ResultSpeedUp", t, result.SpeedUpTweens).gameObject;
            result.FakeButton.SetActive(false);

            Element("ResultMenuTopBar", _ui);
            // Both continue buttons end in CloseResult, while the double button starts the
            // rewarded ad through the panel.
            result.ButtonContinueBig = Button("ResultContinue", Element("Continue", _ui).transform, CloseResult);
            result.ButtonContinueSmall = Button("ResultContinueSmall", Element("ContinueSmall", _ui).transform, CloseResult);
            result.ButtonDouble = Button("ResultDouble", Element("ShowRewardedAd", _ui).transform, result.ShowRewardedAd);
            return result;
        }

        /// <summary>
        /// Hides all five result elements, then shows the main menu and sends the MainMenu event.
        /// Any element added to Result must also be added to this list, or closing leaves it
        /// untouched.
        /// </summary>
        private static void CloseResult()
        {
            foreach (var element in new[] { "ResultMenu", "ResultMenuTopBar", "Continue", "ContinueSmall", "ShowRewardedAd" })
            {
                UIManager.HideUiElement(element);
            }
            UIManager.ShowUiElement("MainMenu");
            UIManager.SendGameEvent("MainMenu");
        }

        /// <summary>
        /// Builds the heart animation element: the heart asset, a pickup effect with a particle
        /// child, and a text that starts as +1.
        /// </summary>
        private static HeartAnimation HeartAnimation(Transform _ui)
        {
            var go = Element("HeartAnimation", _ui);
            var animation = Add<HeartAnimation>(go);
            animation.HeartAsset = Obj("Heart", go.transform);
            animation.TakeHeartFx = Obj("TakeHeartFx", go.transform);
            // The particle system is not stored; it can only be reached as a child of TakeHeartFx.
            Particles("Particles", animation.TakeHeartFx.transform);
            animation.Text = Text("Text", go.transform, "+1");
            return animation;
        }

        /// <summary>
        /// Builds the extra-heart panel. Get only sends ShowRewardedAd and leaves the panel open,
        /// while Close hides the panel and sends CloseExtraHeartMenu.
        /// </summary>
        private static GetHeartPanel ExtraHeart(Transform _ui)
        {
            var go = Element("GetExtraHeart", _ui);
            var panel = Add<GetHeartPanel>(go);
            var t = go.transform;
            panel.HeartAsset = Obj("Heart", t);
            panel.TakeHeartFx = Obj("TakeHeartFx", t);
            Particles("Particles", panel.TakeHeartFx.transform);
            panel.Title = Text("Title", t, "Get an extra heart").gameObject;
            panel.SpinTime = 2f;
            panel.GetHeartButton = Button("HeartGet", t, () => UIManager.SendGameEvent("ShowRewardedAd"));
            panel.ContinueButton = Button("HeartClose", t, () =>
            {
                UIManager.HideUiElement("GetExtraHeart");
                UIManager.SendGameEvent("CloseExtraHeartMenu");
            });
            return panel;
        }

        /// <summary>
        /// Builds the save-test panel with one button per entry in names. The button at index i
        /// calls PressedButton with i as a string, so the order of names decides the number each
        /// button sends; for example, SaveCorruptAll at index 7 sends "7".
        /// </summary>
        private static void TestSaveGame(Transform _ui)
        {
            string[] names =
            {
                "SaveDeleteAll", "SaveDeleteBackupCloud", "SaveDeleteBackupPrefs", "SaveDeleteBackupFile",
                "SaveDeleteCloud", "SaveDeletePrefs", "SaveDeleteFile",
                "SaveCorruptAll", "SaveCorruptBackupCloud", "SaveCorruptBackupPrefs", "SaveCorruptBackupFile",
                "SaveCorruptCloud", "SaveCorruptPrefs", "SaveCorruptFile",
            };
            // Created with Obj instead of Element and given its own CanvasGroup; the main menu's
            // SaveTools button finds it by type.
            var go = Obj("TestSaveGamePanel", _ui, 0f, 0f, false);
            Add<CanvasGroup>(go);
            var panel = Add<TestSaveGamePanel>(go);
            for (int i = 0; i < names.Length; i++)
            {
                // index is declared inside the loop, so each lambda captures its own copy.
                // Capturing i directly would give every button the value left after the loop, 14.
                string index = i.ToString();
                Button(names[i], go.transform, () => panel.PressedButton(index));
            }
        }

        /// <summary>
        /// Creates the ad mediation object at the top level, outside the UI, with rewarded and
        /// interstitial components. Each component gets a dummy screen under the UI whose two
        /// buttons trigger success or failure.
        /// </summary>
        private static void Ads(Transform _ui)
        {
            var go = Obj("AdMediation", null);
            var mediation = Add<AdMediation>(go);
            mediation.RewardedAds = Add<RewardedAds>(go);
            mediation.InterstitialAds = Add<InterstitialAds>(go);

            var rewarded = Obj("RewardedAdDummy", _ui, 0f, 0f, false);
            Button("RewardedSuccess", rewarded.transform, mediation.RewardedAds.DebugTriggerSuccessful);
            Button("RewardedFailure", rewarded.transform, mediation.RewardedAds.DebugTriggerFailed);
            mediation.RewardedAds.DummyScreen = rewarded;

            var interstitial = Obj("InterstitialDummy", _ui, 0f, 0f, false);
            Button("InterstitialSuccess", interstitial.transform, mediation.InterstitialAds.DebugTriggerSuccessful);
            Button("InterstitialFailure", interstitial.transform, mediation.InterstitialAds.DebugTriggerFailed);
            mediation.InterstitialAds.DummyScreen = interstitial;
        }

        /// <summary>What a menu button does: hides its panel, shows the next and sends the event.</summary>
        private static void Open(string _hide, string _show, string _event)
        {
            // The order is hide, then show, then the event, so the event goes out after the next
            // panel has been asked to show.
            UIManager.HideUiElement(_hide);
            UIManager.ShowUiElement(_show);
            UIManager.SendGameEvent(_event);
        }
    }
}
