using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The laser's UI side, on the VR controller: finds the UI object under the laser and presses
/// its Button when the action goes down.
/// </summary>
public class UILaserInteractive : MonoBehaviour
{
    public static UILaserInteractive instance;

    public GameObject controlGO;
    public bool buttonState;
    bool lastButtonState;

    void Awake()
    {
        instance = this;
    }

    void Update()
    {
        // Only the UI layer, so a button is reached through the episode icon's collider.
        RaycastHit hit;
        if (Physics.Raycast(transform.position, transform.forward, out hit, 50, 1 << LayerMask.NameToLayer("UI")))
        {
            controlGO = hit.collider.gameObject;
        }
        else
        {
            controlGO = null;
        }
        if (buttonState && !lastButtonState && controlGO != null)
        {
            Button button = controlGO.GetComponent<Button>();
            if (button != null)
            {
                button.onClick.Invoke();
            }
        }
        lastButtonState = buttonState;
    }
}
