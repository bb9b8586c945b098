/*
 * Wraps PlayerPrefs so each value is stored twice, under the caller's key with "00" and with "01"
 * appended.
 */
using UnityEngine;

public static class MyPlayerPrefs
{
    public static int GetInt(string key, int defValue)
    {
        Debug.Log("获取数据key：" + key +"Value:" + defValue);
        // Ints read only the "00" copy, and the log shows the default, not the stored value.
        return PlayerPrefs.GetInt(key+"00", defValue);
    }

    public static void SetInt(string key, int value)
    {
        Debug.Log("保存数据key：" + key +"Value:" + value);
        PlayerPrefs.SetInt(key + "00", value);
        PlayerPrefs.SetInt(key + "01", value);
    }

    public static string GetString(string key, string defValue)
    {
        var valueA = PlayerPrefs.GetString(key+ "00", defValue);
        var valueB = PlayerPrefs.GetString(key + "01", defValue);
        // A string counts only when both copies match; if either differs, defValue is returned.
        if(valueA == valueB)
        {
            return valueA;
        }
        return defValue;
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key + "00", value);
        PlayerPrefs.SetString(key + "01", value);
    }
}
