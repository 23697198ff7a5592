/*
 * Drives the battle tutorial, the pause dialog and the player's jumps in a battle scene built with
 * TutorialSt set to 1. RunUntil ticks frame by frame until a condition holds, recording each new
 * hint with the player's floor state, each time-scale change and the darkest cover alpha. Later
 * tutorial steps are reached by setting TutoKind directly and calling the tutorial's methods. A
 * tick follows wherever the screen changes only on the next frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static EN_TUTORIAL_KIND;

/// <summary>The battle tutorial from the story's end to free play, the pause dialog, the player's jumps.</summary>
public class TutorialTests : GameTest
{
    readonly BattleManagerScript B;
    readonly PlayerScript P;
    readonly TutorialScript T;
    readonly List<(string, bool)> Hints = new List<(string, bool)>();
    readonly List<float> Scales = new List<float>();
    float Dark;

    public TutorialTests()
    {
        Scenes.Managers();
        SingletonMonoBehaviour<PlayerDataManagerScript>.Instance.GameData.TutorialSt = 1;
        B = Scenes.Battle(2);
        P = B.PlayerSc;
        T = UnityEngine.Object.FindObjectOfType<TutorialScript>();
        Tick();
    }

    static void Tick() => EngineHost.Tick(1 / 60f);

    Rigidbody2D Body => P.GetComponent<Rigidbody2D>();

    static string Shown() => GameObject.Find("ImageView").GetComponent<Image>().sprite.name;

    // Frames until done (60 s at most), noting each new hint with the player's floor state, and each time scale.
    void RunUntil(Func<bool> done)
    {
        // 3600 frames of 1/60 s make 60 s, the cap if the condition never holds.
        for (int i = 0; i < 3600 && !done(); i++)
        {
            Tick();
            string h = T.TapJumpText.text;
            // Only a change of text is recorded, so a hint shown for many frames appears once.
            if (h != null && (Hints.Count == 0 || Hints[^1].Item1 != h)) Hints.Add((h, P.isJimen));
            if (Scales.Count == 0 || Scales[^1] != Time.timeScale) Scales.Add(Time.timeScale);
            Dark = Math.Max(Dark, B.AreaMSc.BackBlackSprite.color.a);
        }
    }

    [Fact]
    public void StoryEndLeadsThroughBothTutorialsToFreePlay()
    {
        var story = UnityEngine.Object.FindObjectOfType<StageStartStoryScript>();
        // Taps through the opening story 0.5 s apart until it is destroyed, with at most 20 taps.
        for (int i = 0; i < 20 && story != null; i++)
        {
            story.OnTap();
            EngineHost.Run(0.5f);
        }
        RunUntil(() => B.TutoKind == TUTO_MANUAL1);
        Assert.Equal(TUTO_MANUAL1, B.TutoKind);
        Assert.Equal(new[] {
            ("点击画面，角色会\n跳向圆圈标记的敌人", true),
            ("跳跃会消耗\n跳跃槽", false),
            ("在空中也可以跳跃", false),
            ("落地之后\n跳跃槽就会回满", true), // only once landed
            ("那么，试试实际操作吧", true) }, Hints);
        // Time is expected to stop and resume three times. The cover darkens to 0.5 and is cleared
        // by the end.
        Assert.Equal(new[] { 1f, 0, 1, 0, 1, 0, 1 }, Scales);
        Assert.Equal(0.5f, Dark);
        Assert.Equal(0, B.AreaMSc.BackBlackSprite.color.a);

        B.TutoKind = TUTO_END1; // the tutorial's enemy is beaten
        T.Tuto1EndFunc();
        T.TutoImageDialog();
        Tick();
        // Each screen tap turns to the next image. The tap on tuto_3 closes the images and leads
        // into the second manual step.
        Assert.Equal("tuto_2", Shown());
        T.GamenTapOn();
        Tick();
        Assert.Equal("tuto_3", Shown());
        T.GamenTapOn();
        float x = P.transform.position.x;
        Hints.Clear();
        RunUntil(() => B.TutoKind == TUTO_MANUAL2);
        Assert.Equal(TUTO_MANUAL2, B.TutoKind);
        Assert.Null(GameObject.Find("ImageView"));
        Assert.True(P.transform.position.x > x + 5); // dragged left: jumped right
        Assert.Equal("那么，试试实际操作吧", Hints[^1].Item1);

        B.TutoKind = TUTO_END2;
        T.TutoImageDialog();
        Tick();
        Assert.Equal("tuto_4", Shown());
        T.GamenTapOn();
        Assert.Equal(TUTO_END2, B.TutoKind);
        Tick();
        // The tap takes effect on the next tick, when TutoKind moves to TUTO_3 and the free-play
        // hint shows.
        Assert.Equal(TUTO_3, B.TutoKind);
        Assert.Null(GameObject.Find("ImageView"));
        Assert.Equal("自由地运用滑屏和点击\n来打倒敌人试试吧", T.TapJumpText.text);
    }

    [Fact]
    public void PauseDialogTapPlaysSoundResumesAndCloses()
    {
        B.Pause(false);
        Assert.Equal(0, Time.timeScale);
        // Pause stops time at once, and the dialog appears under PauseOya a tick later.
        Tick();
        var d = UnityEngine.Object.FindObjectOfType<PauseDialogScript>();
        Assert.Equal("PauseOya", d.transform.parent.name);
        var se = SingletonMonoBehaviour<SoundManager>.Instance.SeSource.Played;
        int n = se.Count;
        d.TapEvent();
        // The tap plays exactly one sound and restores time, and the dialog is gone on the next
        // tick.
        Assert.Equal("SE_PIKO_OK", se.Skip(n).Single().name);
        Assert.Equal(1, Time.timeScale);
        Tick();
        Assert.True(d == null);
    }

    [Fact]
    public void PlayerPassesUpThroughFloorAndLandsOnItFalling()
    {
        Assert.True(P.isJimen); // set on the floor
        // A floor 20 wide at y 5 above the player. The player jumps up through it, then lands on
        // top and stays still at x 0.
        var yuka = new GameObject("Yuka2") { tag = "YukaTag" };
        yuka.transform.position = new Vector3(0, 5);
        yuka.AddComponent<BoxCollider2D>().size = new Vector2(20, 1);
        B.TapPlayer();
        Assert.False(P.isJimen);
        EngineHost.Run(1.5f); // rising past y 5
        Assert.False(P.isJimen);
        EngineHost.Run(1.5f);
        Assert.True(P.isJimen);
        Assert.InRange(P.transform.position.y, 5.7f, 6);
        Assert.Equal(0, Body.velocity.magnitude);
        EngineHost.Run(1);
        Assert.InRange(P.transform.position.y, 5.7f, 6);
        Assert.Equal(0, P.transform.position.x);
    }

    [Fact]
    public void SlingJumpGoesAgainstTheDrag()
    {
        P.TouchStartFunc(true);
        P.TouchMoveFunc(false, true, 100, 100); // where the drag starts
        P.TouchMoveFunc(false, true, 115, 90);
        P.TouchMoveFunc(false, true, 130, 60); // dragged right and down
        P.TouchEndFunc(false, false);
        Assert.False(P.isJimen);
        // The drag goes 30 right and 40 down, from (100, 100) to (130, 60). The jump goes the
        // opposite way, at (−9, 12), which is 0.3 of the drag on each axis.
        Assert.Equal(-9, Body.velocity.x, 3);
        Assert.Equal(12, Body.velocity.y, 3);
        EngineHost.Run(0.5f);
        Assert.True(P.transform.position.x < -4 && P.transform.position.y > 5);
    }
}
