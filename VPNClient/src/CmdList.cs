/*
 * Numeric command codes: shutDown is -1, and the other seven run consecutively from 130 through
 * 136.
 */
namespace VPNClient
{
    class CmdList
    {
        public enum cmds
        {
            shutDown = -1,
            intfaceOff = 130,
            intfaceOn = 131,
            addRoute = 132,
            delRoute = 133,
            delArp = 134,
            crtSymlnk = 135,
            delProc = 136,
        }
    }
}
