using UnityEngine;

/// <summary>
/// 広告の管理。広告ネットワークにはつないでいない: バナーはただのオブジェクト。
/// </summary>
public class AdManager : SingletonMonoBehaviour<AdManager>
{
    public bool KakinDialogFlg;     // 課金ダイアログ表示中
    public GameObject BannerObj;

    /// <summary>
    /// バナーを隠す
    /// </summary>
    public void HideCustomBanner()
    {
        // Already gone after ad removal.
        if (BannerObj != null)
        {
            BannerObj.SetActive(false);
        }
    }


    /// <summary>
    /// バナーを消す(広告削除)
    /// </summary>
    public void DestroyBanner()
    {
        Destroy(BannerObj);
    }
}
