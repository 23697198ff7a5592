/*
 * Builds each screen's objects in code, in place of scene loading. It adds components to new
 * GameObjects, sets public fields directly and private serialized fields through SetField, and
 * turns some objects into templates with MakePrefab. Obj leaves every root inactive, so no script
 * on a screen wakes while that screen is still being wired. Each method activates its roots only
 * at the end. Managers has to run before Battle or AreaSelect, because their scripts reach the
 * data, sound and purchase managers through singletons.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;
using TMPro;
using static UnityEngine.EngineHost;
using static EN_BUY_KIND;

/// <summary>
/// Builds the screens' objects as scene loading would (the engine's part)
/// </summary>
public static class Scenes
{
    /// <summary>
    /// The managers that live across screens; PlayerDataManagerScript first (it loads the save)
    /// </summary>
    public static void Managers()
    {
        // Activated first, so its Awake has loaded the save before any later script asks for
        // GameData.
        Add<PlayerDataManagerScript>("PlayerDataManager").gameObject.SetActive(true);
        Add<GTextDataScript>("GTextData").gameObject.SetActive(true);

        var sound = Add<SoundManager>("SoundManager");
        sound.SeSource = Add<AudioSource>("Se", sound.transform);
        sound.BgmSource = Add<AudioSource>("Bgm", sound.transform);
        // One clip per enum name in declaration order, so a clip's index matches the enum value
        // that SoundManager casts to an index.
        Func<Type, AudioClip[]> clips = t => Enum.GetNames(t).Select(n => new AudioClip { name = n }).ToArray();
        sound.SeClips = clips(typeof(EN_SE_SYSTEM));
        sound.BgmClips = clips(typeof(EN_BGM_KIND));
        sound.gameObject.SetActive(true);

        var ad = Add<AdManager>("AdManager");
        ad.BannerObj = Obj("Banner", ad.transform);
        ad.gameObject.SetActive(true);

        var purch = Add<Purchaser>("Purchaser");
        var pop = Add<PopupScript>("KakinPopup");
        pop.SetumeiText = Add<TextMeshProUGUI>("SetumeiText", pop.transform);
        pop.TitleText = Add<TextMeshProUGUI>("TitleText", pop.transform);
        // The popup root is never activated; it only serves as Purchaser's PreKakinOKObj template.
        purch.PreKakinOKObj = MakePrefab(pop.gameObject);
        purch.PreKakinWaitObj = MakePrefab(Obj("KakinWait"));
        purch.gameObject.SetActive(true);

        Obj("DialogCanvas").SetActive(true);
    }

    /// <summary>
    /// The battle screen. A tap jump (JumpPower 15, gravityScale 1) stays up 3.06 s of scaled time,
    /// past tutorial 1's pause 2.8 s after the first tap.
    /// </summary>
    public static BattleManagerScript Battle(int stageNo)
    {
        // 解説画像 (story and tutorial)
        Func<GameObject> imagePrefab = () =>
        {
            // Each call builds a separate template, so the story and the tutorial each get their
            // own.
            var img = Add<StoryTutoImageScript>("StoryTutoImage");
            SetField(img, "SetumeiLabel", Add<TextMeshProUGUI>("SetumeiLabel", img.transform));
            SetField(img, "TutoSpAtlas", new SpriteAtlas());
            SetField(img, "ImageView", Add<Image>("ImageView", img.transform));
            return MakePrefab(img.gameObject);
        };
        // Its Start, which opens the story, waits until the object is activated in the loop at the
        // end.
        var bm = Add<BattleManagerScript>("BattleManagerObj");
        bm.StageNo = stageNo;

        var story = Add<StageStartStoryScript>("Story");
        story.TextMesh = Add<TextMeshProUGUI>("StoryText", story.transform);
        // The touch label and skip mark start hidden under the story.
        story.TouchLabelObj = Obj("TouchLabel", story.transform, false);
        story.SkipObj = Obj("Skip", story.transform, false);
        var back = Add<Image>("BackImage", story.transform);
        story.BackImageObj = back.gameObject;
        SetField(story, "BackImage", back);
        SetField(story, "OyaObj", Obj("ImageOya", story.transform));
        SetField(story, "PreStoryImageObj", imagePrefab());
        // The whole story object becomes BattleManagerScript's template, which Start copies under
        // StoryOya.
        SetField(bm, "PreStoryObj", MakePrefab(story.gameObject));
        var storyOya = Obj("StoryOya");
        SetField(bm, "StoryOyaObj", storyOya);

        var player = Obj("Player");
        player.transform.position = new Vector3(0, 0.9f);
        // The Rigidbody2D is added before PlayerScript because PlayerScript.Awake reads its
        // gravityScale; that Awake runs only once Player is activated, so it reads 1.
        player.AddComponent<Rigidbody2D>().gravityScale = 1;
        bm.PlayerSc = player.AddComponent<PlayerScript>();
        // With Unity's default gravity of 9.81, an upward speed of 15 lands again after 2 × 15 /
        // 9.81 ≈ 3.06 s, the figure in the summary.
        bm.PlayerSc.JumpPower = 15;
        player.AddComponent<BoxCollider2D>();
        var yuka = Obj("Yuka");
        // PlayerScript lands only on colliders with this tag.
        yuka.tag = "YukaTag";
        yuka.AddComponent<BoxCollider2D>().size = new Vector2(100, 1);

        bm.AreaMSc = Add<AreaManagerScript>("AreaManager");
        bm.AreaMSc.BackBlackSprite = Add<SpriteRenderer>("BackBlack", bm.AreaMSc.transform);
        // Starts fully transparent; AreaManagerScript fades its alpha to 0.5 and back.
        bm.AreaMSc.BackBlackSprite.color = new Color(0, 0, 0, 0);

        var tuto = Add<TutorialScript>("Tutorial");
        var tapJump = Obj("TapJump", tuto.transform, false);
        // The hint text sits under the hidden TapJump object, which the tutorial shows.
        tuto.TapJumpText = Add<TextMeshProUGUI>("TapJumpText", tapJump.transform);
        SetField(tuto, "TapJumpObj", tapJump);
        SetField(tuto, "JumpGageMaskObj", Obj("JumpGageMask", tuto.transform, false));
        SetField(tuto, "BackImageObj", Obj("TutoBackImage", tuto.transform, false));
        SetField(tuto, "TapAnimator", Add<Animator>("TapAnime", tuto.transform, false));
        tuto.PreStoryTutoImageObj = imagePrefab();
        SetField(bm, "TutorialSc", tuto);

        var pauseOya = Obj("PauseOya");
        // PauseDialog is a template that Pause(false) copies under PauseOya.
        SetField(bm, "PrePauseDialogObj", MakePrefab(Add<PauseDialogScript>("PauseDialog").gameObject));
        SetField(bm, "PauseOyaObj", pauseOya);

        // Activation order: the manager, story parent, player, floor, area manager, tutorial, and
        // pause parent.
        foreach (var g in new[] { bm.gameObject, storyOya, player, yuka, bm.AreaMSc.gameObject, tuto.gameObject, pauseOya })
        {
            g.SetActive(true);
        }
        return bm;
    }

    /// <summary>
    /// The area select screen; its item view and shop start hidden
    /// </summary>
    public static AreaSelectManagerScript AreaSelect()
    {
        var area = Add<AreaSelectManagerScript>("AreaSelectManager");
        SetField(area, "TicketText", Add<TextMeshProUGUI>("TicketText", area.transform));

        var view = Add<ItemViewScript>("ItemView");
        view.TabScs = new TabScript[6];
        // Tabs Tab0 to Tab5 get EN_ITEM_TAB values 0 to 5 by cast; 0 is OSUSUME.
        for (int i = 0; i < 6; i++)
        {
            var tab = view.TabScs[i] = Add<TabScript>("Tab" + i, view.transform);
            SetField(tab, "TabKind", (EN_ITEM_TAB)i);
            SetField(tab, "ItemViewSc", view);
            // Each tab's select mark starts shown; SetTabData switches it.
            SetField(tab, "SelectObj", Obj("Select", tab.transform));
        }
        var item = Add<ItemScript>("Item");
        item.LvText = Add<TextMeshProUGUI>("LvText", item.transform);
        item.CostText = Add<TextMeshProUGUI>("CostText", item.transform);
        // The Item object is the row template for the item list, with its LvText and CostText
        // already wired.
        view.PreItemObj = MakePrefab(item.gameObject);
        view.ScrollObj = Obj("Scroll", view.transform);
        view.ScrollContentObj = Obj("ScrollContent", view.ScrollObj.transform);
        view.NotOsusumeTextObj = Obj("NotOsusumeText", view.transform);
        SetField(view, "ManagerObj", area.gameObject);
        SetField(view, "BuyAnimator", Add<Animator>("BuyAnime", view.transform, false));
        SetField(view, "LevelUpAnimator", Add<Animator>("LevelUpAnime", view.transform, false));
        SetField(area, "ItemViewObj", view.gameObject);

        var shop = Add<ShopManagerScript>("ShopDialog");
        SetField(shop, "ManagerObj", area.gameObject);
        // ReDrawBuyObj's order
        SetField(shop, "BuySc", new[] { TICKET_ONE, TICKET_S, TICKET_M, TICKET_L, PLAYER_S, PLAYER_L, DEL_ADS }.Select(k =>
        {
            // Each button's object takes its kind's name, and the array follows the listed order,
            // not the enum's: TICKET_ONE, value 3 in the enum, comes first.
            var buy = Add<BuyScript>(k.ToString(), shop.transform);
            buy.BuyKind = k;
            SetField(buy, "ShopMSc", shop);
            return buy;
        }).ToArray());
        SetField(area, "ShopDialogObj", shop.gameObject);

        // Only the manager is activated; ItemView and ShopDialog stay inactive roots until their
        // buttons open them.
        area.gameObject.SetActive(true);
        return area;
    }

    // A root starts inactive; a child is shown (on) or hidden under its parent.
    static GameObject Obj(string name, Transform parent = null, bool on = true)
    {
        // A root (parent null) always starts inactive, whatever on says.
        var g = new GameObject(name);
        g.transform.parent = parent;
        g.SetActive(parent != null && on);
        return g;
    }

    /// <summary>
    /// Creates the object through Obj, with the same active rule, then adds and returns the
    /// component.
    /// </summary>
    static T Add<T>(string name, Transform parent = null, bool on = true) where T : Component, new() => Obj(name, parent, on).AddComponent<T>();
}
