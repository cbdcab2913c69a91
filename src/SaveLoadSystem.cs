using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Noises and textures as JSON files under Application.persistentDataPath, one file per name.
/// </summary>
public static class SaveLoadSystem
{
    static string NoiseFolder => Folder("Noises");
    static string TextureFolder => Folder("Textures");

    static string Folder(string name)
    {
        string path = Path.Combine(Application.persistentDataPath, name);
        Directory.CreateDirectory(path);
        return path;
    }

    static IEnumerable<string> FileNames(string folder) =>
        Directory.GetFiles(folder, "*.json").Select(Path.GetFileNameWithoutExtension).OrderBy(name => name, StringComparer.Ordinal);

    /// <summary>
    /// Null for a missing file or one that does not parse as T.
    /// </summary>
    static T Load<T>(string folder, string name) where T : class
    {
        string path = Path.Combine(folder, name + ".json");
        if (!File.Exists(path)) return null;
        try
        {
            return JsonUtility.FromJson<T>(File.ReadAllText(path));
        }
        catch (ArgumentException)
        {
            return null;
        }
    }

    public static IEnumerable<string> GetNoiseDataFileNames() => FileNames(NoiseFolder);

    public static void SaveNoiseData(string name, NoiseDataContainer ndc) =>
        File.WriteAllText(Path.Combine(NoiseFolder, name + ".json"), JsonUtility.ToJson(ndc));

    /// <summary>
    /// Null for a file that is not noise settings.
    /// </summary>
    public static NoiseDataContainer LoadNoiseData(string name)
    {
        NoiseDataContainer ndc = Load<NoiseDataContainer>(NoiseFolder, name);
        return ndc?.NoiseFilters != null && ndc.DWFilters != null ? ndc : null;
    }

    public static void SaveTextureData(TextureData txd) =>
        File.WriteAllText(Path.Combine(TextureFolder, txd.Name + ".json"), JsonUtility.ToJson(txd));

    /// <summary>
    /// Null for a file that is not a texture.
    /// </summary>
    public static TextureData LoadTextureData(string name)
    {
        TextureData txd = Load<TextureData>(TextureFolder, name);
        return txd?.Name != null && txd.TextureColors != null ? txd : null;
    }

    public static Dictionary<string, TextureData> LoadAllTextureData()
    {
        Dictionary<string, TextureData> textures = new();
        foreach (TextureData txd in FileNames(TextureFolder).Select(LoadTextureData).Where(txd => txd != null))
        {
            textures[txd.Name] = txd;
        }
        return textures;
    }

    public static void DeleteTextureDataFile(string name) => File.Delete(Path.Combine(TextureFolder, name + ".json"));
}
