/*
 * Shows every LogonClient row in a read-only grid, filled once when the form loads (through
 * LoadLanguage) and again on each Refresh click. LoadGrid runs the query and renames the columns.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MIREVIK.Param;

namespace CardLogonCommercial
{
    /// <summary>
    /// Record page: the sign-in records that the service writes, newest first.
    /// </summary>
    public class FrmRecord : MainFormBase
    {
        private DataGridView gridRecord;
        private Button btnRefresh;

        public FrmRecord(ZENLETECParam yowoparam) : base(yowoparam, "Record")
        {
            InitializeComponent();
        }

        public override void LoadLanguage(int LangIndex)
        {
            btnRefresh.Text = LangIndex == 0 ? "刷新" : "Refresh";
            RefreshRecords();
        }

        private void RefreshRecords()
        {
            // Headers follow the stored language, not the LangIndex argument. LoadGrid renames
            // columns by position, so these eight must keep the same order as the eight columns in
            // the select.
            string[] headers = YOWOparam.Language == 0
                ? new[] { "卡号", "持卡人", "计算机", "登录用户", "登录时间", "退出时间", "时长(分)", "动作" }
                : new[] { "Card No", "Holder", "Computer", "User", "Logon time", "Logout time", "Minutes", "Action" };
            // Ordering by ID descending puts the highest IDs at the top.
            LoadGrid(gridRecord, "select CardNo, CardHolderName, ComputerName, ComputerLogonName, LogonTime, LogoutTime, TotalTime, ActionType from LogonClient order by ID desc", headers);
        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            RefreshRecords();
        }

        private void InitializeComponent()
        {
            this.gridRecord = new DataGridView();
            this.btnRefresh = new Button();
            this.btnRefresh.Dock = DockStyle.Top;
            this.btnRefresh.Height = 30;
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Click += new EventHandler(this.btnRefresh_Click);
            this.gridRecord.Dock = DockStyle.Fill;
            this.gridRecord.Name = "gridRecord";
            this.gridRecord.ReadOnly = true;
            this.gridRecord.AllowUserToAddRows = false;
            this.Controls.Add(this.gridRecord);
            this.Controls.Add(this.btnRefresh);
            this.Name = "FrmRecord";
        }
    }
}
