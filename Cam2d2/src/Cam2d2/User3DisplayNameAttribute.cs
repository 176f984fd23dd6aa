/*
 * Passes the key "User3" and the display name to the base attribute.
 */
namespace Cam2d2
{
    public class User3DisplayNameAttribute : UserDisplayNameAttribute
    {
        public User3DisplayNameAttribute(string displayName) : base("User3", displayName) { }
    }
}
