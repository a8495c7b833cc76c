// Stand-in for Android Native's MNAndroidDialog: the shown dialog; the game keeps nothing from it.
public class MNAndroidDialog
{
}
