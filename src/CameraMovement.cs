/*
 * Moves this transform in three ways. A timed glide starts with MoveTo. Edge scrolling runs when
 * the pointer is near a screen border and the UI state is Free. Dragging follows the pointer over
 * this object's collider. Every path goes through CameraFixedPosition, which clamps x and y to
 * bounds that UpdateCameraSettings derives from the board collider's size and the camera's
 * half-extents. When the static arrival flag is set, a glide calls UIManager.UpdateState once it
 * gets close to its target.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class CameraMovement : MonoBehaviour
{
    bool autoMoving;

    Vector3 startMarker;
    Vector3 endMarker;
    float startTime;
    float journeyLength;
    /// <summary>
    /// Static, so every instance shares one flag. Update clears it right after calling UpdateState,
    /// so the call happens once per arrival.
    /// </summary>
    public static bool updateStateOnArrival;

    float scrollSpeed;

    float mapWidth;
    float mapHeight;

    Boundary boundary;

    [SerializeField]
    BoxCollider2D boardCollider;

    public int scrollBorderSize = 50;
    public float minScrollSpeed = 100f;
    public float maxScrollSpeed = 500f;
    public float autoMoveSpeed = 300f;
    [SerializeField]
    float endPointShift = 50f;

    Transform _transform;

    /// <summary>
    /// Each edge test is true when the mouse is within scrollBorderSize pixels of that screen edge.
    /// </summary>
    bool moveRight { get { return Input.mousePosition.x > Screen.width - scrollBorderSize; } }
    bool moveLeft { get { return Input.mousePosition.x < scrollBorderSize; } }
    bool moveTop { get { return Input.mousePosition.y > Screen.height - scrollBorderSize; } }
    bool moveBottom { get { return Input.mousePosition.y < scrollBorderSize; } }

    bool cameraMovingByMouse
    {
        get
        {
            return moveRight || moveLeft || moveTop || moveBottom;
        }
    }

    void Awake()
    {
        _transform = GetComponent<Transform>();
    }

    void Start()
    {
        _transform.position = Vector3.zero;

        UpdateCameraSettings(UIManager.instance.canvas.pixelRect.width, UIManager.instance.canvas.pixelRect.height);
    }

    public void UpdateCameraSettings(float resWidth, float resHeight)
    {
        float vertSize = Camera.main.orthographicSize;
        // The horizontal half-extent is the vertical half-size times the aspect ratio. For
        // example, orthographic size 5 at 1920x1080 gives 8.89.
        float horzSize = vertSize * resWidth / resHeight;

        boundary = new Boundary();
        // Bounds are set only when the view is narrower than the board. With a board 40 wide and
        // horzSize 8.89, the bounds are -11.11 and 11.11, so the view's edge stops at the board's
        // edge. The bounds are centred on the world origin because only the collider's size is
        // used.
        if (horzSize < boardCollider.size.x/2)
        {
            boundary.xMin = horzSize - boardCollider.size.x / 2;
            boundary.xMax = boardCollider.size.x / 2 - horzSize;
        }

        if (vertSize < boardCollider.size.y / 2)
        {
            boundary.yMin = vertSize - boardCollider.size.y / 2;
            boundary.yMax = boardCollider.size.y / 2-vertSize;
        }

        // Re-clamps the current position so it fits the new bounds right away.
        _transform.position = CameraFixedPosition(_transform.position);
    }

    void Update()
    {
        if (autoMoving)
        {
            float distCovered = (Time.time - startTime) * autoMoveSpeed;
            float fracJourney = distCovered / journeyLength;
            // Smootherstep, 6t^5-15t^4+10t^3, eases the start and end of the glide. At t=0.25 this
            // gives about 0.104, and at t=0.5 it gives 0.5. Vector3.Lerp clamps values above 1.
            fracJourney = fracJourney * fracJourney * fracJourney * (fracJourney * (6f * fracJourney - 15f) + 10f);

            if (fracJourney > 0)
            {
                _transform.position = Vector3.Lerp(startMarker, endMarker, fracJourney);
            }

            if(updateStateOnArrival)
            {
                // The test is a square 2*endPointShift wide around the target, so the state update
                // can fire before the glide has fully stopped.
                if (_transform.position.x >= endMarker.x - endPointShift && _transform.position.x < endMarker.x + endPointShift &&
                    _transform.position.y >= endMarker.y - endPointShift && _transform.position.y < endMarker.y + endPointShift)
                {
                    updateStateOnArrival = false;
                    UIManager.instance.UpdateState();
                }
            }

            // Near enough ends the glide on its target.
            if (Vector2.Distance(_transform.position, endMarker) < 0.1)
            {
                _transform.position = endMarker;
                autoMoving = false;
            }
        }
        else if (cameraMovingByMouse && !dragging && UIManager.instance.state == UIState.Free)
        {
            Vector3 pos = _transform.position;
            // Speed ramps by minScrollSpeed each frame and is capped at maxScrollSpeed, going 100,
            // 200, up to 500 with the defaults. The else branch resets it to 0.
            scrollSpeed += minScrollSpeed;
            scrollSpeed = Mathf.Clamp(scrollSpeed, 0, maxScrollSpeed);
            
            if (scrollSpeed > maxScrollSpeed)
            {
                scrollSpeed = maxScrollSpeed;
            }

            if (moveRight)
            {
                // The offset runs opposite to the edge, the same sign convention as MoveTo
                // negating its target. Right takes precedence over left, and top over bottom.
                pos.x -= scrollSpeed * Time.deltaTime;
            }
            else if (moveLeft)
            {
                pos.x += scrollSpeed * Time.deltaTime;
            }
            if (moveTop)
            {
                pos.y -= scrollSpeed * Time.deltaTime;
            }
            else if (moveBottom)
            {
                pos.y += scrollSpeed * Time.deltaTime;
            }

            _transform.position = pos;
        }
        else
        {
            scrollSpeed = 0;
        }
    }

    void LateUpdate()
    {
        // The position is clamped after edge scrolling or a glide. Dragging clamps itself in
        // OnMouseDrag.
        if (scrollSpeed > 0 || autoMoving)
        {
            _transform.position = CameraFixedPosition(_transform.position);
        }
    }

    public void MoveTo(Vector3 target)
    {
        startTime = Time.time;
        startMarker = _transform.position;
        // The target is negated and then clamped, so the glide ends inside the bounds and
        // journeyLength measures to the clamped point.
        endMarker = CameraFixedPosition(-1 * target);
        journeyLength = Vector3.Distance(startMarker, endMarker);
        autoMoving = true;
    }
    
    Vector3 CameraFixedPosition(Vector3 position)
    {
        // The boundary can still be unset if this runs before Start. In that case it is computed
        // from the canvas first.
        if (boundary == null)
        {
            UpdateCameraSettings(UIManager.instance.canvas.pixelRect.width, UIManager.instance.canvas.pixelRect.height);
        }

        Vector3 newPos = position;

        // With two or more touches the position is returned unclamped.
        if (Input.touchCount <= 1)
        {
            newPos.x = Mathf.Clamp(position.x, boundary.xMin, boundary.xMax);
            newPos.y = Mathf.Clamp(position.y, boundary.yMin, boundary.yMax);
            newPos.z = _transform.position.z;
        }

        return newPos;
    }

    private bool IsPointerOverUIObject()
    {
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        // Returns true when any EventSystem raycast target lies under the mouse.
        return results.Count > 0;
    }

    private bool dragging = false;
    private Vector3 offset;
    private Vector3 screenPoint;

    void OnMouseDown()
    {
        // A drag may start only when no glide or edge scroll is running and the pointer is not
        // over UI.
        bool cantTouch = autoMoving || cameraMovingByMouse;
        bool onUI = IsPointerOverUIObject();

        if (!cantTouch && !onUI)
        {
            screenPoint = Camera.main.WorldToScreenPoint(_transform.position);
            // The offset keeps the grabbed point fixed relative to the pointer. It is measured at
            // the object's own screen depth.
            offset = _transform.position - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z));

            dragging = true;
        }
    }

    bool IsPointerOverGameObject(int fingerId)
    {
        // Check if finger is over a UI element
        EventSystem eventSystem = EventSystem.current;
        // Returns true only when the finger is over a UI object and some object is currently
        // selected.
        return (eventSystem.IsPointerOverGameObject(fingerId)
            && eventSystem.currentSelectedGameObject != null);
    }

    void OnMouseDrag()
    {
        if (dragging)
        {
            Vector3 screenPosition = new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPoint.z);
            // The new position is the world point under the mouse plus the grab offset, clamped to
            // the bounds.
            Vector3 curPosition = Camera.main.ScreenToWorldPoint(screenPosition) + offset;
            _transform.position = CameraFixedPosition(curPosition);
        }
    }

    void OnMouseUp()
    {
        if(dragging)
        {
            // Clearing the flag lets edge scrolling resume, because Update skips edge scrolling
            // while a drag is active.
            dragging = false;
        }
    }
}
