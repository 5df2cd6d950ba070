// Stand-in for the PlayerPrefsX helper: long values kept over PlayerPrefs as text.
using UnityEngine;

public static class PlayerPrefsX
{
    public static long GetLong(string key)
    {
        long.TryParse(PlayerPrefs.GetString(key), out long value);
        return value;
    }

    public static void SetLong(string key, long value)
    {
        PlayerPrefs.SetString(key, value.ToString());
    }
}
