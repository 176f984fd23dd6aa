using System.Collections.Generic;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// The registrations of this installation, kept in the user configuration "Registration"
    /// as country codes, one key each (Country0, Country1, ...).
    /// </summary>
    public static class RegistrationInfoProvider
    {
        public static List<RegistrationInfo> GetRegistrationInfos()
        {
            List<RegistrationInfo> res = new List<RegistrationInfo>();
            using (var cfg = new UserConfig("Registration", false, false))
            {
                for (int i = 0; cfg.HasKey("Country" + i.ToString()); i++)
                    res.Add(new RegistrationInfo(cfg.String("Country" + i.ToString(), "")));
            }
            return res;
        }
    }
}
