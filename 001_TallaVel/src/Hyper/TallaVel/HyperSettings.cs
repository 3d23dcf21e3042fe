using System;      // Needed for the base object class.

using Hyper;
using Hyper.TallaVel;

/// <summary>
/// Global settings for the TallaVel system.
/// </summary>
namespace Hyper.TallaVel
{
    /// <summary>
    /// Holds the defaults; callers change fields after construction.
    /// </summary>
    internal class HyperSettings
    {
        #region Public Varaibles

        public LogSettings Log;

        //
        // Server Browser Settings
        //

        public bool ServerBrowserEnabled;

        //
        // Server Event Settings
        //

        public bool ServerEventsEnabled;

        #endregion

        /// <summary class="method">
        /// Constructor.  Also sets default values.
        /// </summary>
        internal HyperSettings()
        {
            // Created here so Log is never null; both features start enabled until changed.
            Log = new LogSettings();
            ServerBrowserEnabled = true;
            ServerEventsEnabled = true;
        }
    }
}
