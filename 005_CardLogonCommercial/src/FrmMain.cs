using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using MIREVIK.Param.FormManage;
using MIREVIK.Param;
using MIREVIK.Param.Button;
using MIREVIK.CardLogon.CardManage;

namespace CardLogonCommercial{
	public class FrmMain: MainFormBase {
		private FrmManage fm;
		private System.ComponentModel.IContainer components = null;
		private Panel panel1;
		private Panel panel5;
		private Panel panel4;
		private Panel panel3;
		private Panel panel2;
		private StatusStrip statusStrip1;
		private IMToolBarButton btnConfig;
		private IMToolBarButton imToolBarButton4;
		private IMToolBarButton imToolBarButton3;
		private IMToolBarButton imToolBarButton7;
		private IMToolBarButton imToolBarButton6;
		private Panel panel6;
		private ToolStripStatusLabel slCompany;
		private IMToolBarButton imToolBarButton1;
		private IMToolBarButton imToolBarButton2;
		private IMToolBarButton imToolBarButton5;
		private Panel panel7;

		public FrmMain(FrmManage FM):base(FM.YOWOparam,"Main") {
			InitializeComponent();
			fm = FM;
			this.FormBorderStyle = FormBorderStyle.Sizable;
			this.TopLevel = true;
			// Sub-forms go into panel5, the fill area between the margin panels panel3 and panel4.
			fm.AddFormsToParent(panel5);
			fm.OnFormShow += SubFormShow;
		}

		public override void LoadLanguage(int LangIndex) {
			// Index 0 gives Chinese text and any other index gives English. Edition 0 is titled
			// Professional, any other General.
			if (LangIndex == 0) {
				if (YOWOparam.Edition == 0)
					this.Text = "Windows智能卡登录管理(专业版)";
				else
					this.Text = "Windows智能卡登录管理(通用版)";
				imToolBarButton3.btnText = "卡管理";
				imToolBarButton6.btnText = "查询";
				imToolBarButton7.btnText = "用户";
				imToolBarButton1.btnText = "设置";
				imToolBarButton2.btnText = "界面";
				imToolBarButton5.btnText = "U盘监控";
				btnConfig.btnText = "关于";
				imToolBarButton4.btnText = "退出";
				slCompany.Text = "示例卡系统有限公司";
			}
			else {
				if (YOWOparam.Edition == 0)
					this.Text = "RFID Logon For Windows(Professional)";
				else
					this.Text = "RFID Logon For Windows(General)";
				imToolBarButton3.btnText = "Cards";
				imToolBarButton6.btnText = "Record";
				imToolBarButton7.btnText = "User";
				imToolBarButton1.btnText = "Config";
				imToolBarButton2.btnText = "LogonForm";
				imToolBarButton5.btnText = "FileMon";
				btnConfig.btnText = "About";				
				imToolBarButton4.btnText = "Exit";
				slCompany.Text = "Sample Card Systems Co.,Ltd";
			}
		}
		
		private void ClearOtherSelected(object imBB) {
			// Only buttons placed directly on panel2 are cleared; spacer panels are skipped.
			foreach (var c in panel2.Controls) {
				if (c is IMToolBarButton) {
					IMToolBarButton ib = c as IMToolBarButton;
					if (ib != imBB) {
						if (ib.Selected) ib.Selected = false;
					}
				}
			}
			(imBB as IMToolBarButton).Selected = true;
		}

		private void imToolBarButton1_Click(object sender, EventArgs e) {
			ClearOtherSelected(sender);
      // Shared by every toolbar button except Exit; FormType picks which page opens.
      fm.ShowForm((sender as IMToolBarButton).FormType);
		}

		void SubFormShow(object sender, bool ConfigEnabled) {
			
		}

		private void imToolBarButton4_Click(object sender, EventArgs e) {
			this.Close();
		}

		private void FrmMain_FormClosing(object sender, FormClosingEventArgs e) {
			// With no bound card the filter is not written. Either way this step runs before the
			// exit prompt, so it takes effect even if the user then cancels.
			if (YOWOparam.GetCardCount() <= 0)
				ShowMessage("没有邦定卡，智能卡登录没有生效。");
			else
				CardReg.WriteFilter();
            string str = "是否要退出？";
            if (YOWOparam.Language == 1) str = "Exit Now?";
            // Any answer but Yes cancels the close, so FormClosed does not fire and the service
            // stays paused.
            if (DialogResult.Yes == MainFormBase.ShowMessageBox(str, MessageBoxButtons.YesNo, YOWOparam.Language)) {
                e.Cancel = false;
            } else {
                e.Cancel = true;
            }
		}

		private void FrmMain_Shown(object sender, EventArgs e) {
            // Paused here and restarted only in FrmMain_FormClosed, so the service stays paused
            // for as long as the window is open.
            ControlSvr.TryPauseServer();
		}

		private void FrmMain_FormClosed(object sender, FormClosedEventArgs e) {
            ControlSvr.TryStartServer();
		}

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.panel1 = new Panel();
			this.panel5 = new Panel();
			this.panel4 = new Panel();
			this.panel3 = new Panel();
			this.statusStrip1 = new StatusStrip();
			this.slCompany = new ToolStripStatusLabel();
			this.panel2 = new Panel();
			this.imToolBarButton5 = new IMToolBarButton();
			this.panel7 = new Panel();
			this.imToolBarButton2 = new IMToolBarButton();
			this.imToolBarButton1 = new IMToolBarButton();
			this.panel6 = new Panel();
			this.imToolBarButton7 = new IMToolBarButton();
			this.imToolBarButton6 = new IMToolBarButton();
			this.btnConfig = new IMToolBarButton();
			this.imToolBarButton4 = new IMToolBarButton();
			this.imToolBarButton3 = new IMToolBarButton();
			this.panel1.SuspendLayout();
			this.statusStrip1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// panel1
			this.panel1.Controls.Add(this.panel5);
			this.panel1.Controls.Add(this.panel4);
			this.panel1.Controls.Add(this.panel3);
			this.panel1.Dock = DockStyle.Fill;
			this.panel1.Location = new Point(3, 122);
			this.panel1.Name = "panel1";
			this.panel1.Size = new Size(762, 341);
			this.panel1.TabIndex = 0;
			// panel5
			this.panel5.Dock = DockStyle.Fill;
			this.panel5.Location = new Point(11, 0);
			this.panel5.Name = "panel5";
			this.panel5.Size = new Size(736, 341);
			this.panel5.TabIndex = 2;
			// panel4
			this.panel4.Dock = DockStyle.Right;
			this.panel4.Location = new Point(747, 0);
			this.panel4.Name = "panel4";
			this.panel4.Size = new Size(15, 341);
			this.panel4.TabIndex = 1;
			// panel3
			this.panel3.Dock = DockStyle.Left;
			this.panel3.Location = new Point(0, 0);
			this.panel3.Name = "panel3";
			this.panel3.Size = new Size(11, 341);
			this.panel3.TabIndex = 0;
			// statusStrip1
			this.statusStrip1.Items.AddRange(new ToolStripItem[] { this.slCompany });
			this.statusStrip1.Location = new Point(3, 463);
			this.statusStrip1.Name = "statusStrip1";
			this.statusStrip1.Size = new Size(762, 22);
			this.statusStrip1.TabIndex = 2;
			this.statusStrip1.Text = "statusStrip1";
			// slCompany
			this.slCompany.Name = "slCompany";
			this.slCompany.Size = new Size(132, 17);
			this.slCompany.Text = " 示例卡系统有限公司";
			// panel2
			this.panel2.BackColor = SystemColors.ControlLight;
			this.panel2.Controls.Add(this.imToolBarButton5);
			this.panel2.Controls.Add(this.panel7);
			this.panel2.Controls.Add(this.imToolBarButton2);
			this.panel2.Controls.Add(this.imToolBarButton1);
			this.panel2.Controls.Add(this.panel6);
			this.panel2.Controls.Add(this.imToolBarButton7);
			this.panel2.Controls.Add(this.imToolBarButton6);
			this.panel2.Controls.Add(this.btnConfig);
			this.panel2.Controls.Add(this.imToolBarButton4);
			this.panel2.Controls.Add(this.imToolBarButton3);
			this.panel2.Dock = DockStyle.Top;
			this.panel2.Location = new Point(3, 51);
			this.panel2.Name = "panel2";
			this.panel2.Size = new Size(762, 71);
			this.panel2.TabIndex = 1;
			// imToolBarButton5
			this.imToolBarButton5.BackColor = SystemColors.ControlLight;
			this.imToolBarButton5.BtnEnabled = true;
			this.imToolBarButton5.btnText = "U盘监控";
			this.imToolBarButton5.Dock = DockStyle.Left;
			this.imToolBarButton5.FormType = MIREVIKForms.FileMon;
			this.imToolBarButton5.InitalBmp = Properties.Resources.Static;
			this.imToolBarButton5.Location = new Point(439, 0);
			this.imToolBarButton5.Name = "imToolBarButton5";
			this.imToolBarButton5.Selected = false;
			this.imToolBarButton5.Size = new Size(75, 71);
			this.imToolBarButton5.TabIndex = 11;
			this.imToolBarButton5.UnEnableBmp = null;
			this.imToolBarButton5.UserLevel = 0;
			this.imToolBarButton5.Click += new EventHandler(this.imToolBarButton1_Click);
			// panel7
			this.panel7.Dock = DockStyle.Left;
			this.panel7.Location = new Point(407, 0);
			this.panel7.Name = "panel7";
			this.panel7.Size = new Size(32, 71);
			this.panel7.TabIndex = 10;
			// imToolBarButton2
			this.imToolBarButton2.BackColor = SystemColors.ControlLight;
			this.imToolBarButton2.BtnEnabled = true;
			this.imToolBarButton2.btnText = "界面设置";
			this.imToolBarButton2.Dock = DockStyle.Left;
			this.imToolBarButton2.FormType = MIREVIKForms.LogonForm;
			this.imToolBarButton2.InitalBmp = Properties.Resources.win;
			this.imToolBarButton2.Location = new Point(332, 0);
			this.imToolBarButton2.Name = "imToolBarButton2";
			this.imToolBarButton2.Selected = false;
			this.imToolBarButton2.Size = new Size(75, 71);
			this.imToolBarButton2.TabIndex = 9;
			this.imToolBarButton2.UnEnableBmp = null;
			this.imToolBarButton2.UserLevel = 0;
			this.imToolBarButton2.Click += new EventHandler(this.imToolBarButton1_Click);
			// imToolBarButton1
			this.imToolBarButton1.BackColor = SystemColors.ControlLight;
			this.imToolBarButton1.BtnEnabled = true;
			this.imToolBarButton1.btnText = "锁屏设置";
			this.imToolBarButton1.Dock = DockStyle.Left;
			this.imToolBarButton1.FormType = MIREVIKForms.Config;
			this.imToolBarButton1.InitalBmp = Properties.Resources.IMC1;
			this.imToolBarButton1.Location = new Point(257, 0);
			this.imToolBarButton1.Name = "imToolBarButton1";
			this.imToolBarButton1.Selected = false;
			this.imToolBarButton1.Size = new Size(75, 71);
			this.imToolBarButton1.TabIndex = 8;
			this.imToolBarButton1.UnEnableBmp = null;
			this.imToolBarButton1.UserLevel = 0;
			this.imToolBarButton1.Click += new EventHandler(this.imToolBarButton1_Click);
			// panel6
			this.panel6.Dock = DockStyle.Left;
			this.panel6.Location = new Point(225, 0);
			this.panel6.Name = "panel6";
			this.panel6.Size = new Size(32, 71);
			this.panel6.TabIndex = 7;
			// imToolBarButton7
			this.imToolBarButton7.BackColor = SystemColors.ControlLight;
			this.imToolBarButton7.BtnEnabled = true;
			this.imToolBarButton7.btnText = "用户";
			this.imToolBarButton7.Dock = DockStyle.Left;
			this.imToolBarButton7.FormType = MIREVIKForms.User;
			this.imToolBarButton7.InitalBmp = Properties.Resources.user2;
			this.imToolBarButton7.Location = new Point(150, 0);
			this.imToolBarButton7.Name = "imToolBarButton7";
			this.imToolBarButton7.Selected = false;
			this.imToolBarButton7.Size = new Size(75, 71);
			this.imToolBarButton7.TabIndex = 6;
			this.imToolBarButton7.UnEnableBmp = null;
			this.imToolBarButton7.UserLevel = 0;
			this.imToolBarButton7.Click += new EventHandler(this.imToolBarButton1_Click);
			// imToolBarButton6
			this.imToolBarButton6.BackColor = SystemColors.ControlLight;
			this.imToolBarButton6.BtnEnabled = true;
			this.imToolBarButton6.btnText = "查询";
			this.imToolBarButton6.Dock = DockStyle.Left;
			this.imToolBarButton6.FormType = MIREVIKForms.Record;
			this.imToolBarButton6.InitalBmp = Properties.Resources.Search;
			this.imToolBarButton6.Location = new Point(75, 0);
			this.imToolBarButton6.Name = "imToolBarButton6";
			this.imToolBarButton6.Selected = false;
			this.imToolBarButton6.Size = new Size(75, 71);
			this.imToolBarButton6.TabIndex = 5;
			this.imToolBarButton6.UnEnableBmp = null;
			this.imToolBarButton6.UserLevel = 0;
			this.imToolBarButton6.Click += new EventHandler(this.imToolBarButton1_Click);
			// btnConfig
			this.btnConfig.BackColor = SystemColors.ControlLight;
			this.btnConfig.BtnEnabled = true;
			this.btnConfig.btnText = "关于";
			this.btnConfig.Dock = DockStyle.Right;
			this.btnConfig.FormType = MIREVIKForms.About;
			this.btnConfig.InitalBmp = Properties.Resources.logo;
			this.btnConfig.Location = new Point(612, 0);
			this.btnConfig.Name = "btnConfig";
			this.btnConfig.Selected = false;
			this.btnConfig.Size = new Size(75, 71);
			this.btnConfig.TabIndex = 4;
			this.btnConfig.UnEnableBmp = Properties.Resources.IMC2;
			this.btnConfig.UserLevel = 0;
			this.btnConfig.Click += new EventHandler(this.imToolBarButton1_Click);
			// imToolBarButton4
			this.imToolBarButton4.BackColor = SystemColors.ControlLight;
			this.imToolBarButton4.BtnEnabled = true;
			this.imToolBarButton4.btnText = "退出";
			this.imToolBarButton4.Dock = DockStyle.Right;
			this.imToolBarButton4.FormType = MIREVIKForms.User;
			this.imToolBarButton4.InitalBmp = Properties.Resources.IMD1;
			this.imToolBarButton4.Location = new Point(687, 0);
			this.imToolBarButton4.Name = "imToolBarButton4";
			this.imToolBarButton4.Selected = false;
			this.imToolBarButton4.Size = new Size(75, 71);
			this.imToolBarButton4.TabIndex = 3;
			this.imToolBarButton4.UnEnableBmp = null;
			this.imToolBarButton4.UserLevel = 0;
			this.imToolBarButton4.Click += new EventHandler(this.imToolBarButton4_Click);
			// imToolBarButton3
			this.imToolBarButton3.BackColor = SystemColors.ControlLight;
			this.imToolBarButton3.BtnEnabled = true;
			this.imToolBarButton3.btnText = "卡管理";
			this.imToolBarButton3.Dock = DockStyle.Left;
			this.imToolBarButton3.FormType = MIREVIKForms.Cards;
			this.imToolBarButton3.InitalBmp = Properties.Resources.Card;
			this.imToolBarButton3.Location = new Point(0, 0);
			this.imToolBarButton3.Name = "imToolBarButton3";
			this.imToolBarButton3.Selected = false;
			this.imToolBarButton3.Size = new Size(75, 71);
			this.imToolBarButton3.TabIndex = 2;
			this.imToolBarButton3.UnEnableBmp = null;
			this.imToolBarButton3.UserLevel = 0;
			this.imToolBarButton3.Click += new EventHandler(this.imToolBarButton1_Click);
			// FrmMain
			this.AutoScaleDimensions = new SizeF(6F, 12F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(768, 488);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.statusStrip1);
			this.Location = new Point(0, 0);
			this.Name = "FrmMain";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Windows智能卡登录管理(企业版)";
			this.WindowState = FormWindowState.Maximized;
			this.FormClosing += new FormClosingEventHandler(this.FrmMain_FormClosing);
			this.FormClosed += new FormClosedEventHandler(this.FrmMain_FormClosed);
			this.Shown += new EventHandler(this.FrmMain_Shown);
			this.panel1.ResumeLayout(false);
			this.statusStrip1.ResumeLayout(false);
			this.statusStrip1.PerformLayout();
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
