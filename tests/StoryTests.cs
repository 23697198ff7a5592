/*
 * Tests of the stage story screen, each built on a fresh engine scene. Open resets the host, loads
 * the managers, writes tutorial and clear progress into the save data, loads a battle and runs one
 * frame, so the story object either exists or has already been removed. Tests then tick frames and
 * tap, and check the text, music and sound effects against the expected page from Page and the
 * label read by Label.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>The stage story screen, opened by the battle's Start or by the results.</summary>
public class StoryTests : GameTest
{
    /// <summary>
    /// The sound manager's sources record each clip played, so tests can count and name them.
    /// </summary>
    static SoundManager Sound => SingletonMonoBehaviour<SoundManager>.Instance;

    // A battle of that stage after its first frame; the story clone or null.
    static StageStartStoryScript Open(int tuto, int clear, int stage)
    {
        // Resetting first drops any scene or save data left by an earlier Open in the same test,
        // which StageRangeRules relies on because it opens three times.
        EngineHost.Reset();
        Scenes.Managers();
        var gd = SingletonMonoBehaviour<PlayerDataManagerScript>.Instance.GameData;
        // Tutorial state and cleared stage are written before Scenes.Battle because the story
        // reads them during its first frame.
        gd.TutorialSt = tuto;
        gd.StageClearNo = clear;
        Scenes.Battle(stage);
        EngineHost.Tick(0.05f);
        return Object.FindObjectOfType<StageStartStoryScript>();
    }

    static string Page(int stage, int page) => SingletonMonoBehaviour<GTextDataScript>.Instance.GetStory_Text(stage, page);

    static string Label() => GameObject.Find("SetumeiLabel").GetComponent<TextMeshProUGUI>().text;

    [Fact]
    public void BattleStartShowsTypesPagesImagesSkipsAndEnds()
    {
        var story = Open(1, 0, 0);    // tutorial 1: stages 2 to 3
        Assert.Equal("BGM_STORY", Sound.BgmSource.Played.Single().name);
        Assert.True(story.SkipObj.activeSelf);

        EngineHost.Tick(0.05f);
        // After one frame only the first character is opaque and the rest of the page sits behind
        // the alpha zero tag.
        Assert.StartsWith("<alpha=#FF>先<alpha=#00>来", story.TextMesh.text);
        story.OnTap();    // typing: the whole page
        Assert.Equal(Page(2, 0), story.TextMesh.text);
        Assert.Equal("SE_PIKO_OK", Sound.SeSource.Played.Single().name);
        Assert.True(story.TouchLabelObj.activeSelf);
        story.OnTap();    // next page
        EngineHost.Tick(0.05f);
        Assert.StartsWith("<alpha=#FF>点<alpha=#00>", story.TextMesh.text);

        story.SkipButtonOn();    // past the last page: image 0
        Assert.False(story.TextMesh.enabled);
        Assert.False(story.SkipObj.activeSelf);
        Assert.Equal("敌人出现后就开始战斗", Label());
        story.OnTap();
        EngineHost.Tick(0.05f);
        Assert.Equal("打倒所有敌人即可过关", Label());

        story.OnTap();    // end: StoryEnd starts tutorial 1
        EngineHost.Run(3);
        // Unity's overloaded == makes a destroyed object equal null, so Assert.True is used where
        // Assert.Null would see a live reference.
        Assert.True(story == null);
        Assert.Equal("点击画面，角色会\n跳向圆圈标记的敌人", Object.FindObjectOfType<TutorialScript>().TapJumpText.text);
        Assert.All(Sound.SeSource.Played, c => Assert.Equal("SE_PIKO_OK", c.name));
    }

    [Fact]
    public void StageRangeRules()
    {
        // Cleared stage, no tutorial: removed in the first frame, no story music.
        Assert.True(Open(3, 5, 3) == null);
        Assert.Empty(Sound.BgmSource.Played);

        // Tutorial 2 in battle: stage 4 whatever was asked.
        var story = Open(2, 9, 7);
        EngineHost.Tick(0.05f);
        story.OnTap();
        Assert.Equal(Page(4, 0), story.TextMesh.text);

        // From the results: stage 2 to 3 becomes 3 to 4, then the result panel.
        story = Open(-1, 1, 2);
        var panel = new GameObject("ResultPanel");
        panel.SetActive(false);
        var result = new GameObject("Result");
        EngineHost.SetField(result.AddComponent<ResultManagerScript>(), "ResultPanelObj", panel);
        Assert.True(story.SetStoryData(2, 3, result, false));
        EngineHost.Tick(0.05f);
        story.OnTap();
        Assert.Equal(Page(3, 0), story.TextMesh.text);
        story.OnTap();
        Assert.True(panel.activeSelf);
        EngineHost.Tick(0.05f);
        Assert.True(story == null);
    }

    [Fact]
    public void TagAppearsWholeInUnscaledTime()
    {
        var story = Open(1, 0, 0);
        // With timeScale at zero, typing must still advance, which shows it runs on unscaled time.
        Time.timeScale = 0;
        string page = Page(2, 0);
        for (int i = 1; i <= 13; i++)
        {
            EngineHost.Tick(0.05f);
            string t = story.TextMesh.text;
            // Substring(11) drops the leading 11-character opaque tag, and the split keeps only
            // the visible part.
            string shown = t.Substring(11).Split("<alpha=#00>")[0];
            Assert.StartsWith(shown, page);
            // Equal counts of angle brackets show a tag is never cut in half while typing.
            Assert.Equal(shown.Count(c => c == '<'), shown.Count(c => c == '>'));
            if (i == 5)
            {
                Assert.Equal("<alpha=#FF>先来学习<color=#FF0000><alpha=#00>跳跃</color><alpha=#00>的方法吧。", t);
            }
        }
        // After 13 frames the whole page is opaque.
        Assert.Equal("<alpha=#FF>" + page, story.TextMesh.text);
        Assert.True(story.TouchLabelObj.activeSelf);
    }
}
