/*
 * Holds a username and password pair as two settable strings.
 */
namespace DataSyncService.Helper
{
    public class Authorization
    {
        public string username { get; set; }
        public string password { get; set; }
    }
}
