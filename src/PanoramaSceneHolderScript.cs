using System.Collections;
using UnityEngine;

public class PanoramaSceneHolderScript : MonoBehaviour
{
    /// <summary>
    /// Puts the current level's panorama on this object's material; the menu (episode -1) keeps
    /// the one it has.
    /// </summary>
    public IEnumerator Init()
    {
        int episode = GameControllerScript.instance.currentEpisodeNum;
        if (episode >= 0)
        {
            string panoPath = GameControllerScript.instance.episodes[episode].levels[GameControllerScript.instance.currentLevelNum].panoPath;
            GetComponent<Renderer>().material.mainTexture = Resources.Load<Texture>(panoPath);
        }
        yield return null;
    }
}
