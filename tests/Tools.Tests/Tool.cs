using System;
using System.IO;
using System.Reflection;
using Xunit;

// The tools write to the console and keep static state, so their tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs a tool's Main as a user would, capturing what it prints.</summary>
internal static class Tool
{
    public const string Pg = "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres";
    public const string My = "Server=127.0.0.1;Port=3306;User ID=root;Password=root";

    public static (int Exit, string Output) Run(string assembly, params string[] args)
    {
        var main = Assembly.Load(assembly).EntryPoint;
        var output = new StringWriter();
        var previous = Console.Out;
        Console.SetOut(output);
        try
        {
            var result = main.Invoke(null, new object[] { args });
            return (result is int exit ? exit : 0, output.ToString());
        }
        finally
        {
            Console.SetOut(previous);
            // A tool's process ends after Main; its pooled connections (e.g. Kingbase's to
            // template1, which CREATE DATABASE copies) must not outlive the run here either.
            Npgsql.NpgsqlConnection.ClearAllPools();
        }
    }

    public static string UniqueName(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 12);
}
