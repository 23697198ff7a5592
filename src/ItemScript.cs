/*
 * One row of the item list. It shows an item's level and the ticket cost of the item's next step,
 * and buys or levels the item up on tap. SetItemData must run first, since it sets the item, the
 * owning view and the data manager. A purchase redraws every row and the ticket count through the
 * view.
 */
using UnityEngine;
using TMPro;

public class ItemScript : MonoBehaviour {
	public TextMeshProUGUI LvText;
	public TextMeshProUGUI CostText;

	EN_ITEM_KIND ItemKind;
	GameObject ItemViewObj;
	PlayerDataManagerScript PDataMSc;

	public void SetItemData(EN_ITEM_KIND kind, GameObject item_view_obj)
	{
		ItemKind = kind;
		ItemViewObj = item_view_obj;
		PDataMSc = SingletonMonoBehaviour<PlayerDataManagerScript>.Instance;
		DrawItem();
	}

	public void DrawItem()
	{
		int Lv = PDataMSc.GameData.ItemLv[(int)ItemKind];
		int Cost = GetCost();
		LvText.text = "Lv." + Lv;
		// A negative BuyNum means the item is not sold for tickets.
		CostText.text = Lv >= PDataMSc.ExItemData.param[(int)ItemKind].MaxLv ? "MAX" : Cost < 0 ? "-" : Cost.ToString();
	}

	// 購入・レベルアップに要るチケット数(MaxLvでは-1)
	int GetCost()
	{
		Entity_ItemData.Param SrcParam = PDataMSc.ExItemData.param[(int)ItemKind];
		int Lv = PDataMSc.GameData.ItemLv[(int)ItemKind];
		// At MaxLv, -1 means there is no next step, and BuyButtonOn ignores the tap.
		if(SrcParam.MaxLv <= Lv)
		{
			return -1;
		}
		if(Lv == 0)
		{
			return SrcParam.BuyNum;
		}
		// Level Lv costs ItemLvupUse[Lv − 1] from the item's pattern row; at Lv 1 that is the
		// first entry.
		return (int)PDataMSc.ExItemLvData.param[(int)SrcParam.UseItemNumPattern].ItemLvupUse[Lv - 1];
	}

	public void BuyButtonOn()
	{
		int Lv = PDataMSc.GameData.ItemLv[(int)ItemKind];
		int Cost = GetCost();
		// A tap with too few tickets does nothing.
		if(Cost < 0 || PDataMSc.GameData.Ticket < Cost)
		{
			return;
		}

		PDataMSc.SetChTicket(Cost, true);
		PDataMSc.GameData.ItemLv[(int)ItemKind]++;

		ItemViewScript ItemViewSc = ItemViewObj.GetComponent<ItemViewScript>();
		// Lv was read before the increment, so Lv 0 means a first purchase and plays the buy
		// animation.
		if(Lv == 0)
		{
			ItemViewSc.DrawBuyAnime(transform.position);
		}
		else
		{
			ItemViewSc.DrawUpgrade(transform.position);
		}
		ItemViewSc.ReDrawItems();
		ItemViewSc.DrawTicketNum();
	}
}
