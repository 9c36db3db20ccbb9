// Stand-in for the GOG Galaxy SDK's connection-state listener: the SDK is never initialized, so no state change is reported.
namespace Galaxy.Api
{
    public enum GogServicesConnectionState { GOG_SERVICES_CONNECTION_STATE_UNDEFINED, GOG_SERVICES_CONNECTION_STATE_CONNECTED, GOG_SERVICES_CONNECTION_STATE_DISCONNECTED, GOG_SERVICES_CONNECTION_STATE_AUTH_LOST }

    public abstract class GlobalGogServicesConnectionStateListener
    {
        public abstract void OnConnectionStateChange(GogServicesConnectionState connected);
    }
}
