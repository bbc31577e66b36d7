/// <summary>
/// Re-raises UI clicks for a VR controller's pointer; RaiseClick is null until a controller
/// script sets it.
/// </summary>
public static class TouchEventsDispatcher
{
    public static System.Action RaiseClick;
}

/// <summary>
/// The VR controller; none is ever connected on this platform.
/// </summary>
public static class GoogleVRControllerInput
{
    public static bool IsControllerConnected()
    {
        return false;
    }
}
