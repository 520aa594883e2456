/*
 * Main window of a card logon management tool. Its toolbar buttons each carry a form type, and
 * clicking one opens the matching page, which FrmManage places in panel5. LoadLanguage switches
 * the title and captions between Chinese and English. The window pauses a service when shown and
 * restarts it only after a confirmed close. Before asking for that confirmation, closing either
 * warns that no card is bound or writes the filter through CardReg.
 */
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
		/// <summary>
		/// Toolbar strip; ClearOtherSelected walks its direct children to keep one button selected.
		/// </summary>
		private Panel panel2;
		private StatusStrip statusStrip1;
		private IMToolBarButton btnAbout;
		private IMToolBarButton btnExit;
		private IMToolBarButton btnCards;
		private IMToolBarButton btnUser;
		private IMToolBarButton btnRecord;
		private Panel panel6;
		private ToolStripStatusLabel slCompany;
		private IMToolBarButton btnConfig;
		private IMToolBarButton btnLogonForm;
		private IMToolBarButton btnFileMon;
		private Panel panel7;

		/// <summary>
		/// InitializeComponent must run before fm.AddFormsToParent, which needs panel5 to exist.
		/// </summary>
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
				btnCards.btnText = "卡管理";
				btnRecord.btnText = "查询";
				btnUser.btnText = "用户";
				btnConfig.btnText = "设置";
				btnLogonForm.btnText = "界面";
				btnFileMon.btnText = "U盘监控";
				btnAbout.btnText = "关于";
				btnExit.btnText = "退出";
				slCompany.Text = "示例卡系统有限公司";
			}
			else {
				if (YOWOparam.Edition == 0)
					this.Text = "RFID Logon For Windows(Professional)";
				else
					this.Text = "RFID Logon For Windows(General)";
				btnCards.btnText = "Cards";
				btnRecord.btnText = "Record";
				btnUser.btnText = "User";
				btnConfig.btnText = "Config";
				btnLogonForm.btnText = "LogonForm";
				btnFileMon.btnText = "FileMon";
				btnAbout.btnText = "About";				
				btnExit.btnText = "Exit";
				slCompany.Text = "Sample Card Systems Co.,Ltd";
			}
		}
		
		/// <summary>
		/// Every button on panel2 other than imBB is deselected, including Exit and About, and then
		/// imBB is selected. imBB must be an IMToolBarButton, or the last line throws.
		/// </summary>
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

		private void ToolBarButton_Click(object sender, EventArgs e) {
			ClearOtherSelected(sender);
      // Shared by every toolbar button except Exit; FormType picks which page opens.
      fm.ShowForm((sender as IMToolBarButton).FormType);
		}

		void SubFormShow(object sender, bool ConfigEnabled) {
			
		}

		private void btnExit_Click(object sender, EventArgs e) {
			this.Close();
		}

		private void FrmMain_FormClosing(object sender, FormClosingEventArgs e) {
			// With no bound card the filter is not written. Either way this step runs before the
			// exit prompt, so it takes effect even if the user then cancels.
			if (YOWOparam.GetCardCount() <= 0)
				ShowMessage("没有邦定卡，智能卡登录没有生效。");
			else
				CardReg.WriteFilter();
            // The prompt is English only when Language is 1, while LoadLanguage treats any nonzero
            // index as English.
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
            // Reached only when FormClosing left Cancel false, so a cancelled close leaves the
            // service paused.
            ControlSvr.TryStartServer();
		}

		protected override void Dispose(bool disposing) {
			// The shown code never assigns components, so it stays null here; base disposal runs
			// in every case.
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Controls dock from the last one added inward, so statusStrip1 takes the bottom and
		/// panel2 the top before panel1 fills the rest. In panel2, btnCards docks first at x=0 and
		/// Exit and About take the right edge. Record, User, spacer panel6, Config, LogonForm,
		/// spacer panel7 and FileMon then stack to the left at 75, 150, 225, 257, 332, 407 and 439.
		/// </summary>
		private void InitializeComponent() {
			this.panel1 = new Panel();
			this.panel5 = new Panel();
			this.panel4 = new Panel();
			this.panel3 = new Panel();
			this.statusStrip1 = new StatusStrip();
			this.slCompany = new ToolStripStatusLabel();
			this.panel2 = new Panel();
			this.btnFileMon = new IMToolBarButton();
			this.panel7 = new Panel();
			this.btnLogonForm = new IMToolBarButton();
			this.btnConfig = new IMToolBarButton();
			this.panel6 = new Panel();
			this.btnUser = new IMToolBarButton();
			this.btnRecord = new IMToolBarButton();
			this.btnAbout = new IMToolBarButton();
			this.btnExit = new IMToolBarButton();
			this.btnCards = new IMToolBarButton();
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
			this.panel2.Controls.Add(this.btnFileMon);
			this.panel2.Controls.Add(this.panel7);
			this.panel2.Controls.Add(this.btnLogonForm);
			this.panel2.Controls.Add(this.btnConfig);
			this.panel2.Controls.Add(this.panel6);
			this.panel2.Controls.Add(this.btnUser);
			this.panel2.Controls.Add(this.btnRecord);
			this.panel2.Controls.Add(this.btnAbout);
			this.panel2.Controls.Add(this.btnExit);
			this.panel2.Controls.Add(this.btnCards);
			this.panel2.Dock = DockStyle.Top;
			this.panel2.Location = new Point(3, 51);
			this.panel2.Name = "panel2";
			this.panel2.Size = new Size(762, 71);
			this.panel2.TabIndex = 1;
			// btnFileMon
			this.btnFileMon.BackColor = SystemColors.ControlLight;
			this.btnFileMon.BtnEnabled = true;
			this.btnFileMon.btnText = "U盘监控";
			this.btnFileMon.Dock = DockStyle.Left;
			this.btnFileMon.FormType = MIREVIKForms.FileMon;
			this.btnFileMon.InitalBmp = Properties.Resources.Static;
			this.btnFileMon.Location = new Point(439, 0);
			this.btnFileMon.Name = "btnFileMon";
			this.btnFileMon.Selected = false;
			this.btnFileMon.Size = new Size(75, 71);
			this.btnFileMon.TabIndex = 11;
			this.btnFileMon.UnEnableBmp = null;
			this.btnFileMon.UserLevel = 0;
			this.btnFileMon.Click += new EventHandler(this.ToolBarButton_Click);
			// panel7
			this.panel7.Dock = DockStyle.Left;
			this.panel7.Location = new Point(407, 0);
			this.panel7.Name = "panel7";
			this.panel7.Size = new Size(32, 71);
			this.panel7.TabIndex = 10;
			// btnLogonForm
			this.btnLogonForm.BackColor = SystemColors.ControlLight;
			this.btnLogonForm.BtnEnabled = true;
			this.btnLogonForm.btnText = "界面设置";
			this.btnLogonForm.Dock = DockStyle.Left;
			this.btnLogonForm.FormType = MIREVIKForms.LogonForm;
			this.btnLogonForm.InitalBmp = Properties.Resources.win;
			this.btnLogonForm.Location = new Point(332, 0);
			this.btnLogonForm.Name = "btnLogonForm";
			this.btnLogonForm.Selected = false;
			this.btnLogonForm.Size = new Size(75, 71);
			this.btnLogonForm.TabIndex = 9;
			this.btnLogonForm.UnEnableBmp = null;
			this.btnLogonForm.UserLevel = 0;
			this.btnLogonForm.Click += new EventHandler(this.ToolBarButton_Click);
			// btnConfig
			this.btnConfig.BackColor = SystemColors.ControlLight;
			this.btnConfig.BtnEnabled = true;
			this.btnConfig.btnText = "锁屏设置";
			this.btnConfig.Dock = DockStyle.Left;
			this.btnConfig.FormType = MIREVIKForms.Config;
			this.btnConfig.InitalBmp = Properties.Resources.IMC1;
			this.btnConfig.Location = new Point(257, 0);
			this.btnConfig.Name = "btnConfig";
			this.btnConfig.Selected = false;
			this.btnConfig.Size = new Size(75, 71);
			this.btnConfig.TabIndex = 8;
			this.btnConfig.UnEnableBmp = null;
			this.btnConfig.UserLevel = 0;
			this.btnConfig.Click += new EventHandler(this.ToolBarButton_Click);
			// panel6
			this.panel6.Dock = DockStyle.Left;
			this.panel6.Location = new Point(225, 0);
			this.panel6.Name = "panel6";
			this.panel6.Size = new Size(32, 71);
			this.panel6.TabIndex = 7;
			// btnUser
			this.btnUser.BackColor = SystemColors.ControlLight;
			this.btnUser.BtnEnabled = true;
			this.btnUser.btnText = "用户";
			this.btnUser.Dock = DockStyle.Left;
			this.btnUser.FormType = MIREVIKForms.User;
			this.btnUser.InitalBmp = Properties.Resources.user2;
			this.btnUser.Location = new Point(150, 0);
			this.btnUser.Name = "btnUser";
			this.btnUser.Selected = false;
			this.btnUser.Size = new Size(75, 71);
			this.btnUser.TabIndex = 6;
			this.btnUser.UnEnableBmp = null;
			this.btnUser.UserLevel = 0;
			this.btnUser.Click += new EventHandler(this.ToolBarButton_Click);
			// btnRecord
			this.btnRecord.BackColor = SystemColors.ControlLight;
			this.btnRecord.BtnEnabled = true;
			this.btnRecord.btnText = "查询";
			this.btnRecord.Dock = DockStyle.Left;
			this.btnRecord.FormType = MIREVIKForms.Record;
			this.btnRecord.InitalBmp = Properties.Resources.Search;
			this.btnRecord.Location = new Point(75, 0);
			this.btnRecord.Name = "btnRecord";
			this.btnRecord.Selected = false;
			this.btnRecord.Size = new Size(75, 71);
			this.btnRecord.TabIndex = 5;
			this.btnRecord.UnEnableBmp = null;
			this.btnRecord.UserLevel = 0;
			this.btnRecord.Click += new EventHandler(this.ToolBarButton_Click);
			// btnAbout
			this.btnAbout.BackColor = SystemColors.ControlLight;
			this.btnAbout.BtnEnabled = true;
			this.btnAbout.btnText = "关于";
			this.btnAbout.Dock = DockStyle.Right;
			this.btnAbout.FormType = MIREVIKForms.About;
			this.btnAbout.InitalBmp = Properties.Resources.logo;
			this.btnAbout.Location = new Point(612, 0);
			this.btnAbout.Name = "btnAbout";
			this.btnAbout.Selected = false;
			this.btnAbout.Size = new Size(75, 71);
			this.btnAbout.TabIndex = 4;
			this.btnAbout.UnEnableBmp = Properties.Resources.IMC2;
			this.btnAbout.UserLevel = 0;
			this.btnAbout.Click += new EventHandler(this.ToolBarButton_Click);
			// btnExit
			this.btnExit.BackColor = SystemColors.ControlLight;
			this.btnExit.BtnEnabled = true;
			this.btnExit.btnText = "退出";
			this.btnExit.Dock = DockStyle.Right;
			this.btnExit.FormType = MIREVIKForms.User;
			this.btnExit.InitalBmp = Properties.Resources.IMD1;
			this.btnExit.Location = new Point(687, 0);
			this.btnExit.Name = "btnExit";
			this.btnExit.Selected = false;
			this.btnExit.Size = new Size(75, 71);
			this.btnExit.TabIndex = 3;
			this.btnExit.UnEnableBmp = null;
			this.btnExit.UserLevel = 0;
			this.btnExit.Click += new EventHandler(this.btnExit_Click);
			// btnCards
			this.btnCards.BackColor = SystemColors.ControlLight;
			this.btnCards.BtnEnabled = true;
			this.btnCards.btnText = "卡管理";
			this.btnCards.Dock = DockStyle.Left;
			this.btnCards.FormType = MIREVIKForms.Cards;
			this.btnCards.InitalBmp = Properties.Resources.Card;
			this.btnCards.Location = new Point(0, 0);
			this.btnCards.Name = "btnCards";
			this.btnCards.Selected = false;
			this.btnCards.Size = new Size(75, 71);
			this.btnCards.TabIndex = 2;
			this.btnCards.UnEnableBmp = null;
			this.btnCards.UserLevel = 0;
			this.btnCards.Click += new EventHandler(this.ToolBarButton_Click);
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
