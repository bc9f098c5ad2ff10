using System;

namespace GrapeCity.Enterprise.Data.DatasetManager
{
    /// <summary>
    /// Fluent registration of validator item types, each optionally gated by a condition on the
    /// validation context.
    /// </summary>
    public interface IAddValidator
    {
        IAddValidator AddValidationItem<TValidatorItem>(Predicate<DatasetModelValidatorContext> condition = null) where TValidatorItem : IDatasetModelValidatorItem, new();
    }
}
