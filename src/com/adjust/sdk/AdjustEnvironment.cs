/*
 * The two environments an Adjust configuration can target: sandbox or production.
 */
namespace com.adjust.sdk
{
    public enum AdjustEnvironment
    {
        Sandbox,
        Production
    }
}
