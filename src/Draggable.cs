/*
 * Lets a UI element be dragged: drag start records the pointer offset, picks its bounds (the
 * parent or the shared canvas) and reparents to the canvas; each drag step moves it under the
 * mouse, reverting any move that leaves the bounds; drop restores the old parent and calls the
 * drop delegate. Update returns it to its local origin after two seconds out of bounds.
 */
using UnityEngine;
using UnityEngine.EventSystems;
public delegate void DropDelegate(GameObject draggable, Vector2 pointerPosition);

public class Draggable : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// Shared by every instance and must be set before a drag starts, since it is both the drag
    /// parent and the default bounds.
    /// </summary>
    public static RectTransform canvasTransform;
    public bool parentOnly;
    public DropDelegate dropDelegate;

    private RectTransform rt;
    private RectTransform parentTransform;
    private RectTransform boundsTransform;
    Vector2 delta;
    /// <summary>
    /// World-space gap between element and pointer at drag start, so the element doesn't jump to
    /// the pointer.
    /// </summary>
    Vector3 offset;
    Camera camMain;

    private float timeReturn;

    void Awake()
    {
        rt = GetComponent<RectTransform>();
        camMain = Camera.main;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        //отдаление от центра при наведении
        offset = transform.position - GetScreenPoint();
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, eventData.position, camMain, out delta);
        
        delta *= UIManager.scale;

        //перемещение в канвас
        parentTransform = transform.parent.GetComponent<RectTransform>();
        //устанавливаем ограничения для перемещения
        if (parentOnly)
        {
            boundsTransform = parentTransform;
        }
        else
        {
            boundsTransform = canvasTransform;
        }
        // With true, the world position is kept, so the element stays under the pointer.
        rt.SetParent(canvasTransform, true);
    }

    public void OnDrag(PointerEventData eventData)
    {

        // Drag steps with the pointer outside the bounds rectangle are ignored.
        bool containterBounds = RectTransformUtility.RectangleContainsScreenPoint(boundsTransform, eventData.position, camMain);


        // The pointer must stay over 40 pixels from each edge; on a 1920-wide screen x must lie
        // strictly between 40 and 1880.
        bool pointerInScreen = Input.mousePosition.x + 40 < Screen.width &&
            Input.mousePosition.x - 40 > 0 &&
            Input.mousePosition.y + 40 < Screen.height &&
            Input.mousePosition.y - 40 > 0;

        
        if(containterBounds && pointerInScreen)
        {
            Vector3 last = transform.position;

            Vector3 PointerPosition = camMain.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
            transform.position = new Vector3(PointerPosition.x, PointerPosition.y, 0f) + offset;
            // False means outside the bounds: revert to last.
            if (!InsideLimits())
                transform.position = last;
        }



    }

    private Vector3 GetScreenPoint() {
		return camMain.ScreenToWorldPoint (new Vector3 (Input.mousePosition.x, Input.mousePosition.y, 0));
	}

	private bool InsideLimits() {
		return RectTransformUtility.RectangleContainsScreenPoint (boundsTransform, camMain.WorldToScreenPoint(transform.position), camMain);
	}

	public void OnEndDrag(PointerEventData eventData)
    {
        // The recorded parent is restored before the delegate runs, so the delegate sees the
        // original hierarchy.
        rt.SetParent(parentTransform, true);
        if(dropDelegate != null)
        {
            dropDelegate(gameObject, eventData.position);
        }
    }

    private void Update()
    {
        // boundsTransform is null until the first drag, so nothing happens before then.
        if (boundsTransform != null && !InsideLimits())
        {
            timeReturn += Time.deltaTime;
            // At 60 fps about 120 consecutive out-of-bounds frames reach 2 seconds.
            if (timeReturn >= 2)
                transform.localPosition = Vector3.zero;
        }
        else
        {
            timeReturn = 0;
        }
    }

}
