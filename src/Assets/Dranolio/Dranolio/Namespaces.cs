// Studio namespaces that the game imports with a using directive but takes nothing from.

namespace Assets.Dranolio.PanDialogs
{
}

namespace Assets.Dranolio.Helpers
{
}

namespace Assets.Dranolio.PanInAppBilling.Manager.InAppBillingAndroid.ServiceConnection
{
}
