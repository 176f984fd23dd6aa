using System;
using System.ComponentModel;
using DALVEREX.DORROTRA;

namespace Cam2d2
{
    /// <summary>
    /// The property grid name of a part's user variable: the label the user gave it in
    /// UserVariablesForm (the "User" configuration, keys User1 to User5), else the given name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class UserDisplayNameAttribute : DisplayNameAttribute
    {
        private readonly string key;

        public UserDisplayNameAttribute(string key, string displayName)
            : base(displayName)
        {
            this.key = key;
        }

        public override string DisplayName
        {
            get
            {
                using (UserConfig pc = new UserConfig("User", true, false))
                    return pc.String(key, base.DisplayName);
            }
        }
    }
}
