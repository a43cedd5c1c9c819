using System;

/// <summary>
/// Provides programmatic access to source control information.
/// </summary>
[System.CodeDom.Compiler.GeneratedCode("Nerdbank.GitVersioning.Tasks", "3.9.50.28654")]
[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
internal static class ThisAssembly
{
    /// <summary>
    /// The name of the containing assembly.
    /// </summary>
    internal const string AssemblyName = "Resto.Front.Api.ExciseStampControlPlugin";

    /// <summary>
    /// The title of the containing assembly.
    /// </summary>
    internal const string AssemblyTitle = "Resto.Front.Api.ExciseStampControlPlugin";

    /// <summary>
    /// The configuration of the containing assembly.
    /// </summary>
    internal const string AssemblyConfiguration = "Release";

    /// <summary>
    /// The assembly version of files that are built from this source code.
    /// </summary>
    internal const string AssemblyVersion = "1.0.8.53214";

    /// <summary>
    /// The file version of files that are built from this source code.
    /// </summary>
    internal const string AssemblyFileVersion = "1.0.8.53214";

    /// <summary>
    /// The informational version of files that are built from this source code.
    /// </summary>
    internal const string AssemblyInformationalVersion = "1.0.8+cfde4a12a7";

    /// <summary>
    /// The actual commit ID of the last change to source control.
    /// </summary>
    internal const string GitCommitId = "cfde4a12a703cc2e00f82f37946fa22841c5f556";

    /// <summary>
    /// A value indicating whether this build is a prerelease.
    /// </summary>
    internal const bool IsPrerelease = false;

    /// <summary>
    /// A value indicating whether this build was produced from a public branch.
    /// </summary>
    internal const bool IsPublicRelease = true;

    /// <summary>The date and time of the underlying git commit specified by <see cref="F:ThisAssembly.GitCommitId" />, in coordinated universal time (UTC).</summary>
    internal static readonly global::System.DateTime GitCommitDate = new global::System.DateTime(639173119640000000, global::System.DateTimeKind.Utc);

    /// <summary>The author date of the underlying git commit specified by <see cref="F:ThisAssembly.GitCommitId" />, in coordinated universal time (UTC).</summary>
    internal static readonly global::System.DateTime GitCommitAuthorDate = new global::System.DateTime(639173119640000000, global::System.DateTimeKind.Utc);

    internal const string RootNamespace = "Resto.Front.Api.ExciseStampControlPlugin";
}
