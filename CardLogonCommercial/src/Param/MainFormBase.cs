using System;
using System.Data;
using System.Windows.Forms;
using CardLogonClientSerive;

namespace MIREVIK.Param
{
    /// <summary>
    /// The base of every form: keeps the shared params, reads and writes this form's own params, and
    /// sets the form's texts in the current language once its controls exist.
    /// </summary>
    public class MainFormBase : Form
    {
        public ZENLETECParam YOWOparam;
        private string FormName;

        public int SizeH { get; set; }
        public int SizeW { get; set; }

        public MainFormBase()
        {
        }

        public MainFormBase(ZENLETECParam yowoparam, string FormName)
        {
            YOWOparam = yowoparam;
            this.FormName = FormName;
            Load += (sender, e) => LoadLanguage(YOWOparam.Language);
        }

        /// <summary>Index 0 gives Chinese texts and any other index English.</summary>
        public virtual void LoadLanguage(int LangIndex)
        {
        }

        public string GetParam(string Key)
        {
            return YOWOparam.GetParam(FormName, Key);
        }

        public void EditParam(string Key, string Value)
        {
            YOWOparam.EditParam(FormName, Key, Value);
        }

        public void SaveParam()
        {
            YOWOparam.SaveParam();
        }

        public void ShowMessage(string text)
        {
            ShowMessageBox(text, MessageBoxButtons.OK, YOWOparam.Language);
        }

        /// <summary>
        /// Fills a grid with a query's rows, its columns named by the headers in order.
        /// </summary>
        public static void LoadGrid(DataGridView grid, string sql, string[] headers)
        {
            DataConn conn = new DataConn();
            conn.DBOpen();
            DataSet ds = conn.GetQuery(sql);
            conn.DBClose();
            DataTable table = ds.Tables.Count > 0 ? ds.Tables[0] : new DataTable();
            for (int i = 0; i < table.Columns.Count && i < headers.Length; i++)
                table.Columns[i].ColumnName = headers[i];
            grid.DataSource = table;
        }

        public static DialogResult ShowMessageBox(string text, MessageBoxButtons buttons, int language)
        {
            return MessageBox.Show(text, language == 0 ? "提示" : "Message", buttons);
        }
    }
}
