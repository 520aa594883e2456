using System;
using System.Windows.Forms;
using MIREVIK.Param;
using MIREVIK.Param.FormManage;

namespace CardLogonCommercial
{
    static class Program
    {
        /// <summary>
        /// Signs the user in, then runs the main window with its pages.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            ZENLETECParam param = new ZENLETECParam();
            using (FrmLogon logon = new FrmLogon(param))
            {
                if (logon.ShowDialog() != DialogResult.OK) return;
            }
            Application.Run(new FrmMain(new FrmManage(param)));
        }
    }
}
