/*
 * Defines three enum values for the OAuth2 namespace, backed by integers zero, one and two in
 * declared order.
 */
namespace AGInterfaces.OAuth2
{
    public enum EnvType
    {
        PROD,
        DEV,
        STG
    }
}
