/*
 * Treats the connection string as a URI and opens the file at its local path for reading. It
 * reports no fallback, so it ends any resolver chain, and it leaves data sources unchanged.
 */
using System;
using System.IO;
using GrapeCity.DataModel.SemanticModeling;
using GrapeCity.DataModel.SemanticModeling.Definition;
using GrapeCity.DataModel.SemanticProvider.Extensibility;

namespace GrapeCity.DataModel.SemanticProvider.Data
{
    internal sealed class UriResolver : ISemanticModelResolver
    {
        #region ISemanticModelResolver Properties

        public ISemanticModelResolver Fallback
        {
            get { return null; }
        }

        #endregion

        #region ISemanticModelResolver Methods

        public Stream Resolve( string connectionString )
        {
            try
            {
                // The file is opened read-only and shared for reading, and the returned stream is
                // left open for the caller.
                return new FileStream( Parse( connectionString ).LocalPath, FileMode.Open, FileAccess.Read, FileShare.Read );
            }
            catch( UriFormatException ex )
            {
                // A relative path or malformed text fails in the Uri constructor and lands here,
                // while file errors such as a missing file fall into the IOException branch.
                throw WrapException( string.Format( "The connection string is incorrect: {0}. It cannot be converted to an uri.", connectionString ), ex );
            }
            catch( IOException ex )
            {
                throw WrapException( string.Format( "The semantic model cannot be loaded from uri: {0}.", connectionString ), ex );
            }
        }

        public void UpdateDataSource( DataSource dataSource, ISemanticModelResolverContext context )
        {
        }
        #endregion

        #region Private Methods

        private static Uri Parse( string connection )
        {
            return new Uri( connection );
        }

        private static Exception WrapException( string message, Exception e )
        {
            return new LancerException( message, e );
        }

        #endregion
    }
}
