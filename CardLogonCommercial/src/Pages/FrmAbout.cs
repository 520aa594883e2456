/*
 * Shows the program title and version in the chosen language, and sets both label texts again each
 * time LoadLanguage runs.
 */
using System.Drawing;
using System.Windows.Forms;
using MIREVIK.Param;

namespace CardLogonCommercial
{
    /// <summary>
    /// About page: the program's title for the edition, and its version.
    /// </summary>
    public class FrmAbout : MainFormBase
    {
        private Label lbTitle;
        private Label lbVersion;

        public FrmAbout(ZENLETECParam yowoparam) : base(yowoparam, "About")
        {
            InitializeComponent();
        }

        public override void LoadLanguage(int LangIndex)
        {
            // The version comes from the assembly's own version number, not from a setting.
            string version = typeof(FrmAbout).Assembly.GetName().Version.ToString();
            if (LangIndex == 0)
            {
                // Edition 0 picks the professional title, and every other Edition value shows the
                // general one, in both languages.
                lbTitle.Text = YOWOparam.Edition == 0 ? "Windows智能卡登录管理(专业版)" : "Windows智能卡登录管理(通用版)";
                lbVersion.Text = "版本：" + version;
            }
            else
            {
                lbTitle.Text = YOWOparam.Edition == 0 ? "RFID Logon For Windows(Professional)" : "RFID Logon For Windows(General)";
                lbVersion.Text = "Version: " + version;
            }
        }

        private void InitializeComponent()
        {
            this.lbTitle = new Label();
            this.lbVersion = new Label();
            this.lbTitle.AutoSize = true;
            this.lbTitle.Location = new Point(40, 40);
            this.lbTitle.Name = "lbTitle";
            this.lbVersion.AutoSize = true;
            this.lbVersion.Location = new Point(40, 80);
            this.lbVersion.Name = "lbVersion";
            this.Controls.Add(this.lbTitle);
            this.Controls.Add(this.lbVersion);
            this.Name = "FrmAbout";
        }
    }
}
