/*
 * Runs the game scripts without the engine and prints what the screens show. It first writes a
 * save in tutorial 1 with 300 tickets. It then builds the battle screen and taps through the stage
 * story until tutorial 1 waits for the player. Next it builds the area select screen and taps
 * through the item view and the shop. Each Frames call advances EngineHost in steps of 1/60 s and
 * prints every watched label whose text changed; Watches and Shown stay shared across both
 * screens. At the end the save file is read back from disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using TMPro;

/// <summary>
/// Plays the scripts as the engine would: builds the screens (Scenes), taps through them as a
/// player would, and prints what the screen shows as it changes.
/// </summary>
static class Program
{
    /// <summary>
    /// Pairs of watch name and text getter, checked in the order added after every frame; a getter
    /// gives null when its object is absent from the current screen.
    /// </summary>
    static readonly List<(string name, Func<string> get)> Watches = new List<(string, Func<string>)>();
    /// <summary>
    /// The last printed text for each watch name; a watch prints again only when its cleaned text
    /// differs from this.
    /// </summary>
    static readonly Dictionary<string, string> Shown = new Dictionary<string, string>();

    static void Main()
    {
        // Removing any old folder means the first Scenes.Managers call finds no save file and
        // starts from a new GameData.
        string save = Path.Combine(Path.GetTempPath(), "game-example");
        if (Directory.Exists(save))
        {
            Directory.Delete(save, true);
        }
        // Must be set before Scenes.Managers, whose PlayerDataManagerScript.Awake reads
        // GameData.json from this path.
        Application.persistentDataPath = save;
        Console.WriteLine("save folder (Application.persistentDataPath): " + save);

        // A saved game in tutorial 1 with 300 tickets, written as the game writes it.
        Scenes.Managers();
        PlayerDataManagerScript.Instance.GameData.TutorialSt = 1;
        PlayerDataManagerScript.Instance.GameData.Ticket = 300;
        PlayerDataManagerScript.Instance.SaveData();
        // After the reset, the Managers call below builds the managers again, so the battle starts
        // from the save just written to disk.
        EngineHost.Reset();

        Watch("story", () => Label("StoryText"));
        Watch("image", () => Label("SetumeiLabel"));
        Watch("hint", () => Label("TapJumpText"));
        // The ?. makes the switch input a bool?, so the null arm covers a missing Player and the
        // watch then prints nothing.
        Watch("player", () => GameObject.Find("Player")?.GetComponent<PlayerScript>().isJimen switch { true => "on the floor", false => "in the air", _ => null });
        Watch("tickets", () => Label("TicketText"));
        // With neither label present this gives ": ", which Frames skips.
        Watch("popup", () => Label("TitleText") + ": " + Label("SetumeiText"));

        Console.WriteLine("== battle screen: stage story ==");
        Scenes.Managers();
        BattleManagerScript bm = Scenes.Battle(0);
        // Six frames let the battle objects start, so the story copy exists before it is looked
        // up.
        Frames(0.1f);
        var story = UnityEngine.Object.FindObjectOfType<StageStartStoryScript>();
        // The loop ends when the story object is destroyed, since Unity's == treats a destroyed
        // object as null.
        while (story != null)
        {
            // The player waits until the page is typed out (or the image is up), then taps.
            do
            {
                Frames(0.5f);
            } while (story != null && !story.TouchLabelObj.activeSelf);
            if (story != null)
            {
                Console.WriteLine("(tap)");
                story.OnTap();
            }
        }

        Console.WriteLine("== tutorial 1 ==");
        // The cap is 600 × 6 frames, or 60 s, so the run ends even if tutorial 1 never reaches
        // TUTO_MANUAL1.
        for (int i = 0; i < 600 && bm.TutoKind != EN_TUTORIAL_KIND.TUTO_MANUAL1; i++)
        {
            Frames(0.1f);
        }
        // If the cap ran out, this prints whatever state was reached instead.
        Console.WriteLine("tutorial 1 waits for the player: " + bm.TutoKind);

        Console.WriteLine("== area select screen ==");
        // The area select screen starts over with fresh managers, which load the save from disk
        // again.
        EngineHost.Reset();
        Scenes.Managers();
        AreaSelectManagerScript area = Scenes.AreaSelect();
        Frames(0.2f);

        Console.WriteLine("(tap: item button)");
        area.ItemButtonOn();
        var view = GameObject.Find("ItemView").GetComponent<ItemViewScript>();
        Items("recommended", view);
        Frames(0.5f);
        Console.WriteLine("(tap: rarity 3 tab)");
        // Tab3 is the tab built with EN_ITEM_TAB value 3, the rarity 3 tab by the enum's order.
        GameObject.Find("Tab3").GetComponent<TabScript>().TabButtonOn();
        Items("rarity 3", view);
        Frames(0.5f);
        Console.WriteLine("(tap: buy the first item)");
        ((List<GameObject>)Get(view, "ItemObjList"))[0].GetComponent<ItemScript>().BuyButtonOn();
        // Listed again to show the bought item's new level and next cost.
        Items("rarity 3", view);
        Frames(0.6f);
        Console.WriteLine("(tap: back)");
        view.BackButtonOn();
        Frames(0.2f);

        Console.WriteLine("(tap: shop button)");
        area.ShopButtonOn();
        Frames(0.2f);
        Console.WriteLine("(tap: ticket pack TICKET_ONE)");
        // Scenes names each shop button after its EN_BUY_KIND, which is how this one is found.
        GameObject.Find("TICKET_ONE").GetComponent<BuyScript>().BuyButtonOn();
        Frames(0.5f);
        Console.WriteLine("(tap: popup button)");
        // ButtonOn runs the popup's callback, if any, and then destroys the popup.
        UnityEngine.Object.FindObjectOfType<PopupScript>().ButtonOn();
        Frames(0.2f);
        Console.WriteLine("(tap: back)");
        GameObject.Find("ShopDialog").GetComponent<ShopManagerScript>().BackButtonOn();
        Frames(0.2f);

        // Read straight from the file, so this shows what was saved rather than what is in memory.
        var saved = JsonUtility.FromJson<GameData>(File.ReadAllText(Path.Combine(save, "GameData.json")));
        Console.WriteLine("saved game: " + saved.Ticket + " tickets, item 2 at Lv." + saved.ItemLv[2]);
    }

    static void Watch(string name, Func<string> get) => Watches.Add((name, get));

    // Frames of 1/60 s; after each one, every watched text that changed is printed.
    static void Frames(float seconds)
    {
        // Rounding turns seconds into whole frames: 0.1 s gives 6 frames and 0.5 s gives 30.
        for (int i = (int)Math.Round(seconds * 60); i > 0; i--)
        {
            EngineHost.Tick(1f / 60);
            foreach (var (name, get) in Watches)
            {
                string text = get();
                // A page being typed shows once, when it is whole.
                if (string.IsNullOrEmpty(text) || text == ": " || text.Contains("<alpha=#00>"))
                {
                    continue;
                }
                // The fully visible tag is stripped and line breaks are flattened, so each change
                // prints on one line.
                text = text.Replace("<alpha=#FF>", "").Replace("\n", " ");
                if (!Shown.TryGetValue(name, out string was) || was != text)
                {
                    Shown[name] = text;
                    Console.WriteLine("[" + name + "] " + text);
                }
            }
        }
    }

    // The text of a shown label, found by its object's name.
    static string Label(string name) => GameObject.Find(name)?.GetComponent<TextMeshProUGUI>().text;

    // The listed items, as the inspector shows them.
    static void Items(string title, ItemViewScript view)
    {
        Console.WriteLine(title + ":");
        foreach (GameObject g in (List<GameObject>)Get(view, "ItemObjList"))
        {
            var item = g.GetComponent<ItemScript>();
            // ItemKind is private, so it is read by reflection and printed as its number.
            Console.WriteLine("  item " + (int)(EN_ITEM_KIND)Get(item, "ItemKind") + "  " + item.LvText.text + "  cost " + item.CostText.text);
        }
    }

    /// <summary>
    /// Finds only non-public instance fields declared on the object's own runtime type, not private
    /// fields of base classes.
    /// </summary>
    static object Get(object obj, string field) => obj.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(obj);
}
