using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands the touches to the objects under them: OnTouchDown when a touch begins, OnTouchDrag while
/// it moves or rests, OnTouchUp when it ends, and OnTouchExit to an object that a touch has left.
/// </summary>
public class TouchInput : MonoBehaviour
{
    public static bool InputEnabled = true;
    static Vector3 lastKnownTouchPosition;
    List<GameObject> touchedObjects = new List<GameObject>();

    public static bool MouseDown()
    {
        return Input.touches.Length > 0;
    }

    /// <summary>The screen position of the last touch seen, kept after it ends.</summary>
    public static Vector3 GetLastKnownTouchPosition()
    {
        return lastKnownTouchPosition;
    }

    void Update()
    {
        Touch[] touches = Input.touches;
        List<GameObject> objects = new List<GameObject>();
        foreach (Touch touch in touches) {
            RaycastHit hit;
            objects.Add(Physics.Raycast(Camera.main.ScreenPointToRay(touch.position), out hit) ? hit.collider.gameObject : null);
            lastKnownTouchPosition = touch.position;
        }
        foreach (GameObject left in touchedObjects) {
            if (left != null && !objects.Contains(left)) {
                left.SendMessage("OnTouchExit", null, SendMessageOptions.DontRequireReceiver);
            }
        }
        touchedObjects = objects;
        for (int i = 0; i < touches.Length; i++) {
            if (objects[i] != null) {
                objects[i].SendMessage(MessageFor(touches[i].phase), touches[i].position, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    static string MessageFor(TouchPhase phase)
    {
        switch (phase) {
            case TouchPhase.Began:
                return "OnTouchDown";
            case TouchPhase.Ended:
                return "OnTouchUp";
            default:
                return "OnTouchDrag";
        }
    }
}
