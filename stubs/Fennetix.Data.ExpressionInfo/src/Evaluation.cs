// Stand-in for GrapeCity.Enterprise.Data.Expressions.Evaluation (the maker's expression library,
// not served): late-bound access to members of user-function objects.
using System;
using System.Linq;
using System.Reflection;

namespace GrapeCity.Enterprise.Data.Expressions.Evaluation
{
    /// <summary>
    /// An object whose members expressions reach by name.
    /// </summary>
    public interface IDynamicObject
    {
        object GetValue(string name);

        object Invoke(string name, object[] args);
    }

    public static class DynamicDispatch
    {
        /// <summary>
        /// Without args: a public property or field, else a parameterless method. With args: the
        /// public method of that name taking that many arguments. Names ignore case.
        /// </summary>
        public static object Invoke(string name, object target, object[] args)
        {
            if (target == null) throw new ArgumentNullException(nameof(target));
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.IgnoreCase;
            var type = target.GetType();
            if (args == null)
            {
                if (type.GetProperty(name, flags) is PropertyInfo property && property.GetIndexParameters().Length == 0)
                    return property.GetValue(target);
                if (type.GetField(name, flags) is FieldInfo field)
                    return field.GetValue(target);
                args = Array.Empty<object>();
            }
            var method = type.GetMethods(flags)
                .FirstOrDefault(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase) && m.GetParameters().Length == args.Length)
                ?? throw new MissingMemberException(type.FullName, name);
            var parameters = method.GetParameters();
            var converted = args.Select((a, i) => a == null || parameters[i].ParameterType.IsInstanceOfType(a) ? a : Convert.ChangeType(a, parameters[i].ParameterType)).ToArray();
            return method.Invoke(method.IsStatic ? null : target, converted);
        }
    }
}
