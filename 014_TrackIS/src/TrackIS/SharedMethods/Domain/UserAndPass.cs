/*
 * Plain pair of public username and password fields.
 */
namespace TrackIS.SharedMethods.Domain
{
    public class UserAndPass
    {
        public string username;
        public string password;
    }
}
