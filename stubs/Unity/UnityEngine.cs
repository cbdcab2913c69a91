// Stands in for the Unity engine (UnityEngine): objects and components, the asset loader, and the
// GPU and renderer as plain records. Written from what src/ calls. Nothing is drawn and no shader
// runs: a ComputeBuffer holds its data, a ComputeShader and a Material record what is set on them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.Json;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        public static T Instantiate<T>(T original) where T : Object => (T)original.Clone();

        /// <summary>Unity calls OnDestroy on a destroyed GameObject's behaviours.</summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go) go.SendMessage("OnDestroy");
        }

        protected virtual Object Clone() => (Object)MemberwiseClone();
    }

    public class GameObject : Object
    {
        readonly List<Component> _components = new();

        public GameObject(string name = "GameObject") { this.name = name; }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new() { gameObject = this };
            _components.Add(component);
            return component;
        }

        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();

        /// <summary>Calls the named method, public or not, on every behaviour that has it.</summary>
        public void SendMessage(string methodName)
        {
            foreach (MonoBehaviour behaviour in _components.OfType<MonoBehaviour>().ToList())
            {
                behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    ?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
        }

        protected override Object Clone()
        {
            GameObject clone = new(name + "(Clone)");
            foreach (Component component in _components)
                clone._components.Add(component.CopyTo(clone));
            return clone;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal Component CopyTo(GameObject owner)
        {
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            return copy;
        }
    }

    public class MonoBehaviour : Component { }
    public class ScriptableObject : Object { }

    public class Renderer : Component
    {
        public Material material { get; set; }
    }
    public class MeshRenderer : Renderer { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public class Gradient { }
    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class RenderTexture : Texture { }
    public class CustomRenderTexture : RenderTexture
    {
        public Material material { get; set; } = new();
    }

    public static class Debug
    {
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
        public static int CeilToInt(float f) => (int)MathF.Ceiling(f);
    }

    public static class Random
    {
        static readonly System.Random _random = new();
        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (float)_random.NextDouble() * (maxInclusive - minInclusive);
    }

    public struct Vector4
    {
        public float x, y, z, w;
        public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public override string ToString() => $"({x}, {y}, {z}, {w})";
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static implicit operator Vector4(Color c) => new(c.r, c.g, c.b, c.a);
        public static implicit operator Color(Vector4 v) => new(v.x, v.y, v.z, v.w);

        public static Color HSVToRGB(float H, float S, float V)
        {
            float h = (H - MathF.Floor(H)) * 6;
            float c = V * S;
            float x = c * (1 - MathF.Abs(h % 2 - 1));
            (float r, float g, float b) = (int)h switch
            {
                0 => (c, x, 0f),
                1 => (x, c, 0f),
                2 => (0f, c, x),
                3 => (0f, x, c),
                4 => (x, 0f, c),
                _ => (c, 0f, x),
            };
            float m = V - c;
            return new Color(r + m, g + m, b + m);
        }

    }

    /// <summary>
    /// Files live in a folder that the UNITY_PERSISTENT_DATA_PATH environment variable can point
    /// elsewhere; tests use a temporary one.
    /// </summary>
    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") ??
                    Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "NoiseEditor");
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }

    /// <summary>
    /// Public fields of serializable types, as JSON; System.Text.Json does the work. Text that does
    /// not parse as T throws an ArgumentException, as in Unity.
    /// </summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions _options = new() { IncludeFields = true };
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), _options);

        public static T FromJson<T>(string json)
        {
            try
            {
                return JsonSerializer.Deserialize<T>(json, _options);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }
    }

    /// <summary>
    /// No assets are shipped: each path gives a blank placeholder of the asked type, the same one for
    /// the same path as Unity does. A prefab is a blank quad with a renderer and a material.
    /// </summary>
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> _loaded = new();

        public static T Load<T>(string path) where T : Object
        {
            if (!_loaded.TryGetValue((path, typeof(T)), out Object asset))
            {
                if (typeof(T) == typeof(GameObject))
                {
                    GameObject quad = new(path);
                    quad.AddComponent<MeshRenderer>().material = new Material();
                    asset = quad;
                }
                else
                {
                    asset = (Object)Activator.CreateInstance(typeof(T), true);
                }
                asset.name = path;
                _loaded[(path, typeof(T))] = asset;
            }
            return (T)asset;
        }
    }

    /// <summary>Records the buffers and values set on it for the shader, which is not run.</summary>
    public class Material : Object
    {
        public Dictionary<string, ComputeBuffer> Buffers { get; } = new();
        public Dictionary<string, int> Ints { get; } = new();

        public void SetBuffer(string name, ComputeBuffer value) => Buffers[name] = value;
        public void SetInt(string name, int value) => Ints[name] = value;
    }

    /// <summary>
    /// Finds kernels by name and records bindings, values and the last dispatch; no kernel runs, so
    /// the buffers keep what was last written into them.
    /// </summary>
    public class ComputeShader : Object
    {
        readonly List<string> _kernels = new();
        public Dictionary<(int kernel, string name), ComputeBuffer> Buffers { get; } = new();
        public Dictionary<string, int> Ints { get; } = new();
        public (int kernel, int x, int y, int z) LastDispatch { get; private set; } = (-1, 0, 0, 0);

        public int FindKernel(string name)
        {
            if (!_kernels.Contains(name)) _kernels.Add(name);
            return _kernels.IndexOf(name);
        }

        public void SetBuffer(int kernelIndex, string name, ComputeBuffer buffer) => Buffers[(kernelIndex, name)] = buffer;
        public void SetInt(string name, int value) => Ints[name] = value;
        public void Dispatch(int kernelIndex, int threadGroupsX, int threadGroupsY, int threadGroupsZ) =>
            LastDispatch = (kernelIndex, threadGroupsX, threadGroupsY, threadGroupsZ);
    }

    /// <summary>Holds count * stride bytes; SetData and GetData copy structs in and out of them.</summary>
    public class ComputeBuffer : IDisposable
    {
        byte[] _data;

        public int count { get; }
        public int stride { get; }

        public ComputeBuffer(int count, int stride)
        {
            if (count <= 0) throw new ArgumentException("A ComputeBuffer needs at least one element.", nameof(count));
            this.count = count;
            this.stride = stride;
            _data = new byte[count * stride];
        }

        public bool IsValid() => _data != null;

        public void SetData<T>(T[] data) where T : struct => Write(MemoryMarshal.AsBytes(data.AsSpan()));
        public void SetData<T>(List<T> data) where T : struct => Write(MemoryMarshal.AsBytes(CollectionsMarshal.AsSpan(data)));

        void Write(ReadOnlySpan<byte> bytes)
        {
            if (bytes.Length > _data.Length) throw new ArgumentException("More data than the buffer holds.");
            bytes.CopyTo(_data);
        }

        public void GetData<T>(T[] data) where T : struct
        {
            Span<byte> target = MemoryMarshal.AsBytes(data.AsSpan());
            _data.AsSpan(0, Math.Min(_data.Length, target.Length)).CopyTo(target);
        }

        public void Dispose() => _data = null;
    }
}
