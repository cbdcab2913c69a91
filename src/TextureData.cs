using System;
using System.Runtime.InteropServices;
using Unity.Mathematics;

/// <summary>
/// One colour band: from MinValue up it has Color, blended into its neighbours by the gradient
/// fractions. TexturePreview sizes its buffer by this struct, so the fields keep this order.
/// </summary>
[Serializable]
[StructLayout(LayoutKind.Sequential)]
public struct TextureColorStruct
{
    public float MinValue;
    public float GradientTop;
    public float GradientBot;
    public float4 Color;
}

/// <summary>
/// A saved texture: what the texture editor holds, and the selected noise by name.
/// </summary>
[Serializable]
public class TextureData
{
    public string Name;
    public TextureColorStruct[] TextureColors;
    public bool MultiplyWithNoise;
    public string NoiseName;
}
