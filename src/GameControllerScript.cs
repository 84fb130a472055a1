/*
 * Holds the game's persistent state and drives level loading. Episode and level progress lives in
 * the episodes array, is written as a text code under the PlayerPrefs key "ProgressCode", and is
 * rebuilt by RecountProgress whenever stars change. LoadLevel records the current episode and
 * level and starts _LoadLevel, which fades the camera to black, swaps scene and level prefab,
 * initializes any panorama and fades back in; an episode number of -1 means the main menu.
 * Finished levels come back through StartNextLevel, which saves progress before choosing the next
 * level or the menu.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Lean.Localization;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Analytics;
using UnityEngine.VR;
using UnityEngine.Advertisements;

public class GameControllerScript : MonoBehaviour
{
    /// <summary>
    /// Singleton set in Awake; other scripts reach the controller through it.
    /// </summary>
    public static GameControllerScript instance;

    public GameObject brokenCandy;
    public Sprite fullStar;
    public Sprite emptyStar;

    public CameraHolderScript mainCamera;

    public float fadeTime = 0.3f;

    public GameObject bubblePopSoundPrefab;
    public GameObject teleportToLevelSoundPrefab;
    public GameObject bubbledSoundPrefab;

    public GameObject[] coinsSound;
    public GameObject[] coinsSmallSound;
    public GameObject candyCracked;

    public GameObject wheeSound;

    public GameObject loseSound;

    public bool noAds = false;
    public int looses = 0;
    public int loosesForAds = 5;

    /// <summary>
    /// Counts finished levels; LevelController.EndLevel shows an ad whenever this count is a
    /// multiple of endLevelsForAds.
    /// </summary>
    public int endLevels = 0;
    public int endLevelsForAds = 5;

    /// <summary>
    /// One episode: its levels, scene and skybox, plus the fields opened, stars, levelsDone and
    /// maxStars, which RecountProgress overwrites. prewEpisodeStarsToOpen is the star total the
    /// previous episode needs before this one opens.
    /// </summary>
    [Serializable]
    public struct EpisodeAndProgress
    {
        public LevelAndProgress[] levels;
        public string name;
        public GameObject scenePrefab;
        public Material skybox;
        public string sceneName;
        public bool opened;
        public int stars;
        public int levelsDone;
        public int maxStars;
        public int prewEpisodeStarsToOpen;
    }

    /// <summary>
    /// Only stars and bestTime (whole seconds) are saved; opened is derived by RecountProgress, and
    /// a null levelPrefab keeps the level locked.
    /// </summary>
    [Serializable]
    public struct LevelAndProgress
    {
        public int stars;
        public int bestTime;

        public bool opened;

        public GameObject levelPrefab;
        public string panoPath;
    }

    public bool isDemo = false;

    public EpisodeAndProgress[] episodes;

    public string mainLevelSceneName;

    /// <summary>
    /// Builds the save code: each level becomes "stars:bestTime", levels are joined by ';' and
    /// episodes by '*'. Two episodes with stars 3,0 and 1,0 and times 12,0 and 40,0 give
    /// "3:12;0:0*1:40;0:0".
    /// </summary>
    private string CodeProgressToString()
    {
        string progress = string.Empty;
        for (int epis = 0; epis < episodes.Length; epis++)
        {
            if (epis != 0) progress += "*";
            for (int lev = 0; lev < episodes[epis].levels.Length; lev++)
            {
                if (lev != 0) progress += ";";
                progress += string.Empty + episodes[epis].levels[lev].stars + ":" + episodes[epis].levels[lev].bestTime;
            }
        }
        return progress;
    }

    /// <summary>
    /// Rederives every flag and total from stars alone, so it must run after any change to stars.
    /// Episodes are walked in order because episode n's opened flag reads episode n-1's star total,
    /// which this same loop has just recomputed.
    /// </summary>
    public void RecountProgress()
    {
        for (int epis = 0; epis < episodes.Length; epis++)
        {
            if (epis == 0)
            {
                episodes[epis].opened = true;
            }
            else
            {
                // E.g. if the previous episode has 20 stars and prewEpisodeStarsToOpen is 25, this
                // episode stays locked.
                if (episodes[epis - 1].stars >= episodes[epis].prewEpisodeStarsToOpen)
                {
                    episodes[epis].opened = true;
                }
                else
                {
                    episodes[epis].opened = false;
                }
            }
            episodes[epis].stars = 0;
            episodes[epis].levelsDone = 0;
            for (int lev = 0; lev < episodes[epis].levels.Length; lev++)
            {
                if (lev == 0)
                {
                    episodes[epis].levels[lev].opened = true;
                }
                else
                {
                    // A level without a prefab stays locked even when the previous level has
                    // stars.
                    if (episodes[epis].levels[lev].levelPrefab == null)
                    {
                        episodes[epis].levels[lev].opened = false;
                    }
                    else if (episodes[epis].levels[lev - 1].stars > 0)
                    {
                        episodes[epis].levels[lev].opened = true;
                    }
                    else
                    {
                        episodes[epis].levels[lev].opened = false;
                    }
                }
                episodes[epis].stars += episodes[epis].levels[lev].stars;
                // Stars of a locked level still add to the episode total but do not count toward
                // levelsDone.
                if (episodes[epis].levels[lev].opened && episodes[epis].levels[lev].stars > 0)
                {
                    episodes[epis].levelsDone++;
                }
            }
            // Three stars per level, so five levels give 15.
            episodes[epis].maxStars = episodes[epis].levels.Length * 3;
        }
    }

    /// <summary>
    /// Reverse of CodeProgressToString: writes saved stars and times into episodes, then recounts.
    /// Extra episodes or levels in the code are ignored, missing ones keep their current values,
    /// and a level entry that does not split into exactly two parts is skipped; int.Parse throws on
    /// non-numeric values.
    /// </summary>
    public void DecodeProgressFromString(string code)
    {
        // No save yet: derive the opened flags from the default stars and store the initial code
        // at once.
        if (code == string.Empty)
        {
            RecountProgress();
            PlayerPrefs.SetString("ProgressCode", CodeProgressToString());
            PlayerPrefs.Save();
            return;
        }
        char[] episodeSeparator = { '*' };
        char[] levelSeparator = { ';' };
        char[] valueSeparator = { ':' };

        string[] episodeCodes = code.Split(episodeSeparator);
        for (int epis = 0; epis < episodes.Length && epis < episodeCodes.Length; epis++)
        {
            string[] levelCodes = episodeCodes[epis].Split(levelSeparator);
            for (int lev = 0; lev < episodes[epis].levels.Length; lev++)
            {
                if (lev < levelCodes.Length)
                {
                    string[] levelValues = levelCodes[lev].Split(valueSeparator);
                    if (levelValues.Length == 2)
                    {
                        episodes[epis].levels[lev].stars = int.Parse(levelValues[0]);
                        episodes[epis].levels[lev].bestTime = int.Parse(levelValues[1]);
                    }
                }
            }
        }
        RecountProgress();
    }

    /// <summary>
    /// The object is kept across scene loads, which matters because _LoadLevel loads every scene in
    /// Single mode.
    /// </summary>
    void Awake()
    {
        instance = this;
        GameObject.DontDestroyOnLoad(gameObject);
        DecodeProgressFromString(PlayerPrefs.GetString("ProgressCode", string.Empty));
        noAds = false;
        looses = 0;
    }

    /// <summary>
    /// Plays the "video" placement only if it is ready; otherwise nothing happens and no result
    /// callback fires.
    /// </summary>
    public void ShowVideoAds()
    {
        if (Advertisement.IsReady("video"))
        {
            ShowOptions options = new ShowOptions { resultCallback = HandleVideoAdsResult };
            Advertisement.Show("video", options);
        }
    }

    /// <summary>
    /// Only reports the outcome to analytics; no game state changes.
    /// </summary>
    void HandleVideoAdsResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Analytics.CustomEvent("ShowVideo", new Dictionary<string, object>
                {
                    { "result", "finished" }
                });
                break;
            case ShowResult.Skipped:
                Analytics.CustomEvent("ShowVideo", new Dictionary<string, object>
                {
                    { "result", "skipped" }
                });
                break;
            case ShowResult.Failed:
                Analytics.CustomEvent("ShowVideo", new Dictionary<string, object>
                {
                    { "result", "failed" }
                });
                break;
        }
    }

    public void ShowVideoSkipLevel()
    {
        if (Advertisement.IsReady("rewardedVideo"))
        {
            ShowOptions options = new ShowOptions { resultCallback = HandleSkipLevelVideoResult };
            Advertisement.Show("rewardedVideo", options);
        }
    }

    void HandleSkipLevelVideoResult(ShowResult result)
    {
        switch (result)
        {
            // Watching to the end grants three stars and finishes the level through the normal
            // EndLevel path, which later saves progress and advances. Skipping or failing changes
            // nothing.
            case ShowResult.Finished:
                Analytics.CustomEvent("SkipVideo", new Dictionary<string, object>
                {
                    { "result", "finished" }
                });
                LevelController.instance.starsCollected = 3;
                LevelController.instance.EndLevel();
                break;
            case ShowResult.Skipped:
                Analytics.CustomEvent("SkipVideo", new Dictionary<string, object>
                {
                    { "result", "skipped" }
                });
                break;
            case ShowResult.Failed:
                Analytics.CustomEvent("SkipVideo", new Dictionary<string, object>
                {
                    { "result", "failed" }
                });
                break;
        }
    }

    // Use this for initialization
    void Start()
    {
        // Falls back to searching the scene when no camera holder was assigned.
        if (mainCamera == null) mainCamera = FindObjectOfType<CameraHolderScript>();
        LeanLocalization.CurrentLanguage = Application.systemLanguage.ToString();
        // The game opens on the main menu.
        LoadLevel(-1, 0);
        // Platform label for analytics: Android with VR enabled gives "Gear", Android without VR
        // gives "Daydream", any other platform gives "Vive". The label is only sent when VR is
        // enabled; otherwise "none" is sent.
        string vrInfo = "Vive";
        if (Application.platform == RuntimePlatform.Android)
        {
            if (VRSettings.enabled)
            {
                vrInfo = "Gear";
            } else
            {
                vrInfo = "Daydream";
            }
        }
        Analytics.CustomEvent("StartApp", new Dictionary<string, object>
        {
            { "platform", Application.platform.ToString() },
            { "OS", SystemInfo.operatingSystem },
            { "Memory", string.Empty + SystemInfo.systemMemorySize },
            { "GraphicsMemory", string.Empty + SystemInfo.graphicsMemorySize },
            { "VR", VRSettings.enabled ? vrInfo : "none" }
        });
    }

    

    // Update is called once per frame
    void Update()
    {
        // R reloads the current level, or the menu when the current episode is -1.
        if (Input.GetKeyDown(KeyCode.R))
        {
            LoadLevel(currentEpisodeNum, currentLevelNum);
        }
        // Shift+0 and Shift+9 set every level to three or zero stars, save, and reload the active
        // scene.
        if (Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.Alpha0))
        {
            for (int epis = 0; epis < episodes.Length; epis++)
            {
                for (int lev = 0; lev < episodes[epis].levels.Length; lev++)
                {
                    episodes[epis].levels[lev].stars = 3;
                }
            }
            RecountProgress();
            PlayerPrefs.SetString("ProgressCode", CodeProgressToString());
            PlayerPrefs.Save();
            Application.LoadLevel(Application.loadedLevel);
        }
        if (Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.Alpha9))
        {
            for (int epis = 0; epis < episodes.Length; epis++)
            {
                for (int lev = 0; lev < episodes[epis].levels.Length; lev++)
                {
                    episodes[epis].levels[lev].stars = 0;
                }
            }
            RecountProgress();
            PlayerPrefs.SetString("ProgressCode", CodeProgressToString());
            PlayerPrefs.Save();
            Application.LoadLevel(Application.loadedLevel);
        }
        // Escape or joystick button 1 returns from a level to the menu. In the menu it quits,
        // except on Android with VR, where it only stamps the press time.
        if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.JoystickButton1))
        {
            if (loadedLevel != null)
            {
                LoadLevel(-1, 0);
            }
            else
            {
                if (Application.platform != RuntimePlatform.Android || !VRSettings.enabled)
                {
                    Application.Quit();
                } else if (Application.platform == RuntimePlatform.Android && VRSettings.enabled)
                {
                    lastEscapeDownTime = Time.time;
                }  
            }
        }
        // On Android VR, a release within 0.25 s of that press opens the OVRPlugin quit
        // confirmation; a longer hold does nothing here.
        if (Input.GetKeyUp(KeyCode.Escape) || Input.GetKeyUp(KeyCode.JoystickButton1))
        {
            if (Application.platform == RuntimePlatform.Android && VRSettings.enabled)
            {
                if (Time.time - lastEscapeDownTime <= 0.25f)
                {
                    OVRPlugin.ShowUI(OVRPlugin.PlatformUI.ConfirmQuit);
                }
            }
        }
    }

    private float lastEscapeDownTime = 0f;

    /// <summary>
    /// Merges the finished run into the record for currentEpisodeNum and currentLevelNum. Equal
    /// stars keep the faster time, more stars replace both stars and time, and fewer stars leave
    /// the record alone. With a record of 2 stars in 40 s, a 3-star run in 55 s stores 3:55, and a
    /// 2-star run in 30 s stores 2:30. Times are truncated to whole seconds, and progress is
    /// recounted and saved even without a LevelController.
    /// </summary>
    void UpdateCurrentLevelProgress()
    {
        if (LevelController.instance != null)
        {
            if (LevelController.instance.starsCollected == episodes[currentEpisodeNum].levels[currentLevelNum].stars)
            {
                episodes[currentEpisodeNum].levels[currentLevelNum].stars = LevelController.instance.starsCollected;
                if (Time.time - LevelController.instance.startTime < episodes[currentEpisodeNum].levels[currentLevelNum].bestTime)
                {
                    episodes[currentEpisodeNum].levels[currentLevelNum].bestTime = (int)(Time.time - LevelController.instance.startTime);
                }
            }
            else if (LevelController.instance.starsCollected > episodes[currentEpisodeNum].levels[currentLevelNum].stars)
            {
                episodes[currentEpisodeNum].levels[currentLevelNum].stars = LevelController.instance.starsCollected;
                episodes[currentEpisodeNum].levels[currentLevelNum].bestTime = (int)(Time.time - LevelController.instance.startTime);
            }
        }
        RecountProgress();
        PlayerPrefs.SetString("ProgressCode", CodeProgressToString());
        PlayerPrefs.Save();
    }

    /// <summary>
    /// loadedLevel is the instantiated level prefab and is null in the menu; Update uses this to
    /// tell a level from the menu. loadedSceneName is empty while the menu scene is loaded.
    /// </summary>
    public GameObject loadedScene;
    public GameObject loadedLevel;

    public string loadedSceneName = string.Empty;
    public string currentEpisodeNameLoaded;

    /// <summary>
    /// Set by LoadLevel before loading starts; an episode of -1 means the menu.
    /// </summary>
    public int currentEpisodeNum;
    public int currentLevelNum;

    /// <summary>
    /// Progress is saved first so the recount can open the next level; e.g. the first star on level
    /// 2 opens level 3, which is then loaded. On an episode's last level, or when the next level
    /// stays locked, it returns to the menu.
    /// </summary>
    public void StartNextLevel()
    {
        print("Start Next Level");

        Analytics.CustomEvent("FinishLevel", new Dictionary<string, object>
        {
            { "episode", currentEpisodeNum },
            { "level", currentLevelNum }
        });

        UpdateCurrentLevelProgress();

        if (currentLevelNum < episodes[currentEpisodeNum].levels.Length - 1 &&
            episodes[currentEpisodeNum].levels[currentLevelNum + 1].opened)
        {
            LoadLevel(currentEpisodeNum, currentLevelNum + 1);
        }
        else
        {
            LoadLevel(-1, 0);
        }
    }


    public void RestartLevel()
    {
        Analytics.CustomEvent("RestartLevel", new Dictionary<string, object>
        {
            { "episode", currentEpisodeNum },
            { "level", currentLevelNum }
        });
        LoadLevel(currentEpisodeNum, currentLevelNum);
    }


    /// <summary>
    /// An episodeNum of -1 loads the main menu and ignores levelNum. The current numbers are set at
    /// once, so saving and restarting refer to the requested level while the coroutine is still
    /// fading.
    /// </summary>
    public void LoadLevel(int episodeNum, int levelNum)
    {
        print("Load level: e_" + episodeNum + " l_" + levelNum);
        currentEpisodeNum = episodeNum;
        currentLevelNum = levelNum;
        MissionPassedScript.instance.ResetScript();
        UITouchPanel.instance.RefreshTouchPad();
        StartCoroutine(_LoadLevel(episodeNum, levelNum));
    }

    /// <summary>
    /// Moves the camera holder onto the CameraHolderPointer of the loaded content; one must exist
    /// in the scene.
    /// </summary>
    public void PrepareForStartLevel()
    {
        CameraHolderPointer cameraHolderPointer = FindObjectOfType<CameraHolderPointer>();
        mainCamera.transform.position = cameraHolderPointer.transform.position;
        mainCamera.transform.rotation = cameraHolderPointer.transform.rotation;
    }

    /// <summary>
    /// Sequence: fade out, swap content, wait, initialize the panorama, reset the level timer, set
    /// the music theme, fade in. Each fade lasts fadeTime, and menu loads skip the fade-out and go
    /// straight to black.
    /// </summary>
    IEnumerator _LoadLevel(int episodeNum, int levelNum)
    {
        float fadeStartTime = Time.time;
        float fadeEndTime = fadeStartTime + fadeTime;

        mainCamera.mainCameraFader.enabled = true;
        if (episodeNum >= 0)
        {
            while (Time.time < fadeEndTime)
            {
                // With fadeTime 0.3, alpha is 0.5 after 0.15 s.
                float alpha = (Time.time - fadeStartTime) / fadeTime;
                mainCamera.mainCameraFader.material.color = new Color(0f, 0f, 0f, alpha);
                yield return new WaitForEndOfFrame();
            }
        }
        mainCamera.mainCameraFader.material.color = new Color(0f, 0f, 0f, 1f);
        yield return new WaitForEndOfFrame();
        // Additional rotation is on for the menu and switched off again for levels.
        VRcontrollerScript.instance.useAdditionalRot = true;
        if (episodeNum >= 0)
        {
            VRcontrollerScript.instance.useAdditionalRot = false;
            // The episode scene is reloaded only when it differs from the loaded one, so moving
            // between levels of one episode keeps the scene and swaps only the level prefab.
            if (loadedSceneName != episodes[episodeNum].sceneName)
            {
                EpisodeObjectToDelete eotd = FindObjectOfType<EpisodeObjectToDelete>();
                if (eotd != null)
                {
                    Destroy(eotd.gameObject);
                }
                yield return SceneManager.LoadSceneAsync(episodes[episodeNum].sceneName, LoadSceneMode.Single);
                loadedSceneName = episodes[episodeNum].sceneName;
                // Every Skybox in the new scene gets this episode's material.
                Skybox[] skyboxes = FindObjectsOfType<Skybox>();
                for (int i = 0; i < skyboxes.Length; i++)
                {
                    skyboxes[i].material = episodes[episodeNum].skybox;
                }
            }
            if (loadedLevel != null)
            {
                // DestroyImmediate rather than Destroy, so the old level's CameraHolderPointer and
                // panorama holder are gone before the FindObjectOfType calls below; a deferred
                // destroy would leave them findable this frame.
                DestroyImmediate(loadedLevel);
            }
            loadedLevel = Instantiate(episodes[episodeNum].levels[levelNum].levelPrefab, Vector3.zero, Quaternion.identity);
            PrepareForStartLevel();
            VRcontrollerScript.instance.RecountCharacterJoints();
            yield return new WaitForSeconds(0.1f);

            PanoramaSceneHolderScript pshs = FindObjectOfType<PanoramaSceneHolderScript>();
            if (pshs != null)
            {
                yield return StartCoroutine(pshs.Init());
            }

            fadeStartTime = Time.time;
            fadeEndTime = fadeStartTime + fadeTime;
            // Stars and start time are reset only after loading, so load time is not counted in
            // bestTime.
            if (LevelController.instance != null)
            {
                LevelController.instance.ResetLevel();
            }
        }
        else
        {
            if (loadedSceneName != string.Empty)
            {
                EpisodeObjectToDelete eotd = FindObjectOfType<EpisodeObjectToDelete>();
                if (eotd != null)
                {
                    Destroy(eotd.gameObject);
                }
            }
            // The menu scene is always reloaded, even when it is already active.
            yield return SceneManager.LoadSceneAsync(mainLevelSceneName, LoadSceneMode.Single);
            loadedSceneName = string.Empty;
            if (loadedLevel != null)
            {
                DestroyImmediate(loadedLevel);
            }
            PrepareForStartLevel();
            VRcontrollerScript.instance.RecountCharacterJoints();
            yield return new WaitForSeconds(0.1f);

            PanoramaSceneHolderScript pshs = FindObjectOfType<PanoramaSceneHolderScript>();
            print(pshs);
            if (pshs != null)
            {
                yield return StartCoroutine(pshs.Init());
            }
            // Refreshes the episode tiles from the recounted progress.
            MainMenuHolderScript.instance.InitAllEpisodes();
        }
        // The menu passes theme value -1; each episode passes its own index.
        MusicScript.instance.ChangeTheme((MusicScript.Theme)episodeNum);
        yield return new WaitForSeconds(0.1f);

        fadeStartTime = Time.time;
        fadeEndTime = fadeStartTime + fadeTime;
        while (Time.time < fadeEndTime)
        {
            // The fade-in mirrors the fade-out: alpha drops from 1 to 0 over fadeTime, then the
            // fader is disabled.
            float alpha = (Time.time - fadeStartTime) / (fadeEndTime - fadeStartTime);
            mainCamera.mainCameraFader.material.color = new Color(0f, 0f, 0f, 1f - alpha);
            yield return new WaitForEndOfFrame();
        }
        mainCamera.mainCameraFader.material.color = new Color(0f, 0f, 0f, 0f);
        mainCamera.mainCameraFader.enabled = false;
        yield return new WaitForEndOfFrame();
    }
}
