/*
 * Moves a pointer object every frame from the head camera, touch input or tracked hands, casts a
 * ray along its forward axis, and runs an action while the platform's chosen input is active.
 * Start records the starting local pose, collects all CharacterJoints and picks the control and
 * action modes. LateUpdate then sets the pose, tracks the collider under the ray and asks
 * GetActionState. While that returns true, DoMainAction cuts joints near the ray and messages the
 * hit collider. lastFirePos and lastFireVector are shared by LateUpdate and DoMainAction and are
 * zeroed whenever the action is inactive.
 */
using UnityEngine;

using UnityEngine.VR;
using UnityEngine.EventSystems;

public class VRcontrollerScript : MonoBehaviour {

	public enum ControlType
	{
		mountedToCamera,
		viveController,
		oculusController,
		dayDreamController,
	}
	public ControlType controlType;

	public enum ActionButtonType
	{
		mouseDown,
		controller,
		sight,
		touch
	}
	public ActionButtonType actionButtonType;
	/// <summary>
	/// Added after the camera-relative rotation when useAdditionalRot is set;
	/// Quaternion.EulerAngles reads these components as radians, not degrees.
	/// </summary>
	public Vector3 additionalRotVector;
	public GameObject ropeBreakAudio;

	public Transform cameraTransform;
	private Camera cameraTransformCam;
	private Vector3 initLocalPosition;
	private Quaternion initLocalRotation;
	public Transform actionTransform;
	public UILaserInteractive uiInteractive;
	public Collider currentCollider;
	public GameObject fireGO;

	/// <summary>
	/// Ray origin and direction from the previous active frame; zero means no earlier sample, and
	/// LateUpdate resets both to zero when the action stops.
	/// </summary>
	private Vector3 lastFirePos = Vector3.zero;
	private Vector3 lastFireVector = Vector3.zero;

	public bool useAdditionalRot = true;

	public static VRcontrollerScript instance;

	/// <summary>
	/// Snapshot taken by RecountCharacterJoints; joints created later are not tested until it is
	/// called again.
	/// </summary>
	private CharacterJoint[] ropesJoints;

	/// <summary>
	/// Branch order matters: VR on Windows wins first, then mobile with VR (sight), then mobile
	/// without VR (touch), then any editor left over (mouse). For example, the Windows editor with
	/// VR off falls through to the mouse branch. On a platform matching none of these, the
	/// inspector values are kept.
	/// </summary>
	public void ChangeControlType()
	{
		if (VRSettings.enabled) {
			if (Application.platform == RuntimePlatform.WindowsEditor || 
			    Application.platform == RuntimePlatform.WindowsPlayer) {
				controlType = ControlType.viveController;
				actionButtonType = ActionButtonType.controller;
				return;
			}
		}
		if ((Application.platform == RuntimePlatform.Android || 
		     Application.platform == RuntimePlatform.IPhonePlayer) &&
		    VRSettings.enabled) {
			controlType = ControlType.mountedToCamera;
			actionButtonType = ActionButtonType.sight;
			return;
		}
		if ((Application.platform == RuntimePlatform.Android || 
		     Application.platform == RuntimePlatform.IPhonePlayer) &&
		    !VRSettings.enabled) {
			controlType = ControlType.mountedToCamera;
			actionButtonType = ActionButtonType.touch;
			return;
		}
		if (Application.isEditor) {
			controlType = ControlType.mountedToCamera;
			actionButtonType = ActionButtonType.mouseDown;
			return;
		}

	}

	void Awake()
	{
		instance = this;
	}
	
	/// <summary>
	/// Must run after cameraTransform is assigned, because the Camera lookup below has no null
	/// guard.
	/// </summary>
	void Start () {
		initLocalPosition = transform.localPosition;
		initLocalRotation = transform.localRotation;
		RecountCharacterJoints ();
		ChangeControlType ();
		cameraTransformCam = cameraTransform.GetComponent<Camera> ();
		lastUseButton = Time.time - 5;
	}

	/// <summary>
	/// Destroyed joints stay in the array but compare equal to null under Unity's rules, so
	/// DoMainAction skips them.
	/// </summary>
	public void RecountCharacterJoints()
	{
		ropesJoints = GameObject.FindObjectsOfType<CharacterJoint> ();
	}


	/// <summary>
	/// Cross product magnitude divided by direction length gives distance to the infinite line
	/// through lineO, so points behind the origin count too. Example: origin at zero, direction
	/// (0,0,1), point (0.3,0,-5) gives 0.3.
	/// </summary>
	public float PointToLineDistance( Vector3 lineO, Vector3 lineDir, Vector3 point)
	{
		return Mathf.Abs( Vector3.Cross(point-lineO, lineDir).magnitude ) / lineDir.magnitude;
	}

	void DoMainAction()
	{
		// With counts at 1, i/counts is 1, so each Lerp below returns only the current pose; a
		// higher value would sample rays between last frame's pose and this one.
		int counts = 1;

		for (int i = 1; i <= counts; i++) {
			Vector3 lerpedStartPos = Vector3.Lerp(lastFirePos, actionTransform.position, (float)i/counts);
			Vector3 lerpedVector = Vector3.Lerp(lastFireVector, actionTransform.TransformDirection(Vector3.forward), (float)i/counts);
			
			for (int j = 0; j < ropesJoints.Length; j++) {
				if (ropesJoints[j] == null) {
					continue;
				}
				float dist = PointToLineDistance(lerpedStartPos, lerpedVector, ropesJoints[j].transform.position);
				// Any joint whose position lies within 0.4 units of the ray line is destroyed, and
				// a break sound is spawned for each joint cut.
				if (dist < 0.4f) {

					Destroy (ropesJoints [j]);

					if (ropeBreakAudio != null)
						Instantiate (ropeBreakAudio, Vector3.zero, Quaternion.identity);
				}
			}

			if (currentCollider != null)
				currentCollider.SendMessage ("OnVrControllerMainAction", SendMessageOptions.DontRequireReceiver);
		}

		lastFirePos = actionTransform.position;
		lastFireVector = actionTransform.TransformDirection(Vector3.forward);
	}

	/// <summary>
	/// Smoothed turning speed in degrees per second, and the forward vector from the previous sight
	/// check.
	/// </summary>
	float angleSpeed;
	Vector3 lastPointPos;

	public bool GetActionState()
	{
		if (actionButtonType == ActionButtonType.mouseDown) {
			if (Input.GetMouseButton(0)) {
				return true;
			}
		}

		if (actionButtonType == ActionButtonType.touch) {
		
			for (int i = 0; i < Input.touchCount; i++) {
				// Screen y is measured from the bottom, so touches in the lowest 30% are ignored;
				// with height 1000, y 250 is ignored and y 400 counts.
				if (Input.GetTouch(i).position.y > Screen.height*0.3f) {
					return true;
				}
			}
		}

		if (actionButtonType == ActionButtonType.controller) {
			// Only the Vive mode is handled here; any other control type with controller input
			// falls through and returns false.
			if (controlType == ControlType.viveController) {

				return Input.GetKey (KeyCode.Joystick1Button0) ||
				       Input.GetKey (KeyCode.Joystick1Button1) ||
				       Input.GetKey (KeyCode.Joystick1Button2) ||
				       Input.GetKey (KeyCode.Joystick1Button3) ||
				       Input.GetKey (KeyCode.Joystick1Button4) ||
				       Input.GetKey (KeyCode.Joystick1Button5) ||
				       Input.GetKey (KeyCode.Joystick1Button6) ||
				       Input.GetKey (KeyCode.Joystick1Button7) ||
				       Input.GetKey (KeyCode.Joystick1Button8) ||
				       Input.GetKey (KeyCode.Joystick1Button9) ||
				       Input.GetKey (KeyCode.Joystick1Button10) ||
				       Input.GetKey (KeyCode.Joystick1Button11) ||
				       Input.GetKey (KeyCode.Joystick1Button12) ||
				       Input.GetKey (KeyCode.Joystick1Button13) ||
				       Input.GetKey (KeyCode.Joystick1Button14) ||
				       Input.GetKey (KeyCode.Joystick1Button15) ||
				       Input.GetKey (KeyCode.Joystick1Button16) ||
				       Input.GetKey (KeyCode.Joystick1Button17) ||
				       Input.GetKey (KeyCode.Joystick1Button18) ||
				       Input.GetKey (KeyCode.Joystick1Button19) ||
				       Input.GetMouseButton (0);
			}
		}
		
		if (actionButtonType == ActionButtonType.sight) {
			bool buttonPressed = Input.GetKey (KeyCode.Joystick1Button0) ||
				Input.GetKey (KeyCode.Joystick1Button1) ||
				Input.GetKey (KeyCode.Joystick1Button2) ||
				Input.GetKey (KeyCode.Joystick1Button3) ||
				Input.GetKey (KeyCode.Joystick1Button4) ||
				Input.GetKey (KeyCode.Joystick1Button5) ||
				Input.GetKey (KeyCode.Joystick1Button6) ||
				Input.GetKey (KeyCode.Joystick1Button7) ||
				Input.GetKey (KeyCode.Joystick1Button8) ||
				Input.GetKey (KeyCode.Joystick1Button9) ||
				Input.GetKey (KeyCode.Joystick1Button10) ||
				Input.GetKey (KeyCode.Joystick1Button11) ||
				Input.GetKey (KeyCode.Joystick1Button12) ||
				Input.GetKey (KeyCode.Joystick1Button13) ||
				Input.GetKey (KeyCode.Joystick1Button14) ||
				Input.GetKey (KeyCode.Joystick1Button15) ||
				Input.GetKey (KeyCode.Joystick1Button16) ||
				Input.GetKey (KeyCode.Joystick1Button17) ||
				Input.GetKey (KeyCode.Joystick1Button18) ||
				Input.GetKey (KeyCode.Joystick1Button19);
			if (buttonPressed) {
				lastUseButton = Time.time;
				return true;
				
			}
			// Sweep cutting is blocked only when a GameControllerScript exists without a loaded
			// level; with no instance at all it is allowed.
			bool canSweepCut = true;
			if (GameControllerScript.instance != null) {
				if (GameControllerScript.instance.loadedLevel == null) {
					canSweepCut = false;
				}
			}


			if (canSweepCut){
				// Blends half of this frame's angular speed into the running value. Example: 3
				// degrees in a 1/60 s frame gives 180 deg/s, and from 0 the blend gives 90, above
				// the default threshold of 80.
				angleSpeed = Mathf.Lerp (angleSpeed, Vector3.Angle(transform.rotation * Vector3.forward, lastPointPos)/Time.deltaTime, 0.5f);
				lastPointPos = transform.rotation * Vector3.forward;
				if (angleSpeed > angluarSpeedForSightCut) {
					return true;
				}
			}
			// Holds the action true for one second after a dwell press; this check comes before
			// the dwell code, so the timer does not advance in that window.
			if (Time.time - timestartPress < 1f) {
				return true;
			}

			if (UILaserInteractive.instance.controlGO != null) {
				if (UILaserInteractive.instance.controlGO.GetComponent<UnityEngine.UI.Button>() != null) {
					// Dwell press: the pointer grows from zero to scale 5 over 1.5 seconds of
					// aiming at a UI Button, then the press fires.
					timerPressButton += Time.deltaTime;

					sightButtonPointer.localScale = Vector3.Lerp(Vector3.zero, new Vector3(5,5,5), timerPressButton/1.5f);
					if (timerPressButton > 1.5f) {
						timestartPress = Time.time;
						return true;
					}
				} else {
					timerPressButton = 0;
					sightButtonPointer.localScale = Vector3.zero;
				}
			} else {
				
				timerPressButton = 0;
				sightButtonPointer.localScale = Vector3.zero;
			}
		}
		return false;
	}
	
	public float angluarSpeedForSightCut = 80;
	private float timerPressButton;

	/// <summary>
	/// Starts at -1 so that at Time.time 0 the difference is exactly 1 and the one-second hold is
	/// not active.
	/// </summary>
	private float timestartPress = -1f;
	private float lastUseButton;

	public Transform sightButtonPointer;
	#region Update
	void Update () {

	}
	#endregion


	private Vector3 lookAtPoint;
	#region LateUpdate
	void LateUpdate () {
        

		if (controlType == ControlType.mountedToCamera) {
			if (actionButtonType == ActionButtonType.touch) {

				// Averages every touch above the lower 30% band; with no such touch the sum stays
				// zero and the else branch below clears the fire history.
				Vector2 touchPos = Vector3.zero;
				int touchNum = 0;

				for (int i = 0; i < Input.touchCount; i++) {
					Touch touch = Input.GetTouch(i);
					if (touch.position.y > Screen.height*0.3f) {
						touchPos = touchPos + touch.position;
						touchNum++;
					}
				}
				if (touchNum > 0) {
					touchPos = touchPos / touchNum;
				}

				lookAtPoint = Vector3.zero;
				if (touchPos.magnitude > 1) {

                    Ray r = cameraTransformCam.ScreenPointToRay(new Vector3(touchPos.x, touchPos.y, 0));

                    // Aims at a point 1.5 units along the camera ray through the averaged touch;
                    // lookAtPoint stays zero when there is no touch.
                    lookAtPoint = cameraTransform.position + r.direction.normalized * 1.5f;
				} else {
					lastFirePos = lastFireVector = Vector3.zero;


				}
				if (lookAtPoint.magnitude > 1) {
					Vector3 posVector = cameraTransform.position + cameraTransform.TransformDirection(new Vector3(initLocalPosition.x,
					                                                                                              initLocalPosition.y,
					                                                                                              initLocalPosition.z));
					Quaternion rotalign = Quaternion.LookRotation(lookAtPoint - cameraTransform.position);



					// A blend factor of 1 snaps straight to the target, so the pointer follows
					// touches with no smoothing.
					transform.position = Vector3.Lerp(transform.position, posVector, 1);
					transform.rotation = Quaternion.Slerp (transform.rotation, 
					                                       rotalign, 1);
					actionTransform.position = cameraTransform.position;
					actionTransform.rotation = Quaternion.Slerp (Quaternion.identity, 
					                                             Quaternion.LookRotation(lookAtPoint - cameraTransform.position), 1);
				} else {
					Vector3 posVector = cameraTransform.position  + 
						cameraTransform.TransformDirection(new Vector3(initLocalPosition.x,
					                                                 initLocalPosition.y,
					                                                 initLocalPosition.z)); 
					Quaternion rotalign = cameraTransform.rotation * initLocalRotation;
					if (useAdditionalRot) {
						rotalign *= Quaternion.EulerAngles(additionalRotVector);
					}

					// Without touch, the pointer and the UI interactive object ease toward the
					// camera-relative pose. Time.deltaTime*10 at 60 fps closes about a sixth of
					// the remaining gap each frame.
					uiInteractive.transform.position = transform.position =
						Vector3.Lerp(transform.position, posVector, Time.deltaTime*10);

					uiInteractive.transform.rotation = transform.rotation = 
						Quaternion.Slerp(transform.rotation, 
						                 rotalign, 
						                 Time.deltaTime*10);
				}
			} else if (InputTracking.GetLocalRotation(VRNode.RightHand) != Quaternion.identity) {
				transform.position = cameraTransform.position + 
					cameraTransform.TransformDirection(new Vector3(initLocalPosition.x,
				                                             initLocalPosition.y,
				                                             initLocalPosition.z));
				transform.localRotation = InputTracking.GetLocalRotation(VRNode.RightHand);
			} else if (InputTracking.GetLocalRotation(VRNode.LeftHand) != Quaternion.identity) {
				transform.position = cameraTransform.position + 
					cameraTransform.TransformDirection(new Vector3(-initLocalPosition.x,
				                                             initLocalPosition.y,
				                                             initLocalPosition.z));
				transform.localRotation = InputTracking.GetLocalRotation(VRNode.LeftHand);
			} else {
				transform.position = cameraTransform.position + 
					cameraTransform.TransformDirection(new Vector3(initLocalPosition.x,
					                                               initLocalPosition.y,
					                                               initLocalPosition.z));
				transform.rotation = cameraTransform.rotation * initLocalRotation;
				if (useAdditionalRot) {
					transform.rotation = transform.rotation * Quaternion.EulerAngles(additionalRotVector);
				}
			}
		}
		// Vive mode overwrites the local pose with raw right-hand tracking data, without
		// smoothing.
		if (controlType == ControlType.viveController) {
			transform.localPosition = InputTracking.GetLocalPosition(VRNode.RightHand);
			transform.localRotation = InputTracking.GetLocalRotation(VRNode.RightHand);
		}
		RaycastHit hit;
		// Looks up to 50 units ahead. When the hit collider changes, the old one gets an exit
		// message before the new one gets enter, and the dwell timer restarts.
		if (Physics.Raycast (transform.position, transform.TransformDirection(Vector3.forward), out hit, 50)) {
			if (currentCollider != hit.collider) {
				if (currentCollider != null)
					currentCollider.gameObject.SendMessage("OnVrControllerExit", SendMessageOptions.DontRequireReceiver);
				currentCollider = hit.collider;
				timerPressButton = 0;
				currentCollider.gameObject.SendMessage("OnVrControllerEnter", SendMessageOptions.DontRequireReceiver);
			}
		}else
		if (currentCollider != null) {
			currentCollider.gameObject.SendMessage("OnVrControllerExit", SendMessageOptions.DontRequireReceiver);
			currentCollider = null;
			timerPressButton = 0;
		}
		// Must run after the raycast above, so DoMainAction and the dwell check use this frame's
		// collider.
		if (GetActionState ()) {
			DoMainAction ();
			uiInteractive.buttonState = true;
			fireGO.SetActive(true);
		} else {
			// Clearing the history here means the next action starts from the current pose, not
			// from a stale ray.
			lastFireVector = Vector3.zero;
			lastFirePos = Vector3.zero;
			uiInteractive.buttonState = false;
			fireGO.SetActive(false);
		}
	}
	#endregion
}
