using System;

namespace SharedMessages.Actors.SerializationData;

public sealed class AssemblyInfo
{
    public DownloadableModuleName Module;
    public string AssemblyVersion;
    public DateTime? LastModifyDate;

    public override string ToString() => $"Name: {Module}, Version: {AssemblyVersion}, Last modify date: {LastModifyDate}";
}
