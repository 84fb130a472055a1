using UnityEngine;

public class EpisodeIconScript : MonoBehaviour
{
    public EpisodeUIScript episodeUIScript;

    /// <summary>
    /// Raised when a VR controller points at the icon; shows or hides the episode's level list.
    /// </summary>
    void OnVrControllerEnter()
    {
        episodeUIScript.EpisodeControllerEnter();
    }

    void OnVrControllerExit()
    {
        episodeUIScript.EpisodeControllerExit();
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
