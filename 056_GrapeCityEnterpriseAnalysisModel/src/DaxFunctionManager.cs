/*
 * Keeps one process-wide registry that maps DAX function and operator names to their builders. The
 * static constructor creates the single instance first and then runs each loader in turn. The
 * loaders register builders through the static Registered methods, which write into that instance,
 * so the instance must exist before any Load call. Names are matched ignoring case.
 */
using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine.Function;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.DaxEngine
{
    internal class DaxFunctionManager
    {
        private Dictionary<string, IDaxFunctionBuilder>     _functins;
        private static DaxFunctionManager                   _instance;

        static DaxFunctionManager()
        {
            _instance = new DaxFunctionManager();

            Load<OperatorFunctionLoader>();
            Load<TableFunctionLoader>();
            Load<AggregateFunctionLoader>();
            Load<LogicalFunctionLoader>();
            Load<WindowFunctionLoader>();
            Load<DateTimeFunctionLoader>();
            Load<MathFunctionLoader>();
            Load<TextFunctionLoader>();
        }

        internal static void Load<T>() where T : FunctionLoader, new() 
        {
            new T().RegisteredFunctions();
        }

        internal static void Registered<T>() where T : IDaxFunctionBuilder, new()
        {
            _instance.RegisteredFunction(new T());
        }

        internal static void RegisteredOperator<T>() where T : IDaxOperatorFunctionBuilder, new()
        {
            IDaxOperatorFunctionBuilder functor =new T();
            _instance.RegisteredFunction(functor.FunctionName, functor);
            // An operator is stored under both its FunctionName and its MappedFunctionName, so
            // either name finds the same builder. If the two names are equal ignoring case, the
            // second Add throws.
            _instance.RegisteredFunction(functor.MappedFunctionName, functor);
        }

        public static DaxFunctionManager DaxFunctions
        {
            get
            {
                return _instance;
            }
        }

        private DaxFunctionManager()
        {
            _functins = new Dictionary<string, IDaxFunctionBuilder>(StringComparer.OrdinalIgnoreCase);
        }

        internal void RegisteredFunction(IDaxFunctionBuilder function)
        {
            // Dictionary.Add throws ArgumentException on a name that is already present, so each
            // name can be registered only once across all loaders.
            _functins.Add(function.FunctionName, function);
        }

        internal void RegisteredFunction(string functionName, IDaxFunctionBuilder function)
        {
            _functins.Add(functionName, function);
        }

        internal IDaxFunctionBuilder GetFunction(string name)
        {
            IDaxFunctionBuilder function;
            // Returns null for an unknown name.
            _functins.TryGetValue(name, out function);
            return function;
        }
    }
}
