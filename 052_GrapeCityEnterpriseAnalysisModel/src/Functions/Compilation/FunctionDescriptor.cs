/*
 * Holds the metadata for one query function: its name, description, category, return descriptor,
 * argument descriptors and whether it aggregates. All values are set once by the internal
 * constructors and afterwards only read through the properties.
 */
using GrapeCity.Enterprise.Analysis.Modeling.Query.Common;
using static System.Diagnostics.Debug;

namespace GrapeCity.Enterprise.Analysis.Modeling.Query.Functions.Compilation {
    /// <summary>
    /// The debugger shows each instance by its function name instead of the type name.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Func='{_functionName}'")]
    public class FunctionDescriptor {
        readonly string _functionName;
        readonly string _description;
        readonly string _category;
        readonly ArgumentDescriptor _returnDescriptor;
        readonly ArgumentDescriptor[] _argumentDescriptors;
        readonly bool _isAggregate;

        /// <summary>
        /// Passes false as isAggregate to the full constructor, so descriptors built this way are
        /// never aggregates.
        /// </summary>
        internal FunctionDescriptor(string functionName,
            string description,
            string category,
            ArgumentDescriptor returnDescriptor,
            params ArgumentDescriptor[] argumentDescriptors)
            : this(functionName, description,category, false, returnDescriptor, argumentDescriptors) {
        }

        /// <summary>
        /// Stores each value as given, with no null checks; when no arguments are passed, the
        /// params array is empty.
        /// </summary>
        internal FunctionDescriptor(string functionName, 
            string description,
            string category,
            bool isAggregate,
            ArgumentDescriptor returnDescriptor,
            params ArgumentDescriptor[] argumentDescriptors) {

            _functionName = functionName;
            _description = description;
            _category = category;
            _returnDescriptor = returnDescriptor;
            _argumentDescriptors = argumentDescriptors;
            _isAggregate = isAggregate;
        }

        public string FunctionName {
            get {
                return _functionName;
            }
        }

        public string Description {
            get {
                return _description;
            }
        }

        /// <summary>
        /// Returns the stored array itself, with arguments in the order the constructor received
        /// them.
        /// </summary>
        public ArgumentDescriptor[] ArgumentDescriptors {
            get {
                return _argumentDescriptors;
            }
        }

        public ArgumentDescriptor ReturnDescriptor {
            get {
                return _returnDescriptor;
            }
        }

        /// <summary>
        /// True only when the six-argument constructor received true.
        /// </summary>
        public bool IsAggregate {
            get {
                return _isAggregate;
            }
        }

        public string Category {
            get {
                return _category;
            }
        }
    }
}
