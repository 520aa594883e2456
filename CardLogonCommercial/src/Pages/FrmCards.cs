/*
 * Binds a card number to a Windows account, a password, a domain and a weekly table of three
 * periods a day, and removes such bindings. The Bind handler packs each grid cell with PackPeriod
 * and encodes the account and table with a check byte from CardCheck. It stores the bytes in the
 * LogonCards table and under the card number through CardReg. For Edition 0 or 2 it also writes
 * the data to the card or token, and it closes the reader on both exit paths once opened.
 * LoadLanguage also reloads the card list, so the grid is filled whenever the page's text is set.
 */
using System;
using System.Data.SQLite;
using System.Drawing;
using System.Windows.Forms;
using CardLogonClientSerive;
using MIREVIK.CardLogon.CPUCard;
using MIREVIK.Param;
using CardReg = MIREVIK.CardLogon.CardManage.CardReg;
using M1CardMem = MIREVIK.CardLogon.CardManage.CardMem;

namespace CardLogonCommercial
{
    /// <summary>
    /// Cards page: binds a card to a Windows account and its weekly time table, in the database and
    /// the registry that the service reads, and on the card or token itself (Edition 0 and 2); and
    /// unbinds it.
    /// </summary>
    public class FrmCards : MainFormBase
    {
        private DataGridView gridCards;
        private DataGridView gridTime;
        private Label[] labels;
        private TextBox edtCardNo;
        private TextBox edtHolder;
        private TextBox edtUserName;
        private TextBox edtPwd;
        private TextBox edtDomain;
        private Button btnRead;
        private Button btnAdd;
        private Button btnDelete;
        private string ErrNoCard = "";
        private string ErrTime = "";
        private string ErrWrite = "";

        public FrmCards(ZENLETECParam yowoparam) : base(yowoparam, "Cards")
        {
            InitializeComponent();
        }

        public override void LoadLanguage(int LangIndex)
        {
            string[] texts, days;
            if (LangIndex == 0)
            {
                texts = new[] { "卡号：", "持卡人：", "Windows用户：", "密码：", "域：" };
                days = new[] { "一", "二", "三", "四", "五", "六", "日" };
                btnRead.Text = "读卡";
                btnAdd.Text = "绑定";
                btnDelete.Text = "删除";
                ErrNoCard = "请输入卡号";
                ErrTime = "时段格式应为 HH:mm-HH:mm";
                ErrWrite = "写卡失败";
            }
            else
            {
                texts = new[] { "Card No:", "Holder:", "Windows user:", "Password:", "Domain:" };
                days = new[] { "Mon", "Tue", "Wed", "Thu", "Fri", "Sat", "Sun" };
                btnRead.Text = "Read";
                btnAdd.Text = "Bind";
                btnDelete.Text = "Delete";
                ErrNoCard = "Enter the card number!";
                ErrTime = "A period is HH:mm-HH:mm!";
                ErrWrite = "Writing the card failed!";
            }
            for (int i = 0; i < labels.Length; i++) labels[i].Text = texts[i];
            // Row i is day i, with Monday as 0 and Sunday as 6, the same row order the time check
            // in Watch reads.
            for (int i = 0; i < 7; i++) gridTime.Rows[i].HeaderCell.Value = days[i];
            for (int j = 0; j < 3; j++) gridTime.Columns[j].HeaderText = (LangIndex == 0 ? "时段" : "Period ") + (j + 1);
            RefreshCards();
        }

        private void RefreshCards()
        {
            LoadGrid(gridCards, "select CardNo, CardHolderName from LogonCards order by CardNo",
                YOWOparam.Language == 0 ? new[] { "卡号", "持卡人" } : new[] { "Card No", "Holder" });
        }

        /// <summary>
        /// "HH:mm-HH:mm" packed as the service's TimeInPeriod reads it: start hour, start minute, end
        /// hour, end minute from the highest byte down. -1 when the text is not a period.
        /// </summary>
        public static int PackPeriod(string text)
        {
            string[] ends = text.Split('-');
            TimeSpan start, end;
            // An empty cell becomes "" and gives one part, so it is refused. A bare number such as
            // "8" parses as 8 days, and the Days test refuses it.
            if (ends.Length != 2 || !TimeSpan.TryParse(ends[0], out start) || !TimeSpan.TryParse(ends[1], out end)
                || start.Days > 0 || end.Days > 0)
                return -1;
            // "08:00-17:30" gives 8<<24 | 0<<16 | 17<<8 | 30 = 0x0800111E, and seconds in either
            // end are dropped.
            return (start.Hours << 24) | (start.Minutes << 16) | (end.Hours << 8) | end.Minutes;
        }

        /// <summary>
        /// The XOR of the 4 bytes of the card number read as a decimal UInt32; 0 if it is not one.
        /// </summary>
        public static byte CardCheck(string CardNo)
        {
            uint sn;
            // A card number with letters, or one above 4294967295, gets the check byte 0.
            return UInt32.TryParse(CardNo, out sn) ? CardMem.GetSerialChk(sn) : (byte)0;
        }

        private void btnRead_Click(object sender, EventArgs e)
        {
            string CardNo = "";
            if (Card.OpenReader())
            {
                // If Edition 0 finds no card, the field is cleared. Edition 2 takes the serial
                // from GetSerial, any other Edition leaves the field empty, and so does a reader
                // that fails to open.
                if (YOWOparam.Edition == 0 && !Card.RequestCard(out CardNo))
                    CardNo = "";
                else if (YOWOparam.Edition == 2)
                    CardNo = Card.GetSerial();
                Card.CloseReader();
            }
            edtCardNo.Text = CardNo;
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            string CardNo = edtCardNo.Text.Trim();
            if (CardNo == "")
            {
                ShowMessage(ErrNoCard);
                return;
            }
            // The reader is opened before the table is read so that its configuration key can go
            // into both memory images. Without a reader the key is empty, but the binding is still
            // stored.
            bool reader = Card.OpenReader();
            string key = reader ? Card.GetConfigKeyFromReader() : "";
            M1CardMem data = new M1CardMem(key, edtUserName.Text.Trim(), edtPwd.Text, edtDomain.Text.Trim());
            CardMem card = new CardMem(key, data.UserName, data.Password, data.Domain);
            // A bad cell stops the whole bind before the database, the registry or the card is
            // touched, so a partly filled table is never saved.
            for (int i = 0; i < 7; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    int period = PackPeriod(Convert.ToString(gridTime.Rows[i].Cells[j].Value));
                    if (period < 0)
                    {
                        if (reader) Card.CloseReader();
                        ShowMessage(ErrTime);
                        return;
                    }
                    data.ValidTime[i, j] = card.ValidTime[i, j] = period;
                }
            }
            // Watch decodes stored bytes with a check byte that it computes from the card number,
            // so this byte must agree with that one for the table to load.
            byte[] bytes = data.ToBytes(CardCheck(CardNo));
            DataConn conn = new DataConn();
            conn.ExecuteCMD("insert or replace into LogonCards (CardNo, CardHolderName, CardInfoByte) values (@CardNo, @CardHolderName, @CardInfoByte)",
                new SQLiteParameter[] { new SQLiteParameter("@CardNo", CardNo), new SQLiteParameter("@CardHolderName", edtHolder.Text.Trim()), new SQLiteParameter("@CardInfoByte", bytes) });
            conn.DBClose();
            // The database and the registry are written before the card, so a failed card write
            // still leaves the binding stored, and only the message reports it.
            CardReg.WriteValue(CardNo, bytes);
            bool written = true;
            string uid;
            // Only Editions 0 and 2 write the card, and both report failure when no reader opened.
            // For any other Edition, written stays true and the stored bytes are the only copy.
            if (YOWOparam.Edition == 0)
                written = reader && Card.RequestCard(out uid) && Card.WriteFile(card);
            else if (YOWOparam.Edition == 2)
                written = reader && Card.WriteUSBFile(card, Card.GetIntSerial(Card.GetSerial()));
            if (reader) Card.CloseReader();
            RefreshCards();
            if (!written) ShowMessage(ErrWrite);
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            // With no row selected, nothing is deleted.
            if (gridCards.CurrentRow == null) return;
            string CardNo = Convert.ToString(gridCards.CurrentRow.Cells[0].Value);
            DataConn conn = new DataConn();
            conn.ExecuteCMD("delete from LogonCards where CardNo = @CardNo", new SQLiteParameter[] { new SQLiteParameter("@CardNo", CardNo) });
            conn.DBClose();
            // Only the database row and the registry value are removed, and nothing is erased from
            // the card.
            CardReg.DelValue(CardNo);
            RefreshCards();
        }

        /// <summary>
        /// Each time cell starts as "00:00-23:59", which packs to 0x0000173B and admits every
        /// minute of the day.
        /// </summary>
        private void InitializeComponent()
        {
            this.edtCardNo = new TextBox();
            this.edtHolder = new TextBox();
            this.edtUserName = new TextBox();
            this.edtPwd = new TextBox();
            this.edtDomain = new TextBox();
            this.btnRead = new Button();
            this.btnAdd = new Button();
            this.btnDelete = new Button();
            this.gridTime = new DataGridView();
            this.gridCards = new DataGridView();
            TextBox[] boxes = { edtCardNo, edtHolder, edtUserName, edtPwd, edtDomain };
            string[] names = { "edtCardNo", "edtHolder", "edtUserName", "edtPwd", "edtDomain" };
            this.labels = new Label[boxes.Length];
            for (int i = 0; i < boxes.Length; i++)
            {
                labels[i] = new Label();
                labels[i].Location = new Point(10, 12 + i * 32);
                labels[i].Size = new Size(110, 20);
                labels[i].TextAlign = ContentAlignment.MiddleRight;
                boxes[i].Location = new Point(125, 10 + i * 32);
                boxes[i].Size = new Size(150, 24);
                boxes[i].Name = names[i];
                this.Controls.Add(labels[i]);
                this.Controls.Add(boxes[i]);
            }
            this.edtPwd.PasswordChar = '*';
            this.btnRead.Location = new Point(280, 8);
            this.btnRead.Size = new Size(70, 26);
            this.btnRead.Name = "btnRead";
            this.btnRead.Click += new EventHandler(this.btnRead_Click);
            this.btnAdd.Location = new Point(125, 175);
            this.btnAdd.Size = new Size(70, 28);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Click += new EventHandler(this.btnAdd_Click);
            this.btnDelete.Location = new Point(205, 175);
            this.btnDelete.Size = new Size(70, 28);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Click += new EventHandler(this.btnDelete_Click);
            this.gridTime.Location = new Point(360, 10);
            this.gridTime.Size = new Size(360, 195);
            this.gridTime.Name = "gridTime";
            this.gridTime.AllowUserToAddRows = false;
            this.gridTime.ColumnCount = 3;
            this.gridTime.RowHeadersWidth = 60;
            for (int i = 0; i < 7; i++) this.gridTime.Rows.Add("00:00-23:59", "00:00-23:59", "00:00-23:59");
            this.gridCards.Location = new Point(10, 215);
            this.gridCards.Size = new Size(710, 120);
            this.gridCards.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.gridCards.Name = "gridCards";
            this.gridCards.ReadOnly = true;
            this.gridCards.AllowUserToAddRows = false;
            this.gridCards.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.Controls.Add(this.btnRead);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.gridTime);
            this.Controls.Add(this.gridCards);
            this.Name = "FrmCards";
        }
    }
}
