/*
 * Builds the item list screen. Awake ranks each item table entry from 0 to 56 that has a nonzero
 * recommendation value, and each tab change redraws the tab buttons and rebuilds the scroll
 * contents. The recommendation tab is computed again from the player's current levels and ticket
 * count. It splits items into affordable and unaffordable groups and shows at most eight rows.
 * Other tabs list each entry whose RareNum matches the tab's integer value. Rows come from one
 * prefab and are tracked in ItemObjList so the next rebuild can destroy them, and the purchase and
 * level-up effects are placed at a point and hidden by a timer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ItemViewScript : MonoBehaviour
{
    /// <summary>
    /// Indexed by the tab's integer value in DrawTab, which reads the first six entries.
    /// </summary>
    public TabScript[] TabScs;                  // ???[???????????X

    /// <summary>
    /// Starts on the recommendation tab; ChangeTab sets it before DrawTab and MakeItems read it.
    /// </summary>
    EN_ITEM_TAB Active_Tab = EN_ITEM_TAB.OSUSUME;
    public GameObject PreItemObj;               // ?A?C?e??Prefab
    public GameObject ScrollObj;                // ?X?N???[???r???[?I?u?W?F?N?g
    public GameObject ScrollContentObj;         // ?X?N???[???r???[?R???e???c?I?u?W?F?N?g
    public GameObject NotOsusumeTextObj;        // ?I?X?X???A?C?e??????????I?u?W?F?N?g
    /// <summary>
    /// Rows currently under ScrollContentObj; ClearItemObjList empties it before each rebuild, so
    /// it never holds rows from two tabs at once.
    /// </summary>
    List<GameObject> ItemObjList;
    PlayerDataManagerScript PDataMSc;

    /// <summary>
    /// Candidates built once in Awake and kept in descending priority; MakeOsusume filters it again
    /// on every redraw.
    /// </summary>
    List<ItemSortClass> SortList;               // ?I?X?X?????X?g
    /// <summary>
    /// Result of the latest MakeOsusume call in display order, holding at most eight entries.
    /// </summary>
    List<EN_ITEM_KIND> OsusumeItemList;         // ?I?X?X?????X?g

    [SerializeField] GameObject ManagerObj;
    [SerializeField] Animator BuyAnimator;      // ?w???????
    [SerializeField] Animator LevelUpAnimator;  // ??????????
    /// <summary>
    /// Handles of the running hide timers, kept so a new effect can stop the old timer.
    /// </summary>
    Coroutine BuyAnimeCo;
    Coroutine UpgradeCo;

    /// <summary>
    /// ????????
    /// </summary>
    void Awake()
    {
        // Only table entries 0 to 56 are scanned; an entry whose Osusume is zero never reaches the
        // recommendation tab.
        PDataMSc = SingletonMonoBehaviour<PlayerDataManagerScript>.Instance;
        ItemObjList = new List<GameObject>();
        OsusumeItemList = new List<EN_ITEM_KIND>();
        SortList = new List<ItemSortClass>();

        for (int i = 0; i < 57; i++)
        {
            if (PDataMSc.ExItemData.param[i].Osusume != 0)
            {
                SortList.Add(new ItemSortClass((EN_ITEM_KIND)i, (int)PDataMSc.ExItemData.param[i].Osusume));
            }
        }
        // Sorts in descending priority, because b minus a puts 5 before 3. List.Sort is not
        // stable, so items with equal priority have no fixed order.
        SortList.Sort((a, b) => b.Yuusendo - a.Yuusendo);
    }

    void Start()
    {
    }


    /// <summary>
    /// ?ǉ?????A?C?e?????????݂̂????B?A???V?X?e???̏??????
    /// </summary>
    void ClearItemObjList()
    {
        // Destroy is deferred to the end of the frame, so the old rows stay under the content
        // object until then; clearing the list right away keeps later code from using them.
        for (int i = 0; i < ItemObjList.Count; i++)
        {
            Destroy(ItemObjList[i]);
        }
        ItemObjList.Clear();
    }


    /// <summary>
    /// ???o???I?X?X???A?C?e?????X?g
    /// </summary>
    void MakeOsusume()
    {
        // Each candidate is put into one of four groups: level 0 or already levelled, and
        // affordable or not. Each group keeps SortList's priority order.
        OsusumeItemList.Clear();
        List<EN_ITEM_KIND> KaikyuAry = new List<EN_ITEM_KIND>();
        List<EN_ITEM_KIND> LevelUpAry = new List<EN_ITEM_KIND>();
        List<EN_ITEM_KIND> KaikyuAry2 = new List<EN_ITEM_KIND>();
        List<EN_ITEM_KIND> LevelUpAry2 = new List<EN_ITEM_KIND>();
        // ng_num caps the affordable rows, and slots not needed by unaffordable items are given to
        // affordable ones. Example: one unaffordable item gives Check 1, so ng_num becomes 4 + 3 =
        // 7 and the total still ends at most at 8.
        int ng_num = 4;

        for (int i = 0; i < SortList.Count; i++)
        {
            Entity_ItemData.Param SrcParam = PDataMSc.ExItemData.param[(int)SortList[i].ItemKind];
            int Lv = PDataMSc.GameData.ItemLv[(int)SortList[i].ItemKind];

            // Items already at MaxLv, or with a negative BuyNum, are left out entirely.
            if (SrcParam.MaxLv <= Lv || SrcParam.BuyNum < 0)
            {
                continue;
            }

            int ItemNum;
            if (Lv == 0)
            {
                ItemNum = SrcParam.BuyNum;
            }
            else
            {
                // For a levelled item, the cost comes from entry Lv - 1 of its price pattern, so
                // level 1 reads index 0; at level 0 the cost is BuyNum.
                ItemNum = (int)PDataMSc.ExItemLvData.param[(int)SrcParam.UseItemNumPattern].ItemLvupUse[Lv - 1];
            }

            // A ticket count equal to the cost counts as affordable.
            if (PDataMSc.GameData.Ticket >= ItemNum)
            {
                if (Lv == 0)
                {
                    KaikyuAry.Add(SortList[i].ItemKind);
                }
                else
                {
                    LevelUpAry.Add(SortList[i].ItemKind);
                }
            }
            else
            {
                if (Lv == 0)
                {
                    KaikyuAry2.Add(SortList[i].ItemKind);
                }
                else
                {
                    LevelUpAry2.Add(SortList[i].ItemKind);
                }
            }
        }

        int Check = LevelUpAry2.Count + KaikyuAry2.Count;
        if(Check < ng_num)
        {
            ng_num += ng_num - Check;
        }

        // Affordable level-0 items go before affordable levelled ones. ng_num is at least 4, so
        // this first loop cannot start full.
        for (int i = 0; i < KaikyuAry.Count; i++)
        {
            OsusumeItemList.Add(KaikyuAry[i]);
            if (OsusumeItemList.Count >= ng_num)
            {
                break;
            }
        }

        if (OsusumeItemList.Count < ng_num)
        {
            for (int i = 0; i < LevelUpAry.Count; i++)
            {
                OsusumeItemList.Add(LevelUpAry[i]);
                if (OsusumeItemList.Count >= ng_num)
                {
                    break;
                }
            }
        }


        // Unaffordable items fill the remaining slots up to eight. The list cannot already exceed
        // eight here, because ng_num reaches 8 only when both unaffordable groups are empty.
        for (int i = 0; i < KaikyuAry2.Count; i++)
        {
            OsusumeItemList.Add(KaikyuAry2[i]);
            if (OsusumeItemList.Count >= 8)
            {
                break;
            }
        }

        if (OsusumeItemList.Count < 8)
        {
            for (int i = 0; i < LevelUpAry2.Count; i++)
            {
                OsusumeItemList.Add(LevelUpAry2[i]);
                if (OsusumeItemList.Count >= 8)
                {
                    break;
                }
            }
        }
    }


    /// <summary>
    /// ???o???I?X?X???A?C?e?????X?g
    /// </summary>
    void DrawOsusume()
    {
        // With nothing to recommend, the placeholder text replaces the scroll view and
        // NotOsusumeFlg is raised; this method only ever sets that flag.
        if (OsusumeItemList.Count == 0)
        {
            NotOsusumeTextObj.SetActive(true);
            ScrollObj.SetActive(false);

            if (!PDataMSc.GameData.NotOsusumeFlg)
            {
                PDataMSc.GameData.NotOsusumeFlg = true;
            }
            return;
        }

        NotOsusumeTextObj.SetActive(false);
        ScrollObj.SetActive(true);

        // Each row gets its item kind and this view's GameObject, and it is tracked so
        // ClearItemObjList can remove it.
        for (int i = 0; i < OsusumeItemList.Count; i++)
        {
            GameObject ins = Instantiate(PreItemObj, ScrollContentObj.transform);
            ins.GetComponent<ItemScript>().SetItemData(OsusumeItemList[i], gameObject);
            ItemObjList.Add(ins);
        }
    }


    /// <summary>
    /// ???o?????A?C?e???̃????o??
    /// </summary>
    void MakeItems()
    {
        //?@?I?X?X???A?C?e??????????
        if (Active_Tab == EN_ITEM_TAB.OSUSUME)
        {
            // The recommendation list is recomputed on every redraw, so it follows the current
            // ticket count and levels.
            MakeOsusume();

            DrawOsusume();

            return;
        }

        // Both objects are set explicitly because the recommendation tab may have left the scroll
        // view hidden.
        ScrollObj.SetActive(true);
        NotOsusumeTextObj.SetActive(false);

        // Other tabs list, in table order and without any affordability filter, each entry from 0
        // to 56 whose RareNum equals the tab's integer value.
        for (int i = 0; i < 57; i++)
        {
            if (PDataMSc.ExItemData.param[i].RareNum != (int)Active_Tab)
            {
                continue;
            }

            GameObject ins = Instantiate(PreItemObj, ScrollContentObj.transform);
            ins.GetComponent<ItemScript>().SetItemData((EN_ITEM_KIND)i, gameObject);
            ItemObjList.Add(ins);
        }
    }


    /// <summary>
    /// ???o?????s
    /// </summary>
    public void DrawItems()
    {
        // Clearing first keeps rows from piling up across repeated redraws.
        ClearItemObjList();

        MakeItems();
    }

    /// <summary>
    /// ???????c??????????C?e???̍Ĕ??`
    /// </summary>
    public void ReDrawItems()
    {
        // Updates existing rows without rebuilding them, so the recommendation set and its order
        // stay as they were until DrawItems runs again.
        for (int i = 0; i < ItemObjList.Count; i++)
        {
            ItemObjList[i].GetComponent<ItemScript>().DrawItem();
        }
    }


    /// <summary>
    /// ???[???̐ݒ?
    /// ???[??????????????????
    /// </summary>
    public void ChangeTab(EN_ITEM_TAB tab_kind)
    {
        // Active_Tab is set first because DrawTab and DrawItems both read it.
        Active_Tab = tab_kind;

        DrawTab();

        DrawItems();
    }

    
    /// <summary>
    /// ???[???\??
    /// </summary>
    void DrawTab()
    {
        // Only the TabScs entry whose index equals Active_Tab's integer value is marked active, so
        // TabScs needs at least six elements.
        int TabNum = 6;

        for (int i = 0; i < TabNum; i++)
        {
            if (i == (int)Active_Tab)
            {
                TabScs[i].SetTabData(true);
            }
            else
            {
                TabScs[i].SetTabData(false);
            }
        }
    }


    /// <summary>
    /// ???????\??
    /// </summary>
    public void DrawUpgrade(Vector3 pos)
    {
        // Shows the effect, moves it, restarts its Init state from time zero and replaces any
        // pending hide timer.
        LevelUpAnimator.gameObject.SetActive(true);
        // Only x and y follow pos; the effect keeps its current z.
        pos.z = LevelUpAnimator.gameObject.transform.position.z; 
        LevelUpAnimator.gameObject.transform.position = pos;
        LevelUpAnimator.Play("Init", 0, 0.0f);
        // Without stopping the earlier timer, that timer could hide this restarted effect before
        // its own half second is up.
        if (UpgradeCo != null) StopCoroutine(UpgradeCo);
        UpgradeCo = StartCoroutine(DrawUpgradeCoroutine());
    }


    /// <summary>
    /// ???????\??
    /// </summary>
    IEnumerator DrawUpgradeCoroutine()
    {
        // Hides the effect after 0.5 seconds; a second call before then stops this coroutine and starts its own.
        yield return new WaitForSeconds(0.5f);
        LevelUpAnimator.gameObject.SetActive(false);
    }


    /// <summary>
    /// ?w?????\??
    //  ???W???????̃A?j?????Ȃ??o?O?C???B
    /// </summary>
    public void DrawBuyAnime(Vector3 pos)
    {
        // Same sequence as DrawUpgrade, but with the purchase animator and its own timer handle.
        BuyAnimator.gameObject.SetActive(true);
        pos.z = BuyAnimator.gameObject.transform.position.z;
        BuyAnimator.gameObject.transform.position = pos;
        BuyAnimator.Play("Init", 0, 0.0f);
        if (BuyAnimeCo != null) StopCoroutine(BuyAnimeCo);
        BuyAnimeCo = StartCoroutine(DrawBuyAnimeCoroutine());
    }


    /// <summary>
    /// ???Y?̕\??
    /// </summary>
    IEnumerator DrawBuyAnimeCoroutine()
    {
        // Hides the purchase effect half a second after the latest DrawBuyAnime call.
        yield return new WaitForSeconds(0.5f);
        BuyAnimator.gameObject.SetActive(false);
    }


    /// <summary>
    /// ?`?P?b?g???\??
    /// </summary>
    public void DrawTicketNum()
    {
        // SendMessage calls DrawTicket on each component of ManagerObj that defines it, and logs
        // an error if none does.
        ManagerObj.SendMessage("DrawTicket");
    }


    /// <summary>
    /// ?߂?
    /// </summary>
    public void BackButtonOn()
    {
        //  ?y?v?x?z??
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK, false);

        // Player data is saved before the manager is told to close the item view with
        // EN_DIALOG.ITEM.
        PDataMSc.SaveData();
        ManagerObj.SendMessage("ItemViewBackButtonOn", EN_DIALOG.ITEM);
    }
}
