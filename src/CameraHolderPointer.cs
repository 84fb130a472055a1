using UnityEngine;

/// <summary>
/// Marker component: where the head stands in the menu and in each level.
/// </summary>
public class CameraHolderPointer : MonoBehaviour
{

}
