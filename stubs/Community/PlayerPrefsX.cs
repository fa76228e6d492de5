// Stand-in for the community script PlayerPrefsX (outside code, global namespace): string arrays
// kept in PlayerPrefs under one key, as a JSON array of strings, so any character survives. A
// missing key, or a value that is not such an array, reads as an empty array.
using System.Text.Json;
using UnityEngine;

public static class PlayerPrefsX
{
    public static bool SetStringArray(string key, string[] stringArray)
    {
        PlayerPrefs.SetString(key, JsonSerializer.Serialize(stringArray ?? new string[0]));
        return true;
    }

    public static string[] GetStringArray(string key)
    {
        if (!PlayerPrefs.HasKey(key))
        {
            return new string[0];
        }
        try
        {
            return JsonSerializer.Deserialize<string[]>(PlayerPrefs.GetString(key)) ?? new string[0];
        }
        catch (JsonException)
        {
            return new string[0];
        }
    }
}
