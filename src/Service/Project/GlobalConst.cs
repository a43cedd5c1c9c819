/*
 * Holds the plugin's id and name, and the operation names that ExternalOperation uses to call the
 * main terminal and to identify the matching listeners.
 */
namespace Resto.Front.Api.ExciseStampControlPlugin.Service.Project
{
    internal class GlobalConst
    {
        /// <summary>
        /// Идентификатор плагина по идентификатору плагина
        /// </summary>
        internal const int ModulId = 21089501;

        /// <summary>
        /// Наименование плагина
        /// </summary>
        internal const string NamePlugin = "ExciseStampControlPlugin";

        /// <summary>
        /// Each operation name is passed to CallExternalOperation as both of its name arguments.
        /// </summary>
        internal const string ExternalOperationServiceNameHasAnotherTerminalExciseStamp =
            "HasAnotherTerminalExciseStamp";

        internal const string ExternalOperationServiceNameHasExciseStampForDeleted =
            "HasExciseStampForDeleted";

        internal const string ExternalMapPastOrderIdToCurrentMainTerminalDb =
            "MapPastOrderIdToCurrentMain";

        internal const string ExternalOperationServiceNameSaveInMainTerminalDb =
            "SaveInMainTerminalDb";

        internal const string ExternalOperationNameDeleteInMainTerminalDb =
            "DeleteInMainTerminalDb";

    }
}
