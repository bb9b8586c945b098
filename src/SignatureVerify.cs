/*
 * Checks on Android whether the app's first signing certificate hash matches one of two fixed
 * values or a per-channel value, and treats every other platform as passing. IsCorrect is the only
 * entry point. It records the hash it read in the static myHash for later reads, which stays 0
 * until an Android check finds a signature.
 */
using System.Collections.Generic;
using UnityEngine;
public class SignatureVerify
{
    internal static int myHash = 0;
    const int HASH_SIGN = -49852205 ;
    const int HASH_DEBUG = 1765204456;
    public static bool IsCorrect(string channel = null)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass UnityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = UnityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");
            string packageName = currentActivity.Call<string>("getPackageName");
            AndroidJavaObject packageInfo = packageManager.Call<AndroidJavaObject>("getPackageInfo", packageName, 64);
            AndroidJavaObject[] signature = packageInfo.Get<AndroidJavaObject[]>("signatures");
            if(signature != null && signature.Length > 0)
            {
                // This local shadows the static field, so the next line is what publishes the
                // value to SignatureVerify.myHash.
                var myHash = signature[0].Call<int>("hashCode");
                SignatureVerify.myHash = myHash;
                Debug.Log("获得签名 " + myHash);
                if(myHash == HASH_SIGN || myHash == HASH_DEBUG)
                {
                    return true;
                }
                else
                {
                    // Channel fallback: for example, channel "xiaomi" passes only when the hash
                    // equals that key's value, while a null, empty or unknown channel falls
                    // through to false.
                    if(!string.IsNullOrEmpty(channel) && hashesOfChannel.ContainsKey(channel) && myHash == hashesOfChannel[channel])
                    {
                        return true;
                    }
                }
            }
            else
            {
                Debug.Log("没有获得签名");
            }
            return false;
        }
        else
        {
            return true;
        }
    }

    static Dictionary<string, int> hashesOfChannel = new Dictionary<string, int>
    {
        { "xiaomi", 996630350 },
    };
}
