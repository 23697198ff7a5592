/// <summary>
/// ゲーム内テキスト(ストーリーとチュートリアル解説)
/// </summary>
public class GTextDataScript : SingletonMonoBehaviour<GTextDataScript>
{
    /// <summary>
    /// チュートリアル画像のあるステージ番号
    /// </summary>
    public int[] TutoStoryStageNo = { 2, 4 };

    /// <summary>
    /// ステージごとの画像番号([TutoStoryStageNo の番号, 順番]、-1 で終わり)
    /// </summary>
    public int[,] TutoStoryNo = { { 0, 1, -1 }, { 2, 3, -1 } };

    /// <summary>
    /// 解説画像のスプライト名
    /// </summary>
    public string[] TutoSpriteName = { "tuto_0", "tuto_1", "tuto_2", "tuto_3", "tuto_4" };

    /// <summary>
    /// 解説画像の説明文
    /// </summary>
    public string[] TutoSetumeiString =
    {
        "敌人出现后就开始战斗",
        "打倒所有敌人即可过关",
        "点击画面进行跳跃",
        "落地后跳跃槽会回满",
        "滑屏后松开手指即可跳跃",
    };

    /// <summary>
    /// ステージごとのストーリー(ページ順)
    /// </summary>
    string[][] StoryText =
    {
        new[] { "很久很久以前，有一座小小的剧场。", "剧场的座长决定再次开幕。" },
        new[] { "第一个敌人出现了！" },
        new[] { "先来学习<color=#FF0000>跳跃</color>的方法吧。", "点击画面就能跳跃。" },
        new[] { "敌人越来越多了。" },
        new[] { "接下来学习滑屏吧。", "松开手指就能跳跃。" },
        new[] { "终于来到了森林深处。" },
        new[] { "强大的敌人挡住了去路。", "大家一起加油吧！" },
        new[] { "战斗结束了。", "剧场恢复了和平。", "谢谢观看！" },
    };

    /// <summary>
    /// ストーリーの文章(最後のページの先、無いステージは null)
    /// </summary>
    public string GetStory_Text(int stage, int page)
    {
        // Stages past the table and pages past a stage's last page both give null, which callers
        // can treat as the end of the story. For example, stage 0 has two pages, so page 2 of
        // stage 0 returns null, and stage 8 returns null for any page.
        if (stage < StoryText.Length && page < StoryText[stage].Length)
        {
            // The table is jagged, so each stage has its own page count.
            return StoryText[stage][page];
        }
        return null;
    }
}
