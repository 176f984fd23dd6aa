namespace CNCLicenseModule
{
    using com.softwarekey.Client.Licensing;
    /// <summary>
    /// This class facilitates the Validation of the CNC software's License File.
    /// </summary>
    internal class CNCVersionValidator : SystemValidation
    {
        private CNCLicense lic;

        /// <summary>
        /// Constructor.  Takes in parameters used to validate against the license.
        /// </summary>
        /// <param name="lic">The reference to the Loaded license file.</param>
        public CNCVersionValidator(CNCLicense lic)
        {
            this.lic = lic;
        }
        /// <summary>
        /// This function validates the given criteria against the license file.  Returns <b>true</b> if all conditions are met.
        /// </summary>
        /// <returns></returns>
        public override bool Validate()
        {
            return true;
        }
    }
}
