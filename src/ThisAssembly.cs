using System.Diagnostics.CodeAnalysis;
using System.Reflection;

/// <summary>Contains information about the current compilation.</summary>
[global::System.CodeDom.Compiler.GeneratedCode("Nerdbank.GitVersioning.Tasks", "3.10.94.57001")]
[global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
internal static class ThisAssembly
{
    /// <summary>The build configuration (e.g. Debug or Release).</summary>
    internal const string AssemblyConfiguration = "Release";

    /// <summary>The file version.</summary>
    internal const string AssemblyFileVersion = "1.0.11.46701";

    /// <summary>The fully elaborated version identifier.</summary>
    internal const string AssemblyInformationalVersion = "1.0.11+b66d41560d";

    /// <summary>An alternative to AssemblyName (which has a space in it).</summary>
    internal const string AssemblyName = "Resto.Front.Api.ExciseStampControlPlugin";

    /// <summary>The product name.</summary>
    internal const string AssemblyTitle = "Resto.Front.Api.ExciseStampControlPlugin";

    /// <summary>The assembly version.</summary>
    internal const string AssemblyVersion = "1.0.11.46701";

    /// <summary>The git commit ID (i.e. SHA1) of HEAD.</summary>
    internal const string GitCommitId = "b66d41560df7c0440747e20e73ff3b8a0b5e95c8";

    /// <summary>Whether the version is a prerelease according to semver 2.0.0 spec item #9.</summary>
    internal const bool IsPrerelease = false;

    /// <summary>Whether the version is the public release.</summary>
    internal const bool IsPublicRelease = true;

    /// <summary>The assembly's default namespace rooted at the project directory.</summary>
    internal const string RootNamespace = "Resto.Front.Api.ExciseStampControlPlugin";

    /// <summary>The author date/time of the HEAD commit.</summary>
    internal static readonly global::System.DateTime GitCommitAuthorDate = new global::System.DateTime(639310407720000000L, global::System.DateTimeKind.Utc);

    /// <summary>The commit date/time of the HEAD commit.</summary>
    internal static readonly global::System.DateTime GitCommitDate = new global::System.DateTime(639310407720000000L, global::System.DateTimeKind.Utc);
}
