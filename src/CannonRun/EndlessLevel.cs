/*
 * Builds the endless climb from level parts stacked upward, each placed at m_currentPos and
 * followed by a LEVEL_PART_OFFSET gap. Awake groups prefab indices by difficulty. StartLevel
 * places the unplayed tutorial parts and fills up to ACTIVE_LEVEL_PARTS, then puts the player in
 * the lowest part's first cannon. Each Update finds the part holding the player, sets the camera
 * focus and tutorial progress, and, once the player reaches the fourth active part, hides the
 * oldest part and appends a new one on top. Parts made from LevelPartPrefabs are pooled by prefab
 * index and reused, and their pickups are rerolled every time they are placed.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using DoozyUI;
using GarneRa.utility;
using UnityEngine;

namespace CannonRun
{
    public class EndlessLevel : MonoBehaviour
    {
        public const int TUTORIAL_PART_START = 1;
        public const int TUTORIAL_PART_TURN = 4;
        public const int TUTORIAL_PART_EXPLODE = 5;
        public const int ACTIVE_LEVEL_PARTS = 4;
        public const int DIFFICULTY_LEVELS = 4;
        public const float LEVEL_PART_OFFSET = 3.5f;
        public const float START_POS = 40.0f;
        public LevelPart TestLevelPrefab;
        public LevelPart[] LevelPartPrefabs;
        public LevelPart[] TutorialLevelPrefabs;
        public int[] HeightLevels;
        public int[] JuiceLevels;
        public float AimProbablity;
        public int Difficulty { get; set; }
        public LevelPart CurrentLevelPart { get; private set; }
        public LevelPart LastLevelPart { get; private set; }
        public BannerVisuals[] StartBanners;
        public HeightSign HeightSignPrefab;
        public RecordBanner RecordBannerPrefab;

        /// <summary>
        /// Keys into m_levelParts for the placed parts, lowest first; entry 0 is dropped when a
        /// part is appended.
        /// </summary>
        private List<int> m_activeLevelParts;
        /// <summary>
        /// For each difficulty 0 to DIFFICULTY_LEVELS, the LevelPartPrefabs indices whose
        /// Difficulty matches.
        /// </summary>
        private List<int>[] m_levelPartsDifficultyList;
        /// <summary>
        /// Every part built this run, keyed by prefab index, by tutorial key (from 1000) or by test
        /// key (from 0); deactivated parts stay here for reuse.
        /// </summary>
        private Dictionary<int, LevelPart> m_levelParts;
        
        /// <summary>
        /// Local y for the next part; it starts at START_POS and grows by each part's SizeY plus
        /// LEVEL_PART_OFFSET.
        /// </summary>
        private Vector3 m_currentPos;
        private HeightSign m_heightSign;
        private RecordBanner m_recordBanner;
        private int m_testIndexCount = 0;
        private int m_tutorialIndexCount = 0;
        /// <summary>
        /// Stored so parts placed later also get super pickups in UpdatePickups.
        /// </summary>
        private bool m_superPickups = false;

        public void Awake()
        {
            // DIFFICULTY_LEVELS+1 lists cover difficulties 0 to 4; a prefab with any other
            // difficulty is never drawn.
            m_levelPartsDifficultyList = new List<int>[DIFFICULTY_LEVELS+1];
            for (int i = 0; i < m_levelPartsDifficultyList.Length; i++)
            {
                m_levelPartsDifficultyList[i] = new List<int>();
                for (int j = 0; j < LevelPartPrefabs.Length; j++)
                {
                    if(LevelPartPrefabs[j].Difficulty == i)
                    {
                        m_levelPartsDifficultyList[i].Add(j);
                    }
                }
            }

            // GetRandomLevelPartIndex reads one height threshold and one juice threshold per step,
            // so both arrays must have exactly DIFFICULTY_LEVELS entries.
            if (HeightLevels.Length != DIFFICULTY_LEVELS)
                throw new System.ApplicationException("please enter 5 height levels in inspector!");

            if (JuiceLevels.Length != DIFFICULTY_LEVELS)
                throw new System.ApplicationException("please enter 5 juice levels in inspector!");

            m_activeLevelParts = new List<int>();
            m_levelParts = new Dictionary<int, LevelPart>();
        }

        /// <summary>
        /// Needs Awake first and an empty pool, since Dictionary.Add throws on a key that is
        /// already present, such as tutorial key 1000.
        /// </summary>
        public void StartLevel()
        {
            m_currentPos = Vector3.zero;
            m_currentPos.y = START_POS;
            SelectActiveLevelParts();
            Singleton<Game>.Instance.Player.StartLevel(m_levelParts[m_activeLevelParts[0]].FirstCannon);

            m_heightSign = Instantiate(HeightSignPrefab);
            m_heightSign.transform.SetParent(transform,false);
            m_heightSign.Init();

            m_recordBanner = Instantiate(RecordBannerPrefab);
            m_recordBanner.transform.SetParent(transform, false);
            m_recordBanner.Init();

            foreach (var banner in StartBanners)
            {
                banner.Init();
            }
        }

        /// <summary>
        /// Emptying both collections lets the next StartLevel instantiate fresh parts instead of
        /// looking up destroyed ones.
        /// </summary>
        public void DestroyAllLevelParts()
        {
            Utils.DestroyChildren(transform);
            m_activeLevelParts.Clear();
            m_levelParts.Clear();
        }

        /// <summary>
        /// Only active parts are changed here; pooled inactive parts pick up the stored flag when
        /// UpdatePickups runs on placement. Passing true includes inactive pickups.
        /// </summary>
        public void SetSuperPickups(bool _activate)
        {
            m_superPickups = _activate;
            for (int i = 0; i < m_activeLevelParts.Count; i++)
            {
                var levelPart = m_levelParts[m_activeLevelParts[i]];
                var pickups = levelPart.gameObject.GetComponentsInChildren<Pickup>(true);
                foreach (var pickup in pickups)
                {
                    if(_activate)
                        pickup.ActivateSuperPickup();
                    else
                        pickup.DeactivateSuperPickup();
                }
            }
        }

        public void SetPickupBeatPulse(bool _activate)
        {
            for (int i = 0; i < m_activeLevelParts.Count; i++)
            {
                var levelPart = m_levelParts[m_activeLevelParts[i]];
                var pickups = levelPart.gameObject.GetComponentsInChildren<Pickup>(true);
                foreach (var pickup in pickups)
                {
                    if (_activate)
                        pickup.Visual.TriggerBeatPulse();
                    else
                        pickup.Visual.ResetBeatPulse();
                }
            }
        }

        public void RemoveAimPickups()
        {
            for (int i = 0; i < m_activeLevelParts.Count; i++)
            {
                var levelPart = m_levelParts[m_activeLevelParts[i]];
                RemoveAimPickups(levelPart);
            }
        }

        /// <summary>
        /// Here the transform y is the part's top, extending SizeY downward, with both ends
        /// inclusive.
        /// </summary>
        public bool IsObjectOnLevelPart(Transform _levelPart,Vector3 _objectPosition)
        {
            float bottomPos = _levelPart.position.y - _levelPart.gameObject.GetComponent<LevelPart>().SizeY;
            float topPos = _levelPart.position.y;
            return (_objectPosition.y >= bottomPos && _objectPosition.y <= topPos);
        }

        /// <summary>
        /// Cannons, groups and obstacles are reset, but pickups keep their current state.
        /// </summary>
        public void ResetForContinue(Cannon _cannon)
        {
            var currPart = Utils.FindObject<LevelPart>(_cannon.transform);
            if (currPart == null) return;
            var levelPart = currPart.GetComponent<LevelPart>();
            if (levelPart == null) return;

            levelPart.ResetForContinue();
        }

        private void SelectActiveLevelParts()
        {
            // A set TestLevelPrefab disables tutorials in any build. Only unplayed tutorials are
            // placed, from TutorialPartsPlayed onward; tutorial keys start at 1000, apart from the
            // prefab-index keys.
            if (TestLevelPrefab == null)
            {
                var player = Singleton<Game>.Instance.Player;
                int tutorialStart = player.PersistentData.TutorialPartsPlayed;
                m_tutorialIndexCount = 1000;
                for (int i = tutorialStart; i < TutorialLevelPrefabs.Length; i++)
                {
                    AddTutorialLevelPart(i);
                }
            }
            // If the tutorials already fill ACTIVE_LEVEL_PARTS or more, no random part is added.
            while (m_activeLevelParts.Count < ACTIVE_LEVEL_PARTS)
            {
                AddActiveLevelPart();
            }
        }

        private void AddActiveLevelPart()
        {
            // In a debug build with a test prefab, every slot gets a new copy of it.
            if(TestLevelPrefab && Debug.isDebugBuild)
            {
                AddTestLevelPart();
                return;
            }

            bool found = false;

            // Redraws until the prefab index is not already active, so the drawn difficulty needs
            // a prefab that isn't in use.
            while (found == false)
            {
                int randomIndex = GetRandomLevelPartIndex();
                if (m_activeLevelParts.Contains(randomIndex)) continue;

                LevelPart levelPart;
                if (m_levelParts.ContainsKey(randomIndex) == false)
                {
                    // The first use of this prefab instantiates it; later uses take the pooled
                    // copy.
                    levelPart = Instantiate(LevelPartPrefabs[randomIndex]);
                    levelPart.name = "LevelPart" + m_levelParts.Count;
                    levelPart.Init();
                    levelPart.transform.SetParent(transform, false);
                    m_levelParts.Add(randomIndex, levelPart);
                }
                else
                {
                    levelPart = m_levelParts[randomIndex];
                }

                m_activeLevelParts.Add(randomIndex);
                levelPart.gameObject.SetActive(true);
                // Reset moves the part to the world origin, so the position must be set after it.
                levelPart.Reset();
                levelPart.transform.localPosition = m_currentPos;
                UpdatePickups(levelPart);
                // Example: a part with SizeY 12 placed at 40 moves the next slot to 55.5.
                m_currentPos.y += levelPart.SizeY + LEVEL_PART_OFFSET;
                found = true;
            }
        }

        private void AddTutorialLevelPart(int _index)
        {

            LevelPart levelPart;
            // Tutorial parts are not pooled: each call makes a new copy under a new key.
            levelPart = Instantiate(TutorialLevelPrefabs[_index]);
            levelPart.name = "Tutorial" + m_levelParts.Count;
            levelPart.Init();
            levelPart.Reset();
            levelPart.transform.SetParent(transform, false);
            levelPart.gameObject.SetActive(true);
            levelPart.transform.localPosition = m_currentPos;
            UpdatePickups(levelPart);
            m_currentPos.y += levelPart.SizeY + LEVEL_PART_OFFSET;
            m_levelParts.Add(m_tutorialIndexCount, levelPart);
            m_activeLevelParts.Add(m_tutorialIndexCount);
            m_tutorialIndexCount++;
        }

        private void AddTestLevelPart()
        {
            LevelPart levelPart;
            levelPart = Instantiate(TestLevelPrefab);
            levelPart.name = "LevelPart" + m_levelParts.Count;
            levelPart.Init();
            levelPart.Reset();
            levelPart.transform.SetParent(transform, false);
            levelPart.gameObject.SetActive(true);
            levelPart.transform.localPosition = m_currentPos;
            UpdatePickups(levelPart);
            m_currentPos.y += levelPart.SizeY + LEVEL_PART_OFFSET;
            m_levelParts.Add(m_testIndexCount, levelPart);
            m_activeLevelParts.Add(m_testIndexCount);
            m_testIndexCount++;
        }

        /// <summary>
        /// Difficulty ceiling is one past the highest threshold reached by either height or juice
        /// level; the draw then picks any difficulty from 0 up to it.
        /// </summary>
        private int GetRandomLevelPartIndex()
        {
            // Example: HeightLevels {100,200,300,400}, next slot at y 250, juice below every
            // threshold: steps 0 and 1 pass, so maxDifficulty is 2 and difficulty 0, 1 or 2 is
            // drawn.
            int maxDifficulty = 0;
            int juiceLevel = (int)Singleton<Game>.Instance.Player.PersistentData.JuiceLevel;
            for (int i = 0; i < DIFFICULTY_LEVELS; i++)
            {
                if (m_currentPos.y >= HeightLevels[i] || juiceLevel >= JuiceLevels[i])
                {
                    maxDifficulty = i + 1;
                }
            }
            // With only difficulty 0 allowed, fewer than ACTIVE_LEVEL_PARTS such prefabs would run
            // out of distinct parts, so difficulty 1 is also allowed.
            if (maxDifficulty == 0 && m_levelPartsDifficultyList[0].Count < ACTIVE_LEVEL_PARTS)
                maxDifficulty++;

            var randDifficulty = UnityEngine.Random.Range(0, maxDifficulty+1);
            if (randDifficulty >= m_levelPartsDifficultyList.Length)
                randDifficulty = m_levelPartsDifficultyList.Length - 1;

            var randIndex = UnityEngine.Random.Range(0, m_levelPartsDifficultyList[randDifficulty].Count);

            return m_levelPartsDifficultyList[randDifficulty][randIndex];
        }

        private void RemoveOldLevelPart()
        {
            // The part is deactivated, not destroyed, so it stays pooled for a later draw.
            var levelPart = m_levelParts[m_activeLevelParts[0]];
            levelPart.gameObject.SetActive(false);
            m_activeLevelParts.RemoveAt(0);
        }

        private void Update()
        {
            if (!Singleton<Game>.Instance.IsPlaying()) return;

            var player = Singleton<Game>.Instance.Player;
            int currentPartIndex = 0;
            // Here the transform y is the bottom, with SizeY extending upward, and the first match
            // wins. If no part matches, CurrentLevelPart keeps its old value and the index stays
            // 0.
            for (int i = 0; i < m_activeLevelParts.Count; i++)
            {
                var levelPart = m_levelParts[m_activeLevelParts[i]];
                if (levelPart == null) break;

                if (levelPart.transform.position.y > player.transform.position.y) continue;
                if (levelPart.transform.position.y + levelPart.SizeY < player.transform.position.y) continue;

                CurrentLevelPart = levelPart;
                currentPartIndex = i;
                break;
            }

            UpdateCameraFocus();

            // The steps below run once per change of part, compared by GameObject name.
            if (LastLevelPart != null && LastLevelPart.name == CurrentLevelPart.name) return;

            CheckForTutorialNotification();
            LastLevelPart = CurrentLevelPart;
            
            // At index 3 or higher, the oldest part is dropped and one is appended above, which
            // keeps parts ahead of the player.
            if (currentPartIndex <= 2) return;
            RemoveOldLevelPart();
            AddActiveLevelPart();
        }

        /// <summary>
        /// Saves progress while the player sits in a tutorial part's cannon. TutorialPartsPlayed
        /// becomes TutorialIndex+1 only if that is higher; for example, played 1 and index 2 saves
        /// 3. The notification shows whenever the count equals START, TURN or EXPLODE, even if
        /// nothing was saved this time.
        /// </summary>
        private void CheckForTutorialNotification()
        {
            if (CurrentLevelPart == null || !CurrentLevelPart.IsTutorial) return;
            var player = Singleton<Game>.Instance.Player;
            if (player.Dead || player.InCannon == false) return;

            for (int i = 0; i < TutorialLevelPrefabs.Length; i++)
            {
                var tutorialPart = CurrentLevelPart;
                int tutorialPlayed = player.PersistentData.TutorialPartsPlayed;
                if (tutorialPart.TutorialIndex == i && tutorialPlayed < i+1)
                {
                    player.PersistentData.TutorialPartsPlayed = i + 1;
                    player.Save();
                    break;
                }
            }

            if (player.PersistentData.TutorialPartsPlayed == TUTORIAL_PART_TURN || player.PersistentData.TutorialPartsPlayed == TUTORIAL_PART_EXPLODE || player.PersistentData.TutorialPartsPlayed == TUTORIAL_PART_START)
                UIManager.ShowNotification("UI/Notification_Tutorial", -1, false);
        }

        private void UpdateCameraFocus()
        {
            if (CurrentLevelPart == null) return;
            var player = Singleton<Game>.Instance.Player;

            if (CurrentLevelPart.MidForwardFocus)
                player.SetMidCameraFocus();
            else
                player.SetStandardCameraFocus();
        }

        private void UpdatePickups(LevelPart _levelPart)
        {
            // Every pickup, inactive ones included, is reactivated and given a new type, so a
            // reused part does not keep earlier pickups.
            var pickups = _levelPart.gameObject.GetComponentsInChildren<Pickup>(true);
            for (int i = 0; i < pickups.Length; i++)
            {
                var pickup = pickups[i];
                pickups[i].gameObject.SetActive(true);
                pickup.Type = GetRandomPickup();
                pickup.Init();
                if (m_superPickups)
                    pickup.ActivateSuperPickup();
            }
        }

        private void RemoveAimPickups(LevelPart _levelPart)
        {
            var pickups = _levelPart.gameObject.GetComponentsInChildren<Pickup>(true);
            foreach (var pickup in pickups)
            {
                if(pickup.Type == Pickup.PickupType.AIM)
                {
                    pickup.Type = GetRandomPickup();
                    pickup.Init();
                }
            }
        }

        /// <summary>
        /// AIM can come up only while aim is off and AimHelper is at most zero. Otherwise one roll
        /// is compared with each unlocked entry in DataList order, and the first whose Probablity
        /// is at least the roll wins; for example, 0.5 and 0.8 with a roll of 0.6 pick the second.
        /// If none wins, an unlocked entry is chosen uniformly.
        /// </summary>
        private Pickup.PickupType GetRandomPickup()
        {
            var player = Singleton<Game>.Instance.Player;
            if (!player.AimOn && player.PersistentData.AimHelper <= 0)
            {
                if (Random.Range(0.0f, 1.0f) <= AimProbablity)
                    return Pickup.PickupType.AIM;
            }

            var dataList = Pickup.DataList;
            var rand = Random.Range(0.0f, 1.0f);

            for (int i = 0; i < player.PickupsUnlocked; i++)
            {
                var pickupData = dataList[i];
                if (rand <= pickupData.Probablity)
                    return pickupData.Type;
            }

            return dataList[Random.Range(0, Singleton<Game>.Instance.Player.PickupsUnlocked)].Type;
        }
    }
}
