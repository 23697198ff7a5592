/*
 * Runs the scripted tutorial stages over the battle scene. Coroutines show hint text and a hand
 * animation, and send taps or simulated swipes to the player through the battle manager before
 * handing control back for the player to try. StartTutorial1 must run first, because it stores the
 * battle manager that the later steps use. Pauses set Time.timeScale to 0, while the waits and
 * tweens run on unscaled time, so the tutorial keeps moving during them. Between stages,
 * TutoImageDialog and GamenTapOn page through explanation images chosen by the manager's TutoKind,
 * then start stage 2 or switch to free play.
 */
using DG.Tweening;
using System.Collections;
using TMPro;
using UnityEngine;

///////////////////////////////////////////////////////
/// <summary>
/// チュートリアルシステムクラス
/// </summary>
public class TutorialScript : MonoBehaviour
{
    [SerializeField]
    private GameObject JumpGageMaskObj;
    [SerializeField]
    private GameObject TapJumpObj;
    public TextMeshProUGUI TapJumpText;

    [SerializeField]
    private GameObject BackImageObj;

    /// <summary>
    /// Assigned only in StartTutorial1; every other method reaches the player, area and TutoKind
    /// through it.
    /// </summary>
    private BattleManagerScript BManagerSc;
    [SerializeField]
    private Animator TapAnimator;
    /// <summary>
    /// True only while an explanation image is open; GamenTapOn ignores taps otherwise.
    /// </summary>
    private bool TapOnFlg;

    /// <summary>
    /// チュートリアル解説用プレハブ
    /// </summary>
    public GameObject PreStoryTutoImageObj;
    /// <summary>
    /// 実際に表示する事になるチュートリアルオブジェクト
    /// </summary>
    private GameObject ViewTutoImageObj;
    /// <summary>
    /// Page index within the stage-1 image set: 0 shows image 2 and 1 shows image 3. It is reset to
    /// 0 whenever a set is closed.
    /// </summary>
    private int ImageNo;

    /// <summary>
    /// While true, Update passes MoveX/MoveY to the player every frame, so the tweened values act
    /// as a simulated finger drag.
    /// </summary>
    private bool MouseMoveFlg;
    /// <summary>
    /// タッチした場所のWorld Point座標
    /// </summary>
    private float MoveX;
    private float MoveY;

    /// <summary>
    /// 最初に行う処理
    /// </summary>
    private void Start()
    {
        TapOnFlg = false;
        MouseMoveFlg = false;
    }

    /// <summary>
    /// 毎フレーム実行する処理
    /// </summary>
    private void Update()
    {
        // 演出中のタッチ移動位置をプレイヤーに渡す
        if (MouseMoveFlg) {
            BManagerSc.PlayerSc.TouchMoveFunc(false, true, MoveX, MoveY);
        }
    }


    #region ---------------------- チュートリアル1 ----------------------

    /// <summary>
    /// チュートリアル1開始
    /// </summary>
    /// <param name="bmsc"></param>
    public void StartTutorial1(BattleManagerScript bmsc) {
        BManagerSc = bmsc;

        // チュートリアル開始
        StartCoroutine(Tutorial1Coroutine());
    }

    /// <summary>
    /// チュートリアル1コルーチン
    /// </summary>
    /// <returns></returns>
    private IEnumerator Tutorial1Coroutine()
    {
        // プレイヤーの着地まで待つ
        yield return StartCoroutine(TimeUtilsScript.WaitForSecondsIgnoreTimeScale(2.2f));
        BManagerSc.AreaMSc.BackSpriteBlackFade(true);	// 背景を暗くしておく
        yield return StartCoroutine(TimeUtilsScript.WaitForSecondsIgnoreTimeScale(0.5f));

        // 「画面タップするとジャンプします」と表示
        TapJumpObj.SetActive(true);
        TapJumpText.text = "点击画面，角色会\n跳向圆圈标记的敌人";
        yield return StartCoroutine(TimeUtilsScript.WaitForSecondsIgnoreTimeScale(2.0f));

        // 説明一回目開始
        TapAnimator.gameObject.SetActive(true);
        // Starting at normalized time 0 on layer 0 restarts the hand animation from its first
        // frame, even if it played earlier.
        TapAnimator.Play("Init_tap", 0, 0.0f);
        yield return StartCoroutine(TimeUtilsScript.WaitForSecondsIgnoreTimeScale(3.4f));    // エフェクトを見せるタイミングまで待つ
        TapAnimator.gameObject.SetActive(false);

        // Sent after the 3.4s wait, so the real jump follows the shown tap effect.
        BManagerSc.TapPlayer();	// プレイヤー チュートリアル用タップ押下

        // 説明二回目開始
        TapJumpText.DOFade(0.0f, 0.3f).SetEase(Ease.Linear).SetUpdate(true).OnComplete(() => {
            TapJumpText.text = "跳跃会消耗\n跳跃槽";
            TapJumpText.DOFade(1.0f, 0.3f).SetEase(Ease.Linear).SetUpdate(true);
        });
        yield return StartCoroutine(TimeUtilsScript.WaitForSecondsIgnoreTimeScale(0.3f));
        // Freezing after the 0.3s wait lets the fade-out finish first; the new text then fades in
        // with the game stopped.
        Time.timeScale = 0.0f;	// 一時ポーズ
        yield return StartCoroutine(TimeUtilsScript.WaitForSecondsIgnoreTimeScale(0.3f));
        JumpGageMaskObj.SetActive(true);	// 残り回数マスクをON
        // The game stays frozen for 0.3 + 4.0 = 4.3 unscaled seconds with the gauge mask showing.
        yield return StartCoroutine(TimeUtilsScript.WaitForSecondsIgnoreTimeScale(4.0f));	// 指定の時間まで待つ
        Time.timeScale = 1.0f;	// ポーズ解除
        JumpGageMaskObj.SetActive(false);	// 残り回数マスクをOFF
        TapJumpText.DOFade(0.0f, 0.3f).SetEase(Ease.Linear).SetUpdate(true);

        // 説明三回目開始
        yield return StartCoroutine(TimeUtilsScript.WaitForSecondsIgnoreTimeScale(2.5f));
        // Time runs normally for the 2.5s wait, then freezes so the second tap demo plays with the
        // game stopped.
        Time.timeScale = 0.0f;
        TapJumpText.text = "在空中也可以跳跃";
        TapJumpText.DOFade(1.0f, 0.3f).SetEase(Ease.Linear).SetUpdate(true);
        yield return StartCoroutine(TimeUtilsScript.WaitForSecondsIgnoreTimeScale(2.0f));
        TapAnimator.gameObject.SetActive(true);
        TapAnimator.Play("Init_tap", 0, 0.0f);
        yield return StartCoroutine(TimeUtilsScript.WaitForSecondsIgnoreTimeScale(3.4f));    // エフェクトを見せるタイミングまで待つ
        TapAnimator.gameObject.SetActive(false);
        BManagerSc.TapPlayer();	// プレイヤー チュートリアル用タップ押下
        Time.timeScale = 1.0f;
        yield return StartCoroutine(TimeUtilsScript.WaitForSecondsIgnoreTimeScale(0.3f));

        // プレイヤーが着地するまで待つ
        TapJumpText.DOFade(0.0f, 0.3f).SetEase(Ease.Linear).SetUpdate(true);
        // Polls isJimen once per frame with time running. If the player never lands, the coroutine
        // keeps waiting and the rest of stage 1 does not run.
        while (true) {
            if (BManagerSc.PlayerSc.isJimen) {	// 着地した時
                break;
            }
            yield return null;
        }

        // Freezes as soon as landing is detected, so the gauge is shown under the mask together
        // with the refill hint.
        Time.timeScale = 0.0f;
        JumpGageMaskObj.SetActive(true);	// 残り回数マスクをON

        // ゲージの回復について
        TapJumpText.text = "落地之后\n跳跃槽就会回满";
        TapJumpText.DOFade(1.0f, 0.3f).SetEase(Ease.Linear).SetUpdate(true);
        yield return StartCoroutine(TimeUtilsScript.WaitForSecondsIgnoreTimeScale(4.0f));

        // 「実戦」に移行
        JumpGageMaskObj.SetActive(false);	// 残り回数マスクをOFF
        Time.timeScale = 1.0f;
        TapJumpText.DOFade(0.0f, 0.3f).SetEase(Ease.Linear).SetUpdate(true);
        yield return StartCoroutine(TimeUtilsScript.WaitForSecondsIgnoreTimeScale(1.0f));
        TapJumpText.text = "那么，试试实际操作吧";
        TapJumpText.DOFade(1.0f, 0.5f).SetEase(Ease.Linear).SetUpdate(true);

        // Brightens the background and loops the hand animation before TutoManual1 passes control
        // to the player; Tuto1EndFunc hides the hand and darkens the background again.
        BManagerSc.AreaMSc.BackSpriteBlackFade(false);	// 背景を明るくしておく
        yield return StartCoroutine(TimeUtilsScript.WaitForSecondsIgnoreTimeScale(0.5f));
        TapAnimator.gameObject.SetActive(true);
        TapAnimator.Play("Loop_tap", 0, 0.0f);

        // チュートリアル操作待ち開始
        BManagerSc.TutoManual1();
    }

    /// <summary>
    /// 【チュートリアル1】終了処理
    /// </summary>
    public void Tuto1EndFunc() {
        TapAnimator.gameObject.SetActive(false);
        TapJumpText.DOFade(0.0f, 0.2f).SetEase(Ease.Linear).SetUpdate(true).OnComplete(() => {
            TapJumpText.text = "成功打倒敌人了呢\n那么进行下一项说明吧";
            TapJumpText.DOFade(1.0f, 0.2f).SetEase(Ease.Linear).SetUpdate(true);
        });
        // The background stays dark for the explanation images; Tutorial2Coroutine brightens it
        // when stage 2 hands over control.
        BManagerSc.AreaMSc.BackSpriteBlackFade(true);	// 背景を暗くしておく
    }

    #endregion
    //---------------------- チュートリアル1 ここまで ----------------------


    #region ---------------------- チュートリアル2 ----------------------

    /// <summary>
    /// チュートリアル2開始処理
    /// </summary>
    private void Tuto2StartFunc()
    {
        // Called only from GamenTapOn, after the second stage-1 image is closed.
        StartCoroutine(Tutorial2Coroutine());
    }

    /// <summary>
    /// 【チュートリアル2】終了処理
    /// </summary>
    public void Tuto2EndFunc() {
        // Unlike Tuto1EndFunc, this leaves the background as it is.
        TapAnimator.gameObject.SetActive(false);
        TapJumpText.DOFade(0.0f, 0.2f).SetEase(Ease.Linear).SetUpdate(true).OnComplete(() => {
            TapJumpText.text = "成功消灭敌人了呢\n那么进入下一场战斗吧";
            TapJumpText.DOFade(1.0f, 0.2f).SetEase(Ease.Linear).SetUpdate(true);
        });
    }

    /// <summary>
    /// チュートリアル2コルーチン
    /// </summary>
    /// <returns></returns>
    private IEnumerator Tutorial2Coroutine() {
        // Moving TutoKind off TUTO_END1 first means later taps no longer match the stage-1 branch
        // in GamenTapOn.
        BManagerSc.TutoKind = EN_TUTORIAL_KIND.TUTO_AUTO2_START;

        // 既に着地しているので、説明から始める
        TapJumpText.text = "滑屏后会有箭头出现";
        TapJumpText.DOFade(1.0f, 0.3f).SetEase(Ease.Linear).SetUpdate(true);
        yield return StartCoroutine(TimeUtilsScript.WaitForSecondsIgnoreTimeScale(2.0f));

        // タッチ演出の流れ
        yield return StartCoroutine(SwipDousa(true));
        yield return StartCoroutine(SwipDousa(false));

        yield return StartCoroutine(TimeUtilsScript.WaitForSecondsIgnoreTimeScale(2.0f));
        TapJumpText.DOFade(0.0f, 0.3f).SetEase(Ease.Linear).SetUpdate(true).OnComplete(() => {
            TapJumpText.text = "那么，试试实际操作吧";
            TapJumpText.DOFade(1.0f, 0.3f).SetEase(Ease.Linear).SetUpdate(true);
        });

        BManagerSc.AreaMSc.BackSpriteBlackFade(false);	// 背景を明るくしておく
        yield return StartCoroutine(TimeUtilsScript.WaitForSecondsIgnoreTimeScale(0.5f));
        TapAnimator.gameObject.SetActive(true);
        TapAnimator.Play("Loop_swipe", 0, 0.0f);

        // チュートリアル操作待ち開始
        BManagerSc.TutoManual2();
    }

    /// <summary>
    /// スワイプ演出(チュートリアル用)
    /// </summary>
    /// <param name="first_flg"></param>
    /// <returns></returns>
    private IEnumerator SwipDousa(bool first_flg) {
        // The hand is put back at the same local position at the start of each demo.
        TapAnimator.gameObject.transform.localPosition = new Vector3(100.0f, 70.0f, 0.0f);
        TapAnimator.gameObject.SetActive(true);
        TapAnimator.Play("Init_swipe", 0, 0.0f);
        yield return StartCoroutine(TimeUtilsScript.WaitForSecondsIgnoreTimeScale(2.0f));

        if (!first_flg) {
            TapJumpText.DOFade(0.0f, 0.3f).SetEase(Ease.Linear).SetUpdate(true).OnComplete(() => {
                TapJumpText.text = "滑屏后不放开手指会进入慢镜头模式";
                TapJumpText.DOFade(1.0f, 0.3f).SetEase(Ease.Linear).SetUpdate(true);
            });
        }

        // The touch starts at (160, 320). MoveY then goes to 220, MoveX to 260, and MoveX back to
        // 60, each tween lasting 1s, while Update feeds every intermediate value to the player.
        BManagerSc.PlayerSc.TouchStartFunc(true);
        MoveX = 160.0f;
        MoveY = 320.0f;
        MouseMoveFlg = true;
        // Each tween lasts as long as the wait that follows, so the next leg of the drag starts
        // from where the previous one ended.
        DOTween.To(() => MoveY, num => MoveY = num, 220.0f, 1.0f).SetEase(Ease.Linear).SetUpdate(true);
        yield return StartCoroutine(TimeUtilsScript.WaitForSecondsIgnoreTimeScale(1.0f));

        if (first_flg) {
            TapJumpText.DOFade(0.0f, 0.3f).SetEase(Ease.Linear).SetUpdate(true).OnComplete(() => {
                TapJumpText.text = "松开手指后，角色会向箭头方向跳跃";
                TapJumpText.DOFade(1.0f, 0.3f).SetEase(Ease.Linear).SetUpdate(true);
            });
        }
        DOTween.To(() => MoveX, num => MoveX = num, 260.0f, 1.0f).SetEase(Ease.Linear).SetUpdate(true);
        yield return StartCoroutine(TimeUtilsScript.WaitForSecondsIgnoreTimeScale(1.0f));

        if (!first_flg) {
            TapJumpText.DOFade(0.0f, 0.3f).SetEase(Ease.Linear).SetUpdate(true).OnComplete(() => {
                TapJumpText.text = "慢镜头槽消耗完后，速度会复原";
                TapJumpText.DOFade(1.0f, 0.3f).SetEase(Ease.Linear).SetUpdate(true);
            });
        }

        DOTween.To(() => MoveX, num => MoveX = num, 60.0f, 1.0f).SetEase(Ease.Linear).SetUpdate(true);
        yield return StartCoroutine(TimeUtilsScript.WaitForSecondsIgnoreTimeScale(1.0f));

        // Holds the final point for 2s more before release. The whole demo is 2 + 1 + 1 + 1 + 2 +
        // 0.5 = 7.5s.
        yield return StartCoroutine(TimeUtilsScript.WaitForSecondsIgnoreTimeScale(2.0f));

        // Update stops forwarding moves before TouchEndFunc, so no move follows the release.
        MouseMoveFlg = false;
        BManagerSc.PlayerSc.TouchEndFunc(false, false);

        yield return StartCoroutine(TimeUtilsScript.WaitForSecondsIgnoreTimeScale(0.5f));
        TapAnimator.gameObject.SetActive(false);
    }

    #endregion
    //---------------------- チュートリアル2 ここまで ----------------------


    /// <summary>
    /// 解説画像ダイアログ表示
    /// </summary>
    public void TutoImageDialog() {
        TapOnFlg = true;
        BackImageObj.SetActive(true);
        // Spawned as a child of this object; GamenTapOn destroys it before opening the next image
        // or closing the dialog.
        ViewTutoImageObj = Instantiate(PreStoryTutoImageObj, this.gameObject.transform);

        // Image number follows TutoKind: TUTO_END1 shows 2 + ImageNo (2, then 3), and TUTO_END2
        // shows 4. For any other kind the prefab is spawned without an image being set.
        if (BManagerSc.TutoKind == EN_TUTORIAL_KIND.TUTO_END1) {	// 【チュートリアル1終了】処理
            TapJumpText.DOFade(0.0f, 0.3f).SetEase(Ease.Linear).SetUpdate(true);
            ViewTutoImageObj.GetComponent<StoryTutoImageScript>().SetTutoImage(2 + ImageNo);
        } else if (BManagerSc.TutoKind == EN_TUTORIAL_KIND.TUTO_END2) {    // 【チュートリアル2終了】処理
            ViewTutoImageObj.GetComponent<StoryTutoImageScript>().SetTutoImage(4);
        }
    }

    /// <summary>
    /// 画面タップ時処理
    /// </summary>
    public void GamenTapOn() {
        // Taps have effect only while TutoImageDialog has left a dialog open.
        if (TapOnFlg) {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(EN_SE_SYSTEM.SE_PIKO_OK, false);

            if (BManagerSc.TutoKind == EN_TUTORIAL_KIND.TUTO_END1) {    // チュートリアル1
                // Example: the first tap at ImageNo 0 destroys image 2, sets ImageNo to 1 and
                // reopens the dialog with image 3. The next tap takes the else branch, closes the
                // dialog and starts stage 2.
                if (ImageNo == 0) {
                    if (ViewTutoImageObj != null) {
                        Destroy(ViewTutoImageObj);
                    }

                    ImageNo++;
                    TutoImageDialog();
                } else {
                    // 解説画像を閉じて、チュートリアル2を開始
                    if (ViewTutoImageObj != null) {
                        Destroy(ViewTutoImageObj);
                    }

                    TapOnFlg = false;
                    ImageNo = 0;
                    BackImageObj.SetActive(false);
                    Tuto2StartFunc();
                }
            } else if (BManagerSc.TutoKind == EN_TUTORIAL_KIND.TUTO_END2) { // チュートリアル2
                if (ViewTutoImageObj != null) {
                    Destroy(ViewTutoImageObj);
                }

                // 【操作】に移行
                TapOnFlg = false;
                // The new text is set without a fade. Its opacity is whatever Tuto2EndFunc's
                // fade-in left, and TutoKind changes to TUTO_3 only after WaitTuto3Coroutine's
                // one-frame delay.
                ImageNo = 0;

                // 解説画像を閉じる
                BackImageObj.SetActive(false);

                // 操作説明をする
                TapJumpText.text = "自由地运用滑屏和点击\n来打倒敌人试试吧";

                // 操作に移行
                StartCoroutine(WaitTuto3Coroutine());
            }
        }
    }

    /// <summary>
    /// チュートリアル3(操作受付用)コルーチン
    /// </summary>
    /// <returns></returns>
    private IEnumerator WaitTuto3Coroutine() {
        // １フレーム待つことで、【操作】に移行時にすぐにスワイプ動作を行うのを防ぐ
        yield return null;

        //【チュートリアル3】操作状態にする
        BManagerSc.TutoKind = EN_TUTORIAL_KIND.TUTO_3;
    }
}
