namespace Resto.Front.Api.ExciseStampControlPlugin.Interfaces
{
    /// <summary>
    /// A service that the plugin's service provider starts once it is built.
    /// </summary>
    internal interface IHostedService
    {
        void Start();

        void Stop();
    }
}
