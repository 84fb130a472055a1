/*
 * Keeps a menu at the player's feet. It faces a stored yaw that is dragged along only when the
 * camera turns more than 60 degrees away, and it fades in as the camera looks down. Its buttons
 * restart the level or return to the main menu.
 */
using UnityEngine;

public class GameMenuScript : MonoBehaviour {

    public Transform camera;

    public CanvasGroup cg;

    float rotationY;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnEnable()
    {
        rotationY = camera.eulerAngles.y;
    }

    void LateUpdate()
    {
        transform.rotation = Quaternion.Euler(0f, rotationY, 0f);
        float yawDifference = Mathf.DeltaAngle(camera.eulerAngles.y, rotationY);
        if (Mathf.Abs(yawDifference) > 60f)
        {
            // With the camera at yaw 0 and the menu at 70, the difference is 70 and the yaw moves
            // back by 10 to 60.
            rotationY -= (yawDifference - Mathf.Sign(yawDifference) * 60f);
        }
        float angleFromDown = Vector3.Angle(Vector3.down, camera.forward);
        if (angleFromDown > 50f)
        {
            rotationY = camera.eulerAngles.y;
            cg.alpha = 0f;
        }
        else
        {
            // Fully visible within 40 degrees of straight down, with alpha 0.5 at 45 degrees.
            cg.alpha = Mathf.Lerp(0f, 1f, (50f - angleFromDown)/10f);
        }
    }

    public void RestartLevel()
    {
        Debug.Log("Restart");
        if (MissionPassedScript.instance != null) MissionPassedScript.instance.StopShow();
        if (LevelController.instance != null) LevelController.instance.StopStartNewLevel();
        GameControllerScript.instance.RestartLevel();
    }

    public void GoHome()
    {
        Debug.Log("Home");
        GameControllerScript.instance.LoadLevel(-1, 0);
    }
}
