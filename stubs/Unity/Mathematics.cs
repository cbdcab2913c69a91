// Stands in for Unity.Mathematics, part of the Unity engine: the vector types, math and noise calls
// that src/ makes, and no more.
using System;

namespace Unity.Mathematics
{
    public struct uint3 : IEquatable<uint3>
    {
        public uint x, y, z;
        public uint3(uint x, uint y, uint z) { this.x = x; this.y = y; this.z = z; }
        public bool Equals(uint3 other) => x == other.x && y == other.y && z == other.z;
        public override bool Equals(object obj) => obj is uint3 other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(x, y, z);
    }

    public struct float3
    {
        public float x, y, z;
        public float3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static implicit operator float3(uint3 v) => new(v.x, v.y, v.z);
    }

    public struct float4
    {
        public float x, y, z, w;
        public float4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public float4(float3 xyz, float w) : this(xyz.x, xyz.y, xyz.z, w) { }

        public static implicit operator float4(float v) => new(v, v, v, v);
        public static implicit operator float4(UnityEngine.Vector4 v) => new(v.x, v.y, v.z, v.w);
        public static implicit operator UnityEngine.Vector4(float4 v) => new(v.x, v.y, v.z, v.w);
        public static float4 operator +(float4 a, float4 b) => new(a.x + b.x, a.y + b.y, a.z + b.z, a.w + b.w);
        public static float4 operator *(float4 a, float4 b) => new(a.x * b.x, a.y * b.y, a.z * b.z, a.w * b.w);
    }

    public struct int4 : IEquatable<int4>
    {
        public int x, y, z, w;
        public int4(int x, int y, int z, int w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public int this[int index]
        {
            get => index switch { 0 => x, 1 => y, 2 => z, 3 => w, _ => throw new IndexOutOfRangeException() };
            set
            {
                switch (index)
                {
                    case 0: x = value; break;
                    case 1: y = value; break;
                    case 2: z = value; break;
                    case 3: w = value; break;
                    default: throw new IndexOutOfRangeException();
                }
            }
        }

        public bool Equals(int4 other) => x == other.x && y == other.y && z == other.z && w == other.w;
        public override bool Equals(object obj) => obj is int4 other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(x, y, z, w);
        public override string ToString() => $"int4({x}, {y}, {z}, {w})";
    }

    public static class math
    {
        public static int max(int a, int b) => Math.Max(a, b);
        public static float floor(float v) => MathF.Floor(v);
    }

    /// <summary>
    /// A small gradient noise over four axes, in about [-1, 1]: each lattice corner gets a
    /// pseudo-random gradient, and the corners' dot products are blended with a quintic curve.
    /// </summary>
    public static class noise
    {
        /// <summary>
        /// Unity's snoise is simplex noise, but this stub blends gradients from all 16 corners of
        /// the unit cell. It therefore gives other values for the same point, and exactly 0
        /// wherever all four coordinates are whole numbers.
        /// </summary>
        public static float snoise(float4 p)
        {
            int ix = (int)MathF.Floor(p.x), iy = (int)MathF.Floor(p.y), iz = (int)MathF.Floor(p.z), iw = (int)MathF.Floor(p.w);
            float[] f = { p.x - ix, p.y - iy, p.z - iz, p.w - iw };
            float result = 0;
            for (int corner = 0; corner < 16; corner++)
            {
                uint h = 2166136261u;
                for (int axis = 0; axis < 4; axis++)
                    h = (h ^ (uint)(axis switch { 0 => ix, 1 => iy, 2 => iz, _ => iw } + ((corner >> axis) & 1))) * 16777619u;
                h ^= h >> 15;
                h *= 0x2c1b3c6du;
                h ^= h >> 12;
                float weight = 1, dot = 0;
                for (int axis = 0; axis < 4; axis++)
                {
                    int bit = (corner >> axis) & 1;
                    float t = f[axis];
                    float fade = t * t * t * (t * (t * 6 - 15) + 10);
                    weight *= bit == 1 ? fade : 1 - fade;
                    // Each corner's gradient takes a sign and a size from its own bits of the hash.
                    dot += (t - bit) * (((h >> (axis * 3)) & 1) == 0 ? 1 : -1) * (((h >> (axis * 3 + 1)) & 3) + 1) * 0.25f;
                }
                result += weight * dot;
            }
            return result;
        }
    }
}
