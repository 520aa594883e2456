/*
 * Shows and saves two lock actions, one for leaving the card's hours and one for the card leaving
 * the reader. LoadLanguage fills both lists with the same five actions and selects the values read
 * through CardReg. Save writes the two selected indices back together with the edition.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MIREVIK.CardLogon.CardManage;
using MIREVIK.Param;

namespace CardLogonCommercial
{
    /// <summary>
    /// Lock policy page: the action when the clock leaves the card's hours and when the card leaves
    /// the reader, as the service reads them from the registry.
    /// </summary>
    public class FrmConfig : MainFormBase
    {
        private Label label1;
        private Label label2;
        private ComboBox cbOutofTime;
        private ComboBox cbCardLeave;
        private Button btnSave;
        private string Saved = "";

        public FrmConfig(ZENLETECParam yowoparam) : base(yowoparam, "Config")
        {
            InitializeComponent();
        }

        public override void LoadLanguage(int LangIndex)
        {
            string[] actions;
            if (LangIndex == 0)
            {
                label1.Text = "超出时段：";
                label2.Text = "卡片离开：";
                btnSave.Text = "保存";
                Saved = "已保存";
                // List position is the action code: 0 none, 1 lock, 2 log off, 3 shut down and 4
                // shut down by window, matching the cases in Watch's LockWin.
                actions = new[] { "无动作", "锁定", "注销", "关机", "窗口关机" };
            }
            else
            {
                label1.Text = "Out of time:";
                label2.Text = "Card leaves:";
                btnSave.Text = "Save";
                Saved = "Saved.";
                actions = new[] { "None", "Lock", "Log off", "Shut down", "Shut down by window" };
            }
            int OutofTime, CardLeave;
            CardReg.GetValue(out OutofTime, out CardLeave);
            foreach (ComboBox cb in new[] { cbOutofTime, cbCardLeave })
            {
                cb.Items.Clear();
                cb.Items.AddRange(actions);
            }
            // A stored value outside 0–4 is clamped for display, so 7 shows as index 4 and -2 as
            // index 0, and a later save writes the clamped index.
            cbOutofTime.SelectedIndex = Math.Max(0, Math.Min(OutofTime, 4));
            cbCardLeave.SelectedIndex = Math.Max(0, Math.Min(CardLeave, 4));
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // The edition from the program parameters is written along with the two indices.
            CardReg.WriteValue(YOWOparam.Edition, cbOutofTime.SelectedIndex, cbCardLeave.SelectedIndex);
            ShowMessage(Saved);
        }

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.label2 = new Label();
            this.cbOutofTime = new ComboBox();
            this.cbCardLeave = new ComboBox();
            this.btnSave = new Button();
            Label[] labels = { label1, label2 };
            ComboBox[] boxes = { cbOutofTime, cbCardLeave };
            for (int i = 0; i < 2; i++)
            {
                labels[i].Location = new Point(30, 42 + i * 40);
                labels[i].Size = new Size(120, 20);
                labels[i].TextAlign = ContentAlignment.MiddleRight;
                boxes[i].Location = new Point(160, 40 + i * 40);
                boxes[i].Size = new Size(180, 24);
                boxes[i].DropDownStyle = ComboBoxStyle.DropDownList;
                this.Controls.Add(labels[i]);
                this.Controls.Add(boxes[i]);
            }
            this.cbOutofTime.Name = "cbOutofTime";
            this.cbCardLeave.Name = "cbCardLeave";
            this.btnSave.Location = new Point(160, 130);
            this.btnSave.Size = new Size(100, 30);
            this.btnSave.Name = "btnSave";
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            this.Controls.Add(this.btnSave);
            this.Name = "FrmConfig";
        }
    }
}
