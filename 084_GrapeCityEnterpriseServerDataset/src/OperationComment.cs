/*
 * Pairs an action type string with a dictionary of string keys and values that describe an
 * operation.
 */
using System.Collections.Generic;

namespace Grapecity.Enterprise.Server.Dataset
{
    #region 2021.06.18
    /// <summary>
    /// 操作相关备注结构
    /// </summary>
    internal class OperationComment
    {

        public string actionType { get; set; }

        public Dictionary<string,string> content { get; set; }
}
    #endregion
}
