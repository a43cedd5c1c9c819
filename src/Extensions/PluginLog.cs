/*
 * Extension methods on the host ILog. Each builds one line from the calling member's name, which
 * CallerMemberName fills in when the argument is left out, plus an optional message and an
 * optional value, and sends it at debug, warning or error level. StartMethod and FinishMethod mark
 * entry and exit; the other three tag a single line.
 */
using System;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace Resto.Front.Api.ExciseStampControlPlugin.Extensions
{
    /// <summary>
    /// Writes the plugin's debug lines to the host log: the calling method, the message and the
    /// value, a value other than text or an exception as JSON.
    /// </summary>
    internal static class PluginLog
    {
        public static void StartMethod(this ILog log, string message = "", object value = null, [CallerMemberName] string method = "")
        {
            log.Debug(Format($"{method} started.", message, value));
        }

        public static void FinishMethod(this ILog log, string message = "", object value = null, [CallerMemberName] string method = "")
        {
            log.Debug(Format($"{method} finished.", message, value));
        }

        public static void DebugInfo(this ILog log, string message, object value = null, [CallerMemberName] string method = "")
        {
            log.Debug(Format(method + ":", message, value));
        }

        public static void DebugWarn(this ILog log, string message, object value = null, [CallerMemberName] string method = "")
        {
            log.Warn(Format(method + ":", message, value));
        }

        public static void DebugError(this ILog log, string message, object value = null, [CallerMemberName] string method = "")
        {
            log.Error(Format(method + ":", message, value));
        }

        private static string Format(string prefix, string message, object value)
        {
            // Strings go in unchanged and exceptions go through ToString, which keeps the type,
            // message and stack trace; any other value, such as a number or an object, is written
            // as JSON.
            var text = value is null || value is string || value is Exception
                ? value?.ToString()
                : JsonConvert.SerializeObject(value);
            // A null value leaves an empty text part, and TrimEnd drops the spaces left behind:
            // StartMethod() called from Load logs "Load started.", and DebugInfo("saved", 3)
            // called from Save logs "Save: saved 3".
            return $"{prefix} {message} {text}".TrimEnd();
        }
    }
}
