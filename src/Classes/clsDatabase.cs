/*
 * Pairs a user name with an integer access level, both public fields set by the constructor.
 */
namespace Ixviren.Classes
{
    public class clsDatabase
    {
        public string username;
        public int access;

        public clsDatabase(string username, int access)
        {
            this.username = username;
            this.access = access;
        }
    }
}
