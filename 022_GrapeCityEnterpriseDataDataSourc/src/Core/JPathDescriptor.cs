/*
 * Splits a raw JSON path into a strictness flag and the remaining path. A leading "strict" in any
 * letter case sets IsStrictMode and is removed; only that word is stripped, so "Strict $.a" gives
 * " $.a" with its leading space kept.
 */
using System;
using GrapeCity.Data.DataSource.Common.Abstraction;
using GrapeCity.Enterprise.Data.DataSource.Common.Expression;
using Newtonsoft.Json;
using GrapeCity.Data.DataSource.Common.Abstraction.Exceptions;
using Serilog;

using static GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.Core.ExpressionCompilationHelper;
using static GrapeCity.Data.DataSource.Common.Abstraction.Exceptions.GcErrorCode;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.Core
{
    public class JPathDescriptor
    {
        public string JsonPath { get; set; }

        public bool IsStrictMode { get; set; }

        public JPathDescriptor(string rawPath)
        {
            IsStrictMode = false;

            // A null or empty input leaves JsonPath null and IsStrictMode false.
            if (!string.IsNullOrEmpty(rawPath))
            {
                if (rawPath.StartsWith("strict", StringComparison.InvariantCultureIgnoreCase))
                {
                    IsStrictMode = true;
                    JsonPath = rawPath.Substring("strict".Length);
                }
                else
                {
                    JsonPath = rawPath;
                }
            }
        }
    }
}
