/*
 * Builds the texture editor panel, which pairs a list of colour bands and a multiply-with-noise
 * toggle with one selected NoiseData, and keeps a TexturePreview in step with both. Band or toggle
 * changes go through OnTextureUpdate. Noise changes arrive on the NoiseData's
 * OnValueChangedCallback at OnNoiseUpdate, which sets the z resolution to 1 before passing them
 * on. Saving writes a TextureData through SaveLoadSystem and records it in
 * UIManager.TextureLoader, and loading comes back through SetTextureData. Show and Hide place the
 * editor in UIManager.RightPanel and move the noise and texture previews between panels depending
 * on whether the noise is visible.
 */
using UnityEngine;
using UnityEngine.UIElements;
using Debug = UnityEngine.Debug;

[UxmlElement]
public partial class TextureEditorUI : VisualElement, INoiseGetter, IToggleable
{
    NoiseData _noiseData;
    Toggle _multiplyWNoise;

    /// <summary>
    /// The editor always lives in UIManager.RightPanel; assignments are only logged and ignored.
    /// </summary>
    public VisualElement Target
    {
        get => UIManager.RightPanel;
        set => Debug.LogWarning("Cannot be set");
    }
    public bool Visible { get; set; }

    public readonly TextureColorListField TextureColorFields;
    Button _noiseDataBtn;
    VisualElement _noisePreviewTarget;
    
    public TexturePreview TexturePreview { get; private set; }
    public string TextureName = "Default";
    TextField _textureNameField;

    public TextureEditorUI()
    {   
        TextureColorFields = new TextureColorListField(){text = "Colorinos"};
        TextureColorFields.OnTextureColorChanged += OnTextureUpdate;

        // Uses whatever noise is current in UIManager, while the other constructor makes its
        // argument the current noise.
        _noiseData = UIManager.CurrentNoiseData;
        _noiseData.OnValueChangedCallback += OnNoiseUpdate;

        TexturePreview = new TexturePreview(_noiseData.GetNoiseDataStructs(), GetTextureColorStructs());
        // The TexturePreview constructor already took a container once; this pass goes through the
        // editor's OnNoiseUpdate, which sets Resolution.z to 1 first.
        OnNoiseUpdate(_noiseData.GetNoiseDataStructs());
        
        BuildUI();
    }

    public TextureEditorUI(NoiseData noiseData)
    {
        TextureColorFields = new TextureColorListField(){text = "Colorinos"};
        _noiseData = noiseData;
        _noiseData.OnValueChangedCallback += OnNoiseUpdate;
        UIManager.CurrentNoiseData = noiseData;
        TexturePreview = new TexturePreview(noiseData.GetNoiseDataStructs(), GetTextureColorStructs());
        TextureColorFields.OnTextureColorChanged += OnTextureUpdate;
        OnNoiseUpdate(_noiseData.GetNoiseDataStructs());
        BuildUI();
    }

    void BuildUI()
    {
        AddToClassList("noise-menu");

        Label title = new("Texture Editor");
        title.AddToClassList(nameof(title));
        Add(title);

        ScrollView scrollView = new ScrollView();   
        scrollView.AddToClassList("grow");
        Add(scrollView);
 

        _textureNameField = new TextField("Texture Name"){value = "Texture Name"};
        scrollView.Add(_textureNameField);

        Foldout noiseDataFoldout = new Foldout(){text = "Noise Data"};
        scrollView.Add(noiseDataFoldout);

        // Empty host that Show assigns as the NoisePreview's Target, so the noise preview appears
        // inside this foldout while the editor is open.
        _noisePreviewTarget = new VisualElement();
        noiseDataFoldout.Add(_noisePreviewTarget);      

        _noiseDataBtn = new Button(() => _noiseData.Toggle()){text = "Selected Noise: " + _noiseData.NoiseName};
        _noiseDataBtn.AddToClassList("grow");
        noiseDataFoldout.Add(_noiseDataBtn);
        Button loadNoiseButton = new Button(() => UIManager.NoiseLoader.Toggle()){text = "Load Noise"};
        loadNoiseButton.AddToClassList("dark");
        noiseDataFoldout.Add(loadNoiseButton);

        // Adding fields for texture colour data
        _multiplyWNoise = new Toggle(){text = "Multply with noise"};
        _multiplyWNoise.RegisterValueChangedCallback((evt => OnTextureUpdate()));
        scrollView.Add(_multiplyWNoise);

        scrollView.Add(TextureColorFields);

       
        // ------------------- //
        // BOTTOM BAR
        // ------------------- //
        // Load and saves:
        VisualElement saveLoadBarWraper = new();
        saveLoadBarWraper.AddToClassList("horizontal");
        saveLoadBarWraper.AddToClassList("grow");
        saveLoadBarWraper.AddToClassList("height-25");
        saveLoadBarWraper.AddToClassList("end");
        Add(saveLoadBarWraper);

        // SAVE
        Button saveButton = new Button
        {
            text = "Save",
        };
        saveButton.AddToClassList("grow");
        saveButton.AddToClassList("dark");
        saveButton.clicked += SaveTextureData;
        saveLoadBarWraper.Add(saveButton);
     
        // LOAD
        Button loadButton = new Button
        {
            text = "Load",
        };
        loadButton.AddToClassList("grow");
        loadButton.AddToClassList("dark");
        loadButton.clicked += () => UIManager.TextureLoader.Toggle();
        saveLoadBarWraper.Add(loadButton);

        // Reload
        Button reloadFromFile = new Button
        {
            text = $"Reload from file"
        };
        reloadFromFile.AddToClassList("grow");
        reloadFromFile.AddToClassList("dark");
        reloadFromFile.clicked += ReloadTextureFromFile;
        saveLoadBarWraper.Add(reloadFromFile);
    }

    public void GetNoise(NoiseData noiseData)
    {
        // Unsubscribing first stops the previously selected noise from still driving the preview.
        if (_noiseData != null) _noiseData.OnValueChangedCallback -= OnNoiseUpdate;

        _noiseData = noiseData;
        _noiseDataBtn.text = "Selected noise: " + _noiseData.NoiseName;
        _noiseData.OnValueChangedCallback += OnNoiseUpdate;

        // Pushes the new noise to the preview at once instead of waiting for its next change.
        OnNoiseUpdate(_noiseData.GetNoiseDataStructs());

        UIManager.CurrentNoiseData = noiseData;
    }

    public void OnNoiseUpdate(NoiseDataContainer ndc)
    {
        ndc.Data.Resolution.z = 1;
        TexturePreview.OnNoiseUpdate(ndc);
    }

    public void OnTextureUpdate()
    {
        // Sends the full list of enabled bands and the toggle state on each change, whichever of
        // them changed.
        var list = GetTextureColorStructs();
        TexturePreview.OnTextureUpdate(list);
        TexturePreview.SetMultiplyWithNoise(_multiplyWNoise.value);
    }

    private System.Collections.Generic.List<TextureColorStruct> GetTextureColorStructs()
    {
        var structArray = new System.Collections.Generic.List<TextureColorStruct>();
        foreach (TextureColorField item in TextureColorFields.ItemList)
        {
            // Disabled rows are left out, so the list may be empty; the preview then pads its
            // buffer to one element.
            if(item.enabledSelf)structArray.Add(item.GetStruct());
        }
        return structArray;
    }

    /// <summary>
    /// Saves the editor's state under the name typed in the "Texture Name" field, which becomes
    /// the current name, and lists it in the texture loader.
    /// </summary>
    void SaveTextureData()
    {
        TextureName = _textureNameField.value;
        TextureData txd = new()
        {
            Name = TextureName,
            TextureColors = GetTextureColorStructs().ToArray(),
            MultiplyWithNoise = _multiplyWNoise.value,
            NoiseName = _noiseData.NoiseName
        };
        SaveLoadSystem.SaveTextureData(txd);
        // The indexer replaces an entry of the same name, so saving twice under one name keeps one
        // list entry.
        UIManager.TextureLoader.TextureDataDict[TextureName] = txd;
    }

    void ReloadTextureFromFile()
    {
        // Reads by TextureName, the name last saved or loaded, not the text field: typing a new
        // name without saving still reloads the old file.
        TextureData txd = SaveLoadSystem.LoadTextureData(TextureName);
        if (txd == null)
        {
            Debug.LogWarning($"No saved texture named '{TextureName}'");
            return;
        }
        SetTextureData(txd);
    }

    /// <summary>
    /// Takes on a texture's name, bands and toggle, and its noise where that is saved.
    /// </summary>
    public void SetTextureData(TextureData txd)
    {
        TextureName = txd.Name;
        // Setting these without notification keeps the toggle's callback from firing on
        // half-applied data; the SetColors call below refreshes the preview once with both.
        _textureNameField.SetValueWithoutNotify(txd.Name);
        _multiplyWNoise.SetValueWithoutNotify(txd.MultiplyWithNoise);
        // Raises OnTextureColorChanged, so the preview gets the bands and the toggle.
        TextureColorFields.SetColors(txd.TextureColors);

        // A missing or unknown noise name leaves the current noise selected.
        if (txd.NoiseName != null && UIManager.Instance.Noises.TryGetValue(txd.NoiseName, out NoiseData noiseData))
        {
            GetNoise(noiseData);
        }
    }

    public void Show()
    {
        Visible = true;

        // Only one noise is current at a time: the old one is hidden and this editor's noise takes
        // its place, reshown if the old one was on screen.
        if (UIManager.CurrentNoiseData != _noiseData)
        {
            var noiseWasVisible = UIManager.CurrentNoiseData.Visible;
            UIManager.CurrentNoiseData.Hide();
            UIManager.CurrentNoiseData = _noiseData;
            if (noiseWasVisible) _noiseData.Show();
        }

        UIManager.BenchmarkUI.Hide();

        _noiseData.NoisePreview.Target = _noisePreviewTarget;
        // The left panel gets the texture preview only while the noise is hidden; with the noise
        // visible the texture preview is detached.
        TexturePreview.Target = 
            UIManager.CurrentNoiseData.Visible ? null : UIManager.LeftPanel;

        // Clearing removes whatever was in the right panel before this editor is added.
        Target.Clear();
        Target.Add(this);

        UIManager.NoiseLoader.Subscribe(this);
        MainButtons.TextureEditorBtn.SetActiveButton();
        _noiseData.OnValueChangedCallback += OnNoiseUpdate;
    }

    public void Hide()
    {
        Visible = false;
        UIManager.NoiseLoader.Unsubscribe(this);
        TexturePreview.Target = null;
        Target.Clear();
        MainButtons.TextureEditorBtn.SetInactiveButton();
        _noiseData.OnValueChangedCallback -= OnNoiseUpdate;
        // The noise preview leaves the foldout and returns to the right panel if the noise is
        // still shown; otherwise it is detached.
        _noiseData.NoisePreview.Target = 
            UIManager.CurrentNoiseData.Visible ? UIManager.RightPanel : null;
    }

    public bool Toggle()
    {
        if (Visible) Hide(); else Show();
        return Visible;
    }
}
