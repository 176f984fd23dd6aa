/*
 * Passes the key "User1" and the display name to the base attribute.
 */
namespace Cam2d2
{
    public class User1DisplayNameAttribute : UserDisplayNameAttribute
    {
        public User1DisplayNameAttribute(string displayName) : base("User1", displayName) { }
    }
}
