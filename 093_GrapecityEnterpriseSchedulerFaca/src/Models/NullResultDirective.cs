/*
 * Supplies one shared, do-nothing result directive whose stream is Stream.Null, so readers get an
 * empty stream where reads return zero bytes; disposing it does nothing.
 */
using Grapecity.Enterprise.Scheduler.Facade.Models.ReadStreamDirective;
using System;
using System.IO;

namespace Grapecity.Enterprise.Scheduler.Facade.Models
{

    public sealed class NullResultDirective : IReadResultDirective, IDisposable
    {
        public static NullResultDirective Instance = new NullResultDirective();

        readonly Stream _stream;

        /// <summary>
        /// The constructor is private, so code outside the class can reach an instance only through
        /// Instance.
        /// </summary>
        NullResultDirective()
        {
            _stream = Stream.Null;
        }

        public Stream GetStream()
        {
            return _stream;
        }

        private void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

}
