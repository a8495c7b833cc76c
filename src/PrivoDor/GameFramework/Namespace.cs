namespace PrivoDor.GameFramework
{
    // Imported by some visuals; nothing in it is used anymore.
}
