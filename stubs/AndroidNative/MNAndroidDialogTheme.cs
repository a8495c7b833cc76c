// Stand-in for Android Native's MNAndroidDialogTheme: the dialog themes the game asks for.
public enum MNAndroidDialogTheme
{
    ThemeDeviceDefaultLight
}
