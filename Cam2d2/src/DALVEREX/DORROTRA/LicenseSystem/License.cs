/*
 * Two SystemValidation checks read a DorrotraLicense given at construction. The first fails when
 * today's UTC date is past the license's refresh date and then sets LastError to error 9203. The
 * second compares the local year and month of the license's effective end date with a year and
 * quarter-start month worked out from the version that CoreAPI.GetVersion reports.
 */
using System;
using com.softwarekey.Client.Licensing;

namespace DALVEREX.DORROTRA.LicenseSystem
{
    class RefreshEndDateValidator : SystemValidation
    {
        ae.DorrotraLicense lic;

        public RefreshEndDateValidator(ae.DorrotraLicense lic)
        {
            this.lic = lic;
        }

        public override bool Validate()
        {
            bool ret = DateTime.UtcNow.Date <= lic.GetRefreshDate();
            if (!ret)
                LastError = new LicenseError(9203);
            return ret;
        }
    }

    class DORROTRAVersionValidator : SystemValidation
    {
        ae.DorrotraLicense lic;

        public DORROTRAVersionValidator(ae.DorrotraLicense lic)
        {
            this.lic = lic;
        }

        public override bool Validate()
        {
            int year, month;
            DateTime eed = lic.EffectiveEndDate;
            eed = eed.ToLocalTime();
            year = eed.Year;
            eed = lic.EffectiveEndDate;
            eed = eed.ToLocalTime();
            month = eed.Month;

            int cmajor, cminor, cminor2, cbuild, crev;
            CoreAPI.GetVersion(out cmajor, out cminor, out cminor2, out cbuild, out crev);

            int licyear = 2000 + cmajor;
            // For example, major 23 and minor 2 give year 2023 and month 4. An end date in March
            // 2023 then fails, April 2023 or any 2024 date passes, and any 2022 date fails.
            int trimenstri = (cminor * 3) - 2;

            if (year == licyear)
                return month >= trimenstri;
            else
                return year >= licyear;
        }
    }
 }
