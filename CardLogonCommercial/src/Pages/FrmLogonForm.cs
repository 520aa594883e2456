/*
 * Lets the user pick Chinese (index 0) or English (index 1) from a two-item list and saves that
 * index through the base class's param helpers. Texts and the confirmation message come from
 * LoadLanguage, which the base class runs when the form loads.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MIREVIK.Param;

namespace CardLogonCommercial
{
    /// <summary>
    /// Interface page: the language, saved as the sign-in form's Language param, which applies at
    /// the next start.
    /// </summary>
    public class FrmLogonForm : MainFormBase
    {
        private Label label1;
        private ComboBox cbLanguage;
        private Button btnSave;
        /// <summary>
        /// Confirmation text; LoadLanguage fills it in, and it stays empty until the form has
        /// loaded.
        /// </summary>
        private string Saved = "";

        public FrmLogonForm(ZENLETECParam yowoparam) : base(yowoparam, "Logon")
        {
            InitializeComponent();
        }

        public override void LoadLanguage(int LangIndex)
        {
            // Any nonzero index selects English, so the two-item list always lands on a valid
            // item.
            cbLanguage.SelectedIndex = LangIndex == 0 ? 0 : 1;
            if (LangIndex == 0)
            {
                label1.Text = "界面语言：";
                btnSave.Text = "保存";
                Saved = "已保存，下次启动时生效";
            }
            else
            {
                label1.Text = "Language:";
                btnSave.Text = "Save";
                Saved = "Saved; it applies at the next start.";
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // Stored under this form's name "Logon", so the param file gets a Logon.Language line.
            // SaveParam then writes every param, so the edit must come before it.
            EditParam("Language", cbLanguage.SelectedIndex.ToString());
            SaveParam();
            ShowMessage(Saved);
        }

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.cbLanguage = new ComboBox();
            this.btnSave = new Button();
            this.label1.Location = new Point(30, 42);
            this.label1.Size = new Size(120, 20);
            this.label1.TextAlign = ContentAlignment.MiddleRight;
            this.cbLanguage.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbLanguage.Items.AddRange(new object[] { "中文", "English" });
            this.cbLanguage.Location = new Point(160, 40);
            this.cbLanguage.Name = "cbLanguage";
            this.btnSave.Location = new Point(160, 90);
            this.btnSave.Size = new Size(100, 30);
            this.btnSave.Name = "btnSave";
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cbLanguage);
            this.Controls.Add(this.btnSave);
            this.Name = "FrmLogonForm";
        }
    }
}
