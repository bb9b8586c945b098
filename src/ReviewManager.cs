/*
 * Shows a native Android yes/no dialog asking the player to rate the app. Yes opens the store page
 * for this app's package identifier. Either button reports the choice to onClick, which may be
 * null.
 */
using System;
using UnityEngine;

#region App Reviews

public static class ReviewManager
{
    public const string AppReviewLink = "market://details?id=";

    public static void ShowReivew(Action<bool> onClick)
    {
        ZenlaVia.Tools.AndroidNative.AlertDialogParameters parameters = new ZenlaVia.Tools.AndroidNative.AlertDialogParameters();
        parameters.SetTitleAndMessage("Enjoying "+Application.productName+" ?", "Go to Play Store to rate our game.");
        parameters.SetButtonsText("Yes", "No");
        parameters.SetButtonsCall(
        (obj, which) =>
        {
            Application.OpenURL(AppReviewLink + Application.identifier);
            onClick?.Invoke(true);
        },
        (obj, which) =>
        {
            onClick?.Invoke(false);
        });

        ZenlaVia.Tools.AndroidNative.AlertDialog.Show(parameters);
    }
}
#endregion
