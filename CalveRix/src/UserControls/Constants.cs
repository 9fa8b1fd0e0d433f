using System.Collections.Generic;

namespace CalveRix.UserControls
{
    /// <summary>
    /// Constants of the live-data views.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Indexes of variables that are never generated while playing: rolling counters, which
        /// the play loop increments by itself. No dictionary shipped with the program names one,
        /// so the list is empty.
        /// </summary>
        public static readonly List<string> EXCLUDE_FROM_GENERATION = new List<string>();
    }
}
