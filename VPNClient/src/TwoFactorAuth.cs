/*
 * Carries a string code and two flags, each readable and writable through properties that pass
 * straight to the fields without checks.
 */
using System.Net.Http;
using System.ServiceProcess;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace VPNClient
{
    public class TwoFactorAuth
    {
        private string access_code;
        private bool auth_status;
        private bool submit_status;
        
        public TwoFactorAuth(string code, bool status, bool submit)
        {
            access_code = code;
            auth_status = status;
            submit_status = submit;
        }

        public string TwoFA_access_code
        {
            get { return access_code; }
            set { access_code = value; }
        }

        public bool TwoFA_status
        {
            get { return auth_status; }
            set { auth_status = value; }
        }

        public bool TwoFA_submit_status
        {
            get { return submit_status; }
            set { submit_status = value; }
        }

        /// <summary>
        /// Puts the object in the same state as constructing it with an empty code and both flags
        /// false, so one instance can be reused.
        /// </summary>
        public void ResetTwoFA()
        {
            access_code = "";
            auth_status = false;
            submit_status = false;
        }
    }
}
