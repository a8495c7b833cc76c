/*
 * Drives the player ball through a run: it sits inside a cannon, is launched by OnShoot, flies
 * under physics, and then either lands in the next cannon through a trigger or dies on a solid
 * collision or a long fall. Many methods read PersistentData, so LoadingFinished must have run
 * before play. StartLevel seats the player in StartCannon and schedules the first shot, and
 * SetNewCannon and OnShoot switch the Rigidbody between parked and simulated. A combo timer,
 * refreshed on each landing, builds a multiplier and up to three stars. A hit starts a slow-motion
 * death, after which Update offers an interstitial or the die-or-live notification.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CodeStage.AntiCheat.ObscuredTypes;
using DarkTonic.MasterAudio;
using DG.Tweening;
using DoozyUI;
using Com.LuisPedroFonseca.ProCamera2D;
using I2.Loc;
using GarneRa;
using GarneRa.utility;
using UnityEngine;
using UnityEngine.Purchasing;

namespace CannonRun
{
    public class Player : MonoBehaviour
    {
        /// <summary>
        /// Seconds of combo window granted on each landing. Update counts it down only while the
        /// player sits in a non-AUTO cannon, so the timer is frozen during flight.
        /// </summary>
        public const float MULTIPLIER_STAR_TIME = 2.5f;
        /// <summary>
        /// Time scale during the death animation. fixedDeltaTime is scaled with it, so 0.5 gives
        /// 0.5 * 0.02 = 0.01.
        /// </summary>
        public const float SLOW_MOTION = 0.5f;

        /// <summary>
        /// The die animation delay runs with ignoreTimeScale true, so it lasts 2 real seconds even
        /// in slow motion.
        /// </summary>
        private const float DIE_ANIMATION_TIME = 2f;
        private const float MAX_STARS = 3;

        /// <summary>
        /// TopFocus values set on ProCamera2DForwardFocus by the three Set...CameraFocus methods.
        /// </summary>
        private const float STANDARD_CAMERA_FOCUS = 0.15f;
        private const float RESET_CAMERA_FOCUS = 0.001f; // smaller than that the fps drop significantly on android
        private const float MID_CAMERA_FOCUS = 0.5f;

        private const float STANDARD_CAMERA_OFFSET = 1f;
        private const float MAINMENU_CAMERA_OFFSET = 0.5f;

        /// <summary>
        /// Localization key looked up through ScriptLocalization.Get when the rating notification
        /// is shown.
        /// </summary>
        private static readonly string RATE_OUR_GAME = "Rate our Game";

        public PlayerVisual Visual;
        public TrajectoryVisual TrajectoryVisual;

        public Rigidbody Rigidbody { get; private set; }
        public SphereCollider SphereCollider { get; private set; }

        public bool InCannon { get; private set; }
        public Cannon CurrentCannon { get; private set; }

        public bool Dead { get; private set; }

        /// <summary>
        /// MaxHeight is the highest y above EndlessLevel.START_POS this run. MaxHeight1X is the
        /// height gained since m_startHeight1X. For example, after a death at MaxHeight 40,
        /// reaching height 55 gives MaxHeight1X 15.
        /// </summary>
        public ObscuredFloat MaxHeight { get; private set; }
        public ObscuredFloat MaxHeight1X { get; private set; }

        public PersistentPlayerData PersistentData { get; private set; }

        public bool LoadingDone { get; private set; }

        /// <summary>
        /// Loaded once. Each entry accumulates its value from the entry before it.
        /// </summary>
        public List<JuiceData> JuiceDataList { get; private set; }
        /// <summary>
        /// Derived from JuiceLevel. Level 3 gives JuiceDataList[2].PickupId + 1, and level 0 gives
        /// 1.
        /// </summary>
        public int PickupsUnlocked { get; set; }

        /// <summary>
        /// A star is added each time Multiplier reaches a multiple of this value.
        /// </summary>
        public ObscuredInt MultipliersForStar;
        public ObscuredInt MaxRatingPopups;
        /// <summary>
        /// Indexed by PersistentData.RatingPopup. It gives the PickupsUnlocked needed before that
        /// popup appears.
        /// </summary>
        public ObscuredInt[] UnlockedPickupsForRating;

        public ObscuredInt MinPickupsUnlockedForDailyReward;
        public ObscuredLong NextDailyReward;
        public ObscuredInt DailyReward;

        public ObscuredInt NumBottles { get; private set; }
        public int Multiplier { get; private set; }

        public ObscuredBool AimOn { get; private set; }

        /// <summary>
        /// Compared with PersistentData.LastInterstitial, which HitAnimationDone increments on
        /// every death animation.
        /// </summary>
        public ObscuredInt MaxLostHeartsToInterstitial;

        public float MainMenuCamPos;
        public float StartGameCamPos;

        public bool DieOrLiveNotification { get; set; }

        /// <summary>
        /// Counts RemoveHeart calls since StartLevel.
        /// </summary>
        public int Respawns { get; private set; }

        public Cannon StartCannon;


        /// <summary>
        /// Latches on the first fatal contact, so later triggers, collisions and the fall check are
        /// ignored until OnShoot or SetNewCannon clears it.
        /// </summary>
        private bool m_collisionTriggered;
        private Action m_loadingDoneAction;

        /// <summary>
        /// The cannon the player was last fired from. RemoveHeart respawns the player here, and
        /// RestartMultiplier checks its type.
        /// </summary>
        private Cannon m_respawnCannon;
        private float m_multiplierTimer;
        private int m_numStars;
        /// <summary>
        /// Set by the delayed HitAnimationDone and consumed by the next Update while playing, so
        /// the ad or notification step runs once per death.
        /// </summary>
        private bool m_hitAnimDone;
        /// <summary>
        /// Keeps the record notification to at most once per level.
        /// </summary>
        private bool m_brokeRecord;

        private InGameHud m_ingameHud;

        private ProCamera2DForwardFocus m_camForwardFocus;
        private ProCamera2D m_camera;

        public GameObject JuiceCounter;

        public bool Dying { get; private set; }

        /// <summary>
        /// Records a shot requested while the cannon was fast-rotating. LateUpdate fires it once
        /// the rotation stops.
        /// </summary>
        private bool m_shootingTriggered;

        private float m_startHeight1X;

        /// <summary>
        /// The y of the launching cannon, used as the base for the falling-death check.
        /// </summary>
        private float m_lastCannonPos;


        /// <summary>
        /// Fires the player out of CurrentCannon. A second request while one is queued is ignored,
        /// and a request during fast rotation is only queued.
        /// </summary>
        public void OnShoot()
        {
            if ( !Game.Instance.IsPlaying()) return;
            
            if ( !InCannon ) return;
            if (m_shootingTriggered) return;

            if (CurrentCannon.IsFastRotating)
            {
                m_shootingTriggered = true;
                return;
            }

            

            // SetNewCannon left the body asleep with collisions and gravity off, so all three must
            // be restored before force is applied.
            Rigidbody.WakeUp();
            Rigidbody.detectCollisions = true;
            Rigidbody.useGravity = true;

            // Rotates Vector2.up by the cannon's z angle, so the launch direction follows the
            // barrel. At 90 degrees, sin = 1 and cos = 0, giving dir = (-1, 0).
            float theta = CurrentCannon.transform.eulerAngles.z * Mathf.Deg2Rad;
            float sin = Mathf.Sin( theta );
            float cos = Mathf.Cos( theta );
            var upVec = Vector2.up;
            // dir is unit length because it is a rotation of Vector2.up, so the launch strength
            // comes only from CurrentCannon.Force.
            Vector2 dir = new Vector2( upVec.x * cos - upVec.y * sin, 
                upVec.x * sin + upVec.y * cos );

            // The bonus effect appears only while the combo window is still open, and never for
            // AUTO cannons.
            if ( m_multiplierTimer > 0 && CurrentCannon.Type != Cannon.CannonType.AUTO ) CurrentCannon.Visual.ShowBonusEffect();

            CurrentCannon.Shoot();
            Rigidbody.AddForce( dir * CurrentCannon.Force, ForceMode.Force );

            // Detach before moving to the cannon's world position. Scale is reset because the
            // parent's scale no longer applies.
            transform.parent = null;
            transform.position = CurrentCannon.transform.position;
            transform.localScale = Vector3.one;

            InCannon = false;

            m_collisionTriggered = false;
            // Remember the launching cannon as the respawn point, and its height for the fall
            // check.
            m_respawnCannon = CurrentCannon;
            m_lastCannonPos = CurrentCannon.transform.position.y;

            Visual.StartShoot();
        }

        public void Save()
        {
            SaveGameManager.Instance.Save( PersistentData );
        }

        /// <summary>
        /// Starts a load whose result arrives in LoadingFinished, which runs _loadingDone last.
        /// Activating the player and StartCannon undoes the deactivation done in Awake.
        /// </summary>
        public void Load( Action _loadingDone = null )
        {
            LoadingDone = false;

            SaveGameManager.Instance.Load( LoadingFinished );

            m_loadingDoneAction = _loadingDone;

            gameObject.SetActive( true );
            StartCannon.gameObject.SetActive( true );
        }

        /// <summary>
        /// Works only in debug builds. It replaces the data with defaults, deletes the backup in
        /// all three stores, wipes the persistent data directory and then saves the fresh data.
        /// </summary>
        public void ResetSave()
        {
            if ( !Debug.isDebugBuild ) return;

            PersistentData = new PersistentPlayerData();
            UpdatePickupsUnlocked();
            AchievementManager.Instance.LoadAchievements();

            SaveGameManager.Instance.Fsm.SetState( SaveGameManager.STATE_IDLE );

            SaveGameManager.Instance.DeleteFile( SaveGameManager.BACKUP_SAVE_GAME_FILE, SaveGameManager.PREFS_DATA, true );
            SaveGameManager.Instance.DeleteFile( SaveGameManager.BACKUP_SAVE_GAME_FILE, SaveGameManager.FILE_DATA, true );
            SaveGameManager.Instance.DeleteFile( SaveGameManager.BACKUP_SAVE_GAME_FILE, SaveGameManager.CLOUD_DATA, true );

            Directory.Delete(Application.persistentDataPath, true);
            
            Save();
        }

        /// <summary>
        /// Null data falls back to defaults, and no backup is written for it. In the editor,
        /// LoadingDone turns true 1.5 seconds later instead of at once.
        /// </summary>
        public void LoadingFinished( PersistentPlayerData _data )
        {
            PersistentData = _data ?? new PersistentPlayerData();

            if ( _data != null )
            {
                SaveGameManager.Instance.Fsm.SetState( SaveGameManager.STATE_IDLE );
                SaveGameManager.Instance.SaveBackup( PersistentData );
            }

            if ( Application.isEditor )
            {
                DOVirtual.DelayedCall( 1.5f, ()=> { LoadingDone = true; } );
            }
            else
            {
                LoadingDone = true;
            }

            UpdatePickupsUnlocked();

            AudioSystem.Instance.SetMusicVolume(PersistentData.TempMusicVolume);
            AudioSystem.Instance.SetSfxVolume(PersistentData.TempSfxVolume);

            AchievementManager.Instance.RemoveSavedAchievements();
            
            Game.Instance.UpdatePowerSaveSettings();

            // Sets AdsRemoved if a receipt for the first non-consumable product exists.
            RestoreAdsRemovedPurchase( true );

            m_loadingDoneAction?.Invoke();
        }

        /// <summary>
        /// Resets the per-run counters. If the player is not already seated, it places them at the
        /// origin in StartCannon as the first cannon, so that landing does not count toward the
        /// multiplier.
        /// </summary>
        public void StartLevel( Cannon _cannon )
        {
            Dead = false;

            MaxHeight = 0;
            MaxHeight1X = 0;
            m_startHeight1X = 0;
            m_brokeRecord = false;

            NumBottles = 0;

            SphereCollider.enabled = true;
            Respawns = 0;
            ResetMultiplier();

            m_ingameHud.StartLevel();

            GoogleAnalyticsV4.instance.LogEvent("GameEvent", "StartLevel", string.Empty, PersistentData.Hearts);

            

            if ( !InCannon )
            {
                gameObject.SetActive( true );
                transform.position = Vector3.zero;
                SetNewCannon( StartCannon, _firstCannon: true );
            }
            
            // Uses scaled time (ignoreTimeScale false), so the first shot fires automatically
            // after 0.75 game seconds.
            DOVirtual.DelayedCall( 0.75f, OnShoot, false );

            // The result is ignored. When it shows, the rating popup also pauses the game.
            CheckForRatingNotification();

            SetCameraPosition();

            ActivateAim();
        }

        /// <summary>
        /// Gameplay framing that keeps forward-focus influence after the target stops.
        /// SetMidCameraFocus and SetMainMenuCameraFocus change only TopFocus, the offset and that
        /// flag.
        /// </summary>
        public void SetStandardCameraFocus()
        {
            m_camera.OverallOffset.y = STANDARD_CAMERA_OFFSET;
            m_camForwardFocus.TopFocus = STANDARD_CAMERA_FOCUS;
            m_camForwardFocus.MaintainInfluenceOnStop = true;
        }

        public void SetMidCameraFocus()
        {
            m_camera.OverallOffset.y = STANDARD_CAMERA_OFFSET;
            m_camForwardFocus.TopFocus = MID_CAMERA_FOCUS;
            m_camForwardFocus.MaintainInfluenceOnStop = false;
        }

        public void SetMainMenuCameraFocus()
        {
            m_camera.OverallOffset.y = MAINMENU_CAMERA_OFFSET;
            m_camForwardFocus.TopFocus = RESET_CAMERA_FOCUS;
            m_camForwardFocus.MaintainInfluenceOnStop = false;
        }

        /// <summary>
        /// Tweens the camera z to MainMenuCamPos over one second, then seats the player in
        /// StartCannon without the first-cannon flag.
        /// </summary>
        public void StartMainMenu()
        {
            SetMainMenuCameraFocus();

            Camera.main.transform.DOMoveZ( MainMenuCamPos, 1f ).SetEase( Ease.InOutCubic );

            Dead = false;

            gameObject.SetActive( true );
            SetNewCannon( StartCannon );
            StartCannon.Visual.ResetCannonAssetPosition();
        }

        /// <summary>
        /// Scans the IAP products for the first non-consumable id with a receipt, then marks ads as
        /// removed and saves. It returns early when ads are already removed or no product list
        /// exists.
        /// </summary>
        public void RestoreAdsRemovedPurchase( bool _showNotification = true )
        {
            if ( PersistentData.AdsRemoved ) return;

            List<Product> products = InAppPurchasesManager.Instance.Products;
            if ( products == null ) return;
            for ( int i = 0; i < products.Count; i++ )
            {
                if ( products[i].definition.id != InAppPurchasesManager.Instance.ProductIdsNonConsumable[0] ) continue;
                if ( !products[i].hasReceipt ) continue;
                
                PersistentData.AdsRemoved = true;
                Save();

                if ( _showNotification )
                {
                    UIManager.ShowNotification( "UI/Notification_PurchasesRestored", 3, true );
                }
            }
        }

        /// <summary>
        /// Resets ProCamera2D, snaps the camera to x = 0 and y = 0 while keeping its z, then tweens
        /// z linearly to StartGameCamPos.
        /// </summary>
        private void SetCameraPosition()
        {
            Vector3 prv = Camera.main.transform.position;
            Camera.main.GetComponent<ProCamera2D>().Reset( true );
            Vector3 pos = Vector3.zero;
            pos.z = prv.z;
            Camera.main.transform.position = pos;
            Camera.main.transform.DOMoveZ( StartGameCamPos, 1f ).SetEase( Ease.Linear );

            SetStandardCameraFocus();
        }

        /// <summary>
        /// Keeps the player and start cannon hidden until Load. The HUD search includes inactive
        /// children because the HUD may be hidden at this point.
        /// </summary>
        private void Awake()
        {
            gameObject.SetActive( false );
            StartCannon.gameObject.SetActive( false );

            LoadingDone = false;

            LoadJuiceData();

            m_ingameHud = Game.Instance.UIContainer.GetComponentInChildren<InGameHud>( true );

            m_camera = Camera.main.GetComponent<ProCamera2D>();
            m_camForwardFocus = Camera.main.GetComponent<ProCamera2DForwardFocus>();
        }

        /// <summary>
        /// Returns at once on later calls. The first entry accumulates from null, and each later
        /// entry accumulates from the one before it.
        /// </summary>
        public void LoadJuiceData()
        {
            if ( JuiceDataList != null ) return;
            JuiceDataList = Utils.LoadTextData<JuiceData>( "data/JuiceData" );
            for ( int i = 0; i < JuiceDataList.Count; i++ )
            {
                JuiceData prv = null;
                if ( i > 0 ) prv = JuiceDataList[i-1];
                JuiceDataList[i].CalcAccumulatedValue( prv );
            }
        }

        /// <summary>
        /// Needs JuiceDataList and PersistentData to be set. JuiceLevel is 1-based against the
        /// list.
        /// </summary>
        public void UpdatePickupsUnlocked()
        {
            if ( PersistentData.JuiceLevel > 0 )
            {
                PickupsUnlocked = JuiceDataList[PersistentData.JuiceLevel-1].PickupId + 1;
            }
            else
            {
                PickupsUnlocked = 1;
            }
        }

        public void AddHeart()
        {
            PersistentData.Hearts++;
            m_ingameHud.AddHeart();
        }

        /// <summary>
        /// If all stars were earned, it leaves super mode: super pickups off, beat pulse reset and
        /// the normal playlist back. Setting the time scale to 1 also undoes the super-pickup
        /// speedups.
        /// </summary>
        public void ResetMultiplier()
        {
            if ( m_numStars >= MAX_STARS )
            {
                Game.Instance.EndlessLevel.SetSuperPickups( false );
                Visual.ResetBeatPulse();
                Game.Instance.PlaylistController.ChangePlaylist( "game playlist", true );
            }

            Time.timeScale = 1f;
            Multiplier = 0;
            m_numStars = 0;
            m_ingameHud.RemoveStars();
        }

        /// <summary>
        /// Runs on each non-first landing. With TutorialPartsPlayed at 4 or below it does nothing,
        /// not even refresh the timer. After an AUTO cannon it only refreshes the timer. Otherwise,
        /// with MultipliersForStar set to 5, landings inside the window give a star at 5, 10 and
        /// 15, and the third star switches on super mode.
        /// </summary>
        public void RestartMultiplier()
        {
            if ( PersistentData.TutorialPartsPlayed <= 4 ) return;

            // if automatic cannon disable multiplier
            if ( m_respawnCannon != null && m_respawnCannon.Type == Cannon.CannonType.AUTO )
            {
                m_multiplierTimer = MULTIPLIER_STAR_TIME;
                return;
            }

            if ( m_multiplierTimer > 0 && m_numStars < MAX_STARS )
            {
                Multiplier++;
                if ( Multiplier > 0 && Multiplier % MultipliersForStar == 0 )
                {
                    m_numStars++;
                    m_ingameHud.AddStar();
                    if ( m_numStars >= MAX_STARS )
                    {
                        Game.Instance.EndlessLevel.SetSuperPickups( true );
                        Visual.TriggerBeatPulse();
                        Game.Instance.PlaylistController.ChangePlaylist( "superfruit playlist", true );
                    }
                }
            }
            m_multiplierTimer = MULTIPLIER_STAR_TIME;
        }

        /// <summary>
        /// Spends a heart to continue: the combo is cleared and the player respawns at the last
        /// launching cannon.
        /// </summary>
        public void RemoveHeart()
        {
            m_ingameHud.RemoveHeart();
            ResetMultiplier();
            ResetToLastCannon();
            Respawns++;
        }

        /// <summary>
        /// Final death. The player is hidden and the height is truncated for the analytics value.
        /// </summary>
        public void Die()
        {
            DeactivateAim();

            gameObject.SetActive( false );
            Dead = true;

            GoogleAnalyticsV4.instance.LogEvent("GameEvent", "Player Died", NumBottles.ToString(), (long)(float)MaxHeight);
        }

        /// <summary>
        /// Awake deactivates the object, so Start runs only when Load first activates it. Die then
        /// leaves the player inactive and Dead until StartLevel or StartMainMenu.
        /// </summary>
        private void Start()
        {
            SphereCollider = GetComponent<SphereCollider>();
            Rigidbody = GetComponent<Rigidbody>();
            transform.position = Vector3.zero;
            Die();
        }

        /// <summary>
        /// Only in flight: pickups are collected, and touching a cannon's trigger seats the player
        /// in it.
        /// </summary>
        private void OnTriggerEnter( Collider _collider )
        {
            if ( InCannon ) return;
            if ( m_collisionTriggered ) return;

            Pickup pickup = _collider.transform.GetComponent<Pickup>();
            if ( pickup != null )
            {
                CollectPickup( pickup );
                return;
            }

            Cannon cannon = _collider.transform.GetComponent<Cannon>();
            if ( cannon == null ) return;
            SetNewCannon( cannon );
        }

        /// <summary>
        /// Any solid contact in flight is fatal. The Obstacle is looked up on the collider's
        /// parent.
        /// </summary>
        private void OnCollisionEnter( Collision _collision )
        {
            if ( InCannon ) return;
            if ( m_collisionTriggered ) return;

            Obstacle obstacle = _collision.collider.transform.parent.GetComponent<Obstacle>();
            if ( obstacle != null )
            {
                obstacle.TriggerHitAnimation( null );
            }

            m_collisionTriggered = true;

            TriggerDieAnimation();
        }

        /// <summary>
        /// Shared by the collision death and the fall death. Physics is stopped so the body hangs
        /// during the animation, and the single-life height is saved before the delayed
        /// HitAnimationDone.
        /// </summary>
        private void TriggerDieAnimation()
        {
            Dying = true;

            Camera.main.GetComponent<ProCamera2DShake>().Shake();

            Time.timeScale = SLOW_MOTION;
            // Scales the fixed step with time so physics runs the same number of steps per frame.
            // At 0.5, the step is 0.01.
            Time.fixedDeltaTime = Time.timeScale * 0.02f;
            Game.Instance.HideAllNotifications();

            SphereCollider.enabled = false;
            Rigidbody.detectCollisions = false;
            Rigidbody.useGravity = false;
            Rigidbody.Sleep();

            Visual.StartDie();

            MasterAudio.PlaySoundAndForget( "playerDies" );

            DOVirtual.DelayedCall( DIE_ANIMATION_TIME, HitAnimationDone, true );

            CheckForNewMaxHeight1X();

            // Only the music is restored here. The stars are cleared later by ResetMultiplier.
            if ( m_numStars >= MAX_STARS )
            {
                Game.Instance.PlaylistController.ChangePlaylist( "game playlist", true );
            }
        }

        /// <summary>
        /// Restores normal time and counts this death toward the next interstitial. The flag hands
        /// the follow-up work to Update.
        /// </summary>
        private void HitAnimationDone()
        {
            Time.timeScale = 1;
            Time.fixedDeltaTime = Time.timeScale * 0.02f;

            Rigidbody.detectCollisions = false;
            Rigidbody.useGravity = false;
            Rigidbody.Sleep();

            PersistentData.LastInterstitial++;

            DeactivateAim();
            Save();

            m_hitAnimDone = true;
            Dying = false;
        }

        /// <summary>
        /// Compares as float but stores a truncated int. For example, 37.8 against a saved 30
        /// stores and submits 37. The new base makes the next life measure from the current
        /// MaxHeight.
        /// </summary>
        private void CheckForNewMaxHeight1X()
        {
            if ( PersistentData.MaxHeight1X < (float)MaxHeight1X )
            {
                PersistentData.MaxHeight1X = (int)MaxHeight1X;
                LeaderboardManager.Instance.SubmitScoreToLeaderboard( "LEADERBOARD_ID_PLACEHOLDER", (int)PersistentData.MaxHeight1X );
            }

            MaxHeight1X = 0;
            m_startHeight1X = MaxHeight;
        }

        /// <summary>
        /// Throws if the player has never been launched. The level is reset around the respawn
        /// cannon, and the player is seated as the first cannon so no multiplier is counted.
        /// </summary>
        private void ResetToLastCannon()
        {
            if ( m_respawnCannon == null ) throw new ApplicationException( "no respawn cannon found! ooops, this should never happen!" );

            Game.Instance.EndlessLevel.ResetForContinue( m_respawnCannon );
            
            ActivateAim();
            ResetMultiplier();
            SetNewCannon( m_respawnCannon, _firstCannon: true );
            SphereCollider.enabled = true;
        }

        /// <summary>
        /// Every pickup adds its Value to NumBottles. Each super pickup adds 0.1 to the time scale
        /// until ResetMultiplier. An AIM pickup adds a charge, which ActivateAim consumes at once
        /// if aim is off.
        /// </summary>
        private void CollectPickup( Pickup _pickup )
        {
            if ( _pickup.Type == Pickup.PickupType.SUPERPICKUP )
            {
                PersistentData.SuperFruits++;
            }
            else if ( _pickup.Type == Pickup.PickupType.AIM )
            {
                PersistentData.AimHelper++;
                if (!AimOn)
                {
                    ActivateAim();
                }
            }

            NumBottles += _pickup.Value;

            if ( _pickup.Type == Pickup.PickupType.SUPERPICKUP ) Time.timeScale += 0.1f;

            _pickup.Collect();

            JuiceCounter.GetComponent<PunchScale>().Punchscale();
        }

        /// <summary>
        /// Parks the body, parents it to the cannon and clears the flight flags. The first cannon
        /// refreshes the combo window without counting a landing.
        /// </summary>
        private void SetNewCannon( Cannon _cannon, bool _firstCannon = false )
        {
            CurrentCannon = _cannon;

            Rigidbody.detectCollisions = false;
            Rigidbody.useGravity = false;
            Rigidbody.Sleep();

            transform.parent = CurrentCannon.transform;
            transform.localScale = Vector3.one;
            // A Vector2 assigned here sets z to 0.
            transform.localPosition = new Vector2(0f, 0.16f);
            transform.localEulerAngles = Vector3.zero;

            InCannon = true;
            Dead = false;
            m_collisionTriggered = false;

            if (!_firstCannon )
            {
                RestartMultiplier();
            }
            else
            {
                m_multiplierTimer = MULTIPLIER_STAR_TIME;
            }
            _cannon.SetHoldsPlayer();

            if (AimOn)
            {
                TrajectoryVisual.SetNewCannon(_cannon);
            }

            Visual.StartLoad();
        }

        private void Update()
        {
            // If an interstitial shows, its callback shows the heart notification. Otherwise the
            // notification is shown directly.
            if ( this.m_hitAnimDone && Game.Instance.IsPlaying() )
            {
                this.m_hitAnimDone = false;

                if ( !this.ShowInterstitial(InterstitialShowHeartNotification) )
                {
                    this.ShowHeartNotification();
                }
            }

            if ( !InCannon ) return;
            if ( CurrentCannon.Type == Cannon.CannonType.AUTO ) return;
            
            // The window drains only while seated. For example, a player who waits 2.5 seconds in
            // a TURN cannon loses the combo.
            if ( m_multiplierTimer > 0 )
            {
                m_multiplierTimer -= Time.deltaTime;
                if ( m_multiplierTimer <= 0 ) ResetMultiplier();
            }
        }

        private void LateUpdate()
        {
            if ( !Game.Instance.IsPlaying() ) return;

            // The fall pose is shown when dropping faster than 2 per second, unless moving right
            // faster than 2 per second.
            if ( !InCannon )
            {
                if ( this.Rigidbody.velocity.y < -2f && this.Rigidbody.velocity.x < 2f)
                {
                    this.Visual.StartFall();
                }
            }

            float height = transform.position.y - EndlessLevel.START_POS;
            if ( MaxHeight < height ) MaxHeight = height;
            if ( MaxHeight1X < height - m_startHeight1X ) MaxHeight1X = height - m_startHeight1X;

            // Retries a shot queued in OnShoot once the cannon stops fast-rotating.
            if ( m_shootingTriggered && !CurrentCannon.IsFastRotating )
            {
                m_shootingTriggered = false;
                OnShoot();
            }

            // A saved record of 0 never triggers this, so a first-ever run shows no record
            // notification.
            if ( !m_brokeRecord && (float)PersistentData.MaxHeight > 0 && MaxHeight > (float)PersistentData.MaxHeight )
            {
                UIManager.ShowNotification( "UI/Notification_Record", 3, true );
                m_brokeRecord = true;
            }

            if ( InCannon ) return;
            CheckForFallingDeath();
        }

        /// <summary>
        /// For example, with the last cannon at y 10 and MaxFallHeight 8, death triggers below y 2
        /// while falling faster than 1 per second and the body is awake.
        /// </summary>
        private void CheckForFallingDeath()
        {
            if ( m_collisionTriggered ) return;

            if ( this.Rigidbody.velocity.y > -1f ) return;

            float minHeight = m_lastCannonPos - BalancingValues.MaxFallHeight;
            if ( transform.position.y < minHeight && !this.Rigidbody.IsSleeping() )
            {
                TriggerDieAnimation();
            }
        }

        private void ShowHeartNotification()
        {
            this.DieOrLiveNotification = true;
            UIManager.ShowNotification( "UI/Notification_DieOrLive", -1, false );
        }

        /// <summary>
        /// For example, with RatingPopup 0 and UnlockedPickupsForRating[0] at 4, it shows once
        /// PickupsUnlocked reaches 4. RatingPopup is not advanced here.
        /// </summary>
        private bool CheckForRatingNotification()
        {
            if ( PersistentData.RatingPopup >= MaxRatingPopups ) return false;
            if ( PickupsUnlocked < (int) UnlockedPickupsForRating[PersistentData.RatingPopup] ) return false;

            if ( !UIManager.gamePaused ) UIManager.TogglePause();

            UIManager.ShowNotification( "UI/Notification_Rating", -1, false, ScriptLocalization.Get( RATE_OUR_GAME ) );

            GoogleAnalyticsV4.instance.LogScreen("RatingPopup");

            return true;
        }

        /// <summary>
        /// Turning aim on consumes one AimHelper charge. Without a charge, aim stays off. While aim
        /// is active, aim pickups are removed from the level.
        /// </summary>
        private void ActivateAim()
        {
            if ( AimOn == true ) return;

            AimOn = PersistentData.AimHelper > 0;
            if (!AimOn)
            {
                return;
            }

            PersistentData.AimHelper--;
            TrajectoryVisual.Init( this );

            Game.Instance.EndlessLevel.RemoveAimPickups();
        }

        private void DeactivateAim()
        {
            if ( AimOn )
                TrajectoryVisual.Quit();
            AimOn = false;
        }

        /// <summary>
        /// Reads the data through Game.Instance.Player. With ads removed, it resets the counter and
        /// never shows an ad. It returns true only when the ad was handed to AdMediation.
        /// </summary>
        private bool ShowInterstitial( Action<bool> _callback )
        {
            Player player = Game.Instance.Player;

            if ( player.PersistentData.AdsRemoved )
            {
                player.PersistentData.LastInterstitial = 0;
                return false;
            }

            if ( player.PersistentData.LastInterstitial < player.MaxLostHeartsToInterstitial ) return false;
            if ( !AdMediation.Instance.IsInterstitialReady() ) return false;

            AdMediation.Instance.ShowInterstitial( _callback );
            return true;
        }
        
        /// <summary>
        /// The success flag is ignored, so the notification follows the ad either way.
        /// </summary>
        private void InterstitialShowHeartNotification( bool _success )
        {
            this.ShowHeartNotification();
        }

        private void InterstitialShowResult( bool _success )
        {
            this.Die();
        }
    }
}
