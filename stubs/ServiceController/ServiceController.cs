// Stand-in for the Windows service manager (System.ServiceProcess.ServiceController), used off Windows.
// Each service's status is kept as lines appended to a file named after the service in the temp folder;
// the last line is the status, and no file means Running.
using System.IO;
using System.Linq;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        Running = 4
    }

    public class ServiceController
    {
        private readonly string statusFile;

        public ServiceController(string name)
        {
            statusFile = Path.Combine(Path.GetTempPath(), name);
            Refresh();
        }

        public ServiceControllerStatus Status { get; private set; }

        public void Stop()
        {
            File.AppendAllLines(statusFile, new[] { ServiceControllerStatus.Stopped.ToString() });
        }

        public void Start()
        {
            File.AppendAllLines(statusFile, new[] { ServiceControllerStatus.Running.ToString() });
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus)
        {
            for (Refresh(); Status != desiredStatus; Refresh())
            {
                Threading.Thread.Sleep(250);
            }
        }

        public void Refresh()
        {
            string last = File.Exists(statusFile) ? File.ReadLines(statusFile).LastOrDefault() : null;
            Status = last == null ? ServiceControllerStatus.Running : Enum.Parse<ServiceControllerStatus>(last);
        }
    }
}
