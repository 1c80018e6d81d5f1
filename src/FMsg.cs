/*
 * Shows a message in a resizable, read-only, scrolling text box under the application's title,
 * with a button that closes the window.
 */
using System;
using System.Windows.Forms;

namespace PragmaSQL_STRLyginimas
{
    public partial class FMsg : Form
    {
        public FMsg(string msg)
        {
            InitializeComponent();
            this.Text = Program.AppName;
            tbxMsg.Text = msg;
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
