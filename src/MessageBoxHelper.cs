/*
 * Two routes. ShowNative methods open platform dialogs directly and hold the callback and data in
 * static fields until OnDialogClose reports the pressed button. ShowMessageBox methods pass the
 * call to Root's CommonUIManager and fall back to the native route when it is null. Key variants
 * localize their keys first, and the _OneButton and _TwoButton variants only fix the mode and the
 * second button text. The callback and data have one static slot each, so a second native dialog
 * opened before the first closes makes both report to the second caller.
 */
using UnityEngine;
using UnionAssets.FLE;

/// <summary>
/// Helper class to Show MessageBox anytime and anywhere
/// Generally : CommonUIManager.ShowMessageBox
/// Exceptional : CommonUIManager does not exist
/// </summary>
public class MessageBoxHelper
{
    public static void ShowNativeMessageBoxKey_OneButton(string titleKey, string textKey, string btnTextKey, MessageBox.buttonDelegate callback = null, string data = "")
    {
        ShowNativeMessageBoxKey(titleKey, textKey, MessageBox.Mode.OneButton, btnTextKey, string.Empty, callback, data);
    }

    public static void ShowNativeMessageBoxKey_TwoButton(string titleKey, string textKey, string btnTextKey1, string btnTextKey2, MessageBox.buttonDelegate callback = null, string data = "")
    {
        ShowNativeMessageBoxKey(titleKey, textKey, MessageBox.Mode.TwoButton, btnTextKey1, btnTextKey2, callback, data);
    }

    public static void ShowNativeMessageBoxKey(string titleKey, string textKey, MessageBox.Mode mode, string btnTextKey1, string btnTextKey2 = "", MessageBox.buttonDelegate callback = null, string data = "")
    {
        // btnTextKey2 is localized even when empty, and the one- or two-button choice is then made
        // from the localized text.
        ShowNativeMessageBox(Localization.Localize(titleKey), Localization.Localize(textKey), mode, Localization.Localize(btnTextKey1), Localization.Localize(btnTextKey2), callback, data);
    }

    public static void ShowNativeMessageBox_OneButton(string title, string text, string btnText, MessageBox.buttonDelegate callback = null, string data = "")
    {
        ShowNativeMessageBox(title, text, MessageBox.Mode.OneButton, btnText, string.Empty, callback, data);
    }

    public static void ShowNativeMessageBox_TwoButton(string title, string text, string btnText1, string btnText2, MessageBox.buttonDelegate callback = null, string data = "")
    {
        ShowNativeMessageBox(title, text, MessageBox.Mode.TwoButton, btnText1, btnText2, callback, data);
    }

    /// <summary>
    /// Data handed back to the pending native dialog's callback; every ShowNativeMessageBox call
    /// overwrites it.
    /// </summary>
    public static string messageData = string.Empty;

    public static MessageBox.buttonDelegate OnMessageBoxButton;

    public static void ShowNativeMessageBox(string title, string text, MessageBox.Mode mode, string btnText1, string btnText2 = "", MessageBox.buttonDelegate callback = null, string data = "")
    {
        OnMessageBoxButton = callback;
        messageData = data;

        // The native dialog kind depends only on btnText2: empty gives a single-button message,
        // anything else a two-button dialog. mode is not read here.
        if (btnText2 == string.Empty)
        {
            MobileNativeMessage messageBox = new MobileNativeMessage(title, text, btnText1);
            messageBox.addEventListener("complete", OnDialogClose);
        }
        else
        {
            MobileNativeDialog dialog = new MobileNativeDialog(title, text, btnText1, btnText2);
            dialog.addEventListener("complete", OnDialogClose);
        }
    }

    public static void OnDialogClose(CEvent e)
    {
        // Unsubscribing first means each dispatcher reaches this handler once.
        e.dispatcher.removeEventListener("complete", OnDialogClose);

        if (OnMessageBoxButton == null)
            return;

        // Event data of 1 maps to index 1; null or any other value maps to 0.
        if (e.data != null && (int)e.data == 1)
            OnMessageBoxButton.Invoke(1, messageData); //1 : right
        else
            OnMessageBoxButton.Invoke(0, messageData); //0 : left
    }

    /// <summary>
    /// The default "CONFIRM" is passed to Localization.Localize as a key.
    /// </summary>
    public static void ShowMessageBoxKey_OneButton(string titleKey, string textKey, string btnTextKey = "CONFIRM", MessageBox.buttonDelegate callback = null, string data = "")
    {
        ShowMessageBoxKey(titleKey, textKey, MessageBox.Mode.OneButton, btnTextKey, string.Empty, callback, data);
    }

    public static void ShowMessageBoxKey_TwoButton(string titleKey, string textKey, string btnTextKey1, string btnTextKey2, MessageBox.buttonDelegate callback = null, string data = "")
    {
        ShowMessageBoxKey(titleKey, textKey, MessageBox.Mode.TwoButton, btnTextKey1, btnTextKey2, callback, data);
    }

    public static void ShowMessageBoxKey(string titleKey, string textKey, MessageBox.Mode mode, string btnTextKey1, string btnTextKey2 = "", MessageBox.buttonDelegate callback = null, string data = "")
    {
        ShowMessageBox(Localization.Localize(titleKey), Localization.Localize(textKey), mode, Localization.Localize(btnTextKey1), Localization.Localize(btnTextKey2), callback, data);
    }

    public static void ShowMessageBox_OneButton(string title, string text, string btnText, MessageBox.buttonDelegate callback = null, string data = "")
    {
        ShowMessageBox(title, text, MessageBox.Mode.OneButton, btnText, string.Empty, callback, data);
    }

    public static void ShowMessageBox_TwoButton(string title, string text, string btnText1, string btnText2, MessageBox.buttonDelegate callback = null, string data = "")
    {
        ShowMessageBox(title, text, MessageBox.Mode.TwoButton, btnText1, btnText2, callback, data);
    }

    public static void ShowMessageBox(string title, string text, MessageBox.Mode mode, string btnText1, string btnText2 = "", MessageBox.buttonDelegate callback = null, string data = "")
    {
        // The native fallback still invokes the same callback, with indices from OnDialogClose.
        if (Root.Instance.CommonUIManager == null)
        {
            ShowNativeMessageBox(title, text, mode, btnText1, btnText2, callback, data);
            return;
        }

        Root.Instance.CommonUIManager.ShowMessageBox(title, text, mode, btnText1, btnText2, callback, data);
    }

    public static void HideMessageBox()
    {
        // Only the CommonUIManager box is hidden; a native dialog is not affected, and
        // IsShowMessageBox does not report it either.
        if (Root.Instance.CommonUIManager == null)
        {
            return;
        }

        Root.Instance.CommonUIManager.HideMessageBox();
    }

    public static bool IsShowMessageBox()
    {
        if (Root.Instance.CommonUIManager == null)
        {
            return false;
        }

        return Root.Instance.CommonUIManager.IsShowMessageBox();
    }
}
