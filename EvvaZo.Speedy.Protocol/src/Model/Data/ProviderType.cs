/*
 * Tells apart no provider and the two external sign-in providers, Facebook and Google.
 */
namespace EvvaZo.Speedy.Protocol.Model.Data
{
    public enum ProviderType
    {
        None,

        Facebook,

        Google
    }
}
