/*
 * Moves card data between spreadsheet files and the program by driving a spreadsheet application
 * through COM interop. ImportCard asks the user for a file, opens its first worksheet and passes
 * each data row as nine cell texts to InsertLine, counting the rows it accepts. The four
 * ExportExcels overloads share one flow: ask for a target path, start the application, add a
 * one-sheet workbook, write a header row and then one row per source item, autofit the columns,
 * save a copy and quit. The methods show their own message boxes and call Application.DoEvents, so
 * they must run on the UI thread.
 */
using System;
using System.Windows.Forms;

namespace MIREVIK.CardLogon.Excel
{
    using Excel = Microsoft.Office.Interop.Excel;

    public class ZENLETECExcel
    {
        public ZENLETECExcel()
        {}
        
        /// <summary>
        /// Receives one row's nine cell texts in sheet column order. ImportCard counts the row as
        /// valid only when this returns true.
        /// </summary>
        public bool InsertLine(string GroupName, string CardNo, string CardName, string StaffID, string SingleValue, string TotalValue, string Dayormonth, string CreateTime, string ValidDate)
        {
            return true;
        }

        /// <summary>
        /// Get string from cell value
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        private string GetCellValue(object o)
        {
            // Empty or unset cells come back as null, so callers get "" for them and can compare
            // against "" without a null check.
            if (o == null)
            {
                return "";
            }
            else
            {
                // Non-text cells are turned into text by ToString, so a numeric cell holding 12
                // arrives as "12".
                return o.ToString();
            }
        }

        /// <summary>
        /// Import From Excel
        /// </summary>
        public void ImportCard(Action<int> Progress)
        {
            String strPathFile = "";

            int TotalLine = 0;
            int ValidLine = 0;
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.DefaultExt = "xls";
            dlg.Filter = "Excel|*.xls";

            // Cancelling the dialog returns before any application is started, so nothing is
            // counted and no totals are shown.
            if (dlg.ShowDialog() != DialogResult.OK) return;

            strPathFile = dlg.FileName;

            // Creates the COM object registered under this class id and casts it to the interop
            // Application interface; the same line starts each export.
            Excel.Application oExcelApp = (Excel.Application)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046")));
            if (oExcelApp == null)
            {
                MessageBox.Show("Create Excel File Fail");
                return;
            }

            Excel.Workbooks books = oExcelApp.Workbooks;
            Excel.Workbook oWorkBook = books.Open(strPathFile);

            // Worksheet indexes start at 1, so this is the first sheet in the workbook.
            Excel.Worksheet sheet = (Excel.Worksheet)oWorkBook.Worksheets[1];//表1
            // The upper bound is the sheet's full row count, so in practice the loop ends at the
            // blank-row check below.
            for (int i = 1; i < sheet.Rows.Count; i++)//行循环
            {

                // Row 1 is the title row and is never passed to InsertLine.
                if (i == 1) continue; //title
                // The first row with an empty fourth column (StaffID) ends the import, so rows
                // after a blank one are never read. For example, with data in rows 2 to 4 and row
                // 5 blank in that column, TotalLine ends at 3.
                if (GetCellValue(sheet.Cells[i, 4].Value) == "") break;

                // Progress must not be null. It receives the running total before the row is
                // inserted, so the first data row reports 1.
                Progress(++TotalLine);
                object GroupName = sheet.Cells[i, 1].Value;
                object CardNo = sheet.Cells[i, 2].Value;
                object CardName = sheet.Cells[i, 3].Value; 
                object StaffID = sheet.Cells[i, 4].Value; 
                object SingleValue = sheet.Cells[i, 5].Value;
                object TotalValue = sheet.Cells[i, 6].Value;
                object Dayormonth = sheet.Cells[i, 7].Value; 
                object CreateTime = sheet.Cells[i, 8].Value;
                object ValidDate = sheet.Cells[i, 9].Value;

                if (InsertLine(GetCellValue(GroupName), GetCellValue(CardNo),
                    GetCellValue(CardName), GetCellValue(StaffID),
                    GetCellValue(SingleValue), GetCellValue(TotalValue),GetCellValue(Dayormonth),
                    GetCellValue(CreateTime), GetCellValue(ValidDate)))
                {
                    // Only rows that InsertLine accepts count here, so ValidLine never exceeds
                    // TotalLine.
                    ValidLine++;
                }

                // Lets the form repaint and handle the progress update while the loop runs; user
                // input can also be processed during the import.
                Application.DoEvents();
            }

            // Closes the workbook opened above before the application quits.
            books.Close();
            oExcelApp.Quit();

            MessageBox.Show("TotalLine =" + TotalLine.ToString() + "\n\rValidLine=" + ValidLine.ToString());

            System.GC.Collect();
        }

        /// <summary>
        /// Export Data to Excel
        /// </summary>
        /// <param name="myDGV"></param>
        /// <returns></returns>
        public static bool ExportExcels(System.Windows.Forms.DataGridView myDGV)
        {
            String strPath = "";
            SaveFileDialog myDialog = new SaveFileDialog();
            myDialog.DefaultExt = "xls";
            myDialog.Filter = "Excel|*.xls";

            if (myDialog.ShowDialog() != DialogResult.OK) return false;

            strPath = myDialog.FileName;

            Excel.Application oExcelApp = (Excel.Application)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046")));
            if (oExcelApp == null)
            {
                MessageBox.Show("Create Excel File Fail");
                return false;
            }

            Excel.Workbooks myBooks = oExcelApp.Workbooks;
            // This template creates a new workbook that holds exactly one worksheet.
            Excel.Workbook myBook = myBooks.Add(Excel.XlWBATemplate.xlWBATWorksheet);
            Excel.Worksheet mySheet = (Excel.Worksheet)myBook.Worksheets[1];

            //设置列数
            for (int j = 0; j < myDGV.ColumnCount; j++)
                mySheet.Cells[1, j + 1] = myDGV.Columns[j].HeaderText;

            //设置行数！
            for (int i = 0; i < myDGV.Rows.Count; i++)
            {
                for (int j = 0; j < myDGV.ColumnCount; j++)
                {
                    // Sheet rows and columns start at 1 and row 1 holds the headers, so grid row
                    // i, column j lands at (i+2, j+1). For example, the first grid cell goes to
                    // (2,1). Values are written as they are, so the spreadsheet may reinterpret
                    // text such as "007" as the number 7.
                    mySheet.Cells[i + 2, j + 1] = myDGV.Rows[i].Cells[j].Value;
                }
                Application.DoEvents();
            }

            // Widens each column to fit the header and data just written.
            mySheet.Columns.EntireColumn.AutoFit();
            if (strPath != "")
            {
                try
                {
                    // Marking the workbook as saved stops the application from prompting about
                    // unsaved changes when Quit runs. SaveCopyAs then writes the file to the
                    // chosen path.
                    myBook.Saved = true;
                    myBook.SaveCopyAs(strPath);
                }
                catch (Exception ex)
                {
                    // On a save failure the method reports the error, quits the application and
                    // returns false.
                    MessageBox.Show("export Error！\n" + ex.Message);
                    oExcelApp.Quit();
                    return false;
                }
            }

            //process cleanr and release to memory(RAM)
            oExcelApp.Quit();
            System.GC.Collect();

            return true;
        }

        public static void ExportExcels(System.Data.DataTable dt)
        {
            String strPath = "";
            SaveFileDialog myDialog = new SaveFileDialog();
            myDialog.DefaultExt = "xls";
            myDialog.Filter = "Excel|*.xls";

            if (myDialog.ShowDialog() != DialogResult.OK) return;

            strPath = myDialog.FileName;

            Excel.Application oExcelApp = (Excel.Application)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046")));
            if (oExcelApp == null)
            {
                MessageBox.Show("Create Excel File Fail");
                return ;
            }

            Excel.Workbooks myBooks = oExcelApp.Workbooks;
            Excel.Workbook myBook = myBooks.Add(Excel.XlWBATemplate.xlWBATWorksheet);
            Excel.Worksheet mySheet = (Excel.Worksheet)myBook.Worksheets[1];

            //设置列数
            for (int j = 0; j < dt.Columns.Count; j++)
                mySheet.Cells[1, j + 1] = dt.Columns[j].ColumnName;

            //设置行数！
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    // Each cell is written as ToString text, so DBNull values become empty cells
                    // and numbers and dates use the current culture's text form.
                    mySheet.Cells[i + 2, j + 1] = dt.Rows[i][j].ToString();
                }
                Application.DoEvents();
            }

            mySheet.Columns.EntireColumn.AutoFit();
            if (strPath != "")
            {
                try
                {
                    myBook.Saved = true;
                    myBook.SaveCopyAs(strPath);
                }
                catch (Exception ex)
                {
                    // This overload returns nothing, so a save failure shows only in the message
                    // box. Execution then falls through to Quit.
                    MessageBox.Show("export Error！\n" + ex.Message);
                }
            }

            //process cleanr and release to memory(RAM)
            oExcelApp.Quit();
            System.GC.Collect();

        }

        /// <summary>
        /// export from listview
        /// </summary>
        /// <param name="myLV"></param>
        /// <returns></returns>
        public static bool ExportExcels(System.Windows.Forms.ListView myLV)
        {
            String strPath = "";
            SaveFileDialog myDialog = new SaveFileDialog();
            myDialog.DefaultExt = "xls";
            myDialog.Filter = "Excel|*.xls";

            if (myDialog.ShowDialog() != DialogResult.OK) return false;

            strPath = myDialog.FileName;

            Excel.Application oExcelApp = (Excel.Application)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046")));
            if (oExcelApp == null)
            {
                MessageBox.Show("Create Excel File Fail");
                return false;
            }

            Excel.Workbooks myBooks = oExcelApp.Workbooks;
            Excel.Workbook myBook = myBooks.Add(Excel.XlWBATemplate.xlWBATWorksheet);
            Excel.Worksheet mySheet = (Excel.Worksheet)myBook.Worksheets[1];

            for (int j = 0; j < myLV.Columns.Count; j++)
                mySheet.Cells[1, j + 1] = myLV.Columns[j].Text;

            //设置行数！
            for (int i = 0; i < myLV.Items.Count; i++)
            {
                for (int j = 0; j < myLV.Columns.Count; j++)
                {
                    // The leading apostrophe makes the spreadsheet store the cell as literal text,
                    // so values such as "007" keep their leading zeros. Every column index must
                    // have a matching subitem in each item.
                    mySheet.Cells[i + 2, j + 1] = "'" + myLV.Items[i].SubItems[j].Text;
                }
                Application.DoEvents();
            }

            mySheet.Columns.EntireColumn.AutoFit();
            if (strPath != "")
            {
                try
                {
                    myBook.Saved = true;
                    myBook.SaveCopyAs(strPath);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("export Error！\n" + ex.Message);
                    oExcelApp.Quit();
                    return false;
                }
            }

            //process cleanr and release to memory(RAM)
            oExcelApp.Quit();
            System.GC.Collect();

            return true;
        }

        /// <summary>
        /// export from data supplied by a callback
        /// </summary>
        /// <param name="Count"></param>
        /// <param name="Titles"></param>
        /// <param name="GetData"></param>
        /// <returns></returns>
        public static bool ExportExcels(int Count, string[] Titles, Func<int,int,string> GetData)
        {
            String strPath = "";
            SaveFileDialog myDialog = new SaveFileDialog();
            myDialog.DefaultExt = "xls";
            myDialog.Filter = "Excel|*.xls";

            if (myDialog.ShowDialog() != DialogResult.OK) return false;

            strPath = myDialog.FileName;

            Excel.Application oExcelApp = (Excel.Application)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046")));
            if (oExcelApp == null)
            {
                MessageBox.Show("Create Excel File Fail");
                return false;
            }

            Excel.Workbooks myBooks = oExcelApp.Workbooks;
            Excel.Workbook myBook = myBooks.Add(Excel.XlWBATemplate.xlWBATWorksheet);
            Excel.Worksheet mySheet = (Excel.Worksheet)myBook.Worksheets[1];

            for (int j = 0; j < Titles.Length; j++)
                mySheet.Cells[1, j + 1] = Titles[j];

            //设置行数！
            for (int i = 0; i < Count; i++)
            {
                for (int j = 0; j < Titles.Length; j++)
                {
                    // GetData receives 1-based row and column numbers. For example, with Count 2
                    // and three titles it is called for (1,1) through (2,3), and its results fill
                    // sheet rows 2 and 3. Titles sets the column count for both the header and the
                    // data rows.
                    mySheet.Cells[i + 2, j + 1] = "'" + GetData(i+1,j+1);
                }
                Application.DoEvents();
            }

            mySheet.Columns.EntireColumn.AutoFit();
            if (strPath != "")
            {
                try
                {
                    myBook.Saved = true;
                    myBook.SaveCopyAs(strPath);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("export Error！\n" + ex.Message);
                    oExcelApp.Quit();
                    return false;
                }
            }

            //process cleanr and release to memory(RAM)
            oExcelApp.Quit();
            System.GC.Collect();

            return true;
        }

    }
}
