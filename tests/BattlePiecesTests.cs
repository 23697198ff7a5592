using TMPro;
using UnityEngine;
using Xunit;
using static BattlePiecesKit;

// Small test objects.
static class BattlePiecesKit
{
    public static void Tick() => EngineHost.Tick(1 / 60f);
    public static void Run(float s) => EngineHost.Run(s);

    /// <summary>
    /// Built inactive, so the components added and the fields set on it are in place before the
    /// object is switched on.
    /// </summary>
    public static GameObject Off(string name)
    {
        var g = new GameObject(name);
        g.SetActive(false);
        return g;
    }

    public static GameObject Body(float x = 0, float y = 0)
    {
        var g = Box("Untagged", x, y);
        g.AddComponent<Rigidbody2D>().gravityScale = 0;
        return g;
    }

    /// <summary>
    /// Named after its tag. The tag decides how the scripts under test treat the box.
    /// </summary>
    public static GameObject Box(string tag, float x, float y = 0)
    {
        var g = new GameObject(tag) { tag = tag };
        g.transform.position = new Vector3(x, y);
        g.AddComponent<BoxCollider2D>();
        return g;
    }

    /// <summary>
    /// Placed at x 50, away from the objects the tests put near the origin.
    /// </summary>
    public static PlayerScript Player() => Body(50).AddComponent<PlayerScript>();
}

public class BattlePiecesComboTests : GameTest
{
    PlayerScript player;
    ComboViewScript combo;

    public BattlePiecesComboTests()
    {
        var g = Off("Combo");
        g.AddComponent<CanvasGroup>();
        combo = g.AddComponent<ComboViewScript>();
        combo.HitNumText = new GameObject("Hit").AddComponent<TextMeshProUGUI>();
        combo.BaiNumText = new GameObject("Bai").AddComponent<TextMeshProUGUI>();
        combo.PlayerSc = player = Player();
        combo.SetComboTime(0);
        g.SetActive(true);
        Tick();
    }

    [Fact]
    public void ShowsCountAndMultiplier()
    {
        // A count of 5 is expected to show as it is, with the multiplier at two decimals: x 1.40.
        combo.ComboCtChange(5);
        Assert.True(combo.gameObject.activeSelf);
        Assert.Equal("5", combo.HitNumText.text);
        Assert.Equal("x 1.40", combo.BaiNumText.text);
        // Waits past the 0.2 s pulse, so the next count is drawn at once instead of being held.
        Run(0.3f);
        combo.ComboCtChange(9991); // multiplier 1000
        Assert.Equal("x 1000", combo.BaiNumText.text);
    }

    [Fact]
    public void Ignores0And1()
    {
        // Counts of 1 and 0 neither show the view nor write its text, which stays null.
        combo.ComboCtChange(1);
        combo.ComboCtChange(0);
        Assert.False(combo.gameObject.activeSelf);
        Assert.Null(combo.HitNumText.text);
    }

    [Fact]
    public void KeepsNewestDuringPulse()
    {
        combo.ComboCtChange(2);
        combo.ComboCtChange(3);
        combo.ComboCtChange(4);
        // During the pulse only the first count is drawn. Once the pulse is over, the newest
        // count, 4, shows.
        Assert.Equal("2", combo.HitNumText.text);
        Run(0.25f);
        Assert.Equal("4", combo.HitNumText.text);
    }

    [Fact]
    public void FadesTo02ThenHidesAndClears()
    {
        // A combo count on the player, which is expected back at 0 once the view hides.
        player.ComboNum = 7;
        combo.ComboCtChange(2);
        var group = combo.GetComponent<CanvasGroup>();
        Run(1.7f); // 0.2 s pulse, then 1.5 s of 3 s
        // Mid-fade the alpha is expected near 0.5. By 2.8 s in total it rests at exactly 0.2, and
        // by 3.3 s the view is hidden.
        Assert.InRange(group.alpha, 0.45f, 0.55f);
        Run(1.1f);
        Assert.Equal(0.2f, group.alpha);
        Run(0.5f);
        Assert.False(combo.gameObject.activeSelf);
        Assert.Equal(0, player.ComboNum);
    }
}

public class BattlePiecesEnemyTests : GameTest
{
    PlayerScript player;
    TekiScript teki;
    Vector3 right = new Vector3(1, 0);

    public BattlePiecesEnemyTests()
    {
        teki = new GameObject("Teki").AddComponent<TekiScript>();
        teki.PlayerSc = player = Player();
    }

    static TekiTamaScript Tama(float x, float y = 0) => Body(x, y).AddComponent<TekiTamaScript>();

    [Fact]
    public void BulletSlowUntilWaitTime()
    {
        var t = Tama(0);
        t.WaitTime = 0.5f;
        t.SetTamaData(teki.gameObject, right, 2);
        // Moving right at speed 2 with a WaitTime of 0.5 s, the bullet covers about 0.3 in the
        // first half second. It then covers 2 × 0.5 = 1.0 more, so x is near 1.3 at 1 s.
        Run(0.5f);
        Assert.InRange(t.transform.position.x, 0.28f, 0.32f);
        Run(0.5f);
        Assert.InRange(t.transform.position.x, 1.27f, 1.33f);
    }

    [Fact]
    public void BulletRemovedOutsideField()
    {
        // Bullets just past x ±5 or y ±7 are removed after one tick. The one at (4.9, 6.9) stays,
        // and the one at x 9 stays because BlockFlg is set. A destroyed object compares equal to
        // null.
        var outs = new[] { Tama(-5.1f), Tama(5.1f), Tama(0, -7.1f), Tama(0, 7.1f) };
        var inside = Tama(4.9f, 6.9f);
        var block = Tama(9);
        block.BlockFlg = true;
        Tick();
        Assert.All(outs, t => Assert.True(t == null));
        Assert.True(inside != null && block != null);
    }

    [Fact]
    public void BulletColliderWaits()
    {
        var t = Tama(0);
        // The private collider delay is set by reflection. The bullet stands still on the target,
        // so the hit lands only after 0.5 s and takes Hp from 0 to -1.
        EngineHost.SetField(t, "StartColliderTime", 0.5f);
        t.SetTamaData(teki.gameObject, Vector3.zero, 0);
        Tick();
        Box("PlayerAtariTag", 0);
        Run(0.4f);
        Assert.Equal(0, player.Hp);
        Run(0.2f);
        Assert.Equal(-1, player.Hp);
    }

    [Fact]
    public void HitTakesOneHpOnceUnlessMuteki()
    {
        // Two overlapping targets under one bullet still cost a single Hp. With MutekiFlg set, a
        // second bullet costs none.
        Box("PlayerAtariTag", 0);
        Box("PlayerAtariTag", 0);
        Tama(-1.5f).SetTamaData(teki.gameObject, right, 2);
        Run(0.5f);
        Assert.Equal(-1, player.Hp);
        player.MutekiFlg = true;
        Tama(-1.5f).SetTamaData(teki.gameObject, right, 2);
        Run(0.5f);
        Assert.Equal(-1, player.Hp);
    }

    [Fact]
    public void NoOwnerDoesNothing()
    {
        Box("PlayerAtariTag", 0);
        var t = Tama(-1.5f);
        // With no owner, the bullet crosses the target without doing damage, and its collider
        // stays enabled.
        t.SetTamaData(null, right, 2);
        Run(0.5f);
        Assert.Equal(0, player.Hp);
        Assert.True(t.GetComponent<BoxCollider2D>().enabled);
    }

    TekiBlockScript Block(float y)
    {
        var b = Body(0, y).AddComponent<TekiBlockScript>();
        b.MyRig2D = b.GetComponent<Rigidbody2D>();
        b.MoveFlg = true;
        b.MoveSpeed = 3;
        b.MoveVec = right;
        b.SetMove();
        return b;
    }

    [Fact]
    public void BlockStopsAtFirstFloorOrWall()
    {
        // There is a wall at x 3.5, a floor at x 5.5 on the same row, and a floor at x 3.5 on row
        // y 9. Unhindered, 1.5 s at speed 3 would carry each block to x 4.5. Each is expected to
        // stop near 2.5 instead, short of the first thing on its row.
        Box("KabeTag", 3.5f);
        Box("YukaTag", 5.5f);
        Box("YukaTag", 3.5f, 9);
        var blocks = new[] { Block(0), Block(9) };
        Run(1.5f);
        Assert.All(blocks, b => Assert.InRange(b.transform.position.x, 2.5f, 2.6f));
        blocks[0].SetMove();
        Run(1.2f);
        // Calling SetMove again sets the first block moving at speed 3 once more.
        Assert.Equal(3, blocks[0].MyRig2D.velocity.x);
    }

    [Fact]
    public void HitZoneAddsColliders()
    {
        var g = Off("Zone");
        var cols = new[] { g.AddComponent<BoxCollider2D>(), g.AddComponent<BoxCollider2D>() };
        g.AddComponent<TekiHitBaiScript>().MyBaseTekiScript = teki;
        g.SetActive(true);
        Tick();
        // After one tick, the enemy's MyColliders is expected to hold the zone's two colliders, in
        // order.
        Assert.Equal(cols, teki.MyColliders);
    }

    [Fact]
    public void AtkHaniFollowsTriggers()
    {
        var a = Body().AddComponent<PlayerAtkHaniScript>();
        var other = Box("Untagged", 3);
        // The other box starts 3 units away and is then moved onto the range and back out.
        // AtkOnFlg follows one tick after each move.
        Tick();
        other.transform.position = Vector3.zero;
        Tick();
        Assert.True(a.AtkOnFlg);
        other.transform.position = right * 3;
        Tick();
        Assert.False(a.AtkOnFlg);
    }
}

public class BattlePiecesEffectTests : GameTest
{
    [Fact]
    public void SoulsFlyToCollectPoint()
    {
        var end = Box("TamasiiAtumaruTag", 0, 5).transform;
        var g = Off("Tamasii");
        var ps = new[] { new GameObject("Pa").AddComponent<ParticleSystem>(), new GameObject("Pa").AddComponent<ParticleSystem>() };
        ps[0].transform.parent = ps[1].transform.parent = g.transform;
        var s = g.AddComponent<TekiTamasiiScript>();
        s.ParticleSys = ps;
        g.SetActive(true);
        Run(0.1f);
        g.SetActive(true);
        s.DieEnshutuStart();
        Run(0.4f);
        Vector3 a = ps[0].transform.localPosition, b = ps[1].transform.localPosition;
        // At 0.4 s into the death effect the particles have spread: the first left and up, the
        // second right.
        Assert.True(a.x < -0.3f && b.x > 0.3f && a.y > 0.3f);
        Run(0.7f);
        Assert.False(g.activeSelf);
        foreach (var p in ps)
        {
            Assert.False(p.gameObject.activeSelf);
            // By 1.1 s the effect is switched off, with each particle off and within one unit of
            // the collect point.
            Assert.True(Vector3.Distance(p.transform.position, end.position) <= 1);
        }
    }

    [Fact]
    public void UnEnableTimeTurnsOff()
    {
        var g = Off("Effect");
        var u = g.AddComponent<UnEnableTimeScript>();
        u.ParticleSys = g.AddComponent<ParticleSystem>();
        u.PlayAnimator1 = g.AddComponent<Animator>();
        u.SpRenderer = g.AddComponent<SpriteRenderer>();
        u.SpRenderer.color = new Color(1, 0, 0, 0);
        u.BloodFlg = true;
        u.UnEnableTime = 2.5f;
        // The timer is expected to run even with the time scale at 0.
        Time.timeScale = 0;
        g.SetActive(true);
        Assert.True(u.ParticleSys.isPlaying);
        Assert.Equal("PlayerSwordAtk", u.PlayAnimator1.PlayingState);
        Run(1.5f);
        // With BloodFlg set, the sprite's alpha rises from 0 to about 0.45 by 1.5 s.
        Assert.InRange(u.SpRenderer.color.a, 0.4f, 0.5f);
        Run(0.9f);
        Assert.True(g.activeSelf);
        Run(0.15f);
        // Still on at 2.4 s and off by 2.55 s, against an UnEnableTime of 2.5.
        Assert.False(g.activeSelf);
        g.SetActive(true);
        // NextDisabele leaves the object on until the next tick.
        u.NextDisabele();
        Assert.True(g.activeSelf);
        Tick();
        Assert.False(g.activeSelf);
    }

    [Fact]
    public void WeakPopsAndShrinks()
    {
        var t = new GameObject("Weak").AddComponent<WeakScript>().transform;
        Run(0.1f);
        // The scale pops to about 1.5 at 0.1 s, settles to 1 by 0.5 s and shrinks to 0 by 0.75 s.
        Assert.InRange(t.localScale.x, 1.45f, 1.5f);
        Run(0.4f);
        Assert.Equal(1, t.localScale.x, 3);
        Run(0.25f);
        Assert.Equal(0, t.localScale.x, 3);

        // enabled again before the last run ends: the old run no longer shrinks it
        t.gameObject.SetActive(false);
        t.gameObject.SetActive(true);
        Run(0.3f);
        t.gameObject.SetActive(false);
        t.gameObject.SetActive(true);
        // 0.4 s after the second enable, a fresh run sits at scale 1. The first run, now 0.7 s
        // old, would already be shrinking.
        Run(0.4f);
        Assert.Equal(1, t.localScale.x, 3);
    }

    [Fact]
    public void FadeLoopBlinksWhilePaused()
    {
        var text = new GameObject("Text").AddComponent<TextMeshProUGUI>();
        text.gameObject.AddComponent<FadeLoopScript>();
        Time.timeScale = 0;
        Run(1);
        // The text's alpha is expected to keep blinking while paused: near 0 at 1 s and above 0.5
        // by 1.75 s.
        Assert.InRange(text.color.a, 0, 0.05f);
        Run(0.75f);
        Assert.InRange(text.color.a, 0.5f, 0.62f);
    }
}
