// Stand-in for the client of the licence hardware key (dongle) that the licence requests read
// (DALVEREX/DORROTRA/LicenseSystem/License_XML.cs): a licensing client that finds no key.
using System;
using System.Collections.Generic;

namespace DALVEREX.DORROTRA.LicenseSystem
{
    public static class Dongle
    {
        /// <summary>The ID of the attached key; -1: no key present.</summary>
        public static int GetDongleID() => -1;
    }
}

// Stand-in for the SoftwareKey licensing client (com.softwarekey.Client.Licensing), used by the
// program's licence classes (CNCLicenseModule/CNCLicense.cs, ae/DorrotraLicense.cs,
// DALVEREX/DORROTRA/LicenseSystem). It always refuses: no licence file or backup copy can be read
// or written, and every validation fails with an error, so the program's licence checks stay in
// force.
namespace com.softwarekey.Client.Licensing
{
    /// <summary>Error number 9000 is this stand-in's "licensing client not available".</summary>
    public class LicenseError
    {
        public const int NotAvailable = 9000;
        public int ErrorNumber { get; }
        public string ErrorString => "Licence error " + ErrorNumber + ": the licensing client is not available.";
        public LicenseError(int number) { ErrorNumber = number; }
    }

    public class AuthorEncryptionKey
    {
        public AuthorEncryptionKey(string authorString, string accessKey, bool a) { }
    }

    public class SystemIdentifier
    {
        public string ValueHash { get; set; } = "";
        public string Type { get; set; } = "";
        public string Name { get; set; } = "";
    }

    public class SystemIdentifierAlgorithm
    {
    }

    public class CustomerInfo
    {
        public string CompanyName { get; set; } = "";
        public string Address1 { get; set; } = "";
        public string Address2 { get; set; } = "";
    }

    public class ProductInfo
    {
        public int ProductID { get; set; }
    }

    /// <summary>A backup copy of the licence; this stand-in never has one.</summary>
    public abstract class LicenseAlias
    {
        public DateTime LastUpdated { get; protected set; } = DateTime.MinValue;
        public string Contents { get; protected set; } = "";
        public static LicenseAlias GetMostCurrentAlias(IList<LicenseAlias> aliases)
        {
            LicenseAlias best = null;
            foreach (var a in aliases)
                if (best == null || a.LastUpdated > best.LastUpdated) best = a;
            return best ?? new LicenseFileSystemAlias("", null, false);
        }
    }

    public class LicenseFileSystemAlias : LicenseAlias
    {
        public string FileName { get; }
        public LicenseFileSystemAlias(string fileName, AuthorEncryptionKey key, bool a) { FileName = fileName; }
    }

    public abstract class License
    {
        protected License(AuthorEncryptionKey key, bool a, bool b, int productId, string productVersion, IList<SystemIdentifierAlgorithm> algorithms)
        {
            Product.ProductID = productId;
            ThisProductID = productId;
        }
        protected int ThisProductID { get; }

        public int LicenseID { get; set; }
        public string InstallationID { get; set; }
        public string InstallationName { get; set; }
        public DateTime EffectiveStartDate { get; set; }
        public DateTime EffectiveEndDate { get; set; }
        public DateTime SignatureDate { get; set; }
        public DateTime LastUpdated { get; protected set; } = DateTime.MinValue;
        public int TriggerCode { get; set; }
        public int UserDefinedNumber1 { get; set; }
        public int UserDefinedNumber2 { get; set; }
        public int UserDefinedNumber3 { get; set; }
        public int UserDefinedNumber4 { get; set; }
        public int UserDefinedNumber5 { get; set; }
        public string UserDefinedString1 { get; set; }
        public string UserDefinedString2 { get; set; }
        public DateTime UserDefinedDate1 { get; set; }
        public CustomerInfo Customer { get; } = new CustomerInfo();
        public ProductInfo Product { get; } = new ProductInfo();
        public List<SystemIdentifier> AuthorizedIdentifiers { get; } = new List<SystemIdentifier>();
        public List<SystemIdentifier> CurrentIdentifiers { get; } = new List<SystemIdentifier>();
        public List<LicenseAlias> Aliases { get; } = new List<LicenseAlias>();
        public LicenseError LastError { get; set; } = new LicenseError(LicenseError.NotAvailable);
        public string CurrentSessionCode { get; private set; } = "";

        public void AddAlias(LicenseAlias alias) { Aliases.Add(alias); }
        public void ResetSessionCode() { CurrentSessionCode = Guid.NewGuid().ToString("N"); }

        public bool LoadFile(string fileName) { LastError = new LicenseError(LicenseError.NotAvailable); return false; }
        public bool Load(string contents) { LastError = new LicenseError(LicenseError.NotAvailable); return false; }
        public void CheckAliases(out int numRead, out int numImported) { numRead = numImported = 0; }
    }

    public abstract class WritableLicense : License
    {
        protected WritableLicense(AuthorEncryptionKey key, bool a, bool b, int productId, string productVersion, IList<SystemIdentifierAlgorithm> algorithms)
            : base(key, a, b, productId, productVersion, algorithms) { }

        public bool WriteLicenseFile(string fileName) => false;
        public void WriteAliases(out int numWriteFailures, out int numWritten) { numWriteFailures = Aliases.Count; numWritten = 0; }
        public bool WriteAliasToLicenseFile(LicenseAlias alias, string fileName) => false;
        public void DeleteAliases() { }
    }

    public abstract class SystemValidation
    {
        public LicenseError LastError { get; set; } = new LicenseError(LicenseError.NotAvailable);
        public abstract bool Validate();
    }

    /// <summary>The client's own validations: all fail here.</summary>
    public abstract class RefusingValidation : SystemValidation
    {
        public override bool Validate()
        {
            LastError = new LicenseError(LicenseError.NotAvailable);
            return false;
        }
    }

    public class SystemClockValidation : RefusingValidation { }
    public class VirtualMachineValidation : RefusingValidation
    {
        public bool IsVirtual => false;
    }
    public class SystemIdentifierValidation : RefusingValidation
    {
        public SystemIdentifierValidation(IList<SystemIdentifier> authorized, IList<SystemIdentifier> current, int matchesRequired) { RequiredMatches = matchesRequired; }
        public int RequiredMatches { get; set; }
        public bool Validate(string identifierType)
        {
            return Validate();
        }
    }
    public class LicenseAliasValidation : RefusingValidation
    {
        public LicenseAliasValidation(License license) { }
    }
    public class LicenseProductValidation : RefusingValidation
    {
        public LicenseProductValidation(License license, int productId) { }
    }
    public class LicenseEffectiveDateValidation : RefusingValidation
    {
        public LicenseEffectiveDateValidation(License license) { }
    }
}

namespace com.softwarekey.Client.Compatibility.ProtectionPLUS4
{
    public static class PLUS4Methods
    {
        /// <summary>A 32-bit hash code of the string (the computer ID shown to the user).</summary>
        public static int GenerateUserCode2Value(string s)
        {
            unchecked
            {
                int h = 17;
                foreach (char c in s ?? "") h = h * 31 + c;
                return h & 0x7fffffff;
            }
        }
    }
}

// Stand-in for the SoftwareKey licensing client: namespaces the program imports
// (DALVEREX/DORROTRA/LicenseSystem/Validations.cs, CNCLicenseModule/CNCLicense.cs) but calls
// nothing from; each holds one empty type so that the imports resolve.
namespace com.softwarekey.Client { public class ClientNamespace { } }
namespace com.softwarekey.Client.SystemValidations { public class SystemValidationsNamespace { } }
namespace com.softwarekey.Client.ProductManagement { public class ProductManagementNamespace { } }
namespace com.softwarekey.Client.Utils { public class UtilsNamespace { } }

// Stand-in for the licensing client's activation dialogs (ILS), opened by the licence
// configuration command (DALVEREX/DORROTRA/CommandInsert.cs): the client is not available, so
// nothing is activated and no password is taken; each says so and refuses.
namespace ILS
{
    public static class frmConfig
    {
        /// <summary>Would configure (activate) the licence online; the licence stays as it is.</summary>
        public static void OpenForLicence(object licence)
        {
            System.Windows.Forms.MessageBox.Show(new com.softwarekey.Client.Licensing.LicenseError(com.softwarekey.Client.Licensing.LicenseError.NotAvailable).ErrorString);
        }
    }

    public class PasswordDialog : System.IDisposable
    {
        /// <summary>Would take a trial or activation password; refuses (Cancel).</summary>
        public System.Windows.Forms.DialogResult ShowDialog()
        {
            System.Windows.Forms.MessageBox.Show(new com.softwarekey.Client.Licensing.LicenseError(com.softwarekey.Client.Licensing.LicenseError.NotAvailable).ErrorString);
            return System.Windows.Forms.DialogResult.Cancel;
        }

        public void Dispose() { }
    }
}
