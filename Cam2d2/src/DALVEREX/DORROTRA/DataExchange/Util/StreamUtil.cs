namespace DALVEREX.DORROTRA.DataExchange.Util
{
    using System.Collections.Generic;

    /// <summary>
    /// The text lines of a stream (read to its end, the stream left open).
    /// </summary>
    public static class StreamUtil
    {
        public static string[] ReadAllLines(System.IO.Stream stream)
        {
            List<string> lines = new List<string>();
            System.IO.StreamReader sr = new System.IO.StreamReader(stream);
            string line;
            while ((line = sr.ReadLine()) != null)
                lines.Add(line);
            return lines.ToArray();
        }
    }
}
