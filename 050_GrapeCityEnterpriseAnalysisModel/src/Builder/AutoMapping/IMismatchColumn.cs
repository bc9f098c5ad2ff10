using System;

namespace GrapeCity.Enterprise.Analysis.Modeling.Builder.AutoMapping
{
    /// <summary>
    /// Represents a column that could not be mapped to the model.
    /// </summary>
    public interface IMismatchColumn
    {
        /// <summary>
        /// Instance which describes column schema informations
        /// and flags to handle this column were fixed or not.
        /// </summary>
        IColumnSchema columnSchema { get; }

        /// <summary>
        /// An exception that related with the column. Usually defined by the exception
        /// that caused by unable to infer logical data type from database data type.
        /// </summary>
        Exception exception { get; }

    }
}
