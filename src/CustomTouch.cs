using UnityEngine;

/// <summary>
/// One touch of the frame, copied from Input.GetTouch (or made from the mouse), so Menus can
/// drop touches that belong to the UI.
/// </summary>
public class CustomTouch
{
    public int fingerId;
    public Vector2 position;
    public TouchPhase phase;
    public Vector2 delta;
    public float time;
}

/// <summary>
/// Whether a pointer was over a UI object in a frame.
/// </summary>
public class TouchObject
{
    public int TouchID;
    public bool IsOverObject;

    public TouchObject(int ID, bool OverObject)
    {
        TouchID = ID;
        IsOverObject = OverObject;
    }
}
