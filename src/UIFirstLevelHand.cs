using UnityEngine;

public class UIFirstLevelHand : MonoBehaviour {

	// Use this for initialization
	void Start ()
    {
        // Replays the hand animation every 3 seconds, the first after 3 seconds.
        InvokeRepeating("Anim", 3, 3);
	}
    void Anim()
    {
        Animation anim = GetComponent<Animation>();
        // A zero fade time restarts the clip at once instead of blending.
        anim.CrossFade("HandAnimation", 0f);
    }

	// Update is called once per frame
	void Update ()
    {
	}
}
