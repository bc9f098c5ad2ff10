/*
 * Validates entity and attribute bindings against one embedded data source. The factory creates a
 * disposable validator for each data source. Every check returns a bool and hands any failure back
 * through its out exception parameter. GetCLRType maps a logical data type to a CLR type and
 * reports errors the same way.
 */
using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;

namespace GrapeCity.Enterprise.Server.AnalysisModel.InternalServices
{
  public interface IBindingValidator : IDisposable
  {
    /// <summary>
    /// ValidateEntity
    /// </summary>
    bool ValidateEntity(BindingStruct entityBinding, out Exception exception);

    /// <summary>
    /// ValidateEntity
    /// </summary>
    bool ValidateEntity(BindingStruct entityBinding, IEnumerable<string> attributeNames, out Exception exception);

    bool ValidateAttribute(BindingStruct entityBinding, BindingStruct attributeBinding, Type convertedType, out Exception exception);
    bool ValidateIncrementalSetting(BindingStruct entityBinding, BindingStruct attributeBinding, out Exception exception);
    Type GetCLRType(AttributeLogicalDataType dataType, out Exception ex);
  }

  public interface IBindingValidatorFactory
  {
    IBindingValidator CreateValidator(IEmbeddedDataSource datasource);
  }
}
