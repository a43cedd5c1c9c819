namespace Resto.Front.Api.ExciseStampControlPlugin.Resources
{
    using System.Resources;

    /// <summary>
    /// Strongly typed access to the plugin's localized strings in Resource.resx.
    /// </summary>
    internal class Resource
    {
        internal static ResourceManager ResourceManager { get; } =
            new ResourceManager("Resto.Front.Api.ExciseStampControlPlugin.Resources.Resource", typeof(Resource).Assembly);

        internal static string AnotherTerminalHasAlreadyUsed => ResourceManager.GetString("AnotherTerminalHasAlreadyUsed");

        internal static string DeveloperLicenseIsNotSupported => ResourceManager.GetString("DeveloperLicenseIsNotSupported");

        internal static string PluginFailedToStart => ResourceManager.GetString("PluginFailedToStart");

        internal static string PluginStartedSuccessfully => ResourceManager.GetString("PluginStartedSuccessfully");

        internal static string ProductCannotBeAdded => ResourceManager.GetString("ProductCannotBeAdded");

        internal static string ProductWasNotFoundInTheDatabase => ResourceManager.GetString("ProductWasNotFoundInTheDatabase");

        internal static string ValueCannotBeZero => ResourceManager.GetString("ValueCannotBeZero");
    }
}
