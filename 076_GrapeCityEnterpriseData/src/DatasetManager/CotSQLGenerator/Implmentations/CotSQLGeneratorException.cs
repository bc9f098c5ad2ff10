/*
 * The SQL generator's exception type, carrying a numeric error code and extra details in the
 * exception's Data dictionary, plus a factory with one method per failure, codes 30001 to 30015.
 * AddInfo adds details, and ToString prints them after the usual exception text. AddInnerException
 * builds a new exception with the same message and copied Data instead of changing this one, since
 * InnerException is read-only.
 */
using System;
using System.Collections;
using System.Text;

namespace GrapeCity.Enterprise.Data.DatasetManager.CotSQLGenerator.Implmentations
{
    public class CotSQLGeneratorException : Exception
    {
        /// <summary>
        /// Unboxes the code the public constructor stored under _errorCode; AddInnerException
        /// copies that entry, so the code survives.
        /// </summary>
        public int ErrorCode => (int)Data["_errorCode"];

        public CotSQLGeneratorException(int errorCode, string message, Exception innerException) : base(message, innerException)
        {
            // Data.Add throws on a duplicate key, so _errorCode must not be reused as an AddInfo
            // key.
            Data.Add("_errorCode", errorCode);
        }

        /// <summary>
        /// Copies every entry of the old Data, the error code included; a null data leaves Data
        /// empty.
        /// </summary>
        private CotSQLGeneratorException(string message, Exception innerException, IDictionary data) : base(message, innerException)
        {
            if (data != null)
            {
                foreach (DictionaryEntry d in data)
                {
                    Data.Add(d.Key, d.Value);
                }
            }
        }

        /// <summary>
        /// Appends one key=value line per Data entry, so a 30012 error prints lines such as
        /// _errorCode=30012 and Property= followed by the name. A null value prints nothing after
        /// the equals sign.
        /// </summary>
        public override string ToString()
        {
            var result = new StringBuilder(base.ToString()).AppendLine();
            foreach (var key in Data.Keys)
            {
                var value = Data[key];
                result.Append(key?.ToString()).Append("=").AppendLine(value?.ToString());
            }

            return result.ToString();
        }

        /// <summary>
        /// Returns this for chaining. Data.Add throws ArgumentException on a key already present,
        /// such as Property on the 30012 and 30013 exceptions.
        /// </summary>
        public CotSQLGeneratorException AddInfo(string key, object value)
        {
            this.Data.Add(key, value);
            return this;
        }

        /// <summary>
        /// The original stays unchanged, so the returned exception is the one to throw; Data values
        /// are the same object references as before.
        /// </summary>
        public CotSQLGeneratorException AddInnerException(Exception innerException)
        {
            return new CotSQLGeneratorException(Message, innerException, Data);
        }
    }

    internal static class Exceptions
    {
        /// <summary>
        /// Each factory method returns a new, unthrown exception with its own code.
        /// </summary>
        public static CotSQLGeneratorException FilterByTypeNotSupported()
        {
            return new CotSQLGeneratorException(30001, "Filter type is not supported. ", null);
        }

        public static CotSQLGeneratorException SubColumnTypeNotSupported()
        {
            return new CotSQLGeneratorException(30002, "Sub column type is not supported. ", null);
        }

        public static CotSQLGeneratorException CalcFilterTypeNotSupported()
        {
            return new CotSQLGeneratorException(30003, "Calculated filter type is not supported. ", null);
        }

        public static CotSQLGeneratorException CalcValueTypeNotSupported()
        {
            return new CotSQLGeneratorException(30004, "Calculated value type is not supported. ", null);
        }

        public static CotSQLGeneratorException AccumulationTypeNotSupported()
        {
            return new CotSQLGeneratorException(30005, "Accumulation type is not supported. ", null);
        }

        public static CotSQLGeneratorException ComputationalMethodTypeNotSupported()
        {
            return new CotSQLGeneratorException(30006, "Computational method type is not supported. ", null);
        }

        public static CotSQLGeneratorException AggregationMethodTypeNotSupported()
        {
            return new CotSQLGeneratorException(30007, "Aggregation method type is not supported. ", null);
        }

        public static CotSQLGeneratorException OrderByTypeNotSupported()
        {
            return new CotSQLGeneratorException(30008, "Order type is not supported. ", null);
        }

        public static CotSQLGeneratorException DateCalculationTypeNotSupported()
        {
            return new CotSQLGeneratorException(30009, " Date calculation type is not supported. ", null);
        }

        public static CotSQLGeneratorException TreatDuplicateAsNotSupported()
        {
            return new CotSQLGeneratorException(30010, " Treat duplicate as type is not supported. ", null);
        }

        public static CotSQLGeneratorException ModelException()
        {
            return new CotSQLGeneratorException(30011, " Model is something wrong. ", null);
        }

        public static CotSQLGeneratorException UserContextPropertyMissingProperty(string propertyName)
        {
            // The property name goes into Data under Property, where ToString prints it.
            var exception = new CotSQLGeneratorException(30012, "Specified property not found on current user-context in this dataset model.", null);
            exception.Data.Add("Property", propertyName);
            return exception;
        }

        public static CotSQLGeneratorException OrganizationContextMissingProperty(string propertyName)
        {
            var exception = new CotSQLGeneratorException(30013, "Specified property not found on current organization-context in this dataset model.", null);
            exception.Data.Add("Property", propertyName);
            return exception;
        }

        public static CotSQLGeneratorException ContextParameterValueConvertFailed(string parameterName, string dataType)
        {
            var exception = new CotSQLGeneratorException(30014, "The context value of context parameter {parameterName} can not be converted to data type {datatype}.", null);
            // The parameter name and data type go into Data under Parameter and DataType.
            exception.Data.Add("Parameter", parameterName);
            exception.Data.Add("DataType", dataType);
            return exception;
        }

        public static CotSQLGeneratorException ContextParameterValueIsEmpty(string parameterName, string dataType)
        {
            var exception = new CotSQLGeneratorException(30015, "The context parameter value is null or empty.", null);
            exception.Data.Add("Parameter", parameterName);
            exception.Data.Add("DataType", dataType);
            return exception;
        }
    }
}
