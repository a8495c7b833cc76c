// Stand-in for Android Native's MNAndroidNative: device message dialogs are recorded as "dialog".
using UnityEngine;

public static class MNAndroidNative
{
    public static MNAndroidDialog showMessage(string _title, string _message, MNAndroidDialogTheme _theme)
    {
        Host.Record("dialog", _title + ": " + _message);
        return new MNAndroidDialog();
    }
}
