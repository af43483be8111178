using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace UnityEngine.UI.Extensions.ColorPicker
{
    /// <summary>
    /// Enum for the different types of values we can track in the ColorValues controls
    /// </summary>
	public enum ColorValues
    {
        /// <summary>
        /// R, G, B and A are 0 to 3, and Hue, Saturation and Value are 4 to 6; reordering the
        /// members changes these numbers.
        /// </summary>
        R,
        G,
        B,
        A,
        Hue,
        Saturation,
        Value
    }
}
