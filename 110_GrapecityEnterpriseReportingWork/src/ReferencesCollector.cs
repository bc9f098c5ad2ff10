using System;
using System.Collections.Generic;
using Grapecity.Enterprise.WorkerApp;

namespace Grapecity.Enterprise.ReportingWorker;
/// <summary>
/// Holds the per-document reference lists found while walking a report, plus the document id the
/// walk starts from.
/// </summary>
public class ReferencesCollector
{
	private Dictionary<string, List<DocumentReference>> _referencesMap;
    private string _rootKey;

    // <summary>
    // Map of each document in the targeting report and 
    // the references in the document.
    //
    // Example of this map:
    //    key       : "document-id"
    //    value     : the reference list in the "document-id" document.
    // </summary>
    public Dictionary<string, List<DocumentReference>> ReferencesMap
    {
        get => _referencesMap;
        // Both setters reject null, so a collector built through them never exposes a null map or
        // root key.
        set => _referencesMap = value ?? throw new ArgumentNullException(nameof(value));
    }

    // <summary>
    // The first key of every document referececs searching
    //  ex) root report document id.
    // </summary>
    public string RootKey
    {
        get => _rootKey;
        set => _rootKey = value ?? throw new ArgumentNullException(nameof(value));
    }
    
    /// <summary>
    /// Only the map is set here; RootKey stays null until assigned, and reading it before then
    /// returns null.
    /// </summary>
    public static ReferencesCollector MakeReferencesCollector()
    {
        return new ReferencesCollector
        {
            ReferencesMap = new Dictionary<string, List<DocumentReference>>()
        };
    }
}

///
/// Privates
///
internal static class ReferencesCollectorImpl
{
    public static ReferencesCollectorContract ToContract(this ReferencesCollector referencesCollector)
    {
        return new ReferencesCollectorContract
        {
            RootKey = referencesCollector.RootKey,
            ReferencesMap = referencesCollector.ReferencesMap
        };
    }

    /// <summary>
    /// Going back through the setters means a contract with a null RootKey or ReferencesMap throws
    /// ArgumentNullException here.
    /// </summary>
    public static ReferencesCollector ToReferencesCollector(this ReferencesCollectorContract referencesCollectorContract)
    {
        return new ReferencesCollector
        {
            RootKey = referencesCollectorContract.RootKey,
            ReferencesMap = referencesCollectorContract.ReferencesMap
        };
    }
}

/// <summary>
/// Plain transfer shape with no null checks; it may carry nulls that ToReferencesCollector will
/// refuse.
/// </summary>
public class ReferencesCollectorContract
{
    public Dictionary<string, List<DocumentReference>> ReferencesMap { get; set; }
    public string RootKey { get; set; }
}
