/*
 * Turns this rig, and the child camera with it, while that camera is enabled. Each frame the
 * Horizontal and Change Weapon axes set four flags. With none set, the rig turns slowly by itself;
 * otherwise it steers or zooms at speed. Disconnecting destroys the rig.
 */
using UnityEngine;


/// <summary>
/// This is the scripts which controls the server's camera. It is completly inactive as long as the server is
/// an ordinary player as well.
/// If the server is a client as well, he is not able to control the main camera (he doesnt have one controlling it). 
/// In that case this scripts steps in, and makes the server's camera move clockwise around a center point.
/// Furthermore it is capable of zooming in and out.
/// </summary>
public class ServerCameraScript : MonoBehaviour
{
	/// <summary>
	/// Found once in Start as the first Camera on this object or its children; Update reads its
	/// enabled state every frame.
	/// </summary>
	private Camera serverCamera;   //This is the server's camera	
	private bool left = false; //flag. If true, the camera moves left
	private bool right = false; //flag. If true, the camera moves right
	private bool zoomIn = false; //flag. If true, the camera zooms in
	private bool zoomOut = false; //flag. If true, the camera zooms out

	/// <summary>
	/// Degrees per second for steering; zoom moves the camera five times this in units, 100 per
	/// second at the default.
	/// </summary>
	private int speed = 20; //default: 20. The Movement-Rate and Zoom-Rate of the camera
	
	void Start ()
	{				
		//Server's camera gets initialized here
		serverCamera = transform.GetComponentInChildren<Camera> ();
	}

	void Update ()
	{
		//If the server's camera is activated..	
		if (serverCamera.enabled) {

			//This is the default behaviour of "A" and "D". (Note that Unity says that "A"="Horizontal" opposed to "D"="Horizontal"
			//// which means that no keys are pressed) Moves the camera left ("A")
			if (Input.GetAxis ("Horizontal") < 0) {
				// Left and right come from the same axis, so they are never both true.
				left = true;
			} else {
				left = false;
			}
			//...Moves the camera right ("D")
			if (Input.GetAxis ("Horizontal") > 0) {
				right = true;
			} else {
				right = false;
			}
			//Moves the camera to zoomIn behaviour ("MouseWheelForwards" or "+" on the numeric block)
			if (Input.GetAxis ("Change Weapon")>0) {
				// Zoom shares the Change Weapon axis and moves the child named Camera along its
				// own forward axis, so a child of that name must exist.
				zoomIn = true;
			} else {
				zoomIn = false;
			}
			// Moves the camera to zoomOut behaviour ("MouseWheelBackward" or "-" on the numeric block)
			if (Input.GetAxis ("Change Weapon")<0) {
				zoomOut = true;
			} else {
				zoomOut = false;
			}
			//..which means that no key is being pressed..
			if (!left && !right && !zoomIn && !zoomOut) {
				//...rotate the camera currently
				transform.Rotate (Vector3.up * Time.deltaTime * 3);
			}else{
				// move the camera part depending on which key(s) are being pressed
				if(left) transform.Rotate (Vector3.up * Time.deltaTime *speed);
				// Rotation is about the local up axis: 20 degrees per second when steering,
				// against 3 per second when idle.
				if(right) transform.Rotate (Vector3.down * Time.deltaTime *speed);
				//zoom in
				if(zoomIn) transform.Find("Camera").transform.Translate(Vector3.forward * Time.deltaTime *speed*5);
				//zoom out
				if(zoomOut) transform.Find("Camera").transform.Translate(-Vector3.forward * Time.deltaTime *speed*5);
			}			
		}
	}

	//If the server disconnects, the camera's AudioListener may intervence because
	///it should be seen as disabled. Therefor the camera gets destroyed in such a case 
	///in this script to avoid such errors.
	void OnDisconnectedFromServer(){
		// Destroys the whole rig, camera and AudioListener included, not just this component.
		Destroy (this.gameObject);
	}
}
