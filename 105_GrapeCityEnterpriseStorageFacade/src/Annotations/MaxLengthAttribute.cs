/*
 * Attaches one integer length limit to a property, stored unchecked; it cannot repeat on a
 * property or pass to overrides.
 */
using System;

namespace GrapeCity.Enterprise.Storage.Facade.Annotations
{
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public sealed class MaxLengthAttribute : Attribute
    {
        public int Length { get; private set; }

        public MaxLengthAttribute(int length)
        {
            this.Length = length;
        }
    }
}
