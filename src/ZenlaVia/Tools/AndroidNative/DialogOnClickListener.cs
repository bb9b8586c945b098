/*
 * Forwards Android DialogInterface.OnClickListener callbacks to a C# delegate through a Unity
 * AndroidJavaProxy.
 */
using UnityEngine;

namespace ZenlaVia.Tools.AndroidNative
{
    /// <summary>
    /// 对话框点击事件监听
    /// </summary>
    public class DialogOnClickListener : AndroidJavaProxy
    {
        public delegate void OnClickDelegate(AndroidJavaObject dialog, int which);
        private OnClickDelegate _onClickDelegate;

        public DialogOnClickListener(OnClickDelegate call) : base("android.content.DialogInterface$OnClickListener")
        {
            _onClickDelegate = call;
        }
        public void SetCall(OnClickDelegate call) { _onClickDelegate = call; }
        /// <summary>
        /// Named to match the Java interface method so the proxy routes calls here; which
        /// identifies the pressed button, and a null delegate makes the click do nothing.
        /// </summary>
        public void onClick(AndroidJavaObject dialog, int which)
        {
            _onClickDelegate?.Invoke(dialog, which);
        }
    }
}
