/// <summary>
/// アイテムの種類(0～56、番号で扱う)
/// </summary>
public enum EN_ITEM_KIND
{
}

/// <summary>
/// アイテム画面のタブ(OSUSUME の後は RareNum 1～5 の順)
/// </summary>
public enum EN_ITEM_TAB
{
    OSUSUME = 0,
}

/// <summary>
/// システム効果音
/// </summary>
public enum EN_SE_SYSTEM
{
    SE_PIKO_OK,
    SE_PIRON,
}

/// <summary>
/// BGMの種類
/// </summary>
public enum EN_BGM_KIND
{
    BGM_STORY,
}

/// <summary>
/// ダイアログの種類
/// </summary>
public enum EN_DIALOG
{
    ITEM,
}

/// <summary>
/// 課金商品の種類
/// </summary>
public enum EN_BUY_KIND
{
    TICKET_S,
    TICKET_M,
    TICKET_L,
    TICKET_ONE,
    PLAYER_S,
    PLAYER_L,
    DEL_ADS,
}

/// <summary>
/// 敵の当たり判定の種類
/// </summary>
public enum EN_HIT_TYPE
{
}

/// <summary>
/// 弾の動作
/// </summary>
public enum EN_TAMADOUSA
{
}

/// <summary>
/// チュートリアルの状態
/// </summary>
public enum EN_TUTORIAL_KIND
{
    TUTO_AUTO1_START,
    TUTO_MANUAL1,
    TUTO_END1,
    TUTO_AUTO2_START,
    TUTO_MANUAL2,
    TUTO_END2,
    TUTO_3,
}
