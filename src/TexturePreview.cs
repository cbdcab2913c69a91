/*
 * Renders the coloured texture preview through an Image bound to the CustomRenderTexture
 * "Materials/TexturePreviewRT" and its material. Noise settings go to a MainNoiseComputerGPU,
 * whose OnBufferChangedCallback hands each new result buffer to the material as "_result". Colour
 * bands are uploaded to "_textureColorsBuffer", with their count in "_textColCount". Target, Show,
 * Hide and Toggle place the preview and show or hide its image, and opening it hides the current
 * noise.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UIElements;
using System.Collections.Generic;
using Unity.Mathematics;

[UxmlElement]
public partial class TexturePreview : VisualElement, IToggleable, IDisposable
{
    public bool Visible { get; set; }

    VisualElement _target;
    public VisualElement Target
    {
        get => _target;
        set
        {
            // Leaves the old target only if still a child there; null just detaches.
            if (_target != null && _target.Contains(this))
            {
                _target.Remove(this);
            }
            _target = value;
            _target?.Add(this);
        }
    }

    Image _textImage;
    Material _material;
    MainNoiseComputerGPU _noiseComputer;

    // Buffer for holding texture col fields
    ComputeBuffer _textureColorsBuffer;

    Button _toggleBtn;

    public TexturePreview()
    {
        Init();
    }

    public TexturePreview(NoiseDataContainer ndc, List<TextureColorStruct> txcList)
    {
        Init();
        OnNoiseUpdate(ndc);
        OnTextureUpdate(txcList);
    }

    void Init()
    {
        AddToClassList("noise-preview-window");

        // VisualElement for rendering the RenderTexture
        _textImage = new Image();
        _textImage.AddToClassList("grow");
        _toggleBtn = new Button(() => Toggle()) { text = "Show Texture Preview" };
        _toggleBtn.AddToClassList("preview-toggle");
        Add(_toggleBtn);

        // For accessing the material
        CustomRenderTexture rt = Resources.Load<CustomRenderTexture>("Materials/TexturePreviewRT");
        if (rt == null)
        {
            Debug.LogError("Could not find a RenderTexture named 'TexturePreviewRT' in Resources!");
            return;
        }
        _textImage.image = rt;
        _material = rt.material;

        _noiseComputer = new MainNoiseComputerGPU();
        // The material is rebound whenever the computer reports a new results buffer, so a
        // reallocated buffer reaches the shader.
        _noiseComputer.OnBufferChangedCallback += SetResultBuffer;
    }

    public void SetResultBuffer(ComputeBuffer resultsBuffer)
    {
        _material.SetBuffer("_result", resultsBuffer);
    }

    public void Dispose()
    {
        _textureColorsBuffer?.Dispose();
        _textureColorsBuffer = null;
        _noiseComputer?.Dispose();
        _noiseComputer = null;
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
        // Without a target there is nowhere to show the preview, so nothing changes.
        if (Target == null) return;
        Visible = true;
        // The current noise is hidden while the texture preview is open.
        UIManager.CurrentNoiseData.Hide();

        Insert(0, _textImage);
        _toggleBtn.text = "Hide Texture Preview";
    }

    public void Hide()
    {
        Visible = false;
        Remove(_textImage);
        _toggleBtn.text = "Show Texture Preview";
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

    internal void OnNoiseUpdate(NoiseDataContainer ndc)
    {
        // Resolution components are truncated to ints for the shader before the noise is
        // recomputed.
        _material.SetInt("resX", (int)ndc.Data.Resolution.x);
        _material.SetInt("resY", (int)ndc.Data.Resolution.y);
        _noiseComputer.OnNoiseUpdate(ndc);
        _noiseComputer.Compute();
    }

    public void OnTextureUpdate(List<TextureColorStruct> txcList)
    {
        // The buffer is reused when it is valid and already has one slot per band, e.g. three
        // bands after three; a fourth band reallocates it.
        if (_textureColorsBuffer == null || !_textureColorsBuffer.IsValid() || txcList.Count != _textureColorsBuffer.count)
            UpdateTextureColorBuffer(txcList.Count);

        _textureColorsBuffer.SetData(txcList);
    }

    public void SetMultiplyWithNoise(bool multiply)
    {
        _material.SetInt("_multiplyWithNoise", multiply ? 1 : 0);
    }

    private void UpdateTextureColorBuffer(int count)
    {
        _textureColorsBuffer?.Dispose();
        // A ComputeBuffer needs at least one element, so an empty list gives a one-element buffer
        // and a _textColCount of 1.
        count = math.max(1, count);
        _textureColorsBuffer = new ComputeBuffer(count, Marshal.SizeOf<TextureColorStruct>());
        _material.SetBuffer("_textureColorsBuffer", _textureColorsBuffer);
        _material.SetInt("_textColCount", count);
    }
}
