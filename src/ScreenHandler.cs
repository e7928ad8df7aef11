/*
 * Pans and zooms the orthographic battle camera from touch input and keeps its view inside a
 * rectangle around the map. Start places two clamp anchors from the map width. Each frame, while
 * movement is on and the card grid is not selected, one finger drags and two fingers pinch zoom.
 * The view is pushed back inside the anchors at once while touching and eased back after release,
 * and zoom eases toward a band inside its limits when no pinch is happening. ResetCamera recentres
 * the camera and turns movement on.
 */
using UnityEngine;

public class ScreenHandler : Singleton<ScreenHandler>
{
	private Camera mainCamera;
    private Transform cameraTr;

    /// <summary>
    /// Zoom limits are orthographic sizes; zoomOffset narrows them to the band the camera eases
    /// back to, 8 to 22 with these defaults.
    /// </summary>
    public float zoomOutMin = 5;
    public float zoomOutMax = 25;
    public float zoomOffset = 3;
    /// <summary>
    /// Screen pixel margin used only by the eased clamp, which keeps the anchors this far outside
    /// the screen edges.
    /// </summary>
    public float panOffset = 35;

    public Transform cameraClampTopRight;
    public Transform cameraClampBottomLeft;

    private Vector3 touchStart;
    private float screenRatio = Screen.width / Screen.height;
    /// <summary>
    /// Set during a pinch so the next one-finger move re-anchors the drag instead of jumping by the
    /// distance the fingers moved.
    /// </summary>
    private bool isDraing = false; //Android 터치용

	private bool canMove;

    public Camera Camera {  get { return mainCamera; } }
    public static Vector2 ScreenCenterPos { get { return Instance.cameraTr.position; } }
    public bool CanMove { set { canMove = value; } }

    private void Awake()
	{
		mainCamera = Camera.main;
		cameraTr = transform;
	}

    private void Start()
    {
		float mapOffset = MapManager.Instance.MapWidth * 0.5f;
		// Anchors sit 15 units beyond each map end and 30 above and below: width 150 puts them at
		// (90, 30) and (-90, -30).
		mapOffset += 15f;
		cameraClampTopRight.position = new Vector2(mapOffset, 30f);
		cameraClampBottomLeft.position = new Vector2(-mapOffset, -30f);
	}

	private void Update()
	{
		// Movement stays off until ResetCamera or the CanMove setter turns it on.
		if (!canMove)
		{
			return;
		}

		// Input is ignored while the card grid is selected, so dragging cards does not pan the
		// camera.
		if (UICamera.selectedObject != null && UICamera.selectedObject.name.Equals("CardGrid"))
		{
			return;
		}

        AndroidInput();
    }

    private void EditorInput()
    {
        // 카메라를 드래그로 이동합니다
        if (Input.GetMouseButtonDown(0))
            touchStart = mainCamera.ScreenToWorldPoint(Input.mousePosition);
        else if (Input.GetMouseButton(0))
        {
            // Moving by the gap between the press point and the pointer's current world point
            // keeps the grabbed point under the pointer.
            Vector3 direction = touchStart - mainCamera.ScreenToWorldPoint(Input.mousePosition);
            cameraTr.position += direction;
            ClampCamera();
        }
        else
            LerpClampCamera(); // 드래그가 안 일어나는 동안 카메라가 이동불가 영역에 있을 때 부드럽게 되돌아 옴.

        // 마우스 스크롤로 줌인
        Zoom(Input.GetAxis("Mouse ScrollWheel"));
    }
  
	private void AndroidInput()
	{
        // 드래그
		if (Input.touchCount == 1) // 안드로이드
		{
            Touch touch = Input.GetTouch(0);

            // 동시에 두번 이상 터치하지 않기 위해
            // 마지막 터치에 대해서만 처리
            int mostLast = Input.touches.Length - 1;
            touch = Input.touches[mostLast];

            switch (touch.phase)
            {
                case TouchPhase.Began:
                    touchStart = mainCamera.ScreenToWorldPoint(touch.position);
                    break;

                case TouchPhase.Moved:
                    if (isDraing)
                    {
                        touchStart = mainCamera.ScreenToWorldPoint(touch.position);
                        isDraing = false;
                    }
                    // Same drag rule as the mouse path: the world gap from the start point is
                    // added to the camera position.
                    Vector3 direction = touchStart - mainCamera.ScreenToWorldPoint(touch.position);
                    cameraTr.position += direction;
                    break;
            }
        }

        // 핀치줌
        if (Input.touchCount == 2)
		{
			Touch touchZero = Input.GetTouch(0);
			Touch touchOne = Input.GetTouch(1);
			isDraing = true;
			
			// Previous positions come from subtracting this frame's delta, so the difference
			// measures how much the pinch widened during this frame.
			Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
			Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

			// 터치 사이의 length를 구함.
			float prevMagnitude = (touchZeroPrevPos - touchOnePrevPos).magnitude;
			float currentMagnitude = (touchZero.position - touchOne.position).magnitude;

			// 서로의 거리가 멀어지면 값은 (+)
			// 서로의 거리가 가까워이면 값은 (-)            
			float difference = currentMagnitude - prevMagnitude;

			// Spreading the fingers 100 pixels in a frame lowers the orthographic size by 1,
			// zooming in; Zoom keeps the result within zoomOutMin and zoomOutMax.
			Zoom(difference * 0.01f);
		}
		else
		{
            // 확대 축소가 일어나지 않는 동안 부드럽게 정상 상태로 맞춰짐.
            LerpClampZoom();
		}

		// 카메라가 화면 벗어남을 방지
		if (Input.touchCount > 0)
        {
            ClampCamera(); // 카메라 드래그 후 영역밖으로 벗어나면 즉시 풀어줌.
        }
		else
        {
            LerpClampCamera(); // 드래그, 핀치 줌 일때는 즉시 풀어주되, 모두 끝나면 부드럽게 되돌아오게함.
        }
	}

    void Zoom(float scrollAmount)
    {
        float newOrthoSize = Mathf.Clamp(mainCamera.orthographicSize - scrollAmount, zoomOutMin, zoomOutMax);
        
        mainCamera.orthographicSize = newOrthoSize;
    }
    void LerpClampZoom()
    {
        float newOrthoSize = mainCamera.orthographicSize;

        if (newOrthoSize < zoomOutMin + zoomOffset)
        {
            // Lerp by Time.deltaTime covers a fraction of the remaining gap each frame, so the
            // size reaches the band edge gradually.
            newOrthoSize = Mathf.Lerp(newOrthoSize, zoomOutMin + zoomOffset, Time.deltaTime);
            mainCamera.orthographicSize = newOrthoSize;
        }
        else if (newOrthoSize > zoomOutMax - zoomOffset)
        {
            newOrthoSize = Mathf.Lerp(newOrthoSize, zoomOutMax - zoomOffset, Time.deltaTime);
            mainCamera.orthographicSize = newOrthoSize;
        }

        ClampZ();
    }
    void LerpClampCamera()
	{
		// World units per screen pixel for an orthographic camera: size 10 on a 1000 pixel tall
		// screen gives 0.02.
		float ratio = (2 * mainCamera.orthographicSize) / Screen.height;
		Vector3 topRightPos = mainCamera.WorldToScreenPoint(cameraClampTopRight.position);
		Vector3 bottomLeftPos = mainCamera.WorldToScreenPoint(cameraClampBottomLeft.position);

		// Each check moves the camera part of the way back when an anchor comes within panOffset
		// pixels of the screen edge it must stay beyond.
		if (topRightPos.x - panOffset < Screen.width)
		{
			float screenPosX = (topRightPos.x - panOffset - Screen.width) * ratio;
			Vector3 moveVector = new Vector3(screenPosX, 0f, 0f);
			moveVector = cameraTr.TransformVector(moveVector);
            cameraTr.localPosition = Vector3.Lerp(cameraTr.position, cameraTr.position + moveVector, Time.deltaTime);
            ClampZ();
        }


        if (topRightPos.y - panOffset < Screen.height)
        {
            float screenPosY = (Screen.height + panOffset - topRightPos.y) * ratio;
            Vector3 moveVector = new Vector3(0f, -screenPosY, 0f);
            cameraTr.localPosition = Vector3.Lerp(cameraTr.position, cameraTr.position + moveVector, Time.deltaTime);
            ClampZ();
        }

        if (bottomLeftPos.x + panOffset > 0f)
        {
            float screenPosX = (bottomLeftPos.x + panOffset) * ratio;
            Vector3 moveVector = new Vector3(screenPosX, 0f, 0f);
            moveVector = cameraTr.TransformVector(moveVector);
            cameraTr.localPosition = Vector3.Lerp(cameraTr.position, cameraTr.position + moveVector, Time.deltaTime);
            ClampZ();
        }
        if (bottomLeftPos.y + panOffset > 0f)
        {
            float screenPosY = (bottomLeftPos.y + panOffset) * ratio;
            Vector3 moveVector = new Vector3(0f, screenPosY, 0f);
            cameraTr.localPosition = Vector3.Lerp(cameraTr.position, cameraTr.position + moveVector, Time.deltaTime);
            ClampZ();
        }
    }

    public void ResetCamera()
    {
        // Z is held at -100 here, and ClampZ restores it after every clamp move.
        cameraTr.position = new Vector3(0f, 0f, -100f);
        canMove = true;
	}
    void ClampZ()
    {
        cameraTr.position = new Vector3(cameraTr.position.x, cameraTr.position.y, -100);
	}
    void ClampCamera()
	{
		float ratio = (2 * mainCamera.orthographicSize) / Screen.height;
		Vector3 topRightPos = mainCamera.WorldToScreenPoint(cameraClampTopRight.position);
		Vector3 bottomLeftPos = mainCamera.WorldToScreenPoint(cameraClampBottomLeft.position);

		// An anchor on screen means the view has passed the allowed area, and its overshoot in
		// pixels times ratio is the world shift. A top-right anchor at x 900 on a 1000 pixel wide
		// screen with ratio 0.02 moves the camera 2 units left.
		if (topRightPos.x < Screen.width)
		{
			float screenPosX = (topRightPos.x - Screen.width) * ratio;
			Vector3 moveVector = new Vector3(screenPosX, 0f, 0f);
			moveVector = cameraTr.TransformVector(moveVector);
			cameraTr.localPosition += moveVector;
            ClampZ();
        }

        if (topRightPos.y < Screen.height)
        {
            float screenPosY = (Screen.height - topRightPos.y) * ratio;
            Vector3 moveVector = new Vector3(0f, -screenPosY, 0f);
            cameraTr.localPosition += moveVector;
            ClampZ();
        }
		
		if (bottomLeftPos.x > 0f)
        {
            float screenPosX = bottomLeftPos.x * ratio;
            Vector3 moveVector = new Vector3(screenPosX, 0f, 0f);
            moveVector = cameraTr.TransformVector(moveVector);
            cameraTr.localPosition += moveVector;
            ClampZ();
        }
		if (bottomLeftPos.y > 0f)
        {
            float screenPosY = bottomLeftPos.y * ratio;
            Vector3 moveVector = new Vector3(0f, screenPosY, 0f);
            cameraTr.localPosition += moveVector;
            ClampZ();
        }
    }
}
