/*
 * Navigation mode choice between automatic and manual.
 */
namespace UnityEngine.UI.Extensions {
    public enum NavigationMode
    {
        Auto,
        Manual
    }
}
