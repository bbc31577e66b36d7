/// <summary>
/// Callbacks of the popups and the text input.
/// </summary>
public delegate void SinglePopupCallback();
public delegate void DoublePopupCallback(bool Which);
public delegate string TokeniserCallback(string Text);
public delegate void VoidCallbackString(string Text);
public delegate bool BooleanCallbackString(string Text);
