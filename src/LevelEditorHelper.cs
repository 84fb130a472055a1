/*
 * Helper for standalone level scenes. It exposes itself as a singleton, places the camera on a
 * CameraHolderPointer at start when one exists, and restarts by reloading the active scene.
 */
using UnityEngine;

public class LevelEditorHelper : MonoBehaviour
{
    public GameObject mainCamera;
    public static LevelEditorHelper instance;
    public GameObject brokenCandy;

    private void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start ()
    {
        CameraHolderPointer cameraHolderPointer = FindObjectOfType<CameraHolderPointer>();
        if (cameraHolderPointer != null)
        {
            mainCamera.transform.position = cameraHolderPointer.transform.position;
            mainCamera.transform.rotation = cameraHolderPointer.transform.rotation;
        }
    }

    public void RestartLevel()
    {
        Application.LoadLevel(Application.loadedLevel);
        
    }
	
	// Update is called once per frame
	void Update () {
		
	}
}
