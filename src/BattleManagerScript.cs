/*
 * Runs the battle screen's opening. Start copies the story template, and when SetStoryData reports
 * no story the copy is destroyed and StoryEnd runs at once. StoryEnd starts tutorial 1 only while
 * the save's TutorialSt is 1. TutoManual1 and TutoManual2 set TutoKind, which callers poll to see
 * that the tutorial is waiting.
 */
using UnityEngine;

/// <summary>
/// バトル画面の管理(ステージ開始ストーリー、チュートリアル、ポーズ)
/// </summary>
public class BattleManagerScript : MonoBehaviour
{
    public PlayerScript PlayerSc;
    public AreaManagerScript AreaMSc;
    public EN_TUTORIAL_KIND TutoKind;
    public int StageNo;

    [SerializeField] GameObject PreStoryObj;
    [SerializeField] GameObject StoryOyaObj;
    [SerializeField] TutorialScript TutorialSc;
    [SerializeField] GameObject PrePauseDialogObj;
    [SerializeField] GameObject PauseOyaObj;

    void Start()
    {
        // ストーリーを出す。無ければ消して、ストーリー終了と同じ処理へ
        GameObject StoryObj = Instantiate(PreStoryObj, StoryOyaObj.transform);
        if (!StoryObj.GetComponent<StageStartStoryScript>().SetStoryData(StageNo, StageNo + 1, gameObject))
        {
            Destroy(StoryObj);
            StoryEnd();
        }
    }

    /// <summary>
    /// ストーリー終了(チュートリアル1の開始)
    /// </summary>
    public void StoryEnd()
    {
        if (TutorialSc != null && SingletonMonoBehaviour<PlayerDataManagerScript>.Instance.GameData.TutorialSt == 1)
        {
            TutorialSc.StartTutorial1(this);
        }
    }

    /// <summary>
    /// false でポーズしてダイアログを開く、true で再開
    /// </summary>
    public void Pause(bool flg)
    {
        if (flg)
        {
            // Resuming only restores timeScale; the dialog is not closed here.
            Time.timeScale = 1.0f;
        }
        else
        {
            Time.timeScale = 0.0f;
            // With timeScale 0, scaled tweens and physics stop; fades set to unscaled time keep
            // running.
            Instantiate(PrePauseDialogObj, PauseOyaObj.transform);
        }
    }

    /// <summary>
    /// チュートリアル用のプレイヤータップ
    /// </summary>
    public void TapPlayer()
    {
        // No TouchMoveFunc runs between the two calls, so MoveFlg stays false and the jump goes
        // straight up.
        PlayerSc.TouchStartFunc(true);
        PlayerSc.TouchEndFunc(false, false);
    }

    /// <summary>
    /// チュートリアル1の操作待ち
    /// </summary>
    public void TutoManual1()
    {
        TutoKind = EN_TUTORIAL_KIND.TUTO_MANUAL1;
    }

    /// <summary>
    /// チュートリアル2の操作待ち
    /// </summary>
    public void TutoManual2()
    {
        TutoKind = EN_TUTORIAL_KIND.TUTO_MANUAL2;
    }
}
