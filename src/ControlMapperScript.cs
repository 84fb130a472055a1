/*
 * Each frame, writes every held key code and every listed input axis beyond 0.1 either way into
 * the attached Text, one entry per line.
 */
using UnityEngine;
using UnityEngine.UI;

public class ControlMapperScript : MonoBehaviour
{
     Text text;

     // Use this for initialization
	 void Start ()
     {
          text = GetComponent<Text>();
	 }

     /// <summary>
     /// Several names are listed twice, so a moving axis with one of those names shows up on two
     /// lines.
     /// </summary>
     string[] axises = new string[]
     {
          "Horizontal",
          "Vertical",
          "Fire1",
          "Fire2",
          "Fire3",
          "Jump",
          "Mouse X",
          "Mouse Y",
          "Mouse ScrollWheel",
          "Horizontal",
          "Vertical",
          "Fire1",
          "Fire2",
          "Fire3",
          "Jump",
          "Submit",
          "Submit",
          "Cancel",
          "Oculus_GearVR_LThumbstickX",
          "Oculus_GearVR_LThumbstickY",
          "Oculus_GearVR_RThumbstickX",
          "Oculus_GearVR_RThumbstickY",
          "Oculus_GearVR_DpadX",
          "Oculus_GearVR_DpadY",
          "Oculus_GearVR_LIndexTrigger",
          "Oculus_GearVR_RIndexTrigger",
     };

	 // Update is called once per frame
	 void Update ()
     {
          string textToSet = string.Empty;

          foreach (KeyCode kcode in System.Enum.GetValues(typeof(KeyCode)))
          {
               if (Input.GetKey(kcode))
               {
                    // A newline only goes before an entry that follows another, so the text has no
                    // leading break, and with no input it becomes empty.
                    if (textToSet.Length > 0)
                    {
                         textToSet += "\n";
                    }

                    textToSet += kcode.ToString();
               }
          }

          for (int i = 0; i < axises.Length; i++)
          {
               // The 0.1 dead zone hides axes at rest, so -0.05 is left out while -0.3 is shown as
               // "name = -0.3".
               if (Mathf.Abs(Input.GetAxis(axises[i])) > 0.1f)
               {
                    if (textToSet.Length > 0)
                    {
                         textToSet += "\n";
                    }

                    textToSet += axises[i] + " = " + Input.GetAxis(axises[i]);
               }
          }

          text.text = textToSet;
	 }
}
