/// <summary>
/// What a reward or drop is; the numbers are the ones the servers send.
/// </summary>
public enum DropCategory
{
	Gold = 1,
	Gem = 2,
	FriendPoint = 3,
	Item = 4,
	Gear = 5,
	Avatar = 6,
	Chest = 7,
	Evolution = 8,
	ExchangeMaterial = 9,
	GachaTicket = 10,
}
