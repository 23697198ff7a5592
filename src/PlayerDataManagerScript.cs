/*
 * Holds the player's save and the game's data tables as a scene singleton. Awake loads three
 * tables from Resources and reads GameData.json from Application.persistentDataPath, or starts a
 * new GameData when no file exists. SaveData writes the whole object back as JSON. Ticket and
 * level changes stay in memory until SaveData is called.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// セーブするプレイヤーデータ
/// </summary>
[Serializable]
public class GameData
{
    public int Ticket;
    public int[] ItemLv = new int[57];  // EN_ITEM_KIND 順、0 は未所持
    public int PlayerLv = 1;
    public int StageClearNo;
    public int TutorialSt;
    public bool NotOsusumeFlg;
    public bool OneTimeKakinFlg = true; // 初回課金がまだ
    public bool KoukokuSakujyoFlg;
}

/// <summary>
/// プレイヤーデータとデータ表の管理
/// </summary>
public class PlayerDataManagerScript : SingletonMonoBehaviour<PlayerDataManagerScript>
{
    public GameData GameData;
    public Entity_ItemData ExItemData;
    public Entity_ItemLvData ExItemLvData;
    public Entity_PlayerStatusData ExPlayerStatusData;

    void Awake()
    {
        ExItemData = Resources.Load<Entity_ItemData>("ItemData");
        ExItemLvData = Resources.Load<Entity_ItemLvData>("ItemLvData");
        ExPlayerStatusData = Resources.Load<Entity_PlayerStatusData>("PlayerStatusData");

        // セーブがあれば読み込み、なければ新しく始める
        string path = Path.Combine(Application.persistentDataPath, "GameData.json");
        GameData = File.Exists(path) ? JsonUtility.FromJson<GameData>(File.ReadAllText(path)) : new GameData();
    }


    /// <summary>
    /// セーブ
    /// </summary>
    public void SaveData()
    {
        // CreateDirectory does nothing if the folder exists, so the first save also works in a new
        // folder.
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "GameData.json"), JsonUtility.ToJson(GameData));
    }


    /// <summary>
    /// n 上げても最高レベル以内か
    /// </summary>
    public bool CheckAddPlayerLv(int n)
    {
        // The last status row's Level text is taken as the top level; with a top of 50 and
        // PlayerLv 48, n = 2 gives true and n = 3 gives false.
        return GameData.PlayerLv + n <= int.Parse(ExPlayerStatusData.param[ExPlayerStatusData.param.Count - 1].Level);
    }


    /// <summary>
    /// レベルを n 上げる(最高レベルまで)
    /// </summary>
    public void AddPlayerLv(int n)
    {
        // With a top of 50 and PlayerLv 48, n = 5 stops at 50.
        GameData.PlayerLv = Math.Min(GameData.PlayerLv + n, int.Parse(ExPlayerStatusData.param[ExPlayerStatusData.param.Count - 1].Level));
    }


    /// <summary>
    /// チケットを num 増やす(flg が true なら減らす)
    /// </summary>
    public void SetChTicket(int num, bool flg)
    {
        // There is no lower bound here; ItemScript checks the balance before spending.
        GameData.Ticket += flg ? -num : num;
    }
}
