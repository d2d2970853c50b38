/*
 * Runs a delegate on the thread that owns a Windows Forms control, going through Invoke only when
 * called from another thread.
 */
namespace VPNClient
{
    public static class Extension
    {
        public static void InvokeIfrequired(this System.Windows.Forms.Control control, System.Windows.Forms.MethodInvoker action)
        {
            if (control.InvokeRequired)
            {
                control.Invoke(action);
            }
            else
            {
                action();
            }
        }

    }

}
