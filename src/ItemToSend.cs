/// <summary>
/// Part of a trade offer: an item and how many of its stack.
/// </summary>
public class ItemToSend
{
	public Item item;
	public int count;

	public ItemToSend(Item item, int count)
	{
		this.item = item;
		this.count = count;
	}
}
