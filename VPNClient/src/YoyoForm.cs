/*
 * Builds in code a dialog for entering a six-character verification code: a prompt label, a row of
 * six single-character text boxes, a red link label and three buttons, of which only OK starts
 * visible. One instance is held in a static field and handed out by GetInstance, so every caller
 * shares the same boxes, result and expiry string. Clicking OK records InputBoxResult.OK and
 * closes the form. Callers then read InputResult and the public textBox array.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VPNClient
{
	/// <summary>
	/// This form is used to display the verification code box. The singleton pattern is applied in this class. 
	/// </summary>
	public class YoyoForm : Form
	{
		/// <summary>
		/// Create the singleton Yoyo pop up box
		/// </summary>
		private static YoyoForm m_instance = new YoyoForm();

		/// <summary>
		/// Get the current instance of the singleton
		/// </summary>
		/// <returns></returns>
		public static YoyoForm GetInstance()
		{
			return m_instance;
		}

        /// <summary>
        /// Public so callers can read the entered characters after the dialog closes; index n is
        /// the nth box from the left.
        /// </summary>
        public System.Windows.Forms.TextBox[] textBox;
        public System.Windows.Forms.Label[] label;

		/// <summary>
		/// Gets the result of the InputBox dialog.
		/// </summary>
		public InputBoxResult InputResult
		{
			get { return inputResult; }
		}

        /// <summary>
		/// Gets or sets the expiry time of the YoyoForm dialog.
		/// </summary>
        public string ExpireStatus
        {
            get { return expire_time; }
            set { expire_time = value; }
        }

        #region fields
        /// <summary>
        /// Starts as Cancel, so closing the dialog any way other than OK reports Cancel. Nothing
        /// here sets it back, so after one OK the shared instance keeps reporting OK.
        /// </summary>
        private InputBoxResult inputResult = InputBoxResult.Cancel;
        public System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button3;
        /// <summary>
        /// Only stored and printed to the console by OK_Click; no code here parses or compares it.
        /// </summary>
        private string expire_time = "2020:01:01 01:01:01";
        #endregion

		public YoyoForm()
		{
			string dialogTitle = "uuuuuuu";
			string promptText = "uuuuuu";

			// Each item supplies one label's text, one box's initial text and whether that box
			// masks its input; all six leave masking off.
			InputBoxItem[] items = new InputBoxItem[]
			{
				new InputBoxItem("Username1", false),
				new InputBoxItem("Username2", false),
				new InputBoxItem("Username3", false),
				new InputBoxItem("Username4", false),
				new InputBoxItem("Username5", false),
				new InputBoxItem("Username6", false)
			};


            // Lower bound for the form width; it grows only when a label is wider.
            int widthToBeSet = 312;
            // to store the poppulated label of form
            label = new Label[6];

            for (int i = 0; i < label.Length; i++)
            {
                label[i] = new Label();
            }

            // to store the poppulated TextBoxes
            textBox = new TextBox[6];

            for (int i = 0; i < textBox.Length; i++)
            {
                textBox[i] = new TextBox();
            }

            // "DONT RECEIVE VERIFICATION CODE"
            LinkLabel linkLabel1 = new System.Windows.Forms.LinkLabel();
            linkLabel1.ForeColor = System.Drawing.Color.Red;
            linkLabel1.Text = "Don't receive verification code";
            linkLabel1.Name = "DynamicLinkLabel";
            linkLabel1.Font = new Font("ArialBlack", 10, FontStyle.Regular);
            linkLabel1.Location = new System.Drawing.Point(60, 140);
            linkLabel1.Size = new System.Drawing.Size(230, 23);

            SuspendLayout();

            label[0].AutoSize = true;
            label[0].Dock = DockStyle.Fill;
            
            // A zero height in MaximumSize leaves height unconstrained while capping width at 300,
            // so long prompt text wraps onto further lines.
            label[0].MaximumSize = new System.Drawing.Size(300, 0);

            label[0].Location = new System.Drawing.Point(50, 80);
            label[0].Name = "label[" + 0 + "]";
            label[0].Text = items[0].Label;
            label[0].Font = new Font("ArialBlack", 12, FontStyle.Regular);

            if (label[0].Width > widthToBeSet)
            {
                widthToBeSet = label[0].Width;
            }


            for (int i = 1; i < items.Length; i++)
            {
                label[i].Text = items[i].Label;
            }

            for (int n = 0; n < 6; n++)
            {
   
                textBox[n].AutoSize = false;
                textBox[n].TextAlign = HorizontalAlignment.Center;

                textBox[n].Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                // Boxes sit 55 pixels apart in one row at y 80. For n from 0 to 5, x is 5, 60,
                // 115, 170, 225 and 280.
                textBox[n].Location = new System.Drawing.Point(5 + n * 55, 80);
                textBox[n].Name = "textBox[" + n + "]";
                // Gives the boxes tab stops 8 through 13, after button3 at 6 and button2 at 7.
                textBox[n].TabIndex = n + 6 + 2;
                textBox[n].Text = items[n].Text;
                textBox[n].Font = new Font("ArialBlack", 20, FontStyle.Regular);
                // One character per box, so the six boxes together hold a six-character code.
                textBox[n].MaxLength = 1;

                textBox[n].SelectionStart = textBox[n].Text.Length;
                textBox[n].MouseLeave += new System.EventHandler(this.RemoveSelection);

                if (items[n].IsPassword)
                {
                    textBox[n].UseSystemPasswordChar = true;
                }
            }

            // Cancel Button
            this.button2 = new System.Windows.Forms.Button();

            // ByPass Button
            this.button3 = new System.Windows.Forms.Button();

            // OK Button
            this.button1 = new System.Windows.Forms.Button();
            this.button1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            // With six labels the offset is 39 times 4, or 156. That puts OK at y 191 and the
            // other two buttons at y 171.
            this.button1.Location = new System.Drawing.Point(180, 35 + 39 * (label.Length - 2));
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(92, 23);
            this.button1.TabIndex = 8;
            this.button1.Text = "button1";
            this.button1.UseVisualStyleBackColor = true;

            this.button1.Text = "OK";
            this.button1.Click += new System.EventHandler(OK_Click);
            this.button1.Focus();


            // Cancel Button
            this.button2.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            this.button2.Location = new System.Drawing.Point(110, 15 + 39 * (label.Length - 2));
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(92, 23);
            this.button2.TabIndex = 7;
            this.button2.Text = "button2";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Select();

            // ByPass Button
            this.button3.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            this.button3.Location = new System.Drawing.Point(6, 15 + 39 * (label.Length - 2));
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(92, 23);
            this.button3.TabIndex = 6;
            this.button3.Text = "button3";
            this.button3.UseVisualStyleBackColor = true;
     

            // ok & cancel & Bypass button initial state
            this.button2.Visible = false;
            // Only OK is visible at first; no code here shows button2 or button3.
            this.button3.Visible = false;

            // Pressing Enter in the form triggers OK, which runs OK_Click.
            AcceptButton = button1;

            // Replaces the item label set earlier with the prompt sentence, with promptText
            // appended as is.
            label[0].Text = "A email with verification ID was just send to " + promptText;

            // Add all dynamically create elements 
            Controls.Add(label[0]);

            for (int i = 0; i < textBox.Length; ++i)
            {
                textBox[i].Height = 42;
                // The explicit 42-pixel height holds because AutoSize was turned off for each box
                // above.
                textBox[i].Width = 1;

                Controls.Add(textBox[i]);
            }

            Controls.Add(linkLabel1);
            Controls.Add(button1);
            Controls.Add(button2);
            Controls.Add(button3);

            MaximizeBox = false;
            MinimizeBox = false;
            Name = "dialogForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            Text = dialogTitle;
            // Layout was suspended while controls were added. ResumeLayout(false) skips the
            // pending pass, and PerformLayout then runs a single one.
            ResumeLayout(false);
            PerformLayout();

            // set a bit of width
            foreach (Label lb in label)
            {
                if (lb.Width > widthToBeSet)
                {
                    widthToBeSet = lb.Width;
                }
            }

            // Width is the widest label plus margins. With no label over 312, the client area is
            // 332 by 245 and the maximum width is 348.
            ClientSize = new System.Drawing.Size(widthToBeSet + 20, 245);
            MaximumSize = new System.Drawing.Size(widthToBeSet + 36, 265);
            MinimumSize = new System.Drawing.Size(widthToBeSet + 36, 280);

        }

        private void OK_Click(object sender, EventArgs e)
        {
            // Set before Close so the value is in place when a caller reads InputResult after the
            // dialog returns.
            inputResult = InputBoxResult.OK;


            // Logs the stored expiry string next to the current time without comparing them.
            Console.WriteLine(expire_time);
            Console.WriteLine(DateTime.Now);

            Close();

        }

        private void RemoveSelection(object sender, EventArgs e)
        {

            // Handles MouseLeave for all six boxes; the cast guards against other senders.
            TextBox tb = sender as TextBox;
            if (tb != null)
            {
                // Requests focus for button2, taking it away from the box the mouse just left when
                // that succeeds.
                button2.Select();

                Console.WriteLine("Mouse leaves!!!");
               
           }

        }

        private void Form_FormClosing(object sender, FormClosingEventArgs e) {

            // Logs only user-initiated and system-shutdown closes; it never cancels the close.
            if (e.CloseReason == CloseReason.UserClosing)
                Console.WriteLine("CloseReason.UserClosing");


            if (e.CloseReason == CloseReason.WindowsShutDown)
                Console.WriteLine("CloseReason.WindowsShutDown");

        }
	}


}
