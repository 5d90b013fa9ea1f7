// Stand-in for WMI (System.Management) off Windows, where no WMI service runs:
// answers "select ... from Win32_Process" from this machine's live process table under /proc.
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        private readonly string query;

        public ManagementObjectSearcher(string queryString)
        {
            query = queryString;
        }

        public ManagementObjectCollection Get()
        {
            // Any query not ending in "from Win32_Process" throws here, and the select list is
            // ignored, unlike WMI, which runs other WQL queries and returns the properties they
            // select.
            if (!query.EndsWith("from Win32_Process", StringComparison.OrdinalIgnoreCase))
            {
                throw new NotSupportedException(query);
            }

            var processes = new ManagementObjectCollection();
            foreach (var folder in Directory.GetDirectories("/proc"))
            {
                if (!int.TryParse(Path.GetFileName(folder), out _))
                {
                    continue;
                }

                string[] arguments;
                try
                {
                    arguments = File.ReadAllText(folder + "/cmdline").TrimEnd('\0').Split('\0');
                }
                catch (IOException)
                {
                    // The process ended while it was read.
                    continue;
                }

                if (arguments[0].Length > 0)
                {
                    var name = Path.GetFileName(arguments[0]);
                    arguments[0] = "\"" + arguments[0] + "\"";
                    processes.Add(new ManagementObject { { "Name", name }, { "CommandLine", string.Join(" ", arguments) } });
                }
            }

            return processes;
        }
    }

    public class ManagementObjectCollection : List<ManagementObject>
    {
    }

    public class ManagementObject : Dictionary<string, object>
    {
    }
}
