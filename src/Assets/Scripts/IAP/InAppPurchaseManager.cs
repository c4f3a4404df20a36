/*
 * Declares no members; GameInstaller binds it as one shared instance.
 */
namespace RoadTrip2017.IAP
{
	public class InAppPurchaseManager
	{
	}
}
