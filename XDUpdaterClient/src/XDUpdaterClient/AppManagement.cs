/*
 * Stops and starts the application's Windows service, which is looked up by the AppDescriptor
 * member name. Only PelnoRel is handled; any other app number does nothing.
 */
using System;
using System.ServiceProcess;

namespace XDUpdaterClient
{
    public static class AppManagement
    {
        /// <summary>
        /// Stops the service only when it is running, and blocks until it reports Stopped, so the
        /// caller continues only after it has stopped.
        /// </summary>
        private static void KillPelnoRel()
        {
            ServiceController serviceController = new ServiceController(AppDescriptor.PelnoRel.ToString());

            if (serviceController.Status.Equals(ServiceControllerStatus.Running))
            {
                serviceController.Stop();
                serviceController.WaitForStatus(ServiceControllerStatus.Stopped);
            }

            serviceController.Refresh();
        }

        /// <summary>
        /// Starts the service only from the Stopped state, and returns without waiting for it to
        /// run.
        /// </summary>
        private static void StartPelnoRel()
        {
            ServiceController serviceController = new ServiceController(AppDescriptor.PelnoRel.ToString());

            if (serviceController.Status.Equals(ServiceControllerStatus.Stopped))
            {
                serviceController.Start();
            }

            serviceController.Refresh();
        }

        public static void KillApp(int app)
        {
            if (app == (int)AppDescriptor.PelnoRel)
            {
                KillPelnoRel();
            }
        }

        public static void StartApp(int app)
        {
            if (app == (int)AppDescriptor.PelnoRel)
            {
                StartPelnoRel();
            }
        }
    }
}
