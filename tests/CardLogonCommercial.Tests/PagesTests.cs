/*
 * Exercises the card, record and file-watch pages of the management program on the simulated desk
 * and checks that what they store is what the service reads back. The extern alias reaches the
 * service assembly, whose M1Card.CardMem would otherwise clash with the management library's
 * CardMem. Column reads one column of a grid's DataTable as strings, and Fill types a card's
 * details into FrmCards.
 */
extern alias service;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using CardLogonClientSerive;
using CardLogonCommercial;
using MIREVIK.CardLogon.CardManage;
using MIREVIK.Param;
using Xunit;
using ServiceCardMem = service::CardLogonClientSerive.M1Card.CardMem;
using Lib = MIREVIK.CardLogon.CPUCard;

public class PagesTests
{
    public PagesTests() => Screen.Reset();

    static T Open<T>(T page) where T : Form
    {
        Screen.Show(page);
        return page;
    }

    static string[] Column(DataGridView grid, int column) => ((DataTable)grid.DataSource).Rows.Cast<DataRow>().Select(r => r[column].ToString()).ToArray();

    static void Fill(Form cards, string cardNo, string holder)
    {
        Screen.Find<TextBox>(cards, "edtCardNo").Text = cardNo;
        Screen.Find<TextBox>(cards, "edtHolder").Text = holder;
        Screen.Find<TextBox>(cards, "edtUserName").Text = "alice";
        Screen.Find<TextBox>(cards, "edtPwd").Text = "pw";
        Screen.Find<TextBox>(cards, "edtDomain").Text = "office";
    }

    [Fact]
    public void CardsPageBindsACardReadFromTheReaderAndWritesItsData()
    {
        TestDesk.PutCard(ServiceDesk.CpuCard);
        // Gives the reader key1, the key the page writes the card with and the key the test reads
        // it back with.
        Lib.Card.SetConfigKeyToReader("key1");
        FrmCards cards = Open(new FrmCards(new ZENLETECParam()));
        // btnRead copies the number of the card in the reader into edtCardNo.
        Screen.Click(cards, "btnRead");
        Assert.Equal(ServiceDesk.CpuCard, Screen.Find<TextBox>(cards, "edtCardNo").Text);
        Fill(cards, ServiceDesk.CpuCard, "Alice");
        // The first day's period is packed as 0x08001130 and must then sit on the card as
        // ValidTime[0, 1].
        Screen.Find<DataGridView>(cards, "gridTime").Rows[0].Cells[1].Value = "08:00-17:48";
        Assert.Empty(Screen.Click(cards, "btnAdd"));

        Assert.Equal(new[] { ServiceDesk.CpuCard }, Column(Screen.Find<DataGridView>(cards, "gridCards"), 0));
        Lib.CardMem onCard = new Lib.CardMem(1);
        Assert.True(Lib.Card.ReadFile(ref onCard, "key1"));
        Assert.Equal(("alice", 0x08001130), (onCard.UserName, onCard.ValidTime[0, 1]));
        // Binding also leaves an entry under the card number in the registry.
        Assert.NotNull(CardReg.GetValue(ServiceDesk.CpuCard));
    }

    [Fact]
    public void CardsPageBindsM1CardDataThatTheServiceDecodesAndUnbindsIt()
    {
        FrmCards cards = Open(new FrmCards(new ZENLETECParam()));
        Fill(cards, ServiceDesk.M1Card, "Bob");
        Screen.Click(cards, "btnAdd");
        Fill(cards, "12345", "Carol");
        Screen.Click(cards, "btnAdd");

        ServiceCardMem mem = new ServiceCardMem(2);
        // The service's decoder, given M1Check, reads the registry bytes back; a period never
        // edited comes out as 5947, the packing of 00:00-23:59, and the same bytes are in
        // LogonCards.CardInfoByte.
        Assert.True(mem.DecodeAllBytes(CardReg.GetValue(ServiceDesk.M1Card), ServiceDesk.M1Check));
        Assert.Equal(("alice", "pw", "office", 5947), (mem.UserName, mem.Password, mem.Domain, mem.ValidTime[6, 2]));
        Assert.Equal(CardReg.GetValue(ServiceDesk.M1Card), (byte[])ServiceDesk.Rows("select CardInfoByte from LogonCards where CardNo = @p0", ServiceDesk.M1Card)[0][0]);

        DataGridView grid = Screen.Find<DataGridView>(cards, "gridCards");
        // 12345 is listed first, so making it the current row selects it; deleting removes it from
        // the grid and the registry but keeps the M1 card.
        grid.CurrentCell = grid.Rows[0].Cells[0];
        Assert.Equal("12345", grid.CurrentRow.Cells[0].Value);
        Screen.Click(cards, "btnDelete");
        Assert.Equal(new[] { ServiceDesk.M1Card }, Column(grid, 0));
        Assert.Null(CardReg.GetValue("12345"));
    }

    [Fact]
    public void CardsPageRefusesAnEmptyNumberOrABadPeriod()
    {
        FrmCards cards = Open(new FrmCards(new ZENLETECParam()));
        // A blank number and a period without minutes are each refused with a message, and nothing
        // reaches the database or the registry.
        Fill(cards, " ", "Alice");
        Assert.Equal(new[] { "请输入卡号" }, Screen.Click(cards, "btnAdd"));
        Fill(cards, "258", "Alice");
        Screen.Find<DataGridView>(cards, "gridTime").Rows[3].Cells[0].Value = "8-17";
        Assert.Equal(new[] { "时段格式应为 HH:mm-HH:mm" }, Screen.Click(cards, "btnAdd"));
        Assert.Empty(ServiceDesk.Rows("select CardNo from LogonCards"));
        Assert.Null(CardReg.GetValue("258"));
    }

    [Fact]
    public void PeriodsArePackedAsTheServiceUnpacksThem()
    {
        // Each time packs as an hour byte and a minute byte, start above end: 08:00-17:48 gives
        // 0x08, 0x00, 0x11, 0x30; 00:00-23:59 gives 0x173B = 5947; an hour past 23 gives -1.
        Assert.Equal(0x08001130, FrmCards.PackPeriod("08:00-17:48"));
        Assert.Equal(5947, FrmCards.PackPeriod("00:00-23:59"));
        Assert.Equal(-1, FrmCards.PackPeriod("24:00-25:00"));
        Assert.Equal(3, FrmCards.CardCheck("258"));
        Assert.Equal(0, FrmCards.CardCheck(ServiceDesk.CpuCard));
    }

    [Fact]
    public void RecordPageListsTheServicesRowsNewestFirst()
    {
        DataConn conn = new DataConn();
        // The last argument is the ActionType; column 7 lists 16 before 1, so newer rows come
        // first, and Language 1 turns the headers English.
        conn.AddNewRecord(ServiceDesk.CpuCard, "alice", "2026-01-01 08:00:00", "", 0, 0, 1);
        conn.AddNewRecord(ServiceDesk.CpuCard, "alice", "2026-01-01 09:00:00", "", 0, 0, 16);
        conn.DBClose();
        FrmRecord record = Open(new FrmRecord(new ZENLETECParam { Language = 1 }));
        DataGridView grid = Screen.Find<DataGridView>(record, "gridRecord");
        Assert.Equal(new[] { "16", "1" }, Column(grid, 7));
        Assert.Equal("Logon time", ((DataTable)grid.DataSource).Columns[4].ColumnName);
    }

    [Fact]
    public void FileMonPageSwitchesTheUsbWatchAndListsFileActivity()
    {
        DataConn conn = new DataConn();
        conn.AddFileMon(ServiceDesk.CpuCard, "Alice", 256, "E:\\");
        conn.AddFileMon(ServiceDesk.CpuCard, "Alice", 1, "E:\\a.txt");
        conn.DBClose();
        FrmFileMon page = Open(new FrmFileMon(new ZENLETECParam()));
        // Event kinds 256 and 1 are shown as text, newest first.
        Assert.Equal(new[] { "创建文件", "插入U盘" }, Column(Screen.Find<DataGridView>(page, "gridFileMon"), 2));

        CheckBox umon = Screen.Find<CheckBox>(page, "cbUMon");
        Assert.False(umon.Checked);
        // Checking the box writes the USB watch flag to the registry at once, without a save, and
        // a new page reads it back checked.
        umon.Checked = true;
        Assert.Equal(1, CardReg.GetUMonValue());
        page.Close();
        Assert.True(Screen.Find<CheckBox>(Open(new FrmFileMon(new ZENLETECParam())), "cbUMon").Checked);
    }
}
