/*
 * Holds the texts and click handlers for AlertDialog.Show, filled through three setter methods
 * because the properties have private setters.
 */
using UnityEngine;

namespace ZenlaVia.Tools.AndroidNative
{
    /// <summary>
    /// 弹窗的参数
    /// </summary>
    public class AlertDialogParameters
    {
        /// <summary>
        /// Text properties default to empty strings rather than null.
        /// </summary>
        public string Title { get; private set; } = "";

        public string Message { get; private set; } = "";

        public string ButtonConfirmText { get; private set; } = "";

        public string ButtonCancelText { get; private set; } = "";

        /// <summary>
        /// Both listeners exist from the start with no delegate, so a click does nothing until
        /// SetButtonsCall gives them one.
        /// </summary>
        public DialogOnClickListener ButtonConfirmListener { get; private set; } = new DialogOnClickListener(null);

        public DialogOnClickListener ButtonCancelListener { get; private set; } = new DialogOnClickListener(null);

        public void SetTitleAndMessage(string title, string message)
        {
            Title = title;
            Message = message;
        }

        public void SetButtonsText(string confirm, string cancel)
        {
            ButtonConfirmText = confirm;
            ButtonCancelText = cancel;
        }

        /// <summary>
        /// Sets the delegates on the existing listener objects rather than replacing them, and
        /// passing null leaves that button without a handler.
        /// </summary>
        public void SetButtonsCall(DialogOnClickListener.OnClickDelegate confirm, DialogOnClickListener.OnClickDelegate cancel)
        {
            ButtonConfirmListener.SetCall(confirm);
            ButtonCancelListener.SetCall(cancel);
        }
    }
}
