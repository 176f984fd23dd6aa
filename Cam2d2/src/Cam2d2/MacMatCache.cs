namespace Cam2d2
{
    using System.Collections.Generic;
    using System.IO;
    using DALVEREX.DORROTRA;

    /// <summary>
    /// The machines of the shared folder, read once and kept (the UseMacMatCaching setting);
    /// Recache reads them again after the settings change.
    /// </summary>
    public class MacMatCache
    {
        public Dictionary<string, Machine2> Machines = new Dictionary<string, Machine2>();

        public MacMatCache()
        {
            Recache();
        }

        public void Recache()
        {
            Dictionary<string, Machine2> machines = new Dictionary<string, Machine2>();
            string dir = CoreAPI.PathShared + "Machines";
            if (Directory.Exists(dir))
            {
                foreach (string file in Directory.GetFiles(dir, "*.IMD"))
                {
                    string name = Path.GetFileNameWithoutExtension(file);
                    Machine2 mac = Machine2.Load(name);
                    if (mac != null)
                        machines[name] = mac;
                }
            }
            Machines = machines;
        }
    }
}
