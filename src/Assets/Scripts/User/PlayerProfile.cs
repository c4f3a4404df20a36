/*
 * Plain holder for a player's identifier and display name.
 */
namespace RoadTrip2017.User
{
	public class PlayerProfile
	{
		public string Id { get; set; }
		public string Name { get; set; }
	}
}
