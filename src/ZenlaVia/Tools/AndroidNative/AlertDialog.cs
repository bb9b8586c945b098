/*
 * Shows a native Android AlertDialog with a title, message and two buttons taken from
 * AlertDialogParameters, built inside a Runnable posted to the current activity's UI thread.
 */
using UnityEngine;

namespace ZenlaVia.Tools.AndroidNative
{
    public static class AlertDialog
    {
        public static void Show(AlertDialogParameters parameters)
        {
            AndroidJavaClass UnityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");

            // 安卓原生弹窗需要使用UI线程创建弹窗
            AndroidJavaObject currentActivity = UnityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
            currentActivity.Call("runOnUiThread", new AndroidJavaRunnable
            (
                () =>
                {
                    // The Builder takes the activity as its Context, and each setter returns the
                    // Builder, which lets the calls below be chained.
                    AndroidJavaObject AlertDialogBuilder = new AndroidJavaObject("android.app.AlertDialog$Builder", currentActivity);

                    // Each text goes over as a java.lang.String object, which the Builder's
                    // CharSequence setters accept, and each listener is an AndroidJavaProxy that
                    // Java calls back on a button press.
                    AndroidJavaObject dialog =
                        AlertDialogBuilder.Call<AndroidJavaObject>("setTitle", GetJavaString(parameters.Title))
                            .Call<AndroidJavaObject>("setMessage", GetJavaString(parameters.Message))
                            .Call<AndroidJavaObject>("setPositiveButton", GetJavaString(parameters.ButtonConfirmText), parameters.ButtonConfirmListener)
                            .Call<AndroidJavaObject>("setNegativeButton", GetJavaString(parameters.ButtonCancelText), parameters.ButtonCancelListener)
                            .Call<AndroidJavaObject>("create");

                    dialog.Call("show");
                }
            ));
        }

        private static AndroidJavaObject GetJavaString(string text)
        {
            return new AndroidJavaObject("java.lang.String", text);
        }
    }
}
