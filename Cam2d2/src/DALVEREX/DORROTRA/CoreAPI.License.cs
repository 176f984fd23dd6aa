using System;
using System.Windows.Forms;
using ae;

namespace DALVEREX.DORROTRA
{
    /// <summary>
    /// Licence checks. Every check asks the program's licence (DALVEREXLicense) whether a module
    /// or feature is enabled; without a valid licence each refuses, and where asked to, says so.
    /// </summary>
    public static partial class CoreAPI
    {
        /// <summary>
        /// The program's licence, made at start (clu(true)).
        /// </summary>
        public static DorrotraLicense DALVEREXLicense;

        /// <summary>
        /// The program runs as a trial: modules that allow it are enabled by a trial licence.
        /// </summary>
        public static bool TrialLicense;

        /// <summary>
        /// The protection key and the features it holds.
        /// </summary>
        public static readonly ProtectionKey Prot = new ProtectionKey();

        /// <summary>
        /// Makes the licence; with load, it is read from its file and its status checked.
        /// </summary>
        public static void clu(bool load)
        {
            DALVEREXLicense = DorrotraLicense.Create(load);
        }

        /// <summary>
        /// Whether the licence enables the module (or feature); a trial enables it when allowed.
        /// A refusal is told in a message box when showmessage is set.
        /// </summary>
        public static bool clu(string module, bool enable_trial_version, bool edit_mode, bool showmessage)
        {
            bool ok = DALVEREXLicense != null && DALVEREXLicense.IsModuleEnabled(module, enable_trial_version, edit_mode);
            if (!ok && showmessage)
                MessageBox.Show(LTF.MissingLicenseFor + " " + module, ProductName(false));
            return ok;
        }

        public static bool clu(string module)
        {
            return clu(module, true, false, true);
        }

        /// <summary>
        /// Whether the licence runs to the version of the given year (since 2000) and quarter.
        /// </summary>
        public static bool clu(int year, int quarter)
        {
            if (DALVEREXLicense == null || !DALVEREXLicense.GetIsValid())
                return false;
            DateTime end = DALVEREXLicense.EffectiveEndDate.ToLocalTime();
            int licyear = 2000 + year;
            if (end.Year == licyear)
                return end.Month >= quarter * 3 - 2;
            return end.Year >= licyear;
        }

        public static bool CheckLicense(object feature)
        {
            return clu(feature.ToString(), true, false, true);
        }

        public static bool CheckLicense(object feature, bool enable_trial_version, bool edit_mode, bool showmessage)
        {
            return clu(feature.ToString(), enable_trial_version, edit_mode, showmessage);
        }

        /// <summary>
        /// Warns when the feature is not licensed; false then.
        /// </summary>
        public static bool WarnMissingLicenseFeature(object feature)
        {
            return clu(feature.ToString(), true, false, true);
        }

        /// <summary>
        /// Whether the feature is licensed, without a message.
        /// </summary>
        public static bool GetLicInfo(object feature)
        {
            return clu(feature.ToString(), true, false, false);
        }

        public static bool IsFeatureLicensed(object feature)
        {
            return clu(feature.ToString(), true, false, false);
        }

        public static bool IsFeatureEnabled(object feature, bool enable_trial_version, bool edit_mode, bool showmessage)
        {
            return clu(feature.ToString(), enable_trial_version, edit_mode, showmessage);
        }

        /// <summary>
        /// Whether the feature is licensed in full (a trial does not count); tells the user when not.
        /// </summary>
        public static bool IsUnlockedFully(object feature)
        {
            return clu(feature.ToString(), false, false, true);
        }

        /// <summary>
        /// The check a command makes before it starts: whether the licence enables the module,
        /// told in a message when not.
        /// </summary>
        public static bool PreLicenseCheck(string module)
        {
            return clu(module);
        }

        /// <summary>
        /// Whether a valid licence is present.
        /// </summary>
        public static bool LIP()
        {
            return DALVEREXLicense != null && DALVEREXLicense.GetIsValid();
        }

        /// <summary>
        /// Whether the licence enables the CAM module asked for; a refusal is told.
        /// </summary>
        public static bool CheckCamAllowed(string module)
        {
            return clu(module);
        }

        /// <summary>
        /// Stops the licence's background validation (the check of a floating or rented licence).
        /// </summary>
        public static void StopFloatingTimer()
        {
            if (DALVEREXLicense != null)
                DALVEREXLicense.CloseBackgroundValidation();
        }

        /// <summary>
        /// Whether the program's licence is valid.
        /// </summary>
        public static bool licenseisvalid()
        {
            return DALVEREXLicense != null && DALVEREXLicense.GetIsValid();
        }

        /// <summary>
        /// Whether the licence enables the feature, without a message.
        /// </summary>
        public static bool licenseok(string feature)
        {
            return clu(feature, true, false, false);
        }
    }
}
