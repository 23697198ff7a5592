/// <summary>
/// オススメ候補(アイテムと優先度)
/// </summary>
public class ItemSortClass {
	public EN_ITEM_KIND ItemKind;
	public int Yuusendo;

	/// <summary>
	/// Both fields stay public and writable after construction.
	/// </summary>
	public ItemSortClass(EN_ITEM_KIND item_kind, int yuusendo)
	{
		ItemKind = item_kind;
		Yuusendo = yuusendo;
	}
}
