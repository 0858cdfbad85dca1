using Aura.CORE.Enums;

namespace Aura
{
    /// <summary>
    /// Static class for defining the mask mode.
    /// </summary>
    static class GlobalVariables
    {
		/// <summary>
		/// Current mask mode.
		/// </summary>
        internal static MaskMode CurrentMaskMode { get; set; }

        /// <summary>
        /// Fixed at compile time, unlike CurrentMaskMode, which can change while running.
        /// </summary>
        internal const int DAYS_BEFORE_LICENSE_ALERT = 30;
    }

	}
