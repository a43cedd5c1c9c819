using Newtonsoft.Json;

namespace Resto.Front.Api.ExciseStampControlPlugin.Model
{
    /// <summary>
    /// The main terminal's answer to a stamp check, sent back as JSON.
    /// </summary>
    internal class ResultTermina
    {
        [JsonConstructor]
        private ResultTermina(bool isError, string message)
        {
            IsError = isError;
            Message = message;
        }

        [JsonProperty("IsError")]
        public bool IsError { get; private set; }

        [JsonProperty("Message")]
        public string Message { get; private set; }

        internal static ResultTermina Create(bool isError, string message)
        {
            return new ResultTermina(isError, message);
        }
    }
}
