using System.Windows.Forms;

namespace VPNClient
{
    /// <summary>
    /// Base of the pages that MainForm shows in its tab control.
    /// </summary>
    public class RoundTab : UserControl
    {
    }

    // Pages that only MainForm's designer creates; they hold nothing yet.
    public class TabOption : RoundTab { }
    public class TabHelp : RoundTab { }
    public class TabUsage : RoundTab { }
    public class TabLog : RoundTab { }
    public class TabLanguage : RoundTab { }
}
