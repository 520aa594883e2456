/*
 * Windows service that creates the card record worker on start and clears its Working flag on
 * stop.
 */
using System;
using System.ServiceProcess;
using Microsoft.Win32;

namespace CardLogonClientSerive
{
    public partial class ZENLETECClientSvr : ServiceBase
    {
        ReadRecordSave RRS;
        public ZENLETECClientSvr()
        {
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            // A first argument of "log", in any case, sets the flag true; any other first argument
            // sets it false, and no arguments leave it unchanged.
            if (args != null && args.Length > 0)
                lg.NeedAddLog = args[0].Equals("log", StringComparison.OrdinalIgnoreCase);
            RRS = new ReadRecordSave();
        }


        protected override void OnStop()
        {
            RRS.Working = false;
        }
    }
}
