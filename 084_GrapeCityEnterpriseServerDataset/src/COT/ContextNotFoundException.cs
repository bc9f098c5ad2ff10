/*
 * Exception that records which organization or user context name was missing from the claims.
 */
using System;
using GrapeCity.Enterprise.Analysis.Modeling.Abstractions;

namespace Grapecity.Enterprise.Server.Dataset.COT;

internal class ContextNotFoundException : Exception
{
    public SecurityFilterContextType ContextType { get; set; }

    public string ContextName { get; set; }
}
