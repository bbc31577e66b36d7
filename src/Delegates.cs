// A popup's one-button callback is the same callable as CompilerGenerated.ao (the civ link request passes
// new ao(...) where a SinglePopupCallback is taken), so the name stands for that type.
global using SinglePopupCallback = CompilerGenerated.ao;

/// <summary>
/// Callbacks of the popups and the text input.
/// </summary>
public delegate void DoublePopupCallback(bool Which);
public delegate string TokeniserCallback(string Text);
public delegate void VoidCallbackString(string Text);
public delegate bool BooleanCallbackString(string Text);

namespace CompilerGenerated
{
    // Callback types of the compiled generator classes (Game and Menus) and the popups.
    public delegate void f(int Value);
    public delegate void ao();
    public delegate void jl(string[] Data);
    public delegate string gy(string Text);
}
