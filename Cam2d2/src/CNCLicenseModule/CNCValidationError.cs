using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CNCLicenseModule
{
    /// <summary>
    /// Validation Errors access class
    /// </summary>
    public class CNCValidationError
    {
        /// <summary>
        /// Get the Error string produced by the LicenseFile.  This Error string will <b>NOT</b> be in the order of the errors
        /// </summary>
        public string ErrorString
        {
            // Reports only the first failing check, in a fixed priority order. The two expiry
            // messages are shown only when every earlier check passed. The error numbers still
            // list every failure.
            get
            {
                StringBuilder str = new StringBuilder();
                string errornums = DALVEREX.Classes.Utilities.Language("Error Numbers: ");
                foreach (int num in this.ErrorNumbers)
                {
                    errornums += num.ToString() + DALVEREX.Classes.Utilities.Space;
                }
                // The virtual machine check appears in this order even though Validate never sets
                // it.
                if (!this.SystemValidation)
                {
                    str.AppendLine(this.SystemValidationError);
                }
                else if (!this.SystemClockValidation)
                {
                    str.AppendLine(this.SystemClockValidationError);
                }
                else if (!this.VirtualMachineValidation)
                {
                    str.AppendLine(this.VirtualMachineValidationError);
                }
                else if (!this.LicenseAliasValidation)
                {
                    str.AppendLine(this.LicenseAliasValidationError);
                }
                else if (!this.ProductValidation)
                {
                    str.AppendLine(this.ProductValidationError);
                }
                else if (!this.CNCVersionValidation)
                {
                    str.AppendLine(this.CNCVersionValidationError);
                }
                else
                {
                    if (!this.EffectiveDateValidation)
                    {
                        str.AppendLine(this.EffectiveDateValidationError);
                    }
                    if (!this.RefreshEndDateValidation)
                    {
                        str.AppendLine(this.RefreshEndDateValidationError);
                    }
                }

                // The number line is added only when at least one number was recorded.
                if (ErrorNumbers.Count > 0)
                {
                    str.AppendLine(errornums);
                }
                return str.ToString();
            }
        }
        /// <summary>
        /// Test if any of the primary system tests failed.
        /// </summary>
        public bool SystemError
        {
            get
            {
                return (!this.SystemValidation ||
                    !this.SystemClockValidation ||
                    !this.LicenseAliasValidation ||
                    !this.ProductValidation ||
                    !this.CNCVersionValidation);
            }
        }
        /// <summary>
        /// Test if any of the system tests related to expiration failed
        /// </summary>
        public bool ExpireError
        {
            get
            {
                return (!this.EffectiveDateValidation ||
                    !this.RefreshEndDateValidation);
            }
        }
        /// <summary>
        /// Lists every status and message regardless of which failed, so the output is useful for
        /// diagnosis rather than for users.
        /// </summary>
        internal string DebugInfo()
        {
            StringBuilder info = new StringBuilder();
            info.Append(DALVEREX.Classes.Utilities.Language("SystemValidation: ") + this.SystemValidation.ToString());
            info.AppendLine(DALVEREX.Classes.Utilities.Space + this.SystemValidationError);
            info.Append(DALVEREX.Classes.Utilities.Language("VMValidation: ") + this.VirtualMachineValidation.ToString());
            info.AppendLine(DALVEREX.Classes.Utilities.Space + this.VirtualMachineValidationError);
            info.Append(DALVEREX.Classes.Utilities.Language("ClockValidation: ") + this.SystemClockValidation.ToString());
            info.AppendLine(DALVEREX.Classes.Utilities.Space + this.SystemClockValidationError);
            info.Append(DALVEREX.Classes.Utilities.Language("AlVal: ") + this.LicenseAliasValidation.ToString());
            info.AppendLine(DALVEREX.Classes.Utilities.Space + this.LicenseAliasValidationError);
            info.Append(DALVEREX.Classes.Utilities.Language("PlVal: ") + this.ProductValidation.ToString());
            info.AppendLine(DALVEREX.Classes.Utilities.Space + this.ProductValidationError);
            info.Append(DALVEREX.Classes.Utilities.Language("EDVal: ") + this.EffectiveDateValidation.ToString());
            info.AppendLine(DALVEREX.Classes.Utilities.Space + this.EffectiveDateValidationError);
            info.Append(DALVEREX.Classes.Utilities.Language("Refresh: ") + this.RefreshEndDateValidation.ToString());
            info.AppendLine(DALVEREX.Classes.Utilities.Space + this.RefreshEndDateValidationError);
            info.Append(DALVEREX.Classes.Utilities.Language("CNCVersion: ") + this.CNCVersionValidation.ToString());
            info.AppendLine(DALVEREX.Classes.Utilities.Space + this.CNCVersionValidationError);
            info.Append(DALVEREX.Classes.Utilities.Language("DongleVal: ") + this.DongleValidation.ToString());
            info.AppendLine(DALVEREX.Classes.Utilities.Space + this.DongleValidationError);
            info.Append(DALVEREX.Classes.Utilities.Language("ErrorNumbers: "));

            foreach (int num in this.ErrorNumbers)
            {
                info.Append(num.ToString() + DALVEREX.Classes.Utilities.Space);
            }

            // Ends the error-number line so the text finishes with a line break.
            info.AppendLine(DALVEREX.Classes.Utilities.EmptyString);
            return info.ToString();
        }

        #region Properties

        /// <summary>
        /// Get/Set the System Validation status
        /// </summary>
        public bool SystemValidation { get; set; } = true;

        /// <summary>
        /// Get/Set the SystemValidation Error string
        /// </summary>
        public string SystemValidationError { get; set; } = "";

        /// <summary>
        /// Get/Set the VM System Validation status
        /// </summary>
        public bool VirtualMachineValidation { get; set; } = true;

        /// <summary>
        /// Get/Set the VM System Validation Error string
        /// </summary>
        public string VirtualMachineValidationError { get; set; } = "";

        /// <summary>
        /// Get/Set the SystemClock Validation Status
        /// </summary>
        public bool SystemClockValidation { get; set; } = true;

        /// <summary>
        /// Get/Set the SystemClockValidation Error string
        /// </summary>
        public string SystemClockValidationError { get; set; } = "";

        /// <summary>
        /// Get/Set the LicenseAlias Validation status
        /// </summary>
        public bool LicenseAliasValidation { get; set; } = true;

        /// <summary>
        /// Get/Set the LicenseAlias Error string
        /// </summary>
        public string LicenseAliasValidationError { get; set; } = "";

        /// <summary>
        /// Get/Set the Product Validation status
        /// </summary>
        public bool ProductValidation { get; set; } = true;

        /// <summary>
        /// Get/Set the Product Validation Error string
        /// </summary>
        public string ProductValidationError { get; set; } = "";

        /// <summary>
        /// Get/Set the Effectve Date Validation status
        /// </summary>
        public bool EffectiveDateValidation { get; set; } = true;

        /// <summary>
        /// Get/Set the Effective Date validation Error string
        /// </summary>
        public string EffectiveDateValidationError { get; set; } = "";

        /// <summary>
        /// Get/Set the RefreshDate Date Validation status
        /// </summary>
        public bool RefreshEndDateValidation { get; set; } = true;

        /// <summary>
        /// Get/Set the Refresh end date validation Error string
        /// </summary>
        public string RefreshEndDateValidationError { get; set; } = "";

        /// <summary>
        /// Get/Set the UserCode Validation status
        /// </summary>
        public bool CNCVersionValidation { get; set; } = true;

        /// <summary>
        /// Get/Set the UserCode validation Error string
        /// </summary>
        public string CNCVersionValidationError { get; set; } = "";

        /// <summary>
        /// Get/Set the dongle Validation status
        /// </summary>
        public bool DongleValidation { get; set; } = true;

        /// <summary>
        /// Get/Set the dongle validation Error string
        /// </summary>
        public string DongleValidationError { get; set; } = "";

        /// <summary>
        /// Get/Set the list of error numbers generated by all of the validation methods.
        /// </summary>
        public List<int> ErrorNumbers = new List<int>(); 

        #endregion Properties
    }
}
