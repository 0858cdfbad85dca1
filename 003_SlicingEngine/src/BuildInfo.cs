using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

[GeneratedCode ("Nerdbank.GitVersioning.Tasks", "3.6.146.9529")]
[ExcludeFromCodeCoverage]
internal static class BuildInfo
{
    internal const string Configuration = "Release";
    internal const string AssemblyVersion = "2.6.2.7";
    internal const string InformationalVersion = "2.6.2.7+ad03496607";
    internal const string ProjectName = "SlicingEngine";
    internal const string PackageId = "SlicingEngine";
    internal const string FileVersion = "2.6.0.0";
    internal const string CommitId = "ad03496607eb47d0a111dbfedddcc497ccf7e93d";

    internal const bool IsPrerelease = false;
    internal const bool HasLocalChanges = false;

    internal const string RootNamespace = "SlicingEngine";

    internal static readonly DateTime BuildDate =
        new DateTime (639245296940000000, DateTimeKind.Utc);
}
