using System;
using System.Linq;
using System.ServiceProcess;

namespace CardLogonCommercial
{
	internal class ControlSvr
	{
		/// <summary>
		/// Pauses the card-logon service only when it is running; an absent service or any error
		/// leaves it unchanged and unreported.
		/// </summary>
		public static void TryPauseServer()
		{
			try
		{
			ServiceController[] array = ServiceController.GetServices();
			ServiceController serviceController = Enumerable.FirstOrDefault<ServiceController>(array, new Func<ServiceController, bool>(service => service.ServiceName == "MIREVIK Logon"));
			bool flag = serviceController != null && serviceController.Status == ServiceControllerStatus.Running;
			if (flag)
			{
				serviceController.Pause();
			}
		}
		catch
		{
		}
		}

		public static void TryStartServer()
		{
			try
		{
			ServiceController[] array = ServiceController.GetServices();
			ServiceController serviceController = Enumerable.FirstOrDefault<ServiceController>(array, new Func<ServiceController, bool>(service => service.ServiceName == "MIREVIK Logon"));
			bool flag = serviceController != null && serviceController.Status != ServiceControllerStatus.Running;
			if (flag)
			{
				// A paused service is resumed with Continue; Start is only for a service in any
				// other non-running state.
				bool flag2 = serviceController.Status == ServiceControllerStatus.Paused;
				if (flag2)
				{
					serviceController.Continue();
				}
				else
				{
					serviceController.Start();
				}
			}
		}
		catch
		{
		}
		}
	}
}
