/*
 * Describes stored data by file name and content type.
 */
using System;

namespace Grapecity.Enterprise.Server.Services
{
    public class StoreDataDescription
    {
        private string _filename;
        private string _contentType;

        public string Filename
        {
            get { return _filename; }
            // Null or empty values throw ArgumentException and keep the previous value; before any
            // assignment the getter returns null.
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentException("Filename cannot be empty");
                }
                _filename = value;
            }
        }

        public string ContentType
        {
            get { return _contentType; }
            // Same rule as Filename: only a non-empty value is accepted.
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentException("Content type cannot be empty");
                }

                _contentType = value;
            }
        }
    }
}
