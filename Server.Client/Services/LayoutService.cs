using Microsoft.JSInterop;

namespace Server.Client.Services;

/// <summary>
/// Hands what a keyboard-wedge scanner types (collected by the page script) to the page that
/// listens for it.
/// </summary>
public class LayoutService
{
    public event Action<string>? OnTextInputAction;

    [JSInvokable]
    public void TextInput(string text) => OnTextInputAction?.Invoke(text);
}
