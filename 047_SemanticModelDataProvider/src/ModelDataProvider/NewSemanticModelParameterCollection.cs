/*
 * Keeps a command's parameters in step with an extensibility parameter list. Each added adapter is
 * stored locally for enumeration, and its wrapped parameter is added to the command.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GrapeCity.SemanticModelDataProvider.Extensibility.Data;
using GrapeCity.DataModel.SemanticProvider.Data;

namespace SemanticModelDataProvider.ModelDataProvider
{
    /// <summary>
    /// 参数集合，用于管理 SemanticModel 的查询参数
    /// </summary>
    internal sealed class NewSemanticModelParameterCollection : IDataParameterCollection
    {
        private readonly SemanticCommand _command;
        private readonly List<IDataParameter> _list = new List<IDataParameter>();

        public NewSemanticModelParameterCollection(SemanticCommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException(nameof(command));
            }
            _command = command;
        }
        
        /// <summary>
        /// 返回参数集合的枚举器
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        /// <summary>
        /// 向集合中添加参数
        /// </summary>
        public int Add(IDataParameter parameter)
        {
            // Any other IDataParameter implementation is refused before either list changes, since
            // only an adapter can supply the underlying parameter.
            var semanticModelParameter = parameter as NewSemanticModelParameterAdapter;
            if (semanticModelParameter == null)
            {
                throw new InvalidOperationException(Resources.SemanticModelDataProvider.InvalidParameterTypeMessage);
            }

            _list.Add(parameter);
            _command.Parameters.Add(semanticModelParameter.SemanticParameter);

            // Returns the index in the local list, for example 0 for the first add; duplicates are
            // not checked.
            return _list.Count - 1;
        }
    }
}
