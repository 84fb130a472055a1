/*
 * Handles the in-game menu buttons and keeps the skip-level and no-ads buttons in line with ad and
 * purchase state. Start sets the no-ads button and the game controller's noAds flag from the
 * purchase state. It then polls every two seconds, starting after one second, so a purchase made
 * mid-level hides the no-ads button without reopening the menu.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class UIInGameMenu : MonoBehaviour {

    public GameObject skipLevelGO;
    public GameObject noAdsGO;

    public void HomePressed()
    {
        Debug.Log("Home");
        GameControllerScript.instance.LoadLevel(-1, 0);
    }
    public void RestartPressed()
    {
        Debug.Log("Restart");
        // Any running mission-passed display and any pending new-level start are stopped before
        // the restart. Either singleton may be absent, hence the null checks.
        if (MissionPassedScript.instance != null)
        {
            MissionPassedScript.instance.StopShow();
        }
        if (LevelController.instance != null)
        {
            LevelController.instance.StopStartNewLevel();
        }
        GameControllerScript.instance.RestartLevel();
    }
    public void SkipLevel()
    {
        GameControllerScript.instance.ShowVideoSkipLevel();
    }
    public void NoAds()
    {
        Purchaser.instance.BuyProductID(Purchaser.instance.fullGameName);
    }


	// Use this for initialization
	void Start () {
        if (Purchaser.instance.fullGamePurchased)
        {
            noAdsGO.SetActive(false);
            GameControllerScript.instance.noAds = true;
        }
        else
        {
            noAdsGO.SetActive(true);
            GameControllerScript.instance.noAds = false;
        }
        // The method is named by string, so renaming CheckIsCanSkip silently stops the polling.
        InvokeRepeating("CheckIsCanSkip", 1, 2);
	}

    void CheckIsCanSkip()
    {
        // The skip button is shown only while a rewarded video can play, because skipping goes
        // through ShowVideoSkipLevel.
        if (Advertisement.IsReady("rewardedVideo"))
        {
            skipLevelGO.SetActive(true);
        }
        else
        {
            skipLevelGO.SetActive(false);
        }
        if (Purchaser.instance.fullGamePurchased)
        {
            noAdsGO.SetActive(false);
            GameControllerScript.instance.noAds = true;
        }
        else
        {
            noAdsGO.SetActive(true);
            GameControllerScript.instance.noAds = false;
        }
    }
	
	// Update is called once per frame
	void Update () {
        
	}
}
