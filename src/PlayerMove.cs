/*
 * Moves the player object by touch or mouse drag and by UI move events, and keeps it inside the
 * boundary box. OnBeginDrag records the player's start position, the press point and the pointer
 * ID. OnDrag offsets that start by the scaled world-space distance dragged. ResetPressPosition
 * rebases both, so later drag events continue from where the player is now.
 */
using UnityEngine;
using UnityEngine.EventSystems;




public class PlayerMove : MonoBehaviour, IDragHandler, IBeginDragHandler, IMoveHandler
{

    private Vector3 startPosition;
    public  Vector3 movedVector;
    public Vector2 pressPosition;
    private int pointerID = -1;
    

    public BoxCollider2D boundary;


    public void OnBeginDrag(PointerEventData eventData)
    {
        startPosition = DataManager.instance.playerObject.transform.localPosition;
        
        pressPosition = eventData.pressPosition;
        pointerID = eventData.pointerId;
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Only the pointer that began the drag moves the player; other fingers are ignored.
        if (eventData.pointerId != pointerID)
            return;
     
        movedVector = Camera.main.ScreenToWorldPoint(eventData.position) - Camera.main.ScreenToWorldPoint(pressPosition);

        

        // Example: with controlSensitivity 1.5 and the pointer 2 world units right of the press
        // point, the player sits 3 units right of its start position.
        DataManager.instance.playerObject.transform.localPosition =
            movedVector * DataManager.instance.playerInfo.controlSensitivity + startPosition;



        // ClosestPoint returns an inside point unchanged, so only a position outside the boundary
        // is pulled onto its edge.
        if (boundary.bounds.SqrDistance(DataManager.instance.playerObject.transform.localPosition) >= 0)
        {
            DataManager.instance.playerObject.transform.localPosition = boundary.bounds.ClosestPoint(DataManager.instance.playerObject.transform.localPosition);
        }



    }

    public void ResetPressPosition()
    {
        startPosition = DataManager.instance.playerObject.transform.localPosition;

        if (Application.isMobilePlatform)
        {
            // pointerID is a finger ID, not an index into the touches
            for (int i = 0; i < Input.touchCount; i++)
            {
                // If no current touch has the stored finger ID, pressPosition keeps its old value.
                if (Input.GetTouch(i).fingerId == pointerID)
                    pressPosition = Input.GetTouch(i).position;
            }
        }    
        else
        {
            pressPosition = Input.mousePosition;
        }

    }

    public void OnMove(AxisEventData eventData)
    {
        Debug.Log("Key Pressed");
        Vector3 newPos;

        // Each move event shifts x and y by the axis vector times controlSensitivity; z is kept.
        newPos = new Vector3(DataManager.instance.playerObject.transform.localPosition.x + eventData.moveVector.x * DataManager.instance.playerInfo.controlSensitivity,
            DataManager.instance.playerObject.transform.localPosition.y + eventData.moveVector.y * DataManager.instance.playerInfo.controlSensitivity,
            DataManager.instance.playerObject.transform.localPosition.z);

        DataManager.instance.playerObject.transform.localPosition = newPos;

        if (boundary.bounds.SqrDistance(DataManager.instance.playerObject.transform.localPosition) >= 0)
        {
            DataManager.instance.playerObject.transform.localPosition = boundary.bounds.ClosestPoint(DataManager.instance.playerObject.transform.localPosition);
        }

    }
}
