/*
 * Previews noise through an Image bound to the CustomRenderTexture loaded from
 * "Materials/NoisePreviewRT", and drives that texture's material with GPU buffers. OnNoiseUpdate
 * takes a NoiseDataContainer and scales its noise by the resolution. It then uploads the settings
 * and any noise and DW filter arrays as ComputeBuffers, releasing the previous set first through
 * Dispose. Target picks the element that hosts the preview, and Show, Hide and Toggle add or
 * remove the image above the toggle button.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UIElements;
using Unity.Mathematics;

[UxmlElement]
public partial class NoisePreview : VisualElement, IToggleable, IDisposable
{
    public bool Visible { get; set; }
    VisualElement _target;
    /// <summary>
    /// The element leaves the old target only if it is still a child there, then joins the new one;
    /// assigning null just detaches it.
    /// </summary>
    public VisualElement Target
    {
        get => _target;
        set
        {
            if (_target != null && _target.Contains(this))
            {
                _target.Remove(this);
            }
            _target = value;
            _target?.Add(this);
        }
    }

    Image _noiseImage;
    Material _material;

    ComputeBuffer _noiseDataBuffer;
    ComputeBuffer _noiseFilterBuffer;
    ComputeBuffer _dwFilterBuffer;
    Button _toggleBtn;

    public NoisePreview()
    {
        AddToClassList("noise-preview-window");

        // VisualElement for rending the RenderTexture
        _noiseImage = new Image();
        _noiseImage.AddToClassList("grow");
        _toggleBtn = new Button(() => Toggle()) { text = "Show Noise Preview" };
        _toggleBtn.AddToClassList("preview-toggle");
        Add(_toggleBtn);

        // For accessing the material
        CustomRenderTexture rt = Resources.Load<CustomRenderTexture>("Materials/NoisePreviewRT");
        // When the asset is missing the constructor stops here, leaving the image and _material
        // unset.
        if (rt == null)
        {
            Debug.LogError("Could not find a RenderTexture named 'NoisePreviewRT' in Resources!");
            return;
        }
        _noiseImage.image = rt;
        _material = rt.material;
    }

    public void OnNoiseUpdate(NoiseDataContainer ndc)
    {
        // Preppy prep prep
        NoiseDataS data = ndc.Data;
        // Multiplies x, y and z of Scale by the resolution and keeps w, e.g. Resolution (256, 256,
        // 1) with Scale (0.01, 0.01, 0.01, s) gives (2.56, 2.56, 0.01, s).
        data.Scale *= new float4(data.Resolution, 1);


        // Every update allocates fresh buffers, so the previous ones are released first.
        Dispose();
        _noiseDataBuffer = new ComputeBuffer(1, Marshal.SizeOf(typeof(NoiseDataS)));
        _noiseDataBuffer.SetData(new[] { data });
        _material.SetBuffer("_noiseDataBuffer", _noiseDataBuffer);

        // setting filterbuffers if there are any
        if (data.NoiseFiltersCount > 0)
        {
            // Buffer length comes from the count in the data struct and its contents from
            // ndc.NoiseFilters; with a count of zero no buffer is made and the field stays null
            // after Dispose.
            _noiseFilterBuffer = new ComputeBuffer((int)data.NoiseFiltersCount,
                Marshal.SizeOf(typeof(NoiseFilterS)));
            _noiseFilterBuffer.SetData(ndc.NoiseFilters);
            _material.SetBuffer("_noiseFilterBuffer", _noiseFilterBuffer);
        }

        if (data.DWFiltersCount > 0)
        {
            // The DW filters use the same NoiseFilterS stride as the noise filters.
            _dwFilterBuffer = new ComputeBuffer((int)data.DWFiltersCount,
                Marshal.SizeOf(typeof(NoiseFilterS)));
            _dwFilterBuffer.SetData(ndc.DWFilters);
            _material.SetBuffer("_dwFilterBuffer", _dwFilterBuffer);
        }
    }


    public void Dispose()
    {
        _noiseDataBuffer?.Dispose();
        _noiseDataBuffer = null;
        _noiseFilterBuffer?.Dispose();
        _noiseFilterBuffer = null;
        _dwFilterBuffer?.Dispose();
        _dwFilterBuffer = null;
    }

    void OnDisable()
    {
        Dispose();
    }

    void OnDestroy()
    {
        Dispose();
    }

    public void Show()
    {
        Visible = true;

        _toggleBtn.text = "Close Noise Preview";
        // Index 0 puts the image above the toggle button.
        Insert(0, _noiseImage);
    }

    public void Hide()
    {
        Visible = false;
        _toggleBtn.text = "Show Noise Preview";
        if (Contains(_noiseImage))
        {
            Remove(_noiseImage);
        }
    }

    public bool Toggle()
    {
        Visible = !Visible;
        if (Visible)
        {
            Show();
        }
        else
        {
            Hide();
        }
        return Visible;
    }
}
