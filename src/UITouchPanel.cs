/*
 * Shows a touchpad hint while the first two levels of the first episode are unplayed, and a
 * tutorial hand on the very first one. Awake publishes the static instance. Start keeps the object
 * across scene loads and schedules the tutorial for two seconds later. Every scene load then
 * re-runs RefreshTouchPad.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITouchPanel : MonoBehaviour {

    public GameObject hand;
    public Image touchpad;

 
    public static UITouchPanel instance;
    void Awake()
    {
        instance = this;
    }
	// Use this for initialization
	void Start () {
        DontDestroyOnLoad(gameObject);
        Invoke("ShowTutor", 2f);
	}
    
    public void RefreshTouchPad()
    {
        // Opacity drops as the player progresses. With no stars on level one the pad is opaque.
        // With stars on level one but none on level two it is at half alpha. With stars on both it
        // is hidden.
        if (GameControllerScript.instance.episodes[0].levels[0].stars <= 0)
        {
            touchpad.gameObject.SetActive(true);
            touchpad.color = new Color(1, 1, 1, 1);
        }
        else
        if (GameControllerScript.instance.episodes[0].levels[1].stars <= 0)
        {
            touchpad.gameObject.SetActive(true);
            touchpad.color = new Color(1, 1, 1, 0.5f);
        }
        else
        {
            touchpad.gameObject.SetActive(false);
        }
    }

    void OnLevelWasLoaded(int level)
    {
        RefreshTouchPad();
    }

    void ShowTutor()
    {
        if (GameControllerScript.instance.episodes[0].levels[0].stars <= 0)
        {
            RefreshTouchPad();

            hand.SetActive(true);
            hand.GetComponent<Animation>().CrossFade("HandAnimation", 0f);
        }
    }
	// Update is called once per frame
	void Update () { 
	}
}
