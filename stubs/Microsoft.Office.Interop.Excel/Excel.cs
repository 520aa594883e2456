/*
 * Stand-in for Excel's interop assembly, which NuGet does not serve: only the types and members that
 * ZENLETECExcel calls, so the spreadsheet library builds here. Nothing implements them: the program
 * gets Excel from COM, which Mono cannot activate, so the spreadsheet jobs run only on Windows with
 * Excel and its real interop assembly.
 */
namespace Microsoft.Office.Interop.Excel
{
    public enum XlWBATemplate
    {
        xlWBATWorksheet = -4167
    }

    public interface Application
    {
        Workbooks Workbooks { get; }
        void Quit();
    }

    public interface Workbooks
    {
        Workbook Open(string Filename);
        Workbook Add(object Template);
        void Close();
    }

    public interface Workbook
    {
        Sheets Worksheets { get; }
        bool Saved { get; set; }
        void SaveCopyAs(object Filename);
    }

    public interface Sheets
    {
        object this[object Index] { get; }
    }

    public interface Worksheet
    {
        Range Rows { get; }
        Range Columns { get; }
        Range Cells { get; }
    }

    public interface Range
    {
        int Count { get; }
        Range EntireColumn { get; }
        object Value { get; set; }
        dynamic this[object RowIndex, object ColumnIndex] { get; set; }
        object AutoFit();
    }
}
