/*
 * Hosts one ZENLETECClientSvr as a Windows service; ServiceBase.Run blocks while the service
 * control manager runs it.
 */
using System.ServiceProcess;
using System.Security;
using System.Security.Principal;
using System.Security.AccessControl;
namespace CardLogonClientSerive
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[]
            {
                new ZENLETECClientSvr()
            };
            ServiceBase.Run(ServicesToRun);
        }
    }
}
