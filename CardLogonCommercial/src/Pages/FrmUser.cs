/*
 * Changes the signed-in user's password in three steps. It checks the old password with UserLogon,
 * compares the new entry with its repeat, then stores the new one through ChangePwd, which writes
 * the param file at once. All three inputs are trimmed before use, and any failed step shows a
 * message in the current language and stops.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MIREVIK.Param;

namespace CardLogonCommercial
{
    /// <summary>
    /// User page: changes the signed-in user's password after checking the old one and the repeat.
    /// </summary>
    public class FrmUser : MainFormBase
    {
        private Label label1;
        private Label label2;
        private Label label3;
        private TextBox edtOldPwd;
        private TextBox edtNewPwd;
        private TextBox edtRepeatPwd;
        private Button btnOK;
        /// <summary>
        /// These three messages are set per language by LoadLanguage and are empty before the form
        /// loads.
        /// </summary>
        private string ErrOld = "";
        private string ErrRepeat = "";
        private string Changed = "";

        public FrmUser(ZENLETECParam yowoparam) : base(yowoparam, "User")
        {
            InitializeComponent();
        }

        public override void LoadLanguage(int LangIndex)
        {
            if (LangIndex == 0)
            {
                label1.Text = "原密码：";
                label2.Text = "新密码：";
                label3.Text = "重复新密码：";
                btnOK.Text = "修改密码";
                ErrOld = "原密码错误";
                ErrRepeat = "两次输入的新密码不一致";
                Changed = "密码已修改";
            }
            else
            {
                label1.Text = "Old password:";
                label2.Text = "New password:";
                label3.Text = "Repeat:";
                btnOK.Text = "Change";
                ErrOld = "The old password is incorrect!";
                ErrRepeat = "The new passwords do not match!";
                Changed = "The password is changed.";
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // UserLogon returns 1 only on a match. For "admin" with no stored password, "admin"
            // counts as the match.
            if (YOWOparam.UserLogon(YOWOparam.UserName, edtOldPwd.Text.Trim()) <= 0)
            {
                ShowMessage(ErrOld);
                return;
            }
            // Both entries are trimmed, so "abc " and "abc" count as equal.
            if (edtNewPwd.Text.Trim() != edtRepeatPwd.Text.Trim())
            {
                ShowMessage(ErrRepeat);
                return;
            }
            // Stores the password as the param User.<name> and saves the file in the same call.
            YOWOparam.ChangePwd(YOWOparam.UserName, edtNewPwd.Text.Trim());
            // Clears all three boxes so no typed password stays on the page.
            edtOldPwd.Text = edtNewPwd.Text = edtRepeatPwd.Text = "";
            ShowMessage(Changed);
        }

        /// <summary>
        /// Lays out three label and box rows 40 pixels apart, with every box masking input with
        /// '*'.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.label2 = new Label();
            this.label3 = new Label();
            this.edtOldPwd = new TextBox();
            this.edtNewPwd = new TextBox();
            this.edtRepeatPwd = new TextBox();
            this.btnOK = new Button();
            Label[] labels = { label1, label2, label3 };
            TextBox[] boxes = { edtOldPwd, edtNewPwd, edtRepeatPwd };
            for (int i = 0; i < 3; i++)
            {
                labels[i].Location = new Point(30, 42 + i * 40);
                labels[i].Size = new Size(120, 20);
                labels[i].TextAlign = ContentAlignment.MiddleRight;
                boxes[i].Location = new Point(160, 40 + i * 40);
                boxes[i].Size = new Size(160, 24);
                boxes[i].PasswordChar = '*';
                this.Controls.Add(labels[i]);
                this.Controls.Add(boxes[i]);
            }
            this.edtOldPwd.Name = "edtOldPwd";
            this.edtNewPwd.Name = "edtNewPwd";
            this.edtRepeatPwd.Name = "edtRepeatPwd";
            this.btnOK.Location = new Point(160, 160);
            this.btnOK.Size = new Size(100, 30);
            this.btnOK.Name = "btnOK";
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            this.Controls.Add(this.btnOK);
            this.Name = "FrmUser";
        }
    }
}
