using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace com.github.valrovia.SyroRel.MonoBehaviours;

/// <summary>
/// Values kept with the game's current save file, in a file beside it, read back from disk on
/// every load so they survive the game restarting.
/// </summary>
public static class SaveSystem
{
    private static string FilePath => Path.Combine(Application.persistentDataPath, GameNetworkManager.Instance.currentSaveFileName + "_SyroRel.json");

    private static Dictionary<string, JsonElement> Read()
    {
        return File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) : new();
    }

    public static void SaveData<T>(string key, T value)
    {
        Dictionary<string, JsonElement> data = Read();
        data[key] = JsonSerializer.SerializeToElement(value);
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(FilePath, JsonSerializer.Serialize(data));
    }

    public static T LoadData<T>(string key, T defaultValue = default)
    {
        return Read().TryGetValue(key, out JsonElement value) ? value.Deserialize<T>() : defaultValue;
    }
}
