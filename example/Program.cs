// The host's part, and no more: loads the plug-in as BepInEx does, runs Unity's frames, raises
// Jotunn's custom-GUI event, sets up a small world, and turns each line of standard input into one
// action of the player. See README.md for the actions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BepInEx;
using Jotunn.Managers;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        using Host host = new Host();
        string line;
        // ReadLine gives null once input ends; the using block then disposes the host, which
        // destroys the object holding the plug-in.
        while ((line = Console.ReadLine()) != null)
        {
            Console.Write(host.Run(line));
        }
    }
}

/// <summary>
/// Holds the whole world in fields, so Run can compare a snapshot of State taken before each action
/// with one taken after it. Tests build a host, call Run, and also reach into You, Other and Chest
/// directly.
/// </summary>
public sealed class Host : IDisposable
{
    /// <summary>
    /// The tests pass this name to DarwinAwardsCompat's private TryRewriteDeathRpc as the routed
    /// call to rewrite, so it names the same call that Die sends.
    /// </summary>
    public const string DeathRpc = "DarwinAwards IDied";
    /// <summary>
    /// These keys are read here only to report state. The tests compare that report with values
    /// read through the plug-in's own keys, so these strings must stay equal to them.
    /// </summary>
    private const string CustomNameKey = "WeaponRename.Name";
    private const string SharedNameKey = "WeaponRename.Equipped";
    /// <summary>
    /// Your player's object is owned by session 1 and Other's by session 2; ZDO.s_sessionID says
    /// which of the two this client is.
    /// </summary>
    private const long YourClient = 1L;
    private const long OtherClient = 2L;

    public readonly Player You;
    public readonly Player Other;
    public readonly Container Chest = new Container();
    private readonly InventoryGrid yourGrid;
    private readonly InventoryGrid chestGrid;
    private readonly GameObject manager = new GameObject("BepInEx_Manager");
    private readonly List<string> refreshed = new List<string>();
    private readonly List<string> output = new List<string>();

    public Host()
    {
        // Set first so that, outside OnClientOf, ownership checks treat You's object as this
        // client's own.
        ZDO.s_sessionID = YourClient;
        MessageHud.m_centerMessage = null;
        Localization.instance = new Localization();
        // The ground hover text needs this word; the tests expect it to end in "[E] Pick up".
        Localization.instance.AddWord("inventory_pickup", "Pick up");
        ObjectDB.instance = new ObjectDB();
        ZRoutedRpc.instance = new ZRoutedRpc();
        // DarwinAwards on every client: it shows the death line that it receives.
        ZRoutedRpc.instance.Register(DeathRpc, (sender, args) => output.Add($"DarwinAwards shows: {args[0]} {args[1]}"));
        You = NewPlayer("You", YourClient, "your inventory");
        Other = NewPlayer("Other", OtherClient, "Other's inventory");
        // You is the local player everywhere except inside OnClientOf.
        Player.m_localPlayer = You;
        // Each change to the chest now adds "chest" to refreshed, and Run reports that name once
        // per action.
        Watch(Chest.m_inventory, "chest");
        // A right-click needs the grid that shows the item, and Act picks one of these two by
        // where Find found it.
        yourGrid = new InventoryGrid { m_inventory = You.m_inventory };
        chestGrid = new InventoryGrid { m_inventory = Chest.m_inventory };
        InventoryGui.instance = new InventoryGui();
        // The chest starts open, so chest slots can be used from the first line.
        InventoryGui.instance.Show(Chest);

        // BepInEx: the class marked [BepInPlugin] in the plug-in's assembly, added to its manager object.
        Type plugin = Assembly.Load("WeaponRename").GetTypes().Single(type => type.GetCustomAttribute<BepInPlugin>() != null);
        // AddComponent creates the plug-in. Its BaseUnityPlugin constructor opens the .cfg named
        // after the plug-in's GUID, so the settings file present at this moment is the one it
        // reads.
        manager.AddComponent(plugin);
        // Jotunn, once the game's GUI exists.
        GUIManager.CreateCustomGUI();
    }

    /// <summary>Runs one action and returns what it printed, then what it changed.</summary>
    public string Run(string line)
    {
        // Only the verb is split off: "add SwordBronze OneHandedWeapon Swords Bronze sword" gives
        // "add" and the rest. A blank line gives one empty word, which Act ignores.
        string[] words = line.Trim().Split(' ', 2);
        string arg = words.Length > 1 ? words[1] : string.Empty;
        // This snapshot is taken before the action; afterwards only the entries whose text differs
        // are printed.
        Dictionary<object, string> before = State();
        // Both are cleared so that the message and refresh lines below belong to this action only.
        MessageHud.m_centerMessage = null;
        refreshed.Clear();
        try
        {
            Act(words[0], arg);
        }
        catch (Exception e) when (e is ArgumentException || e is FormatException || e is InvalidOperationException)
        {
            output.Add("error: " + e.Message);
        }

        // An entry counts only if its key existed before, so an item added by this action is not
        // listed here, and Add prints its own line for it. An item gone from all three inventories
        // is not listed either.
        foreach (KeyValuePair<object, string> now in State().Where(now => before.TryGetValue(now.Key, out string old) && old != now.Value))
        {
            output.Add(now.Value);
        }

        if (MessageHud.m_centerMessage != null)
        {
            output.Add($"message: \"{MessageHud.m_centerMessage}\"");
        }

        if (refreshed.Count > 0)
        {
            output.Add("refreshed: " + string.Join(", ", refreshed.Distinct()));
        }

        // Distinct keeps one copy of a repeated line, such as Act's shared-name line when the diff
        // already printed the same text. The output list is then emptied for the next action.
        string text = string.Concat(output.Distinct().Select(printed => printed + Environment.NewLine));
        output.Clear();
        return text;
    }

    public void Dispose() => UnityEngine.Object.Destroy(manager);

    private void Act(string verb, string arg)
    {
        switch (verb)
        {
            case "":
                return;
            case "add":
                Add(arg.Split(' ', 4));
                return;
            case "move":
                Move(arg);
                return;
            case "give":
                Give(arg);
                return;
            case "hold":
            case "release":
                // This only changes the key's state; nothing runs until a later action reads it,
                // as a right-click does when it checks the modifier.
                Input.SetKey(Enum.Parse<KeyCode>(arg, true), verb == "hold");
                return;
            case "press":
                // The key is held down for exactly one frame, so code that reads keys each frame
                // sees one press.
                KeyCode key = Enum.Parse<KeyCode>(arg, true);
                Input.SetKey(key, true);
                MonoBehaviour.RunFrame();
                Input.SetKey(key, false);
                return;
            case "rightclick":
                Inventory inventory = Find(arg, out ItemDrop.ItemData item);
                // Anything not in the chest is taken to be yours, and its grid is chosen to match.
                InventoryGui.instance.OnRightClickItem(inventory == Chest.m_inventory ? chestGrid : yourGrid, item);
                return;
            case "type":
                // The field text is set directly. PanelPart throws InvalidOperationException when
                // no panel is open, and Run reports that as an error.
                PanelPart<InputField>("InputField").text = arg;
                return;
            case "click":
                PanelPart<Button>(arg).onClick.Invoke();
                return;
            case "inventory":
                if (arg == "open")
                {
                    InventoryGui.instance.Show(Chest);
                }
                else
                {
                    InventoryGui.instance.Hide();
                }

                // A frame runs after showing or hiding so that per-frame code can react; the tests
                // expect closing the inventory to close an open rename panel.
                MonoBehaviour.RunFrame();
                return;
            case "names":
                Names(arg);
                return;
            case "equip":
                You.EquipItem(Item(arg));
                // The cases that break rather than return go on to print your shared weapon name
                // after the switch.
                break;
            case "unequip":
                You.UnequipItem(Item(arg));
                break;
            case "spawn":
                You.OnSpawned();
                break;
            case "hit":
                // Deals 10 damage with you as the attacker, then reports Other's health.
                Other.Damage(new HitData { m_attacker = You, m_damage = 10f });
                output.Add($"you hit Other: health {Other.m_health}");
                break;
            case "die":
                Die(arg);
                return;
            default:
                throw new ArgumentException($"unknown action '{verb}'");
        }

        output.Add($"your shared weapon name: \"{Shared(You)}\"");
    }

    private void Add(string[] args)
    {
        // The split keeps at most four parts, so the display name may hold spaces: "Bronze sword"
        // stays whole.
        if (args.Length < 4)
        {
            throw new ArgumentException("add <Prefab> <ItemType> <SkillType> <display name>");
        }

        // An existing prefab is reused as it is, so on a second add of the same prefab the type,
        // skill and name words are ignored.
        GameObject prefab = ObjectDB.instance.GetItemPrefab(args[0]);
        if (prefab == null)
        {
            prefab = new GameObject(args[0]);
            ItemDrop.ItemData.SharedData shared = prefab.AddComponent<ItemDrop>().m_itemData.m_shared;
            // For SwordBronze this gives "$item_swordbronze". The word is registered without the
            // "$", as "item_swordbronze", so Localize turns the token into the given display name.
            shared.m_name = "$item_" + args[0].ToLowerInvariant();
            shared.m_itemType = Enum.Parse<ItemDrop.ItemData.ItemType>(args[1], true);
            shared.m_skillType = Enum.Parse<Skills.SkillType>(args[2], true);
            ObjectDB.instance.m_items.Add(prefab);
            Localization.instance.AddWord(shared.m_name.Substring(1), args[3]);
        }

        // Each add clones the prefab's data, so two adds make two separate items. The drop prefab
        // is kept because Names names its ground object after it.
        ItemDrop.ItemData item = prefab.GetComponent<ItemDrop>().m_itemData.Clone();
        item.m_dropPrefab = prefab;
        You.m_inventory.AddItem(item);
        output.Add($"added {Name(item)} in {Slot(You.m_inventory, item)}");
    }

    private void Move(string slot)
    {
        Inventory from = Find(slot, out ItemDrop.ItemData item);
        Inventory to = from == Chest.m_inventory ? You.m_inventory : Chest.m_inventory;
        // The item is unequipped first, so you never hold an item that has left your inventory. It
        // then goes to whichever of the two inventories it was not in.
        You.UnequipItem(item);
        from.RemoveItem(item);
        to.AddItem(item);
        output.Add($"{Name(item)} moved to {Slot(to, item)}");
    }

    /// <summary>Other takes the item and equips it on its own client, where Other is the local player.</summary>
    private void Give(string slot)
    {
        Inventory from = Find(slot, out ItemDrop.ItemData item);
        You.UnequipItem(item);
        from.RemoveItem(item);
        Other.m_inventory.AddItem(item);
        // Equipping runs with Other as the local player and Other's session as the owner.
        OnClientOf(Other, () => Other.EquipItem(item));
        output.Add($"Other holds {Name(item)}; Other's shared weapon name: \"{Shared(Other)}\"");
    }

    /// <summary>Other kills you; your DarwinAwards then sends its death line to everyone.</summary>
    private void Die(string line)
    {
        // The damage equals your whole health. "you live" still prints if that does not bring your
        // health to zero.
        You.Damage(new HitData { m_attacker = Other, m_damage = You.m_health });
        output.Add(You.IsDead() ? "you died" : "you live");
        // The call is sent to everybody whatever the outcome. It carries your name and the rest of
        // the line, the two arguments that the handler registered in the constructor prints.
        ZRoutedRpc.instance.InvokeRoutedRPC(ZRoutedRpc.Everybody, DeathRpc, You.m_name, line);
    }

    private void Names(string slot)
    {
        ItemDrop.ItemData item = Item(slot);
        // The tooltip is filled by the grid that shows the item. Its title is localized below
        // because it may still be a token.
        UITooltip tooltip = new UITooltip();
        (Chest.m_inventory.ContainsItem(item) ? chestGrid : yourGrid).CreateItemTooltip(item, tooltip);
        output.Add("tooltip title: " + Localization.instance.Localize(tooltip.m_topic));

        // A short-lived ground object, named after the drop prefab and holding the same item data.
        // It is destroyed once its names are read.
        GameObject dropped = new GameObject(item.m_dropPrefab.name);
        ItemDrop drop = dropped.AddComponent<ItemDrop>();
        drop.m_itemData = item;
        output.Add("on the ground: " + drop.GetHoverName());
        // Hover text spans several lines, so they are joined with " / " to keep one output line
        // per fact.
        output.Add("hover text: " + drop.GetHoverText().Replace("\n", " / "));
        UnityEngine.Object.Destroy(dropped);

        // The stand's view is owned by your session, the one that is current outside OnClientOf.
        ItemStand stand = new ItemStand { m_nview = new ZNetView(new ZDO { m_owner = YourClient }) };
        stand.AttachItem(item);
        output.Add("item stand: " + stand.GetHoverText());
    }

    private static void OnClientOf(Player player, Action action)
    {
        // The local player and session are saved so that the finally block restores both, even if
        // the action throws.
        Player local = Player.m_localPlayer;
        long session = ZDO.s_sessionID;
        Player.m_localPlayer = player;
        // The session becomes the owner of the player's object, 2 for Other, so ownership checks
        // see that player as this client's own.
        ZDO.s_sessionID = player.m_nview.GetZDO().m_owner;
        try
        {
            action();
        }
        finally
        {
            Player.m_localPlayer = local;
            ZDO.s_sessionID = session;
        }
    }

    private Player NewPlayer(string name, long client, string inventoryName)
    {
        Player player = new Player { m_name = name, m_nview = new ZNetView(new ZDO { m_owner = client }) };
        Watch(player.m_inventory, inventoryName);
        return player;
    }

    /// <summary>
    /// A name is added on every change, and Run lists each name only once.
    /// </summary>
    private void Watch(Inventory inventory, string name) => inventory.m_onChanged += () => refreshed.Add(name);

    /// <summary>Slots are inv1, inv2… in your inventory and chest1, chest2… in the open chest.</summary>
    private Inventory Find(string slot, out ItemDrop.ItemData item)
    {
        bool chest = slot.StartsWith("chest");
        Inventory inventory = chest ? Chest.m_inventory : You.m_inventory;
        // "chest" is tested first and its five letters are cut off; otherwise three are cut for
        // "inv". So "chest2" reads 2 and gives the chest's item at index 1. Any other prefix, or a
        // non-number, gives null, and the next line turns that into an ArgumentException.
        item = (chest || slot.StartsWith("inv")) && int.TryParse(slot.Substring(chest ? 5 : 3), out int number) ? inventory.GetItemAt(number - 1) : null;
        return item != null ? inventory : throw new ArgumentException($"no item in slot '{slot}'");
    }

    private ItemDrop.ItemData Item(string slot)
    {
        Find(slot, out ItemDrop.ItemData item);
        return item;
    }

    private static Transform OpenPanel()
    {
        Transform panel = GUIManager.CustomGUIFront.transform.Find("WoodPanel");
        // This gives null when the panel is missing or inactive, so callers treat only a shown
        // panel as open.
        return panel != null && panel.gameObject.activeSelf ? panel : null;
    }

    private static T PanelPart<T>(string name)
    {
        Transform part = OpenPanel()?.Find(name);
        // Throws InvalidOperationException when no panel is open or the panel lacks the part; Run
        // reports it as an error.
        return part != null ? part.gameObject.GetComponent<T>() : throw new InvalidOperationException($"no open panel with '{name}'");
    }

    private Dictionary<object, string> State()
    {
        // The keys are fixed strings plus each ItemData object. An item is therefore followed by
        // identity as it moves between inventories, and its line prints only when its name
        // changes.
        Dictionary<object, string> state = new Dictionary<object, string>
        {
            ["panel"] = OpenPanel() != null
                ? $"panel open, field: \"{PanelPart<InputField>("InputField").text}\""
                : "panel closed",
            ["input"] = GUIManager.InputBlocked ? "game input blocked" : "game input free",
            ["shared"] = $"your shared weapon name: \"{Shared(You)}\"",
            ["weapon"] = "you hold " + (You.GetCurrentWeapon() != null ? Name(You.GetCurrentWeapon()) : "nothing"),
        };
        // Other's inventory is included so that an item given away is still tracked.
        foreach (Inventory inventory in new[] { You.m_inventory, Chest.m_inventory, Other.m_inventory })
        {
            foreach (ItemDrop.ItemData item in inventory.GetAllItems())
            {
                string custom = item.m_customData.TryGetValue(CustomNameKey, out string name) ? $"\"{name}\"" : "none";
                state[item] = $"{Name(item)}: custom name {custom}";
            }
        }

        return state;
    }

    private static string Name(ItemDrop.ItemData item) => Localization.instance.Localize(item.m_shared.m_name);

    private static string Shared(Player player) => player.m_nview.GetZDO().GetString(SharedNameKey);

    /// <summary>
    /// The slot number is the grid position plus one, matching Find's minus one: position 0 prints
    /// as inv1.
    /// </summary>
    private string Slot(Inventory inventory, ItemDrop.ItemData item) => (inventory == Chest.m_inventory ? "chest" : "inv") + (item.m_gridPos + 1);
}
