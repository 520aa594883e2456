/*
 * Static helpers that pause or resume one Windows service, found by its exact service name; each
 * catches every exception, so callers never see an error.
 */
using System;
using System.Linq;
using System.ServiceProcess;

namespace CardLogonCommercial
{
	internal class ControlSvr
	{
		public static void TryPauseServer()
		{
			try
		{
			ServiceController serviceController = ServiceController.GetServices().FirstOrDefault(service => service.ServiceName == "MIREVIK Logon");
			// When no service has that name, or it is not running, nothing is paused.
			if (serviceController != null && serviceController.Status == ServiceControllerStatus.Running)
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
			ServiceController serviceController = ServiceController.GetServices().FirstOrDefault(service => service.ServiceName == "MIREVIK Logon");
			// A paused service is continued; any other non-running state, such as stopped, is
			// started. Neither call waits for the new status.
			if (serviceController != null && serviceController.Status != ServiceControllerStatus.Running)
			{
				if (serviceController.Status == ServiceControllerStatus.Paused)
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
