using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class camController : MonoBehaviour {

	// Normal camera
	public float minHeight =1.0f;
	public float maxHeight = 20.0f;
	public float smoothSpeed = 1.5f;
	public float xOffset= 2.5f;

	// Mobile zoom
	private float minFov = 40.0f;
	private float maxFov = 70.0f;

	// Web or Desktop zoom
	private float sensitivity = 10.0f;
	public float perspectiveZoomSpeed = 0.5f;
    public float orthoZoomSpeed = 0.5f;
	private GameObject player;
	/// <summary>
	/// The zoom is stored as field of view under CAMDISTANCE, defaulting to 60 on first run.
	/// </summary>
	void Start () {

		// "Load" (initialize) player and zoom	
		player = GameObject.FindGameObjectWithTag("Player");
		if (! PlayerPrefs.HasKey("CAMDISTANCE"))
   		{
			PlayerPrefs.SetFloat("CAMDISTANCE", 60.0f);
   		}
		// Select default zoom setted in PlayerPrefs
   		Camera.main.fieldOfView = PlayerPrefs.GetFloat("CAMDISTANCE");
	}
	
	// Update is called once per frame
	void Update () {

		// If no player, find player
		if(player ==  null)
		{
			player = GameObject.FindGameObjectWithTag("Player");
		}		

		// Follow player
		Vector3 desiredPosition = new Vector3(player.transform.position.x + xOffset, player.transform.position.y , player.transform.position.z);
        // Clamped to 1 so a long frame snaps to the target instead of overshooting; at 1.5 speed
        // and 0.02s frames the camera covers 3% of the gap.
        float delta = Mathf.Clamp(Time.deltaTime * smoothSpeed, 0f, 1f);
		Vector3 smoothedPosition = Vector3.Lerp(transform.position, desiredPosition, delta);
        transform.position = smoothedPosition;

		// Limits (fix calc)
        if(transform.position.y < minHeight || transform.position.y > maxHeight)
        {
			// Clamps y into minHeight..maxHeight after the lerp, so the follow can never leave
			// that band.
			transform.position = new Vector3(transform.position.x, Mathf.Max(minHeight ,Mathf.Min(maxHeight, transform.position.y)), transform.position.z);
        }

		// Mobile zoom
		if (Input.touchCount == 2)
		{
			Touch touchZero = Input.GetTouch(0);
			Touch touchOne = Input.GetTouch(1);

			// FIX - ignore If it's zooming near to "UP" or "DOWN" mobile buttons
			if(FingerTouchingButton(touchZero.position) || FingerTouchingButton(touchOne.position)) { return; }
			// FIXEND

			// Find the position in the previous frame of each touch.
			Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
			Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

			// Find the magnitude of the vector (the distance) between the touches in each frame.
			float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
			float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

			// Find the difference in the distances between each frame.
			float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;
			// Halving the pinch change: fingers closing by 20 pixels widen the view by 10 *
			// perspectiveZoomSpeed degrees, so 5 at 0.5.
			deltaMagnitudeDiff /= 2.0f;

			// ... change the field of view based on the change in distance between the touches.
			Camera.main.fieldOfView += deltaMagnitudeDiff * perspectiveZoomSpeed;

			// fov limits
			Camera.main.fieldOfView = Mathf.Clamp(Camera.main.fieldOfView, minFov, maxFov);

			
		}	

		// Web or Desktop zoom
		float fov = Camera.main.fieldOfView;
		// Scrolling up gives a positive axis and widens the view; the result is clamped to 40..70
		// like the pinch.
		fov += Input.GetAxis("Mouse ScrollWheel") * sensitivity;
		fov = Mathf.Clamp(fov, minFov, maxFov);
		Camera.main.fieldOfView = fov;


		// Store camera zoom
		PlayerPrefs.SetFloat("CAMDISTANCE",Camera.main.fieldOfView);
	}

	// FIX - ignore If it's zooming near to "UP" or "DOWN" mobile buttons
	private bool FingerTouchingButton(Vector2 position) {
        // Raycasts through every UI element under the touch point; any hit tagged avoidZoom blocks
        // the pinch.
        PointerEventData eventData = new PointerEventData(EventSystem.current);
        eventData.position = position;
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, results);
        if(results.Count > 0) {
	        foreach (RaycastResult item in results) {
				if(item.gameObject.tag == "avoidZoom") return true;
			}
        }
        return false;
    }
	// FIXEND

}
