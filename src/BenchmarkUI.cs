/*
 * Holds at most one noise computer, and its presence is the running state: Start builds a CPU or
 * GPU computer from the dropdown and toggles, and Stop disposes it. While one exists, OnUpdate
 * hands it the editor's latest settings, times one Compute plus GetResult with a Stopwatch and
 * keeps a running average. Hiding or destroying the panel stops the run, so no computer outlives
 * the visible panel.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;
using Debug = UnityEngine.Debug;

/// <summary>
/// Times the current noise on the CPU or the GPU: once started, every frame computes it once and
/// shows the last and the average time. The GPU result is drawn on the bench quad.
/// </summary>
public partial class BenchmarkUI : VisualElement, IToggleable
{
    readonly GameObject _quad;
    readonly NoiseToMaterial _noiseToMaterial;
    /// <summary>
    /// Null while idle; Running reads this, so Stop must clear it after disposing.
    /// </summary>
    ComputeNoiseBase _noiseComputer;

    readonly DropdownField _deviceField;
    readonly Toggle _optimizedToggle;
    readonly Toggle _parallelToggle;
    readonly Toggle _unityNoiseToggle;
    readonly Button _startButton;
    readonly Label _lastTimeLabel;
    readonly Label _averageTimeLabel;
    readonly Label _resultLabel;

    int _frames;
    /// <summary>
    /// Reset by Start; the average is this over _frames, e.g. runs of 2, 4 and 6 ms show 4 ms over
    /// 3 frames.
    /// </summary>
    double _totalMilliseconds;

    public VisualElement Target
    {
        get => UIManager.RightPanel;
        set => Debug.LogWarning("Cannot be set");
    }
    public bool Visible { get; set; }
    bool Running => _noiseComputer != null;

    public BenchmarkUI(GameObject quad)
    {
        _quad = quad;
        // One NoiseToMaterial serves the panel's whole life; each GPU computer gets it so its
        // results buffer reaches the quad's material.
        _noiseToMaterial = quad.AddComponent<NoiseToMaterial>();
        AddToClassList("noise-menu");

        Label title = new("Benchmark");
        title.AddToClassList(nameof(title));
        Add(title);

        _deviceField = new DropdownField("Compute on", new List<string> { "CPU", "GPU" }, 0);
        _optimizedToggle = new Toggle { text = "Optimized", value = true };
        _parallelToggle = new Toggle { text = "Compute Parallel" };
        _unityNoiseToggle = new Toggle { text = "Use Unity noise" };
        // One button both starts and stops; Start and Stop swap its text.
        _startButton = new Button(() => { if (Running) Stop(); else Start(); }) { text = "Start" };
        _startButton.AddToClassList("dark");
        _lastTimeLabel = new Label("Last: -");
        _averageTimeLabel = new Label("Average: -");
        _resultLabel = new Label("Result: -");

        Add(_deviceField);
        Add(_optimizedToggle);
        Add(_parallelToggle);
        Add(_unityNoiseToggle);
        Add(_startButton);
        Add(_lastTimeLabel);
        Add(_averageTimeLabel);
        Add(_resultLabel);
    }

    void Start()
    {
        NoiseDataContainer ndc = UIManager.CurrentNoiseData.GetNoiseDataStructs();
        // Any dropdown value other than GPU gives the CPU computer, and the Unity noise toggle
        // reaches only that one.
        _noiseComputer = _deviceField.value == "GPU"
            ? new ComputeGPUNoiseDataNaive(ndc, _noiseToMaterial, _optimizedToggle.value)
            : new ComputeCPUNoiseData(ndc, _optimizedToggle.value) { UseUnityNoise = _unityNoiseToggle.value };
        // Set after construction; the CPU computer reads it on each Compute, so it still takes
        // effect.
        _noiseComputer.ComputeParallel = _parallelToggle.value;
        _frames = 0;
        _totalMilliseconds = 0;
        _startButton.text = "Stop";
    }

    void Stop()
    {
        // The null check lets Hide and OnDestroy call this when nothing runs.
        _noiseComputer?.Dispose();
        _noiseComputer = null;
        _startButton.text = "Start";
    }

    /// <summary>
    /// Called every frame: while running, the current noise's settings reach the computer, and one
    /// computation with its read-back is timed.
    /// </summary>
    public void OnUpdate()
    {
        if (!Running) return;

        // Settings are re-read each frame, before the stopwatch starts, so editor changes apply
        // mid-run without their buffer rebuilds being timed.
        _noiseComputer.OnNoiseUpdate(UIManager.CurrentNoiseData.GetNoiseDataStructs());
        Stopwatch stopwatch = Stopwatch.StartNew();
        _noiseComputer.Compute();
        // The read-back is inside the timed span, so a GPU time includes waiting for the dispatch
        // to finish.
        float[] result = _noiseComputer.GetResult();
        stopwatch.Stop();

        _frames++;
        _totalMilliseconds += stopwatch.Elapsed.TotalMilliseconds;
        _lastTimeLabel.text = $"Last: {stopwatch.Elapsed.TotalMilliseconds:0.###} ms";
        _averageTimeLabel.text = $"Average: {_totalMilliseconds / _frames:0.###} ms over {_frames} frames";
        _resultLabel.text = $"Result: {result.Length} values, mean {result.Average():0.#####}";
    }

    public void OnDestroy()
    {
        Stop();
        // Stopping first releases the computer before the quad is destroyed.
        Object.Destroy(_quad);
    }

    public void Show()
    {
        Visible = true;
        // The benchmark and the texture editor share the right panel.
        if (UIManager.TextureEditorUI.Visible) UIManager.TextureEditorUI.Hide();
        UIManager.Instance.AddToRightPanel(this);
    }

    public void Hide()
    {
        Visible = false;
        Stop();
        if (Target.Contains(this)) Target.Remove(this);
    }

    public bool Toggle()
    {
        // Read from the tree: the noise preview may have taken the panel.
        Visible = Target.Contains(this);
        if (Visible) Hide(); else Show();
        return Visible;
    }
}
