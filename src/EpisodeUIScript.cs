/*
 * Activates the level-selection panel on controller enter and deactivates it on exit. InitUI
 * stores the episode number and passes it to that panel. When no panel is assigned, InitUI and
 * Awake look for one among the children, including inactive ones.
 */
using UnityEngine;

public class EpisodeUIScript : MonoBehaviour
{
    public SelectLevelUIScript selectLevelUI;
    int episodeNum;

    public EpisodeIconScript icon;
	
    public void EpisodeControllerEnter()
    {
        selectLevelUI.gameObject.SetActive(true);
    }

    public void EpisodeControllerExit()
    {
        selectLevelUI.gameObject.SetActive(false);
    }
	
    public void InitUI(int _episodeNum)
    {
        episodeNum = _episodeNum;
        if(selectLevelUI == null)
        {
            selectLevelUI = GetComponentInChildren<SelectLevelUIScript>(true);
        }
        selectLevelUI.InitUI(episodeNum);
    }

    void Awake()
    {
        if(selectLevelUI == null)
        {
            selectLevelUI = GetComponentInChildren<SelectLevelUIScript>(true);
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
