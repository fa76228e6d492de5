using UnityEngine;

///----------------------------------------------------------------------------
/// Common and Core components of the scripts, this simplifies and unifies the 
/// code across multiple classes, and allows the new additions to be quickly 
/// incorporated in the whole.
///----------------------------------------------------------------------------

namespace EvvoRio.BestFit.Utils
{
    public class CommonUtilities : MonoBehaviour
    {
        /// <summary>
        /// Static readonly, not const, so other assemblies read the value at run time.
        /// </summary>
        public static readonly string baseclass = "BestResize";

        /// <summary>
        /// Will tell you if the application is an editor or not.
        /// </summary>
        public static bool IsEditor()
        {
            // Also true in Play mode inside the Editor; false in built players.
            return Application.isEditor;
        }
    }
}
