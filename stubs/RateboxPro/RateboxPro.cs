// Stand-in for the RateboxPro package: the scripts import its namespace and use nothing from it.
namespace RateboxPro
{
    // A namespace reaches another assembly only through a type in it, so an empty declaration
    // would leave the scripts' `using RateboxPro;` unresolved. Internal: nothing to call.
    internal static class NamespaceMarker
    {
    }
}
