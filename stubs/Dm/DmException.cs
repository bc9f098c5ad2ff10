// Stand-in for the DM (Dameng) database driver, which no package registry serves: the driver's
// exception type.
using System.Data.Common;

namespace Dm
{
    public class DmException : DbException
    {
        public DmException(string message)
            : base(message)
        {
        }
    }
}
