using UnityEngine;

/// <summary>
/// The head rig's holder; GameControllerScript moves it to each scene's CameraHolderPointer.
/// </summary>
public class CameraHolderScript : MonoBehaviour
{
    // Black fader in front of the camera, faded by GameControllerScript while levels load.
    public Renderer mainCameraFader;
}
