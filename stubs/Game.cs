// Stand-in for the game that hosts the plug-in (global namespace), not the game itself: players
// with inventories and one equipped weapon, items, chests, the inventory screen, item stands, the
// object database, localization, and networked objects (ZDO) with ownership. Every client lives in
// this one process: the client that this process plays is ZDO.s_sessionID, and a routed RPC goes
// straight to the handler registered under its name. No networking, rendering or server.
// Methods that the plug-in patches are kept out of line so that Harmony's patches always run.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using UnityEngine;

public class ZDO
{
    public static long s_sessionID;

    public long m_owner;

    private readonly Dictionary<string, string> m_strings = new Dictionary<string, string>();

    /// <summary>Goes up with every write, so that changes can be sent to the other clients.</summary>
    public uint DataRevision { get; private set; }

    public bool IsOwner() => m_owner == s_sessionID;

    public string GetString(string name, string defaultValue = "") => m_strings.TryGetValue(name, out string value) ? value : defaultValue;

    public void Set(string name, string value)
    {
        m_strings[name] = value;
        DataRevision++;
    }
}

public class ZNetView
{
    private readonly ZDO m_zdo;

    public ZNetView(ZDO zdo) => m_zdo = zdo;

    public bool IsValid() => m_zdo != null;

    public bool IsOwner() => m_zdo != null && m_zdo.IsOwner();

    public ZDO GetZDO() => m_zdo;
}

public class ZRoutedRpc
{
    public const long Everybody = 0L;

    public static ZRoutedRpc instance;

    private readonly Dictionary<string, Action<long, object[]>> m_functions = new Dictionary<string, Action<long, object[]>>();

    public void Register(string name, Action<long, object[]> handler) => m_functions[name] = handler;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void InvokeRoutedRPC(string methodName, params object[] parameters) => InvokeRoutedRPC(Everybody, methodName, parameters);

    /// <summary>Runs the handler registered under the method name, with this client as the sender.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void InvokeRoutedRPC(long targetPeerID, string methodName, params object[] parameters)
    {
        if (m_functions.TryGetValue(methodName, out Action<long, object[]> handler))
        {
            handler(ZDO.s_sessionID, parameters);
        }
    }
}

public static class ZInput
{
    /// <summary>The game's buttons by name; Cancel is the gamepad's B button.</summary>
    public static readonly Dictionary<string, KeyCode> m_buttons = new Dictionary<string, KeyCode> { ["Cancel"] = KeyCode.JoystickButton1 };

    public static bool GetButtonDown(string name) => m_buttons.TryGetValue(name, out KeyCode key) && Input.GetKeyDown(key);
}

public class Localization
{
    public static Localization instance;

    private readonly Dictionary<string, string> m_translations = new Dictionary<string, string>();

    public void AddWord(string key, string value) => m_translations[key] = value;

    /// <summary>Each $token with a registered word becomes that word; other text stays as it is.</summary>
    public string Localize(string text)
    {
        return Regex.Replace(text, @"\$(\w+)", match => m_translations.TryGetValue(match.Groups[1].Value, out string word) ? word : match.Value);
    }
}

public class Skills
{
    public enum SkillType
    {
        None,
        Swords,
        Knives,
        Clubs,
        Axes,
        Bows,
        Unarmed,
        Pickaxes,
        Crossbows,
    }
}

public class MessageHud
{
    public enum MessageType
    {
        Center = 2,
    }

    /// <summary>The message shown last in the middle of the screen.</summary>
    public static string m_centerMessage;
}

public class HitData
{
    public float m_damage;

    public Character m_attacker;

    public Character GetAttacker() => m_attacker;
}

public class Character
{
    public string m_name;

    public ZNetView m_nview;

    public float m_health = 100f;

    /// <summary>The attacker's side of a hit: the victim applies the damage.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Damage(HitData hit) => ApplyDamage(hit, true, true);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ApplyDamage(HitData hit, bool showDamageText, bool triggerEffects) => m_health -= hit.m_damage;

    public bool IsDead() => m_health <= 0f;
}

public class Humanoid : Character
{
    public Inventory m_inventory = new Inventory();

    private ItemDrop.ItemData m_rightItem;

    public Inventory GetInventory() => m_inventory;

    /// <summary>Puts an item of this humanoid's inventory in its hands, in place of the one held.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool EquipItem(ItemDrop.ItemData item, bool triggerEquipEffects = true)
    {
        if (item == null || !m_inventory.ContainsItem(item))
        {
            return false;
        }

        m_rightItem = item;
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UnequipItem(ItemDrop.ItemData item, bool triggerEquipEffects = true)
    {
        if (item != null && item == m_rightItem)
        {
            m_rightItem = null;
        }
    }

    public bool IsItemEquiped(ItemDrop.ItemData item) => item != null && item == m_rightItem;

    public ItemDrop.ItemData GetCurrentWeapon() => m_rightItem;
}

public class Player : Humanoid
{
    public static Player m_localPlayer;

    /// <summary>The player enters the world, whole again.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnSpawned() => m_health = 100f;

    /// <summary>Shown only on the screen of the player's own client.</summary>
    public void Message(MessageHud.MessageType type, string msg)
    {
        if (this == m_localPlayer)
        {
            MessageHud.m_centerMessage = msg;
        }
    }
}

public class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new ItemData();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetHoverName() => Localization.instance.Localize(m_itemData.m_shared.m_name);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetHoverText() => Localization.instance.Localize(m_itemData.m_shared.m_name + "\n[E] $inventory_pickup");

    /// <summary>Writes the item's custom data into a ZDO, as a count and then each key and value.</summary>
    public static void SaveToZDO(ItemData itemData, ZDO zdo)
    {
        zdo.Set("dataCount", itemData.m_customData.Count.ToString());
        int index = 0;
        foreach (KeyValuePair<string, string> pair in itemData.m_customData)
        {
            zdo.Set("data_" + index, pair.Key);
            zdo.Set("data__" + index++, pair.Value);
        }
    }

    public static void LoadFromZDO(ItemData itemData, ZDO zdo)
    {
        itemData.m_customData.Clear();
        int count = int.Parse(zdo.GetString("dataCount", "0"));
        for (int index = 0; index < count; index++)
        {
            itemData.m_customData[zdo.GetString("data_" + index)] = zdo.GetString("data__" + index);
        }
    }

    public class ItemData
    {
        public SharedData m_shared = new SharedData();

        public Dictionary<string, string> m_customData = new Dictionary<string, string>();

        public GameObject m_dropPrefab;

        public int m_gridPos;

        /// <summary>A copy with its own custom data; the shared data stays shared.</summary>
        public ItemData Clone()
        {
            ItemData copy = (ItemData)MemberwiseClone();
            copy.m_customData = new Dictionary<string, string>(m_customData);
            return copy;
        }

        public string GetTooltip() => $"{m_shared.m_itemType}, skill {m_shared.m_skillType}";

        public enum ItemType
        {
            Material,
            Consumable,
            OneHandedWeapon,
            Bow,
            Shield,
            Ammo,
            TwoHandedWeapon,
            Tool,
            TwoHandedWeaponLeft,
            AmmoNonEquipable,
        }

        public class SharedData
        {
            public string m_name = string.Empty;

            public ItemType m_itemType;

            public Skills.SkillType m_skillType;

            public string m_ammoType = string.Empty;
        }
    }
}

public class ItemStand
{
    public ZNetView m_nview;

    /// <summary>Hangs an item: the stand keeps its prefab name and its custom data in the ZDO.</summary>
    public void AttachItem(ItemDrop.ItemData item)
    {
        m_nview.GetZDO().Set("item", item.m_dropPrefab.name);
        ItemDrop.SaveToZDO(item, m_nview.GetZDO());
    }

    public bool HaveAttachment() => GetAttachedItem() != string.Empty;

    public string GetAttachedItem() => m_nview.IsValid() ? m_nview.GetZDO().GetString("item") : string.Empty;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetHoverText()
    {
        string item = HaveAttachment() ? ObjectDB.instance.GetItemPrefab(GetAttachedItem()).GetComponent<ItemDrop>().m_itemData.m_shared.m_name : "empty";
        return Localization.instance.Localize("Item stand ( " + item + " )");
    }
}

public class ObjectDB
{
    public static ObjectDB instance;

    public List<GameObject> m_items = new List<GameObject>();

    public GameObject GetItemPrefab(string name) => m_items.Find(prefab => prefab.name == name);
}

public class Inventory
{
    private readonly List<ItemDrop.ItemData> m_inventory = new List<ItemDrop.ItemData>();

    /// <summary>Called on every change, so that the grids that show the inventory are drawn again.</summary>
    public Action m_onChanged;

    public bool ContainsItem(ItemDrop.ItemData item) => m_inventory.Contains(item);

    public void Changed() => m_onChanged?.Invoke();

    public List<ItemDrop.ItemData> GetAllItems() => m_inventory;

    public ItemDrop.ItemData GetItemAt(int pos) => m_inventory.Find(item => item.m_gridPos == pos);

    /// <summary>Puts the item in the first free slot.</summary>
    public void AddItem(ItemDrop.ItemData item)
    {
        item.m_gridPos = 0;
        while (GetItemAt(item.m_gridPos) != null)
        {
            item.m_gridPos++;
        }

        m_inventory.Add(item);
        Changed();
    }

    public void RemoveItem(ItemDrop.ItemData item)
    {
        if (m_inventory.Remove(item))
        {
            Changed();
        }
    }
}

public class Container
{
    public Inventory m_inventory = new Inventory();
}

public class UITooltip
{
    public string m_topic = string.Empty;

    public string m_text = string.Empty;

    public Transform m_anchor;

    public void Set(string topic, string text, Transform anchor)
    {
        m_topic = topic;
        m_text = text;
        m_anchor = anchor;
    }
}

public class InventoryGrid
{
    public Inventory m_inventory;

    public Transform m_tooltipAnchor;

    /// <summary>The game's own tooltip: the item's name as its title, and its details.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CreateItemTooltip(ItemDrop.ItemData item, UITooltip tooltip)
    {
        tooltip.Set(item?.m_shared.m_name ?? string.Empty, item?.GetTooltip() ?? string.Empty, m_tooltipAnchor);
    }
}

public class InventoryGui
{
    public static InventoryGui instance;

    public Container m_currentContainer;

    private bool m_visible;

    public static bool IsVisible() => instance != null && instance.m_visible;

    public void Show(Container container)
    {
        m_visible = true;
        m_currentContainer = container;
    }

    public void Hide()
    {
        m_visible = false;
        m_currentContainer = null;
    }

    /// <summary>The game's own right-click: the local player equips the item, or unequips it if held.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnRightClickItem(InventoryGrid grid, ItemDrop.ItemData item)
    {
        Player player = Player.m_localPlayer;
        if (item == null || player == null)
        {
            return;
        }

        if (player.IsItemEquiped(item))
        {
            player.UnequipItem(item);
        }
        else
        {
            player.EquipItem(item);
        }
    }
}
