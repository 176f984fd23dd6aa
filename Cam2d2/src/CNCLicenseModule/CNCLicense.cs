/*
 * Manages a license stored both as a license file and as an alias file in the application data
 * directory. The constructor sets both paths, and the Create methods fill in the fields, save,
 * then re-check them. LoadLicense falls back to the newest alias when the license file cannot be
 * loaded. Validate runs every check and collects all failures into ValErr. The custom properties
 * keep module, version, temp flag and customer data in the licensing base class's user-defined
 * numbers and customer fields.
 */
using System;
using System.Linq;
using com.softwarekey.Client.Licensing;
using com.softwarekey.Client.Utils;
using System.IO;

namespace CNCLicenseModule
{
    public partial class CNCLicense : WritableLicense
    {
        /// <summary>
        /// Validate assigns a new instance on each call, so a reference taken before that call
        /// keeps the earlier results.
        /// </summary>
        public CNCValidationError ValErr = new CNCValidationError();
        internal bool IsValid { get; set; }
        #region Methods

        /// <summary>
        /// Static, so it is shared by all instances and reset by each constructor to CNC.LIC in
        /// ApplicationDirectory.
        /// </summary>
        public static string LicenseFile { get; set; }

        /// <summary>
        /// Registers the CNC.Alias file as an alias before setting LicenseFile, so that Save and
        /// LoadLicense can reach both copies.
        /// </summary>
        public CNCLicense()
            : base(EncryptionKey, true, true, 648752, DALVEREX.Classes.Utilities.DefaultValue, SystemIdentifierAlgorithms)
        {
            AddAlias(new LicenseFileSystemAlias(Path.Combine(ApplicationDirectory,"CNC.Alias"),EncryptionKey,true));
            LicenseFile = Path.Combine(ApplicationDirectory,"CNC.LIC");
        }

        /// <summary>
        /// Makes a temporary license starting at today's UTC date; for example, days = 30 on day D
        /// gives an end date of D+30. The result comes from Validate, so a failed Save is not
        /// reported here.
        /// </summary>
        internal bool CreateTemp(int days)
        {
            LicenseModule = CNCLicenseModule.CNC;
            this.Product.ProductID = ThisProductID;
            this.InstallationID = DALVEREX.Classes.Utilities.DefaultValue;
            this.EffectiveStartDate = DateTime.UtcNow.Date;
            this.EffectiveEndDate = this.EffectiveStartDate.AddDays(days);
            this.SignatureDate = DateTime.UtcNow.Date;
            this.TempLicense = true;
            Save();
            return Validate();
        }

        /// <summary>
        /// Makes a non-temporary license for the given module. It sets no effective dates, and
        /// Validate checks dates only for temporary licenses.
        /// </summary>
        internal bool CreateLicense(CNCLicenseModule module)
        {
            LicenseModule = module;
            this.Product.ProductID = ThisProductID;
            this.InstallationID = DALVEREX.Classes.Utilities.DefaultValue;
            this.SignatureDate = DateTime.UtcNow.Date;
            this.TempLicense = false;
            this.LicenseVersion = 3;
            this.CustomerID = 0;
            this.CompanyName = DALVEREX.Classes.Utilities.DefaultValue;
            this.ResellerName = DALVEREX.Classes.Utilities.DefaultValue;
            this.ResellerLink = DALVEREX.Classes.Utilities.DefaultValue;
            Save();
            return Validate();
        }

        /// <summary>
        /// If the license file cannot be loaded, the newest alias is written back to the license
        /// file and loaded. A LastUpdated of MinValue means no alias held data, and the license is
        /// left as it was.
        /// </summary>
        internal void LoadLicense()
        {

            if (!LoadFile(LicenseFile))
            {
                int numRead, numImported;
                CheckAliases(out numRead, out numImported); //Issue #1375 If .LIC file is missing, create it.
                LicenseAlias alias = LicenseAlias.GetMostCurrentAlias(Aliases);
                if( alias.LastUpdated != DateTime.MinValue)
                {
                    WriteAliasToLicenseFile(alias, LicenseFile);
                    Load(alias.Contents); //Issue #983
                }
            }

            // Saves only when validation passes, so a license that failed is not written back over
            // the file and aliases.
            if (Validate())
            {
                Save();
            }
        }

        /// <summary>
        /// Aliases are written first; if not one alias was written, the license file is left alone
        /// and false is returned.
        /// </summary>
        internal bool Save()
        {
            int numWritten, numWriteFailures;
            WriteAliases(out numWriteFailures, out numWritten);
            if (numWritten < 1)
            {
                return false;
            }
            return WriteLicenseFile(LicenseFile);
        }

        internal void DeleteLicenseFiles()
        {
            // Aliases go first; File.Delete raises no error when the license file is already
            // absent.
            DeleteAliases();
            System.IO.File.Delete(LicenseFile);
        }

        /// <summary>
        /// Every check runs even after an earlier one fails, so ValErr lists every failure. Error
        /// numbers are added in the order the checks run.
        /// </summary>
        internal bool Validate()
        {
            IsValid = true;
            this.ValErr = new CNCValidationError();
            if (!ValidateSystemIdentifiers())
            {
                IsValid = false;
                ValErr.SystemValidation = false;
                ValErr.SystemValidationError = LastError.ErrorString;
                ValErr.ErrorNumbers.Add(LastError.ErrorNumber);
            }
            LicenseAliasValidation alVal = new LicenseAliasValidation(this);
            if (!alVal.Validate())
            {
                IsValid = false;
                ValErr.LicenseAliasValidation = false;
                // The alias message ends with a space and the license's LastUpdated time in local
                // time.
                ValErr.LicenseAliasValidationError = alVal.LastError.ErrorString + DALVEREX.Classes.Utilities.Space + this.LastUpdated.ToLocalTime().ToString();
                ValErr.ErrorNumbers.Add(alVal.LastError.ErrorNumber);
            }
            LicenseProductValidation plVal = new LicenseProductValidation(this, ThisProductID);
            if (!plVal.Validate())
            {
                IsValid = false;
                ValErr.ProductValidation = false;
                ValErr.ProductValidationError = plVal.LastError.ErrorString;
                ValErr.ErrorNumbers.Add(plVal.LastError.ErrorNumber);
            }
            CNCVersionValidator ucVal = new CNCVersionValidator(this);
            // A failed version check gets the fixed error number -3004 and a translated message,
            // not text from the validator.
            if (!ucVal.Validate())
            {
                IsValid = false;
                ValErr.CNCVersionValidation = false;
                ValErr.CNCVersionValidationError =
                    DALVEREX.Classes.Utilities.Language("The version of this module licensed for use is less than " +
                    "the validation version in the current CNC.");
                ValErr.ErrorNumbers.Add(-3004);
            }
            // Clock and effective-date checks apply only to temporary licenses.
            if (TempLicense)
            {
                SystemClockValidation scVal = new SystemClockValidation();
                if (!scVal.Validate())
                {
                    IsValid = false;
                    ValErr.SystemClockValidation = false;
                    ValErr.SystemClockValidationError = scVal.LastError.ErrorString;
                    ValErr.ErrorNumbers.Add(scVal.LastError.ErrorNumber);

                }
                LicenseEffectiveDateValidation edVal = new LicenseEffectiveDateValidation(this);
                if (!edVal.Validate())
                {
                    IsValid = false;
                    ValErr.EffectiveDateValidation = false;
                    // When no end date is set (MinValue), the failure is still flagged, but no
                    // message or error number is recorded.
                    if (EffectiveEndDate != DateTime.MinValue)
                    {
                        ValErr.EffectiveDateValidationError = edVal.LastError.ErrorString;
                        ValErr.ErrorNumbers.Add(edVal.LastError.ErrorNumber);
                    }
                }
            }

            return IsValid;
        }

        #endregion Methods

        #region Properties

        /// <summary>
        /// A new key object is built on every access and passed both to the base constructor and to
        /// the alias.
        /// </summary>
        internal static AuthorEncryptionKey EncryptionKey
        {
            get
            {
                string authorString = DALVEREX.Classes.Utilities.EmptyString;
                string authorAccessKey = DALVEREX.Classes.Utilities.EmptyString;
                return new AuthorEncryptionKey(authorString, authorAccessKey, false);
            }
        }

        /// <summary>
        /// Read from CoreAPI.PathData on each access; the license and alias paths are built from
        /// it.
        /// </summary>
        internal static string ApplicationDirectory
        {
            get
            {
                return DALVEREX.DORROTRA.CoreAPI.PathData;
            }
        }

        #endregion Properties
        #region Helper Functions

        /// <summary>
        /// Sets how many identifiers must match. With fewer than 5 current identifiers, all of them
        /// must match; for example, 3 present means 3 matches. With 5 or more, 4 matches are
        /// enough.
        /// </summary>
        internal bool ValidateSystemIdentifiers()
        {
            int numMatches = 4;
            if (CurrentIdentifiers.Count < 5)
            {
                numMatches = CurrentIdentifiers.Count;
            }
            SystemIdentifierValidation sidVal = new SystemIdentifierValidation(AuthorizedIdentifiers, CurrentIdentifiers, numMatches);
            // With no authorized identifiers stored, the check is skipped and the method returns
            // true. On failure, the validator's error is copied to LastError for Validate to
            // report.
            if (this.AuthorizedIdentifiers.Count > 0)
            {
                if (!sidVal.Validate())
                {
                    this.LastError = sidVal.LastError;
                    return false;
                }
            }
            return true;
        }
        
        /// <summary>
        /// The check runs only to read IsVirtual; its pass or fail result is discarded, and ValErr
        /// is not touched.
        /// </summary>
        internal bool IsVirtualMachine()
        {
            VirtualMachineValidation vmVal = new VirtualMachineValidation();
            vmVal.Validate();
            return vmVal.IsVirtual;
        }
        
        #endregion Helper Functions
        #region Custom Properties
        /// <summary>
        /// Custom values share the base class's generic slots. CustomerID is UserDefinedNumber1,
        /// LicenseVersion is 2, TempLicense is 3, LicenseModule is 4, and the reseller name and
        /// link are Customer.Address1 and Address2.
        /// </summary>
        internal CNCLicenseModule LicenseModule
        {
            // Any stored integer casts to the enum, including values that match no defined member.
            get { return (CNCLicenseModule)this.UserDefinedNumber4; }
            set { this.UserDefinedNumber4 = (int)value; }
        }

        internal int LicenseVersion
        {
            get { return this.UserDefinedNumber2; }
            set { this.UserDefinedNumber2 = value; }
        }

        internal bool TempLicense
        {
            // Only 1 reads as temporary; every other stored value reads as false.
            get { return this.UserDefinedNumber3 == 1 ? true : false; }
            set { this.UserDefinedNumber3 = value == true ? 1 : 0; }
        }

        /// <summary>
        /// Joins the value hash of each current identifier in list order and turns the text into a
        /// number. A different identifier order gives a different ID.
        /// </summary>
        internal int ComputerID
        {
            get
            {
                string str = DALVEREX.Classes.Utilities.EmptyString;
                foreach (SystemIdentifier si in this.CurrentIdentifiers)
                {
                    str += si.ValueHash;
                }
                return com.softwarekey.Client.Compatibility.ProtectionPLUS4.PLUS4Methods.GenerateUserCode2Value(str);
            }
        }

        internal int CustomerID
        {
            get { return this.UserDefinedNumber1; }
            set { this.UserDefinedNumber1 = value; }
        }

        internal string CompanyName
        {
            get { return this.Customer.CompanyName; }
            set { this.Customer.CompanyName = value; }
        }

        internal string ResellerName
        {
            get { return this.Customer.Address1; }
            set { this.Customer.Address1 = value; }
        }

        internal string ResellerLink
        {
            get { return this.Customer.Address2; }
            set { this.Customer.Address2 = value; }
        }

        /// <summary>
        /// Whole days left from today's UTC date; an end date 10 days ahead gives 10, and a past
        /// end date gives a negative number.
        /// </summary>
        internal int DaysUntilExpire
        {
            get
            {
                return (EffectiveEndDate - DateTime.UtcNow.Date).Days;
            }
        }
        #endregion Custom Properties

        /// <summary>
        /// The system identifier algorithms the license binds to; they come from the licensing
        /// client, which is not here, so there are none.
        /// </summary>
        internal static System.Collections.Generic.IList<SystemIdentifierAlgorithm> SystemIdentifierAlgorithms
        {
            get { return new System.Collections.Generic.List<SystemIdentifierAlgorithm>(); }
        }
    }
}
