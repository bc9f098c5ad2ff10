using System.Linq;
using Grapecity.Enterprise.Server.Dataset.Model;

namespace Grapecity.Enterprise.Server.Dataset.Services
{
    /// <summary>
    /// The registered formatter of the requested format, or null.
    /// </summary>
    internal class DefaultResultSetFormatterFactory : IResultSetFormatterFactory
    {
        private readonly IResultSetFormatter[] _formatters;

        public DefaultResultSetFormatterFactory(IResultSetFormatter[] formatters)
        {
            _formatters = formatters;
        }

        public IResultSetFormatter GetFormatter(ResultFormat format)
            => _formatters.FirstOrDefault(f => f.ResultFormat == format);
    }
}
