/*
 * Attaches a ProviderInfoBase to one class. The constructor creates the given type through its
 * public parameterless constructor and casts the result, so either step can fail when the
 * attribute is read.
 */
using System;

namespace GrapeCity.Enterprise.Data.DataSource.Common.Provider
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public sealed class ProviderInfoAttributeAttribute : Attribute
    {
        public ProviderInfoAttributeAttribute(Type providerInfoType)
        {
            ProviderInfo = (ProviderInfoBase)Activator.CreateInstance(providerInfoType);
        }
        public ProviderInfoBase ProviderInfo
        {
            get; private set;
        }
    }
}
