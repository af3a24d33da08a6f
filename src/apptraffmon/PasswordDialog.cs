/*
 * Password prompt that exposes the hash of the typed text. OptionsDialog uses the same Hash to
 * store a new password, so an entered and a stored password can be compared directly.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace AppTraffMonLite
{
    public class PasswordDialog : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;

        public PasswordDialog()
        {
            InitializeComponent();
        }

        public int PasswordHash
        {
            get { return Hash(this.txtPassword.Text); }
        }

        public static int Hash(string Password)
        {
            using (SHA256 sha = SHA256.Create())
            {
                // Takes the first four bytes of the SHA-256 digest of the UTF-8 text, read as an
                // int in the machine's byte order.
                return BitConverter.ToInt32(sha.ComputeHash(Encoding.UTF8.GetBytes(Password)), 0);
            }
        }

        private void InitializeComponent()
        {
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.lblPassword.AutoSize = true;
            this.lblPassword.Location = new System.Drawing.Point(12, 12);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Text = "Password:";
            this.txtPassword.Location = new System.Drawing.Point(12, 32);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.Size = new System.Drawing.Size(260, 20);
            this.txtPassword.UseSystemPasswordChar = true;
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(116, 66);
            this.btnOK.Name = "btnOK";
            this.btnOK.Text = "OK";
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(197, 66);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Text = "Cancel";
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(284, 101);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.lblPassword,
            this.txtPassword,
            this.btnOK,
            this.btnCancel});
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "PasswordDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Password";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
