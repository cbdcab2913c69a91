using UnityEngine.UIElements;

/// <summary>
/// A panel that can be shown in and hidden from its Target; Toggle returns whether it is now shown.
/// </summary>
public interface IToggleable
{
    VisualElement Target { get; set; }
    bool Visible { get; set; }
    void Show();
    void Hide();
    bool Toggle();
}
