using System.IO;
using System.Xml.Serialization;

namespace DALVEREX.DORROTRA
{
    public static partial class CoreAPI
    {
        private static SystemVariables sysvars = new SystemVariables();

        /// <summary>
        /// The program-wide settings, kept in dorrotra.sys.bin (xml) in the data folder.
        /// </summary>
        public static SystemVariables SystemVariables
        {
            get { return sysvars; }
        }

        /// <summary>
        /// The shared folder of machines, materials and sheets: the one set in the settings, else
        /// the data folder.
        /// </summary>
        public static string PathShared
        {
            get
            {
                string path = sysvars.PathShared;
                if (string.IsNullOrWhiteSpace(path))
                    return PathData;
                return WithSeparator(path);
            }
        }

        /// <summary>
        /// If the file is missing, the defaults stay in place.
        /// </summary>
        public static void LoadSystemVariables()
        {
            string file = PathData + "dorrotra.sys.bin";
            if (!File.Exists(file))
                return;
            try
            {
                XmlSerializer sr = new XmlSerializer(typeof(SystemVariables));
                using (TextReader tr = new StreamReader(file))
                {
                    SystemVariables read = sr.Deserialize(tr) as SystemVariables;
                    if (read != null)
                        sysvars = read;
                }
            }
            catch
            {
                System.Windows.Forms.MessageBox.Show("Could not correctly read dorrotra.sys.bin, default will be used.");
            }
        }

        public static void SaveSystemVariables()
        {
            string file = PathData + "dorrotra.sys.bin";
            XmlSerializer sr = new XmlSerializer(typeof(SystemVariables));
            using (TextWriter tw = new StreamWriter(file))
            {
                sr.Serialize(tw, sysvars);
            }
        }
    }
}
