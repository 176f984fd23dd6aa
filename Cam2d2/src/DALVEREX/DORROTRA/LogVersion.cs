namespace DALVEREX.DORROTRA
{
    /// <summary>A version of the change log: its id and the text shown for it.</summary>
    public class LogVersion
    {
        public int id;

        public string version;

        public LogVersion(int id, string version)
        {
            this.id = id;
            this.version = version;
        }

        public string VerStr()
        {
            return version;
        }
    }
}
