/*
 * Holds the shared platform object and turns action names into Actions values.
 */
namespace com.alremex.meat
{
    /// <summary>
    /// Contains constants and methods for the com.alremex.meat package
    /// </summary>
    public class MEAT
    {
        /// <summary>
        /// Static and unset here; it must be assigned before calls such as MEAT.Platform.Debug run.
        /// </summary>
        public static MEATPlatform Platform;


        public static Actions ActionFromString(string s)
        {
            // Lowercasing makes the match case-insensitive, so "Stop" and "STOP" both give
            // Actions.Stop; any unmatched name yields Actions.None.
            s = s.ToLower();

            switch (s)
            {
                case "stop": return Actions.Stop;
                case "die": return Actions.Die;
                case "reset": return Actions.Reset;
                case "reverse": return Actions.Reverse;
                case "wrap": return Actions.Wrap;
                case "minrange": return Actions.MinRange;
                case "maxrange": return Actions.MaxRange;
                case "continue": return Actions.Continue;
                case "center": return Actions.Center;
                case "pause": return Actions.Pause;

                default: return Actions.None;
            }
            
        }
        
    }

}
