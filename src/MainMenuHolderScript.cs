/*
 * Menu singleton that refreshes every episode tile, passing each tile its array index as the
 * episode number.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuHolderScript : MonoBehaviour {

    public static MainMenuHolderScript instance;
    public EpisodeUIScript[] episodes;

    public void InitAllEpisodes()
    {
        for (int i = 0; i < episodes.Length; i++)
        {
            episodes[i].InitUI(i);
        }
    }

    void OnEnable()
    {
        
        
    }

	void Awake () {
        instance = this;
	}

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
        
	}
}
