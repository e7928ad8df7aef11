/*
 * Pans an orthographic camera sideways with one-finger swipes and zooms it with two-finger
 * pinches. Update calls Drag each frame while canMove is set. Drag tracks the gesture in isTouch,
 * isDrag and isZoom and turns finger movement into a horizontal velocity, which LerpMove applies
 * with optional damping. Zoom and movement both end in ScreenOutFix, which pushes the camera back
 * when a limit marker comes into view.
 */
using Renvanex;
using UnityEngine;
using UnityEngine.EventSystems;

public class CameraManagerOld : MonoBehaviour
{
	private static CameraManagerOld instance;

	/// <summary>
	/// Returns the cached instance and searches the scene only while none is cached; it can still
	/// return null after logging.
	/// </summary>
	public static CameraManagerOld Instance
	{
		get
		{
			if (!instance)
			{
				instance = Object.FindObjectOfType<CameraManagerOld>();
				if (!instance)
				{
					Debug.Log("CameraManager 찾을 수 없음");
				}
			}
			return instance;
		}
	}

	public Quaternion CamAngle
	{
		get
		{
			return gameCamera.transform.rotation;
		}
	}

	public float minZoom = -15f;

	public float scrollSpeed = 0.001f;

	public bool isLerp;

	public bool freezeY;

	private float freezeValueY;

	public float maxZoom;

	private float zoomSpeed = 0.1f;

	private string testText;

	public Camera gameCamera;

	private Transform cameraTr;

	[SerializeField]
	private EventSystem eventSystem;

	[SerializeField]
	private Transform outLimitTopRight;

	[SerializeField]
	private Transform outLimitDownLeft;

	private Vector3 beginTouch;

	private Vector3 previousTouch;

	private Vector3 endTouch;

	private Vector3 currentTouch;

	private Vector3 swipeDelta;

	private Vector2 firstTouchPrevPos;

	private Vector2 secondTouchPrevPos;

	private float touchesPrevPosDifference;

	private float touchesCurPosDifference;

	private float zoomModifier;

	private float touchTimeStart;

	private float touchTimeFinish;

	private float touchTimePrevious;

	private float touchTimeCurrent;

	public bool canMove;

	private bool isTouch;

	private bool isDrag;

	private bool isZoom;

	/// <summary>
	/// Per-frame multiplier on velocity when isLerp is set, so inertia fades gradually.
	/// </summary>
	private float dampen = 0.99f;

	private float velocity;

	/// <summary>
	/// GetVelocity clamps every computed velocity to the range from minVelocity to maxVelocity.
	/// </summary>
	private float maxVelocity = 3f;

	private float minVelocity = -4f;

	/// <summary>
	/// Velocity scales this vector, so the camera only moves along its local X axis.
	/// </summary>
	private Vector2 lerpVec = Vector2.right;

	private void Awake()
	{
		instance = this;
		if (eventSystem == null)
		{
			eventSystem = GetComponent<EventSystem>();
		}
		gameCamera = Camera.main;
		cameraTr = gameCamera.transform;
		freezeValueY = cameraTr.position.y;
		// Sets the drag threshold to half a centimetre in pixels: at 254 dpi, 0.5 * 254 / 2.54 =
		// 50 pixels.
		eventSystem.pixelDragThreshold = (int)(0.5 * (double)Screen.dpi / 2.54);
	}

	private void Start()
	{
		TopMenuManager.Instance.gameObject.SetActive(false);
		canMove = true;
		// Replaces the field's initial value, so pinch zoom uses 0.005 from here on.
		zoomSpeed = 0.005f;
	}

	private void Update()
	{
		if (canMove)
		{
			Drag();
		}
	}

	private void Drag()
	{
		if (Input.touches.Length != 0)
		{
			if (Input.touchCount == 2)
			{
				// Ends any one-finger gesture in every frame that has two fingers down, and blocks
				// inertia movement while pinching.
				isZoom = true;
				EndTouch();
				Touch touch = Input.GetTouch(0);
				Touch touch2 = Input.GetTouch(1);
				firstTouchPrevPos = touch.position - touch.deltaPosition;
				secondTouchPrevPos = touch2.position - touch2.deltaPosition;
				touchesPrevPosDifference = (firstTouchPrevPos - secondTouchPrevPos).magnitude;
				touchesCurPosDifference = (touch.position - touch2.position).magnitude;
				// Change in finger distance since the previous frame, in pixels; positive when the
				// fingers spread apart.
				float amount = touchesCurPosDifference - touchesPrevPosDifference;
				zoomModifier = amount * zoomSpeed;
				CameraZoom(amount);
			}
			else if (Input.touchCount == 1)
			{
				isZoom = false;
				if (Input.touches[0].phase == TouchPhase.Began)
				{
					StartTouch();
				}
				else if (Input.touches[0].phase == TouchPhase.Ended || Input.touches[0].phase == TouchPhase.Canceled)
				{
					EndTouch();
				}
			}
		}
		if (!isDrag && isTouch)
		{
			swipeDelta = GetTouchPos() - beginTouch;
			// A swipe becomes a drag only beyond 25 pixels and only when it is more horizontal
			// than vertical, so vertical swipes never start panning.
			if (swipeDelta.magnitude > 25f && Mathf.Abs(swipeDelta.x) > Mathf.Abs(swipeDelta.y))
			{
				isDrag = true;
			}
		}
		if (isDrag)
		{
			touchTimeCurrent = Time.time;
			currentTouch = GetTouchPos();
			// Velocity follows the finger from the previous frame to this one, so the camera
			// tracks the drag frame by frame.
			velocity = GetVelocity(previousTouch, currentTouch, touchTimePrevious, touchTimeCurrent);
			touchTimePrevious = touchTimeCurrent;
			previousTouch = GetTouchPos();
		}
		if (velocity != 0f && !isZoom)
		{
			LerpMove();
		}
	}

	private void CameraZoom(float value)
	{
		float orthographicSize = gameCamera.orthographicSize;
		// Spreading the fingers lowers the size to zoom in: with zoomSpeed 0.005, a 40 pixel
		// spread takes 0.2 off the size, which is then kept between maxZoom as the lower bound and
		// minZoom as the upper bound.
		gameCamera.orthographicSize = Mathf.Clamp(orthographicSize - value * zoomSpeed, maxZoom, minZoom);
		ScreenOutFix();
	}

	private void StartTouch()
	{
		beginTouch = GetTouchPos();
		previousTouch = GetTouchPos();
		touchTimeStart = Time.time;
		isTouch = true;
		ResetLerp();
	}

	private void EndTouch()
	{
		swipeDelta = GetTouchPos() - beginTouch;
		endTouch = GetTouchPos();
		touchTimeFinish = Time.time;
		touchTimePrevious = Time.time;
		// A touch of 0.3 seconds or less counts as a flick, and its whole start-to-end movement
		// sets the inertia velocity.
		if (touchTimeFinish - touchTimeStart <= 0.3f)
		{
			velocity = GetVelocity(beginTouch, endTouch, touchTimeStart, touchTimeFinish);
		}
		if (!isDrag)
		{
			Physics2D.Raycast(gameCamera.ScreenToWorldPoint(endTouch), Vector2.zero, 0f, 1 << LayerMask.NameToLayer("Ally"));
		}
		ResetInput();
	}

	public void ResetInput()
	{
		isDrag = false;
		isTouch = false;
	}

	private void LerpMove()
	{
		if (velocity >= -0.001f && velocity <= 0.001f)
		{
			velocity = 0f;
		}
		else
		{
			cameraTr.Translate(lerpVec * velocity);
			if (isLerp)
			{
				velocity *= dampen;
			}
			else
			{
				velocity = 0f;
			}
		}
		ScreenOutFix();
	}

	private float GetVelocity(Vector3 prevPos, Vector3 curPos, float startTime, float finishTime)
	{
		// Previous minus current, so a finger moving left gives a positive value: 100 pixels left
		// in 0.05 seconds gives 100 / 0.05 * 0.001 = 2.
		Vector3 delta = prevPos - curPos;
		if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
		{
			float duration = finishTime - startTime;
			return Mathf.Clamp(delta.x / duration * scrollSpeed, minVelocity, maxVelocity);
		}
		// Mostly vertical movement leaves the current velocity unchanged.
		return velocity;
	}

	private void ScreenOutFix()
	{
		Vector3 topRightOnScreen = gameCamera.WorldToScreenPoint(outLimitTopRight.position);
		Vector3 downLeftOnScreen = gameCamera.WorldToScreenPoint(outLimitDownLeft.position);
		// Only one corner is corrected per call: when the top-right marker shows inside the right
		// or top edge, the camera shifts so the marker lands back on that edge, and inertia stops.
		if (topRightOnScreen.x < (float)Screen.width || topRightOnScreen.y < (float)Screen.height)
		{
			Vector3 topRightOffset = gameCamera.ScreenToWorldPoint(new Vector3(Mathf.Max(Screen.width, topRightOnScreen.x), Mathf.Max(Screen.height, topRightOnScreen.y), topRightOnScreen.z)) - outLimitTopRight.position;
			cameraTr.position -= topRightOffset;
			velocity = 0f;
		}
		else if (downLeftOnScreen.x > 0f || downLeftOnScreen.y > 0f)
		{
			Vector3 downLeftOffset = gameCamera.ScreenToWorldPoint(new Vector3(Mathf.Min(0f, downLeftOnScreen.x), Mathf.Min(0f, downLeftOnScreen.y), downLeftOnScreen.z)) - outLimitDownLeft.position;
			cameraTr.position -= downLeftOffset;
			velocity = 0f;
		}
		if (freezeY)
		{
			// Restores the Y position recorded in Awake, undoing any vertical shift made by the
			// corrections above.
			cameraTr.position = new Vector3(cameraTr.position.x, freezeValueY, cameraTr.position.z);
		}
	}

	private Vector3 GetTouchPos()
	{
		// Reads the first touch, so callers need at least one active touch.
		return Input.touches[0].position;
	}

	private void ResetLerp()
	{
		velocity = 0f;
	}
}
