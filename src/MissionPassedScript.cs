/*
 * Drives the level result screen: Show turns it on, fills each star image with the game
 * controller's full or empty sprite by count and writes the level number; StopShow and ResetScript
 * hide it.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The result screen shown when a level ends.
/// </summary>
public class MissionPassedScript : MonoBehaviour
{
    public static MissionPassedScript instance;

    public GameObject screen;
    public Image[] stars;
    public Text levelNum;

    void Awake()
    {
        instance = this;
    }

    public void Show(int starsCollected, int level)
    {
        screen.SetActive(true);
        for (int i = 0; i < stars.Length; i++)
        {
            // With 2 stars and 3 images, images 0 and 1 get the full sprite and image 2 the empty
            // one.
            stars[i].sprite = i < starsCollected ? GameControllerScript.instance.fullStar : GameControllerScript.instance.emptyStar;
        }
        // Shows a 1-based level number.
        levelNum.text = string.Empty + (level + 1);
    }

    public void StopShow()
    {
        screen.SetActive(false);
    }

    public void ResetScript()
    {
        StopShow();
    }
}
