using TapjoyUnity;
using UnityEngine;

namespace TapjoyUnity
{
    //
    // This is a sample implementation of TapjoyUnity.ITapjoyRuntimeCallbacks, extending TapjoyUnity.TapjoyRuntimeCallbacks.
    // This sample contains ad-network specific code, please do not attempt implement these method unless you plan on mediating the Tapjoy SDK with said ad-networks.
    //
    public class TapjoyCallbacksSample : TapjoyRuntimeCallbacks
    {
        /// <summary>
        /// [Sample method] Return value to be used as Fyber User ID.
        /// Please replace it with your own method or implementation.
        /// </summary>
        /// <returns>The fyber user identifier.</returns>
        public override string GetFyberUserId()
        {
            // An empty string is returned as is; any mediated network that needs a real user ID
            // gets nothing from this override until it is replaced.
            return string.Empty;
        }
    }
}
