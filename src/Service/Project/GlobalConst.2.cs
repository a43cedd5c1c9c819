/*
 * Holds the module id and the names used to address external operations between terminals. The
 * HasAnotherTerminalExciseStamp service and operation names are equal, and ExternalOperation's
 * save and delete senders pass one name as both service and operation.
 */
namespace Resto.Front.Api.ExciseStampControlPlugin.Service.Project
{
    internal class GlobalConst
    {
        internal const int ModulId = 21089501;
        internal const string NamePlugin = "ExciseStampControlPlugin";

        internal const string ExternalOperationServiceNameHasAnotherTerminalExciseStamp =
            "HasAnotherTerminalExciseStamp";

        internal const string ExternalOperationNameHasAnotherTerminalExciseStamp =
            "HasAnotherTerminalExciseStamp";

        internal const string ExternalOperationServiceNameSaveInMainTerminalDb =
            "SaveInMainTerminalDb";

        internal const string ExternalOperationNameDeleteInMainTerminalDb =
            "DeleteInMainTerminalDb";

        internal const string ExternalOperationNameSaveInMainTerminalDb =
            "SaveInMainTerminalDb";
    }
}
