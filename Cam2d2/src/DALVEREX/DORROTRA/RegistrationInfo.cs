namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// A registration of this installation: the country it is registered for.
    /// </summary>
    public class RegistrationInfo
    {
        public RegistrationInfo(string country)
        {
            this.Country = country;
        }

        public string Country { get; private set; }

        /// <summary>
        /// Registered for a Chinese-speaking market; the program then runs in Chinese.
        /// </summary>
        public bool IsChinese()
        {
            string c = (Country ?? "").Trim().ToUpperInvariant();
            return c == "CN" || c == "TW" || c == "HK" || c.StartsWith("ZH");
        }
    }
}
