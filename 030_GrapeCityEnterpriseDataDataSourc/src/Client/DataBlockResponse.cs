using System;

namespace GrapeCity.Enterprise.Data.DataSource.MonetDB.Client
{
    /// <summary>
    /// DataBlockResponse represents a reader for the response from mserver
    /// after a query is executed that returns result sets.
    /// </summary>
    internal sealed class DataBlockResponse : IResponse
    {
        /** The array in which the rows are stored */
        private string[] data;

        /** The current position in the cache (as index of the array) */
        private int pos;

        /** Whether this object we work with forward-only */
        private bool forwardOnly;

        /**
         * Constructs a new DataBlockResponse which is able to store
         * the tuples in the given data block.
         * @param size the amount of tuples that is to be stored
         */
        public DataBlockResponse(int size, bool forward)
        {
            // pos starts before the first slot so the first AddLine writes index 0.
            pos = -1;
            data = new String[size];
            this.forwardOnly = forward;
        }

        /**
         * This method takes a complete line and checks its type.
         * As soon as a tuple line is found it is added to the cache.
         *
         * @param line The line as received from mserver
         * @param linetype The type of the line (as int for fast comparison)
         * @return A String containing an error or null if no error occurred
         */
        public string AddLine(string line, int linetype)
        {
            // Only tuple lines (type 91) belong in a data block; anything else is reported back as
            // a protocol error string rather than thrown.
            if (linetype != 91)
            {
                return ("protocol violation: unexpected line in data block: " + line);
            }

            // Overflow is not checked here; callers rely on WantsMore to stop before the array is
            // full.
            data[++pos] = line;
            return null;
        }

        /**
         * Returns true if the cache contains less tuples than specified in query
         * and the end of the result set is not reached.
         *
         * @return true if more rows are available in the cache 
         */
        public bool WantsMore()
        {
            // True until every one of the size slots given to the constructor has been filled.
            // Example: with size 3, after rows 0 and 1, pos is 1 and 2 < 3.
            return (pos + 1 < data.Length);
        }

        /**
         * Closes this DataBlockResponse freeing up resources.
         */
        public void Close()
        {
            // let the GC do its job
            for (int i = 0; i < data.Length; i++)
                data[i] = null;
        }

        #region server methods
        /**
         * getter for a certain line in result set, intended to be called from the server
         */
        internal string getRow(int line)
        {
            // In forward-only mode each row is handed out once and its slot cleared to release
            // memory, so a second read of the same line returns null.
            if (forwardOnly)
            {
                String tmp = data[line];
                data[line] = null;
                return tmp;
            }
            return data[line];
        }
        #endregion
    }
}
