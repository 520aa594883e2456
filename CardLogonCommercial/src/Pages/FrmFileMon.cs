/*
 * Shows the USB-watch switch and the recorded file activity, and reloads both each time
 * LoadLanguage runs. Ticking or clearing the box writes 1 or 0 through CardReg at once.
 */
using System;
using System.Windows.Forms;
using MIREVIK.CardLogon.CardManage;
using MIREVIK.Param;

namespace CardLogonCommercial
{
    /// <summary>
    /// USB watch page: the switch that the service reads at start, and the file activity it recorded,
    /// newest first.
    /// </summary>
    public class FrmFileMon : MainFormBase
    {
        private CheckBox cbUMon;
        private DataGridView gridFileMon;

        public FrmFileMon(ZENLETECParam yowoparam) : base(yowoparam, "FileMon")
        {
            InitializeComponent();
        }

        public override void LoadLanguage(int LangIndex)
        {
            // The handler is detached while Checked is set from the stored value, so loading the
            // page does not write that value back.
            cbUMon.CheckedChanged -= cbUMon_CheckedChanged;
            cbUMon.Checked = CardReg.GetUMonValue() == 1;
            cbUMon.CheckedChanged += cbUMon_CheckedChanged;
            cbUMon.Text = LangIndex == 0 ? "监控U盘（服务下次启动时生效）" : "Watch USB drives (at the service's next start)";
            string[] headers = LangIndex == 0
                ? new[] { "卡号", "用户", "动作", "文件", "时间" }
                : new[] { "Card No", "User", "Action", "File", "Time" };
            LoadGrid(gridFileMon, "select CardNo, UserName, FileAction, FileName, Actiontime from FileMon order by ID desc", headers);
        }

        private void cbUMon_CheckedChanged(object sender, EventArgs e)
        {
            CardReg.WriteUMonValue(cbUMon.Checked ? 1 : 0);
        }

        /// <summary>
        /// The grid is added before the checkbox so that docking puts the checkbox at the top and
        /// lets the grid fill the space beneath it.
        /// </summary>
        private void InitializeComponent()
        {
            this.cbUMon = new CheckBox();
            this.gridFileMon = new DataGridView();
            this.cbUMon.Dock = DockStyle.Top;
            this.cbUMon.Height = 30;
            this.cbUMon.Name = "cbUMon";
            this.gridFileMon.Dock = DockStyle.Fill;
            this.gridFileMon.Name = "gridFileMon";
            this.gridFileMon.ReadOnly = true;
            this.gridFileMon.AllowUserToAddRows = false;
            this.Controls.Add(this.gridFileMon);
            this.Controls.Add(this.cbUMon);
            this.Name = "FrmFileMon";
        }
    }
}
