using UnityEngine.UIElements;

/// <summary>
/// The sidebar: one button each for the noise editor, the texture editor and the benchmark.
/// </summary>
[UxmlElement]
public partial class MainButtons : VisualElement
{
    static MainButtons _instance;
    public static MainButtons Instance => _instance ??= new MainButtons();

    public static MainButton TextureEditorBtn => Instance._textureEditorBtn;
    readonly MainButton _textureEditorBtn;

    public MainButtons()
    {
        AddToClassList("sidebar");

        Add(new MainButton(() => UIManager.CurrentNoiseData.Toggle()) { text = "Noise Editor" });
        _textureEditorBtn = new MainButton(() => UIManager.TextureEditorUI.Toggle()) { text = "Texture Editor" };
        Add(_textureEditorBtn);
        Add(new MainButton(() => UIManager.BenchmarkUI.Toggle()) { text = "Benchmark" });
    }
}

/// <summary>
/// A sidebar button that can be marked as the open one.
/// </summary>
public class MainButton : Button
{
    public MainButton(System.Action clickEvent) : base(clickEvent)
    {
        AddToClassList("main-button");
    }

    public void SetActiveButton()
    {
        AddToClassList("active");
    }

    public void SetInactiveButton()
    {
        RemoveFromClassList("active");
    }
}
