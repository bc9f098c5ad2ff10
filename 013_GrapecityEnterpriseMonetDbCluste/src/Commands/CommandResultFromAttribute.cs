/*
 * Marks a command message class with the result type that CreateFailResult instantiates for it, in
 * place of a type derived from the class name.
 */
using System;

namespace Grapecity.Enterprise.MonetDb.Cluster.Common.Commands
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class CommandResultFromAttribute : Attribute
    {
        public CommandResultFromAttribute(Type resultType)
        {
            ResultType = resultType;
        }

        public Type ResultType { get; }
    }
}
