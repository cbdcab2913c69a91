using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.UIElements;

/// <summary>
/// The noise editor: one noise's settings and filters, its preview, and saving it under its name.
/// Every edit sends a fresh container through OnValueChangedCallback.
/// </summary>
[UxmlElement]
public partial class NoiseData : VisualElement, IToggleable, IDisposable
{
    public string NoiseName { get; private set; }
    public NoisePreview NoisePreview { get; private set; }
    public event Action<NoiseDataContainer> OnValueChangedCallback;

    public VisualElement Target
    {
        get => UIManager.LeftPanel;
        set => Debug.LogWarning("Cannot be set");
    }
    public bool Visible { get; set; }

    SliderInt _dimensionsField;
    Int4Field _resolutionField;
    Vector4Field _scaleField;
    NoiseFilterListField _noiseFilters;
    NoiseFilterListField _dwFilters;

    /// <summary>
    /// The default noise: 2D, 256x256, with one noise filter.
    /// </summary>
    public NoiseData()
    {
        NoiseDataS data = new() { Dimensions = 2, Resolution = new uint3(256, 256, 1), Scale = 1 };
        BuildUI("Default Noise", data, new List<NoiseFilter> { new(this) }, new List<NoiseFilter>());
    }

    public NoiseData(NoiseDataContainer ndc, string name)
    {
        BuildUI(name, ndc.Data,
            ndc.NoiseFilters.Select(filter => new NoiseFilter(this, filter)).ToList(),
            ndc.DWFilters.Select(filter => new NoiseFilter(this, filter)).ToList());
    }

    void BuildUI(string name, NoiseDataS data, List<NoiseFilter> noiseFilters, List<NoiseFilter> dwFilters)
    {
        NoiseName = name;
        NoisePreview = new NoisePreview();
        AddToClassList("noise-menu");

        Label title = new("Noise Editor");
        title.AddToClassList(nameof(title));
        Add(title);

        ScrollView scrollView = new();
        scrollView.AddToClassList("grow");
        Add(scrollView);

        TextField nameField = new("Noise Name") { value = name };
        nameField.RegisterValueChangedCallback(evt => NoiseName = evt.newValue);
        scrollView.Add(nameField);

        _dimensionsField = new SliderInt("Dimensions", 1, 4) { value = (int)data.Dimensions, showInputField = true };
        _dimensionsField.RegisterValueChangedCallback(evt => MarkDirty(false));
        scrollView.Add(_dimensionsField);

        _resolutionField = new Int4Field("Resolution") { MinValue = 1 };
        _resolutionField.SetValueWithoutNotify(new int4((int)data.Resolution.x, (int)data.Resolution.y, (int)data.Resolution.z, 1));
        _resolutionField.RegisterValueChangedCallback(evt => MarkDirty(false));
        scrollView.Add(_resolutionField);

        _scaleField = new Vector4Field("Scale") { value = data.Scale };
        _scaleField.RegisterValueChangedCallback(evt => MarkDirty(false));
        scrollView.Add(_scaleField);

        _noiseFilters = new NoiseFilterListField(this, noiseFilters) { text = "Noise Filters" };
        scrollView.Add(_noiseFilters);
        _dwFilters = new NoiseFilterListField(this, dwFilters) { text = "Domain Warp Filters" };
        scrollView.Add(_dwFilters);

        VisualElement buttonBar = new();
        buttonBar.AddToClassList("horizontal");
        buttonBar.AddToClassList("height-25");
        Add(buttonBar);

        Button saveButton = new(Save) { text = "Save" };
        saveButton.AddToClassList("grow");
        saveButton.AddToClassList("dark");
        buttonBar.Add(saveButton);

        Button loadButton = new(() => UIManager.NoiseLoader.Toggle()) { text = "Load Noise" };
        loadButton.AddToClassList("grow");
        loadButton.AddToClassList("dark");
        buttonBar.Add(loadButton);

        MarkDirty(false);
    }

    /// <summary>
    /// A fresh container from the editor's state.
    /// </summary>
    public NoiseDataContainer GetNoiseDataStructs()
    {
        NoiseFilterS[] noiseFilters = _noiseFilters.ItemList.Select(filter => filter.GetStruct()).ToArray();
        NoiseFilterS[] dwFilters = _dwFilters.ItemList.Select(filter => filter.GetStruct()).ToArray();
        int4 resolution = _resolutionField.value;
        return new NoiseDataContainer
        {
            Data = new NoiseDataS
            {
                Dimensions = (uint)_dimensionsField.value,
                Resolution = new uint3((uint)resolution.x, (uint)resolution.y, (uint)resolution.z),
                Scale = _scaleField.value,
                NoiseFiltersCount = (uint)noiseFilters.Length,
                DWFiltersCount = (uint)dwFilters.Length
            },
            NoiseFilters = noiseFilters,
            DWFilters = dwFilters
        };
    }

    /// <summary>
    /// Called on every edit: unless silent, the preview and OnValueChangedCallback get the new
    /// settings.
    /// </summary>
    public void MarkDirty(bool silent)
    {
        // The filter lists call this while the editor is still being built.
        if (silent || _dwFilters == null) return;

        NoiseDataContainer ndc = GetNoiseDataStructs();
        NoisePreview.OnNoiseUpdate(ndc);
        OnValueChangedCallback?.Invoke(ndc);
    }

    void Save()
    {
        SaveLoadSystem.SaveNoiseData(NoiseName, GetNoiseDataStructs());
        UIManager.Instance.Noises[NoiseName] = this;
    }

    /// <summary>
    /// The editor goes in the left panel and its preview in the right one, unless the texture
    /// editor holds the preview. All noises share the preview material, so it takes this noise.
    /// </summary>
    public void Show()
    {
        Visible = true;
        UIManager.Instance.AddToLeftPanel(this);
        if (UIManager.TextureEditorUI?.Visible != true)
        {
            UIManager.Instance.AddToRightPanel(NoisePreview);
            NoisePreview.Target = UIManager.RightPanel;
        }
        NoisePreview.OnNoiseUpdate(GetNoiseDataStructs());
    }

    public void Hide()
    {
        Visible = false;
        if (UIManager.LeftPanel.Contains(this)) UIManager.LeftPanel.Remove(this);
        if (NoisePreview.Target == UIManager.RightPanel) NoisePreview.Target = null;

        // The texture preview takes the left panel back while the texture editor is open.
        if (UIManager.TextureEditorUI?.Visible == true)
            UIManager.TextureEditorUI.TexturePreview.Target = UIManager.LeftPanel;
    }

    public bool Toggle()
    {
        // Read from the tree: another noise or the texture preview may have taken the panel.
        Visible = UIManager.LeftPanel.Contains(this);
        if (Visible) Hide(); else Show();
        return Visible;
    }

    public void Dispose()
    {
        NoisePreview.Dispose();
    }
}
