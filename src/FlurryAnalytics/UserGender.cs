/*
 * Gender value for the analytics user profile, with None as an option.
 */
namespace FlurryAnalytics
{
    public enum UserGender
    {
        None,
        Male,
        Female
    }
}
