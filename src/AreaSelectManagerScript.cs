/*
 * Runs the area select screen. It shows the ticket count from GameData and opens or closes the
 * item view and the shop, both of which start inactive. Start initialises the purchaser and draws
 * the ticket count once. Any later change to the count needs another DrawTicket call.
 */
using UnityEngine;
using TMPro;

/// <summary>
/// エリア選択画面: チケット表示、アイテム画面とショップの開閉
/// </summary>
public class AreaSelectManagerScript : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI TicketText;
    [SerializeField] GameObject ItemViewObj;
    [SerializeField] GameObject ShopDialogObj;

    void Start()
    {
        // Purchaser has to be present in the scene; otherwise Instance logs an error and returns
        // null.
        SingletonMonoBehaviour<Purchaser>.Instance.PurchaserInit();
        DrawTicket();
    }


    /// <summary>
    /// チケット数の表示
    /// </summary>
    public void DrawTicket()
    {
        TicketText.text = SingletonMonoBehaviour<PlayerDataManagerScript>.Instance.GameData.Ticket.ToString();
    }


    /// <summary>
    /// アイテム画面を開く(オススメタブ)
    /// </summary>
    public void ItemButtonOn()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK, false);
        ItemViewObj.SetActive(true);
        // Opening always resets the view to the recommended tab.
        ItemViewObj.GetComponent<ItemViewScript>().ChangeTab(EN_ITEM_TAB.OSUSUME);
    }


    /// <summary>
    /// ダイアログを閉じる
    /// </summary>
    public void ItemViewBackButtonOn(EN_DIALOG dialog)
    {
        // Other dialog kinds are ignored here.
        if (dialog == EN_DIALOG.ITEM)
        {
            ItemViewObj.SetActive(false);
        }
    }


    /// <summary>
    /// ショップを開く
    /// </summary>
    public void ShopButtonOn()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK, false);
        ShopDialogObj.SetActive(true);
    }


    /// <summary>
    /// ショップを閉じる
    /// </summary>
    public void ShopBackButtonOn()
    {
        ShopDialogObj.SetActive(false);
    }
}
