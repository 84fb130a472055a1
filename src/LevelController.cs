/*
 * Tracks the current level's stars and start time, and ends the level. GotStar counts stars with a
 * coin sound. EndLevel may show an ad, shows the result, and calls
 * GameControllerScript.StartNextLevel six seconds later unless StopStartNewLevel cancels it. The
 * object survives scene loads.
 */
using UnityEngine;

public class LevelController : MonoBehaviour
{

    public static LevelController instance;

    public int starsCollected;
    public float startTime;
    Renderer cameraFader;

    void Awake()
    {
        instance = this;
        GameObject.DontDestroyOnLoad(gameObject);
    }

    public void ResetLevel()
    {
        starsCollected = 0;
        startTime = Time.time;
    }

    public void GotStar()
    {
        print("Got Star");

        if (GameControllerScript.instance != null)
        {
            // The sound is chosen by the count before the increment, so the first star plays
            // coinsSound[0]; counts past the array play nothing.
            if (starsCollected >= 0 && starsCollected < GameControllerScript.instance.coinsSound.Length)
            {
                Instantiate(GameControllerScript.instance.coinsSound[starsCollected], Vector3.zero, Quaternion.identity);
            }
        }
        starsCollected++;
    }

    public void EndLevel()
    {
        print("End Level");

        GameControllerScript.instance.endLevels++;

        // With endLevelsForAds at 5, the 5th, 10th and every later fifth finished level shows an
        // ad.
        if (!GameControllerScript.instance.noAds && 
            GameControllerScript.instance.endLevels % GameControllerScript.instance.endLevelsForAds == 0)
        {
            GameControllerScript.instance.ShowVideoAds();
        }

        if (GameControllerScript.instance != null)
        {
            MissionPassedScript.instance.Show(starsCollected, GameControllerScript.instance.currentLevelNum);
        }

        if (GameControllerScript.instance != null)
        {
            Invoke("StartNextLevel", 6f);
        }
    }

    public void StopStartNewLevel()
    {
        CancelInvoke();
    }

    void StartNextLevel()
    {
        GameControllerScript.instance.StartNextLevel();
    }

    void Start()
    {
        ResetLevel();
    }

    // Update is called once per frame
    void Update()
    {

    }

}
