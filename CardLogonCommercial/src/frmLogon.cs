/*
 * Logon dialog that checks a user name and password through the shared parameter object and closes
 * with OK on success. The constructor loads the stored user name and language index. LoadLanguage
 * switches captions and messages between Chinese and English. A stored FirstLogon flag, written
 * after a successful logon, decides whether the Shown handler displays the default-password tip.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using CardLogonCommercial.Properties;
using MIREVIK.Param;

namespace CardLogonCommercial
{
    public class FrmLogon : MainFormBase
    {
        private ZENLETECParam thisYowoparam;
        private string IP;
        private IContainer components = null;
        private Label label1;
        private Label label2;
        private TextBox edtUserName;
        private TextBox edtUserPwd;
        private Label label3;
        private TextBox edtSeverIP;
        private Button btnOK;
        private Button btnCancel;
        private Label lbTips;
        private PictureBox pictureBox1;
        private Label lbFirst;
        private string Erepwd = "";
        public FrmLogon(ZENLETECParam yowoparam) : base(yowoparam, "Logon")
        {
            InitializeComponent();
            thisYowoparam = yowoparam;
            edtUserName.Text = this.GetParam("UserName");
            int language = 0;
            // A missing or unparsable value falls back to 0; for example "abc" gives 0, the
            // Chinese texts.
            if (!int.TryParse(this.GetParam("Language"), out language))
            {
                language = 0;
            }
            yowoparam.Language = language;
            
        }
        public override void LoadLanguage(int LangIndex)
        {

            // Index 0 selects Chinese, any other index English; Edition 0 picks the professional
            // title, any other the general one.
            if (LangIndex == 0)
            {
                if (YOWOparam.Edition == 0)
                {
                    Text = "Windows智能卡登录管理(专业版)";
                }
                else
                {
                    Text = "Windows智能卡登录管理(通用版)";
                }

                label1.Text = "用户名：";

                label2.Text = "密  码：";
                btnOK.Text = "登录";

                btnCancel.Text = "关闭";
                Erepwd = "密码或者用户名错误，登录失败";
                strtips = "首次登录默认密码admin";


            }
            else
            {
                if (YOWOparam.Edition == 0)
                {
                    Text = "RFID Logon For Windows(Professional)";
                }
                else
                {
                    Text = "RFID Logon For Windows(General)";
                }

                label1.Text = "User Name：";
                label2.Text = " Password：";
                btnOK.Text = "Login";

                btnCancel.Text = "Exit";
                Erepwd = "User Name Or Password is incorrect!";
                strtips = "The password is admin for first time logon";
            
            }
        }
        private void btnOK_Click(object sender, EventArgs e)
        {
            // Spaces around both entries are dropped first, so " admin " is checked as "admin".
            thisYowoparam.UserName = edtUserName.Text.Trim();
            thisYowoparam.UserPwd = edtUserPwd.Text.Trim();
                    int iUserRight = thisYowoparam.UserLogon(thisYowoparam.UserName, thisYowoparam.UserPwd);
                    // A positive result both accepts the logon and becomes the user's right level;
                    // zero or less shows the failure text.
                    if (iUserRight > 0)
                    {
                        YOWOparam.UserRight = iUserRight;
                        this.EditParam("UserName", thisYowoparam.UserName);
                        // Saving FirstLogon as "1" hides the default-password tip on later
                        // openings.
                        this.EditParam("FirstLogon", "1");
                        this.SaveParam();
                        DialogResult = DialogResult.OK;
                    }
                    else
                    {
                        ShowMessage(Erepwd);
                        edtUserPwd.Focus();
                    }
          
        }
		
		private String strtips=  "";

        private void FrmLogon_Shown(object sender, EventArgs e)
        {
            edtUserPwd.Focus();
			// The designer's placeholder text is cleared, so the label stays empty after a first
			// logon.
			lbFirst.Text="";
			if(!this.GetParam("FirstLogon").Equals("1")){
				lbFirst.Text = strtips;
			}
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: the server box and its label are hidden, Enter triggers OK, and Cancel
        /// closes the dialog.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.edtSeverIP = new TextBox();
            this.label3 = new Label();
            this.edtUserPwd = new TextBox();
            this.edtUserName = new TextBox();
            this.label2 = new Label();
            this.label1 = new Label();
            this.lbTips = new Label();
            this.pictureBox1 = new PictureBox();
            this.lbFirst = new Label();
            ((ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Location = new Point(267, 272);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(96, 40);
            this.btnOK.TabIndex = 6;
            this.btnOK.Text = "登录";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(369, 272);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(96, 40);
            this.btnCancel.TabIndex = 7;
            this.btnCancel.Text = "关闭";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // edtSeverIP
            // 
            this.edtSeverIP.Location = new Point(205, 220);
            this.edtSeverIP.Name = "edtSeverIP";
            this.edtSeverIP.Size = new Size(158, 30);
            this.edtSeverIP.TabIndex = 5;
            this.edtSeverIP.Visible = false;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.BackColor = Color.Transparent;
            this.label3.Location = new Point(106, 227);
            this.label3.Name = "label3";
            this.label3.Size = new Size(89, 20);
            this.label3.TabIndex = 4;
            this.label3.Text = "服务器：";
            this.label3.Visible = false;
            // 
            // edtUserPwd
            // 
            this.edtUserPwd.Location = new Point(205, 163);
            this.edtUserPwd.Name = "edtUserPwd";
            this.edtUserPwd.PasswordChar = '*';
            this.edtUserPwd.Size = new Size(158, 30);
            this.edtUserPwd.TabIndex = 3;
            // 
            // edtUserName
            // 
            this.edtUserName.Location = new Point(205, 106);
            this.edtUserName.Name = "edtUserName";
            this.edtUserName.Size = new Size(158, 30);
            this.edtUserName.TabIndex = 2;
            // 
            // label2
            // 
            this.label2.BackColor = Color.Transparent;
            this.label2.Location = new Point(28, 166);
            this.label2.Name = "label2";
            this.label2.Size = new Size(167, 20);
            this.label2.TabIndex = 1;
            this.label2.Text = "密  码：";
            this.label2.TextAlign = ContentAlignment.MiddleRight;
            // 
            // label1
            // 
            this.label1.BackColor = Color.Transparent;
            this.label1.Location = new Point(24, 109);
            this.label1.Name = "label1";
            this.label1.Size = new Size(171, 20);
            this.label1.TabIndex = 0;
            this.label1.Text = "用户名：";
            this.label1.TextAlign = ContentAlignment.MiddleRight;
            // 
            // lbTips
            // 
            this.lbTips.AutoSize = true;
            this.lbTips.BackColor = Color.Transparent;
            this.lbTips.Location = new Point(18, 272);
            this.lbTips.Name = "lbTips";
            this.lbTips.Size = new Size(0, 20);
            this.lbTips.TabIndex = 8;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = Resources.zenletec121_75;
            this.pictureBox1.Location = new Point(24, 250);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(115, 72);
            this.pictureBox1.TabIndex = 9;
            this.pictureBox1.TabStop = false;
            // 
            // lbFirst
            // 
            this.lbFirst.AutoSize = true;
            this.lbFirst.BackColor = Color.Transparent;
            this.lbFirst.Location = new Point(164, 207);
            this.lbFirst.Name = "lbFirst";
            this.lbFirst.Size = new Size(89, 20);
            this.lbFirst.TabIndex = 10;
            this.lbFirst.Text = "服务器：";
            // 
            // FrmLogon
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new SizeF(10F, 20F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(525, 345);
            this.Controls.Add(this.lbFirst);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.lbTips);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.edtSeverIP);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.edtUserPwd);
            this.Controls.Add(this.edtUserName);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Font = new Font("宋体", 15F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Location = new Point(0, 0);
            this.Margin = new Padding(5);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmLogon";
            this.SizeH = 345;
            this.SizeW = 525;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Windows智能卡登录管理(企业版)";
            this.Shown += new EventHandler(this.FrmLogon_Shown);
            ((ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
