using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An episode's level list, shown while its icon is pointed at.
/// </summary>
public class SelectLevelUIScript : MonoBehaviour
{
    public LevelUIScript[] levels;
    public Text starsText;
    public GameObject levelsGO;
    public GameObject lockedGO;

    public void InitUI(int episode)
    {
        for (int i = 0; i < levels.Length; i++)
        {
            levels[i].UpdateUI(episode, i);
        }
        starsText.text = GameControllerScript.instance.episodes[episode].stars + "/" + GameControllerScript.instance.episodes[episode].maxStars;
        // A locked episode shows its lock instead of the level buttons, so it can't be entered.
        levelsGO.SetActive(GameControllerScript.instance.episodes[episode].opened);
        lockedGO.SetActive(!GameControllerScript.instance.episodes[episode].opened);
    }
}
