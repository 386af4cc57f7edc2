/*
 * Whether the device link is open: not connected or connected.
 */
namespace PriroVan
{
    public enum DevConnectionState
    {
        NotConnected,
        Connected
    }
}
