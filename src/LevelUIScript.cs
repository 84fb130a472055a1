/*
 * One level tile in the menu. UpdateUI stores the tile's episode and level, then shows either the
 * unlocked view with stars and number or the locked view, reading progress from
 * GameControllerScript. PressedLevel plays the teleport sound and loads the level; presses on
 * locked tiles are ignored.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelUIScript : MonoBehaviour
{
    public GameObject avaluableGO;
    public GameObject lockedGO;

    public Image[] stars;

    public Text levelNum;

    public int level;
    public int episode;

    public void PressedLevel()
    {
        if (GameControllerScript.instance.episodes[episode].levels[level].opened)
        {
            Instantiate(GameControllerScript.instance.teleportToLevelSoundPrefab, Vector3.zero, Quaternion.identity);
            GameControllerScript.instance.LoadLevel(episode, level);
        }
    }

    public void UpdateUI(int _episode, int _level)
    {
        level = _level;
        episode = _episode;
        if (GameControllerScript.instance.episodes[episode].levels[level].opened)
        {
            avaluableGO.SetActive(true);
            if (GameControllerScript.instance.episodes[episode].levels[level].stars == 0)
            {
                // Stars 0 to 3 fill that many of the three images; any other value leaves the
                // sprites unchanged.
                stars[0].sprite = stars[1].sprite = stars[2].sprite = GameControllerScript.instance.emptyStar;
            }
            else if (GameControllerScript.instance.episodes[episode].levels[level].stars == 1)
            {
                stars[1].sprite = stars[2].sprite = GameControllerScript.instance.emptyStar;
                stars[0].sprite = GameControllerScript.instance.fullStar;
            }
            else if (GameControllerScript.instance.episodes[episode].levels[level].stars == 2)
            {
                stars[2].sprite = GameControllerScript.instance.emptyStar;
                stars[0].sprite = stars[1].sprite = GameControllerScript.instance.fullStar;
            }
            else if (GameControllerScript.instance.episodes[episode].levels[level].stars == 3)
            {
                stars[0].sprite = stars[1].sprite = stars[2].sprite = GameControllerScript.instance.fullStar;
            }
            // Shown 1-based, so level index 0 displays "1".
            levelNum.text = string.Empty + (level+1);
            lockedGO.SetActive(false);
        }
        else
        {
            avaluableGO.SetActive(false);
            lockedGO.SetActive(true);
        }
    }

    // Use this for initialization
    void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
