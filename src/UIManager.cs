/*
 * Runs the editor's UI as a single scene object. Start builds a root with side-by-side left and
 * right panels, loads every saved noise into Noises, sets the current noise to the shared default,
 * and creates the benchmark, texture editor and loader views. It subscribes to NoiseLoader as an
 * INoiseGetter, and GetNoise swaps CurrentNoiseData while carrying over the preview's visibility
 * and target. The panel methods keep one shown element per panel, Update drives the benchmark each
 * frame, and OnDestroy disposes the loaded noises.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.UIElements;
using Color = UnityEngine.Color;

public class UIManager : MonoBehaviour, INoiseGetter
{
    public static UIManager Instance;
    public StyleSheet StyleSheet;
    [SerializeField] Gradient gradient;

    private VisualElement _root;
    public static VisualElement LeftPanel;
    public static VisualElement RightPanel;
    public MainButtons MainButtons {get; private set;}

    //Should only be changed by NoiseData
    public static NoiseData DefaultNoiseData{ get; private set;}
    public static NoiseData CurrentNoiseData { get; set; }

    //Never close these
    public static BenchmarkUI BenchmarkUI { get; private set; }
    public static TextureEditorUI TextureEditorUI { get; private set; }
    //-----
    public static NoiseLoader NoiseLoader {  get; private set; }
    public static TextureLoader TextureLoader {  get; private set; }

    public Dictionary<string, NoiseData> Noises { get; private set; } = new();

    void Start()
    {
        // A second manager destroys itself before touching the static panels or the noise data, so
        // the first instance keeps them.
        if (Instance != null)
        {
            Debug.LogError("Multiple instances of UIManager detected. Destroying the new instance.");
            Destroy(gameObject);
            return;
        }
        Instance = this;

        UIDocument doc = GetComponent<UIDocument>();
        _root = doc.rootVisualElement;

        // Add Stylesheet to root
        _root.styleSheets.Add(StyleSheet);

        VisualElement generalContainer = new();
        generalContainer.AddToClassList("horizontal");
        generalContainer.AddToClassList("grow");

        LeftPanel = new() { name = "LeftPanel" };
        LeftPanel.AddToClassList("grow");
        LeftPanel.AddToClassList("size-100");

        RightPanel = new() { name = "RightPanel" };
        RightPanel.AddToClassList("grow");
        RightPanel.AddToClassList("size-100");

        generalContainer.Add(LeftPanel);
        generalContainer.Add(RightPanel);

        
        _root.Add(generalContainer);

        LoadNoisesFromFiles();

        // The default is created once and reused when the manager starts again, so it is kept.
        if (CurrentNoiseData != DefaultNoiseData) CurrentNoiseData?.Dispose();
        DefaultNoiseData ??= new NoiseData();
        CurrentNoiseData = DefaultNoiseData;

        //Single Instances
        BenchmarkUI = new(Instantiate(Resources.Load<GameObject>("Prefabs/BenchQuad")));
        // TextureEditorUI is built with the default noise data, since CurrentNoiseData was just
        // set to it.
        TextureEditorUI = new(CurrentNoiseData);
        NoiseLoader = new();
        TextureLoader = new();

        //Per Target Instances
        NoiseLoader.Subscribe(this);
        NoiseLoader.Target = _root;
        TextureLoader.Target = _root;

        // Add the Button Sidebar to the UI
        MainButtons = MainButtons.Instance;
        _root.Add(MainButtons);
    }


    void Update()
    {
        BenchmarkUI?.OnUpdate();
    }

    void OnDestroy()
    {
        // Only the registered instance cleans up, so a duplicate destroyed in Start does not
        // dispose the shared state; clearing Instance lets a later manager register.
        if (Instance != this)
            return;

        //Single Instance
        foreach (NoiseData nd in Noises.Values)
        {
            nd.Dispose();
        }

        //individual
        BenchmarkUI.OnDestroy();

        Instance = null;
    }

    private void LoadNoisesFromFiles()
    {
        // Entries are disposed before being dropped. Files whose data loads as null are skipped,
        // and each file name becomes the key.
        foreach (NoiseData nd in Noises.Values) { nd.Dispose(); }
        Noises.Clear();

        IEnumerable<string> keys = SaveLoadSystem.GetNoiseDataFileNames();
        foreach (string key in keys)
        {
            NoiseDataContainer noiseSettings = SaveLoadSystem.LoadNoiseData(key);
            if (noiseSettings != null)
            {
                Noises[key] = new(noiseSettings, key);
            }
        }
    }

    public void GetNoise(NoiseData nd) 
    {
        // Before switching, this captures the old preview's visibility and target and whether the
        // old data is shown in the left panel, then clears the old target so only the new preview
        // uses it. CurrentNoiseData must already be set, which Start ensures.
        bool visible = CurrentNoiseData.NoisePreview.Visible;
        VisualElement target = CurrentNoiseData.NoisePreview.Target;
        bool wasInDisplay = LeftPanel.Contains(CurrentNoiseData);
        CurrentNoiseData.NoisePreview.Target = null;

        CurrentNoiseData = nd;
        CurrentNoiseData.NoisePreview.Visible = visible;
        CurrentNoiseData.NoisePreview.Target = target;
        if (wasInDisplay)
        {
            CurrentNoiseData.Show();
        }
    }
    public void AddToLeftPanel(VisualElement element)
    {
        // Children() limits the check to direct children. An element already there is left as is;
        // otherwise the panel is emptied so it holds only the new element.
        if (LeftPanel.Children().Contains(element))
            return;

        if (LeftPanel.childCount > 0)
            LeftPanel.Clear();

        LeftPanel.Add(element);
    }

    public void AddToRightPanel(VisualElement element)
    {
        // Follows the same one-element rule as the left panel, but uses Contains for the check.
        if (RightPanel.Contains(element))
            return;

        if (RightPanel.childCount > 0)
            RightPanel.Clear();

        RightPanel.Add(element);
    }
}
