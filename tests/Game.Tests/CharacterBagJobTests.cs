// The character and bag jobs the user's way: HUD buttons, the panels' own
// buttons and fields, on GameHarness with the default world's bag (world.json).
using System.Linq;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;
using Galletro.Client.Logic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection(GameHarness.Collection)]
public class CharacterBagJobTests
{
    const string UI = "UIRoot/UICamera/";
    const string Bag = UI + "CharacterMainPanel/AllPanel/Right/CharacterPanel/BagPanelMid/";
    const string Cells = Bag + "Left/BG_Top/Canvas/BgPanel/ScrollView/Viewport/Content/";
    const string ItemTip = UI + "ItemTipPanel/TipBG/Tab/Grid/SourceBtn(Clone)";
    const string EquipTip = UI + "EquipTipPanel/AllPanel/TipObject/MaskBG/Top/Grid/SourceBtn(Clone)";

    public CharacterBagJobTests() { GameHarness.Shared.CreateRoleAndEnter("ChrBag"); }

    static void OpenBag()
    {
        GameHarness.Click(UI + "PlayerMainPanel/bag");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<CharacterMainPanel>(), 2, 5));
        GameHarness.StepUntil(() => false, 0.3, 5);
    }

    /// <summary>Closes a panel with its own close button, as the user does (Job.Close skips UIManager, so a reopened
    /// CharacterMainPanel would keep the item array its OnClose emptied and fill no cells).</summary>
    static void CloseWith<T>(string button) where T : PanelLogic
    {
        if (GameHarness.IsOpen<T>()) GameHarness.Click(UI + button);
        Assert.True(GameHarness.StepUntil(() => !GameHarness.IsOpen<T>(), 2, 5));
    }

    static void CloseBag() => CloseWith<CharacterMainPanel>("CharacterMainPanel/ClosedBtn");

    /// <summary>Clicks a bag cell's picture and steps until its tip (T) opens.</summary>
    static void Tip<T>(string cell) where T : PanelLogic
    {
        // The shown cell of that name (cells recycled by an earlier fill stay, hidden, under the list).
        Transform shown = GameHarness.Find(Cells.TrimEnd('/')).transform.Cast<Transform>().FirstOrDefault(c => c.name == cell && c.gameObject.activeSelf);
        Assert.True(shown != null, string.Join(",", ShownCells()));
        shown.Find("ItemPic").GetComponent<Button>().OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<T>(), 2, 5));
    }

    /// <summary>The bag's item cells in the shown tab (cells with an item picture), by name.</summary>
    static string[] ShownCells()
        => GameHarness.Find(Cells.TrimEnd('/')).transform.Cast<Transform>()
            .Where(c => c.gameObject.activeSelf && c.Find("ItemPic") != null && c.name.Contains("_")).Select(c => c.name).ToArray();

    /// <summary>The text of a shown bag cell's count (ItemCount), or null when no such cell shows.</summary>
    static string CountOf(string cell)
    {
        Transform shown = GameHarness.Find(Cells.TrimEnd('/')).transform.Cast<Transform>().FirstOrDefault(c => c.name == cell && c.gameObject.activeSelf);
        return shown == null ? null : shown.Find("ItemCount").GetComponent<Text>().text;
    }

    static string Copper() => GameHarness.TextAt(UI + "MoneyTitlePanel/Root/Coin/Text");

    /// <summary>True when a floating system text with this key shows.</summary>
    static bool Shows(string key)
        => UIManager.HasPanel<SystemText>() && UIManager.GetPanelScript<SystemText>().GetComponentsInChildren<Text>(true).Any(t => t.text == key);

    [Fact]
    public void CharacterInfoShowsTheRolesHpAndExperience()
    {
        GameHarness.Click(UI + "PlayerMainPanel/character");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<CharacterMainPanel>(), 2, 5));
        const string Mid = UI + "CharacterMainPanel/AllPanel/Right/CharacterPanel/PropertyPanelMid/";
        Assert.Equal("1000", GameHarness.TextAt(Mid + "BG_Bottom/PropertyNumPanel/Viewport/Content/HP/BG/HPNum"));
        // PlayerExp 0 of PlayerUpgradeExp 100, shown in segments of UIShowLevelTimes (1).
        Assert.Equal("0/100", GameHarness.TextAt(Mid + "BG_Top/ExpPanel/ExpNum"));
        CloseBag();
    }

    [Fact]
    public void BagTabsListEachKindOfItem()
    {
        OpenBag();
        // (Other jobs of this role dress the helmet, sell the spare weapon, compose the gems and use the enchants: the world's answers change the bag,
        // which may hold no equipment by now.)
        GameHarness.Click(Bag + "Right/TabGrid/Equip");
        Assert.All(ShownCells(), c => Assert.StartsWith("Equip", c));
        GameHarness.Click(Bag + "Right/TabGrid/Material");
        Assert.Equal(new[] { "Item9002_0" }, ShownCells());
        GameHarness.Click(Bag + "Right/TabGrid/Other");
        Assert.Equal(new[] { "Item9001_0", "Item9003_1" }, ShownCells().Take(2));
        Assert.Contains("Jewel2001", string.Join(",", ShownCells()));
        Assert.DoesNotContain(ShownCells(), c => c.StartsWith("Equip") || c.StartsWith("Item9002"));
        CloseBag();
    }

    [Fact]
    public void SortAsksTheServerAndTakesNoClickDuringItsCooldown()
    {
        OpenBag();
        const string Sort = "CLIENT_CUSTOMMSG_CONTAINER(3) [int 1, int 17]";
        JobWire.Sends(Sort, () => GameHarness.Click(Bag + "Left/BG_Bottom/ClearUpBtn"));
        // The world's answer moves bag slots 13 and 20 up to 12 and 13, then says the sort is done, and the bag shows them there.
        Assert.True(GameHarness.StepUntil(() => CountOf("Item9303_11") == "1" && CountOf("Item9201_12") == "5", 2, 5), string.Join(",", ShownCells()));
        // BagClearCD (5 s): a second click within it sends nothing.
        int sorts = GameHarness.Shared.ServerLog.Count(l => l.Contains(Sort));
        GameHarness.Click(Bag + "Left/BG_Bottom/ClearUpBtn");
        GameHarness.StepUntil(() => false, 0.3, 5);
        Assert.Equal(sorts, GameHarness.Shared.ServerLog.Count(l => l.Contains(Sort)));
        CloseBag();
    }

    [Fact]
    public void ItemTipUsesSellsAndDresses()
    {
        OpenBag();
        // An item above the role's level: the tip's use button says so and sends nothing.
        Tip<ItemTipPanel>("Item9003_4");
        int before = GameHarness.Shared.ServerLog.Count;
        GameHarness.Click(ItemTip);
        Assert.True(GameHarness.StepUntil(() => Shows("ItemTipPanel_UseTip"), 2, 5));
        Assert.DoesNotContain(GameHarness.Shared.ServerLog.Skip(before), l => l.Contains("string \"b5\""));
        // Use (the tip's first button).
        Tip<ItemTipPanel>("Item9001_0");
        Assert.True(Job.Sends(() => GameHarness.Click(ItemTip), "CLIENT_CUSTOMMSG_TOOL_BOX(302) [int 6, string \"b1\", int 1, int 17]"));
        // The world's answer: one less of the stack of 3, and the use notice.
        Assert.True(GameHarness.StepUntil(() => CountOf("Item9001_0") == "2" && Shows("ItemTipPanel_UseTip2"), 2, 5));
        // Sell 2 of the stack (5, 3 once the compose job took 2, 7 once the loot's two were picked): the count panel shows the whole stack's price (5 each), then the confirm box.
        int stack = int.Parse(CountOf("Item9002_1"));
        Tip<ItemTipPanel>("Item9002_1");
        GameHarness.Click(ItemTip);
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<MUsePanel>(), 2, 5));
        Assert.Equal((5 * stack).ToString(), GameHarness.TextAt(UI + "MUsePanel/UseItemBg/Sell/Text"));
        GameHarness.Type(UI + "MUsePanel/UseItemBg/InputField", "2");
        GameHarness.Click(UI + "MUsePanel/UseItemBg/Confirm");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<SystemPrompt>(), 2, 5));
        Assert.True(Job.Sends(() => GameHarness.Click(UI + "SystemPrompt/sure"), "CLIENT_CUSTOMMSG_TOOL_BOX(302) [int 1, string \"b2\", int 2, int 17]"));
        // The world's answer: 3 left, and the copper (10000) up by their price.
        Assert.True(GameHarness.StepUntil(() => CountOf("Item9002_1") == "3" && Copper() == "10010", 2, 5));
        // Sell the spare weapon (bag slot 3): the tip's second button, after the confirm box.
        Tip<EquipTipPanel>("Equip10010_2");
        GameHarness.Click(EquipTip + "#2");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<SystemPrompt>(), 2, 5));
        Assert.True(Job.Sends(() => GameHarness.Click(UI + "SystemPrompt/sure"), "CLIENT_CUSTOMMSG_TOOL_BOX(302) [int 1, string \"b3\", int 1, int 17]"));
        // The world's answer: bag slot 3 empties.
        Assert.True(GameHarness.StepUntil(() => CountOf("Equip10010_2") == null, 2, 5));
        // Dress the helmet into equip slot 5.
        Tip<EquipTipPanel>("Equip10051_3");
        Assert.True(Job.Sends(() => GameHarness.Click(EquipTip), "CLIENT_CUSTOMMSG_CONTAINER(3) [int 5, int 17, int 4, int 1, int 5]"));
        // The world's answer: bag slot 4 empties, the helmet shows worn in equip slot 5.
        Transform worn = GameHarness.Find(UI + "CharacterMainPanel/AllPanel/Left/Grid/EquipEmpty5").transform;
        Assert.True(GameHarness.StepUntil(() => CountOf("Equip10051_3") == null && worn.Cast<Transform>().Any(c => c.gameObject.activeSelf && c.Find("ItemCount") != null), 2, 5));
        CloseBag();
    }

    /// <summary>The HUD's head opens the function menu; its melt button opens the workshop's strengthen tab on the first worn piece.</summary>
    static void OpenWorkshop()
    {
        GameObject melt = GameHarness.Find(UI + "PlayerMainPanel/RootNode/FunctionPanel/Mid/1/melt");
        if (!melt.activeInHierarchy)
            GameHarness.Click(UI + "PlayerMainPanel/HideNode/headbg");
        Assert.True(GameHarness.StepUntil(() => melt.activeInHierarchy, 2, 5));
        GameHarness.StepUntil(() => false, 0.6); // the HUD's buttons ignore a click within half a second of the last
        GameHarness.Click(UI + "PlayerMainPanel/RootNode/FunctionPanel/Mid/1/melt");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<CharacterMainPanel>(), 2, 5));
    }

    [Fact]
    public void StrengthenShowsItsCostAndAsksForTheWornWeapon()
    {
        OpenWorkshop();
        const string Part = UI + "CharacterMainPanel/AllPanel/Right/EquipPanel/StrengthenBottom/StrengthenPart/";
        // The green weapon (slot 1) at +0: level 1's cost (equipstrengthen row 1).
        Assert.Equal("100", GameHarness.TextAt(Part + "Bottom/MoneyItem/Text"));
        Assert.True(Job.Sends(() => GameHarness.Click(Part + "Bottom/StrengthenOne"), "CLIENT_CUSTOMMSG_EQUIP_STRENGTHEN(301) [int 0, int 1]"));
        // The world's answer (EquStrengthenRec): +1, and the next level's cost.
        Assert.True(GameHarness.StepUntil(() => GameHarness.TextAt(Part + "Top/ItemName/PropNum") == "+1", 2, 5));
        Assert.Equal("200", GameHarness.TextAt(Part + "Bottom/MoneyItem/Text"));
        // The auto strengthen: the world's answer takes it to +2.
        Assert.True(Job.Sends(() => GameHarness.Click(Part + "Bottom/StrengthenFive"), "CLIENT_CUSTOMMSG_EQUIP_STRENGTHEN(301) [int 1, int 1]"));
        Assert.True(GameHarness.StepUntil(() => GameHarness.TextAt(Part + "Top/ItemName/PropNum") == "+2", 2, 5));
        Assert.Equal("300", GameHarness.TextAt(Part + "Bottom/MoneyItem/Text"));
        CloseBag();
    }

    [Fact]
    public void LockedBagSlotsUnlockForGoldUpToTheClickedOne()
    {
        // The default bag holds 60 slots, 20 of them locked (40..59); a slot costs BagUnlockCost (10) gold, the role holds 100.
        OpenBag();
        GameHarness.Click(Bag + "Right/TabGrid/All");
        GameHarness.Click(Cells + "LockedItem_42/ItemFrame");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<SystemPrompt>(), 2, 5));
        // Slots 40..42 (30 gold): the request names the last one, counted from 1, in the bag (17).
        Assert.True(Job.Sends(() => GameHarness.Click(UI + "SystemPrompt/sure"), "CLIENT_CUSTOMMSG_TOOL_BOX(302) [int 2, int 43, int 17]"));
        // The world's answer: 17 slots locked, 70 gold left; slots 40..42 show open.
        Assert.True(GameHarness.StepUntil(() => ShownNamed("EmptyItem_42") && ShownNamed("LockedItem_43") && !ShownNamed("LockedItem_40"), 2, 5));
        Assert.Equal("70", GameHarness.TextAt(UI + "MoneyTitlePanel/Root/Money/Text"));
        // Slots 43..59 cost 170 gold: too little, the tip says so and nothing is sent.
        GameHarness.Click(Cells + "LockedItem_59/ItemFrame");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<SystemPrompt>(), 2, 5));
        int before = GameHarness.Shared.ServerLog.Count;
        GameHarness.Click(UI + "SystemPrompt/sure");
        Assert.True(GameHarness.StepUntil(() => Shows("ui_form_nation_official_module_35"), 2, 5));
        Assert.DoesNotContain(GameHarness.Shared.ServerLog.Skip(before), l => l.Contains("TOOL_BOX(302)"));
        // The tip also sends the role to the recharge page, shown once the world answers its mall query; its own close button closes it.
        Assert.True(GameHarness.StepUntil(() => UIManager.HasPanel<PayShoppingPanel>() && UIManager.GetPanelScript<PayShoppingPanel>().IsShow(), 5, 5));
        ShopPvpJobTests.MallShown();
        Assert.True(GameHarness.Find(UI + "PayShoppingPanel/BG/CharacterBottom/RechargeTab/Select").activeInHierarchy);
        CloseWith<PayShoppingPanel>("PayShoppingPanel/BG/BGItem1/ClosedBtn");
        CloseBag();
    }

    static bool ShownNamed(string cell) => GameHarness.Find(Cells.TrimEnd('/')).transform.Cast<Transform>().Any(c => c.name == cell && c.gameObject.activeSelf);

    [Fact]
    public void ExchangeTurnsTradeSilverOrGoldIntoCopper()
    {
        const string Ex = UI + "ExchangePanel/BG/";
        OpenBag();
        GameHarness.Click(UI + "MoneyTitlePanel/Root/Coin/btnAddCount");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<ExchangePanel>(), 2, 5));
        // 3 trade silver at 10 copper each (CapitalExchange row 1).
        GameHarness.Click(Ex + "Num/Plus");
        GameHarness.Click(Ex + "Num/Plus");
        Assert.Equal("30", GameHarness.TextAt(Ex + "ExchangeTip/NextCoin/Num"));
        int echoed = ChatModule.GetShowList(ChatType.System).Count(c => c.text == "ItemPick_1");
        Assert.True(Job.Sends(() => GameHarness.Click(Ex + "btnBuy"), "CLIENT_CUSTOMMSG_EXCHANGE_CAPITAL(111) [int 1, int 3]"));
        // The world's answer: copper 10030 and trade silver 997 (capital_rec), then copper (0) 30 received, echoed to the system chat; the panel closes.
        Assert.True(GameHarness.StepUntil(() => !GameHarness.IsOpen<ExchangePanel>(), 2, 5));
        Assert.True(GameHarness.StepUntil(() => ChatModule.GetShowList(ChatType.System).Count(c => c.text == "ItemPick_1") == echoed + 1, 2, 5));
        Assert.Equal("10030", Copper());
        Assert.Equal("997", GameHarness.TextAt(UI + "MoneyTitlePanel/Root/Silver/Text"));
        // Gold instead: the amount becomes the gold worth as much copper (1 trade silver = 10 copper -> 1 gold = 100 copper).
        GameHarness.Click(UI + "MoneyTitlePanel/Root/Coin/btnAddCount");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<ExchangePanel>(), 2, 5));
        GameHarness.Click(Ex + "ToggleGroup/SilverToggle");
        Assert.Equal("100", GameHarness.TextAt(Ex + "ExchangeTip/NextCoin/Num"));
        Assert.True(Job.Sends(() => GameHarness.Click(Ex + "btnBuy"), "CLIENT_CUSTOMMSG_EXCHANGE_CAPITAL(111) [int 2, int 1]"));
        Assert.True(GameHarness.StepUntil(() => !GameHarness.IsOpen<ExchangePanel>() && Copper() == "10100", 2, 5));
        CloseBag();
    }

    [Fact]
    public void TitlesAreListedWornAndTakenOff()
    {
        // The default world: titles 1 (worn, CurTitle) and 2 in title_rec; title 3 is not earned.
        const string Title = UI + "TitlePanel/MaskBG/Middle/";
        const string Prop = Title + "Content/RBG/TitleProp/";
        GameHarness.Click(UI + "PlayerMainPanel/title");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<TitlePanel>(), 2, 5));
        Transform list = GameHarness.Find(Title + "Content/LBG/Scroll View/Viewport/Content").transform;
        Transform[] titles = list.Cast<Transform>().Where(t => t.gameObject.activeSelf).ToArray();
        Assert.Equal(3, titles.Length);
        // The first (worn) is selected: its pack's HP shows, and it can be taken off.
        Assert.Equal("HPAdd+100\t", GameHarness.TextAt(Prop + "Prop"));
        Assert.True(Job.Sends(() => GameHarness.Click(Prop + "UnDress"), "CLIENT_CUSTOMMSG_TITLE(556) [int 2, int 1]"));
        // The world's answer (CurTitle 0): it is held, not worn, and can be worn again.
        Assert.True(GameHarness.StepUntil(() => !Worn(titles[0]) && GameHarness.Find(Prop + "Dress").activeSelf, 2, 5));
        // The second is earned: it can be worn.
        GameHarness.Click(UI + PathUnder(titles[1]));
        Assert.False(GameHarness.Find(Prop + "UnDress").activeSelf);
        Assert.True(Job.Sends(() => GameHarness.Click(Prop + "Dress"), "CLIENT_CUSTOMMSG_TITLE(556) [int 1, int 2]"));
        Assert.True(GameHarness.StepUntil(() => Worn(titles[1]) && GameHarness.Find(Prop + "UnDress").activeSelf, 2, 5));
        // The third is locked: neither button shows.
        GameHarness.Click(UI + PathUnder(titles[2]));
        Assert.Equal("title_condition_3", GameHarness.TextAt(Title + "Content/RBG/TitleDetail/ConditionText"));
        Assert.False(GameHarness.Find(Prop + "Dress").activeSelf);
        Assert.False(GameHarness.Find(Prop + "UnDress").activeSelf);
        // The special tab (type 3) lists only that one.
        GameHarness.Click(Title + "TypeTab/Type3");
        Assert.Single(list.Cast<Transform>().Where(t => t.gameObject.activeSelf));
        CloseWith<TitlePanel>("TitlePanel/MaskBG/Top/CloseBG/BtnClose");
    }

    static bool Worn(Transform title) => title.Find("State/Dressed").gameObject.activeSelf;

    /// <summary>The path of an object below UIRoot/UICamera/.</summary>
    static string PathUnder(Transform t) => t.parent.name == "UICamera" ? t.name : PathUnder(t.parent) + "/" + t.name;

    [Fact]
    public void GemsGoIntoTheWornWeaponsSlotsTheirTypeFits()
    {
        // The bag's gems: Jewel1001 (type 401, slot 1 of any piece) and Jewel2001 (type 402, slot 2, needs level 30).
        const string Mid = UI + "CharacterMainPanel/AllPanel/Right/EquipPanel/GemMountBottom/GemMountPart/Mid/";
        OpenWorkshop();
        GameHarness.Click(UI + "CharacterMainPanel/AllPanel/Right/Bottom/EquipBottom/GemMount");
        Transform gems = GameHarness.Find(Mid + "Right/Scroll View/Viewport/Content").transform;
        Transform gem = gems.Cast<Transform>().Single(g => g.gameObject.activeSelf);
        Assert.Equal("Jewel1001", gem.gameObject.FindChild<Text>("PropItem/textName").text);
        Assert.Equal("AttackAdd+10", gem.gameObject.FindChild<Text>("PropItem/Prop").text);
        // Into the weapon (equip slot 1), gem slot 1, from bag slot 6.
        Assert.True(Job.Sends(() => GameHarness.Click(UI + PathUnder(gem) + "/Button"), "CLIENT_CUSTOMMSG_JEWELINLAY(304) [int 1, int 6, int 1, int 1]"));
        // Slot 2 lists the other gem; the role is below its level: the tip says so and nothing is sent.
        GameHarness.Click(Mid + "Left/GemItem2/Button");
        gem = gems.Cast<Transform>().Single(g => g.gameObject.activeSelf);
        Assert.Equal("Jewel2001", gem.gameObject.FindChild<Text>("PropItem/textName").text);
        int before = GameHarness.Shared.ServerLog.Count;
        GameHarness.Click(UI + PathUnder(gem) + "/Button");
        Assert.True(GameHarness.StepUntil(() => Shows("GemMount_Error1"), 2, 5));
        Assert.DoesNotContain(GameHarness.Shared.ServerLog.Skip(before), l => l.Contains("JEWELINLAY(304)"));
        CloseBag();
    }

    [Fact]
    public void ComposeTurnsThreeGemsIntoTheNextLevelOrTwoItemsIntoOne()
    {
        // ItemCompose: 3 Jewel1001 -> Jewel1002 for 100 copper; 2 Item9002 -> Item9003 for 50. The role holds 10000 copper.
        const string Right = UI + "ComposePanel/NormalRoot/Right/ComposePanel/";
        OpenWorkshop();
        GameHarness.Click(UI + "CharacterMainPanel/AllPanel/Right/Bottom/EquipBottom/GemMount");
        GameHarness.Click(UI + "CharacterMainPanel/AllPanel/Right/EquipPanel/GemMountBottom/GemMountPart/CompoundBtn");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<ComposePanel>(), 2, 5));
        Assert.EndsWith("Jewel1002</color>", GameHarness.Find(UI + "ComposePanel/ComposeFrame").GetComponentsInChildren<Text>().Single(t => t.name == "ItemName").text);
        // 101 composes cost 10100 copper: too little, the tip says so and the exchange opens instead.
        GameHarness.Type(Right + "InputField", "101");
        int before = GameHarness.Shared.ServerLog.Count;
        GameHarness.Click(Right + "composeBtn");
        Assert.True(GameHarness.StepUntil(() => Shows("ui_form_guild_20"), 2, 5));
        Assert.DoesNotContain(GameHarness.Shared.ServerLog.Skip(before), l => l.Contains("JEWELINLAY(304)"));
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<ExchangePanel>(), 2, 5));
        CloseWith<ExchangePanel>("ExchangePanel/ClosedBtn");
        // One gem compose: Jewel1002 (index 2), once, from Jewel1001 (index 1) x3.
        GameHarness.Type(Right + "InputField", "1");
        Assert.True(Job.Sends(() => GameHarness.Click(Right + "composeBtn"), "CLIENT_CUSTOMMSG_JEWELINLAY(304) [int 3, int 2, int 1, int 1, int 1, int 3, int 0]"));
        // The world's answer: bag slot 6 holds one Jewel1002 instead of the three Jewel1001.
        Assert.True(GameHarness.StepUntil(() => ObjectManager.mRole.GetItemCountByItemId("Jewel1002") == 1 && ObjectManager.mRole.GetItemCountByItemId("Jewel1001") == 0, 2, 5));
        // The items' tab (top tab 1, sub tab 101): Item9002, 2 of them into one Item9003.
        Transform tabs = GameHarness.Find(UI + "ComposePanel/NormalRoot/Left/Scroll View/Viewport/Content").transform;
        Transform items = tabs.Cast<Transform>().First(t => t.gameObject.activeSelf && t.GetComponentsInChildren<Text>(true).Any(x => x.text == "Compose_TopTab1"));
        // (With no Jewel1001 left the gem tabs are gone and the items' tab may show open already: a click folds it, a second opens it.)
        GameHarness.Click(UI + PathUnder(items));
        if (!items.Find("SubTipContainer").Cast<Transform>().Any(t => t.gameObject.activeSelf))
            GameHarness.Click(UI + PathUnder(items));
        Transform sub = items.Find("SubTipContainer").Cast<Transform>().First(t => t.gameObject.activeSelf);
        GameHarness.Click(UI + PathUnder(sub));
        GameHarness.Type(Right + "InputField", "1");
        int made = ObjectManager.mRole.GetItemCountByItemId("Item9003");
        Assert.True(Job.Sends(() => GameHarness.Click(Right + "composeBtn"), "CLIENT_CUSTOMMSG_LEVEL_LOCK(315) [string \"Item9002\", int 0, int 2]"));
        // The world's answer: 3 Item9002 left, one more Item9003 (bag slot 14).
        Assert.True(GameHarness.StepUntil(() => ObjectManager.mRole.GetItemCountByItemId("Item9002") == 3 && ObjectManager.mRole.GetItemCountByItemId("Item9003") == made + 1, 2, 5));
        CloseWith<ComposePanel>("ComposePanel/backBtn");
        CloseBag();
    }

    [Fact]
    public void EnchantsFitTheWornWeaponButNotTheCloth()
    {
        // The bag's enchants Soul1001 and Soul1002 (bag slots 8, 9) are for weapons; EnchantCost 100 copper.
        const string Part = UI + "CharacterMainPanel/AllPanel/Right/EquipPanel/EnchantingBottom/EnchantingPart/NormalPanel/";
        OpenWorkshop();
        GameHarness.Click(UI + "CharacterMainPanel/AllPanel/Right/Bottom/EquipBottom/Enchant");
        Assert.Equal("<color=#3F4747>100</color>", GameHarness.TextAt(Part + "Bottom/Cost/Cost"));
        Transform[] souls = GameHarness.Find(Part + "Bottom/BG/Scroll View/Viewport/Content").transform.Cast<Transform>()
            .Where(c => c.gameObject.activeSelf && c.Find("ItemPic").gameObject.activeSelf).ToArray();
        Assert.Equal(2, souls.Length);
        // The list puts the higher class first (Soul1002, slot 9), chosen on opening.
        Assert.True(Job.Sends(() => GameHarness.Click(Part + "Bottom/EnchantBtn"), "CLIENT_CUSTOMMSG_SOUL_INLAY(305) [int 1, int 9, int 1]"));
        // The world's answer (EquStrengthenRec, the bag): the weapon shows its enchant, one enchant is left, and the button now infuses it.
        Assert.True(GameHarness.StepUntil(() => GameHarness.Find(Part + "Bottom/PropItem").activeSelf && GameHarness.TextAt(Part + "Bottom/EnchantBtn/Text") == "EnchantPanel_Perfusion", 2, 5));
        Assert.Single(GameHarness.Find(Part + "Bottom/BG/Scroll View/Viewport/Content").transform.Cast<Transform>()
            .Where(c => c.gameObject.activeSelf && c.Find("ItemPic").gameObject.activeSelf));
        // The cloth (slot 6, its worn item: the answer's refresh puts it after the slot's own children): no enchant fits it, so none is chosen; the button says so and sends nothing.
        Transform cloth = GameHarness.Find(UI + "CharacterMainPanel/AllPanel/Left/Grid/EquipEmpty6").transform.Cast<Transform>().First(c => c.gameObject.activeSelf && c.name.StartsWith("Prefab_NormalItem"));
        GameHarness.Click(UI + PathUnder(cloth) + "/ItemPic");
        int before = GameHarness.Shared.ServerLog.Count;
        GameHarness.Click(Part + "Bottom/EnchantBtn");
        Assert.True(GameHarness.StepUntil(() => Shows("EnchantPanel_Warning1"), 2, 5));
        Assert.DoesNotContain(GameHarness.Shared.ServerLog.Skip(before), l => l.Contains("SOUL_INLAY(305)"));
        CloseBag();
    }

    [Fact]
    public void EnchantPartHidesWhenAnotherTabIsChosen()
    {
        const string Bottom = UI + "CharacterMainPanel/AllPanel/Right/Bottom/EquipBottom/";
        OpenWorkshop();
        GameHarness.Click(Bottom + "Enchant");
        GameHarness.Click(Bottom + "Strengthen");
        Assert.False(GameHarness.Find(UI + "CharacterMainPanel/AllPanel/Right/EquipPanel/EnchantingBottom").activeSelf);
        CloseBag();
    }

    [Fact]
    public void FashionsAreUnlockedWithTheirItemsAndWorn()
    {
        // FashionMain: weapon Fash2011 and cloth Fash1011 need 2 Item9002 (the bag holds 5), cloth Fash1021 needs 10; each 100 copper.
        const string Panel = UI + "FashionPanel/";
        GameObject fashion = GameHarness.Find(UI + "PlayerMainPanel/RootNode/FunctionPanel/Mid/2/fashion");
        if (!fashion.activeInHierarchy)
            GameHarness.Click(UI + "PlayerMainPanel/HideNode/headbg");
        GameHarness.StepUntil(() => false, 0.6);
        GameHarness.Click(UI + "PlayerMainPanel/RootNode/FunctionPanel/Mid/2/fashion");
        Assert.True(GameHarness.StepUntil(() => GameHarness.IsOpen<FashionPanel>(), 2, 5));
        // The weapon tab first: its one fashion, unlocked from the get panel.
        Transform list = GameHarness.Find(Panel + "Root/Right/Scroll View/Viewport/Content").transform;
        Assert.Single(list.Cast<Transform>().Where(t => t.gameObject.activeSelf));
        GameHarness.Click(Panel + "Root/Right/DetailPart/Button/UnLockBtn");
        Assert.Equal("100", GameHarness.TextAt(Panel + "GetPanel/Root/ConsumMoneyTips/ConsumeValue"));
        Assert.True(Job.Sends(() => GameHarness.Click(Panel + "GetPanel/ConfirmBtn"), "CLIENT_CUSTOMMSG_FASHION(225) [int 1, string \"Fash2011\"]"));
        // The world's answer (fashion_unlock_rec): it is held, and can be worn.
        Assert.True(GameHarness.StepUntil(() => GameHarness.Find(Panel + "Root/Right/DetailPart/Button/EquipBtn").activeSelf && !GameHarness.Find(Panel + "Root/Right/DetailPart/Button/UnLockBtn").activeSelf, 2, 5));
        // The cloth tab: two fashions; the first is unlocked already (fashion_unlock_rec) and can be worn;
        // the second needs more items than the bag holds.
        GameHarness.Click(Panel + "Root/Left/FuncBtns/ClothBtn");
        Transform[] cloths = list.Cast<Transform>().Where(t => t.gameObject.activeSelf).ToArray();
        Assert.Equal(2, cloths.Length);
        Assert.Equal(new[] { true, false }, cloths.Select(c => c.Find("Selected").gameObject.activeSelf));
        Assert.False(GameHarness.Find(Panel + "Root/Right/DetailPart/Button/UnLockBtn").activeSelf);
        // Its next star's need (FashionStar: Item9002:2) is one line.
        Assert.Single(GameHarness.TextAt(Panel + "Root/Right/DetailPart/UnLockPart/UnLockDes2").Split('\n', System.StringSplitOptions.RemoveEmptyEntries));
        Assert.True(Job.Sends(() => GameHarness.Click(Panel + "Root/Right/DetailPart/Button/EquipBtn"), "CLIENT_CUSTOMMSG_FASHION(225) [int 2, string \"Fash1011\"]"));
        // The world's answer (fashion_rec): it is worn, so the button takes it off.
        Assert.True(GameHarness.StepUntil(() => GameHarness.Find(Panel + "Root/Right/DetailPart/Button/FuncBtn").activeSelf, 2, 5));
        Assert.Equal("FashionPanel_UnLoad", GameHarness.TextAt(Panel + "Root/Right/DetailPart/Button/FuncBtn/Text"));
        GameHarness.Click(UI + PathUnder(cloths[1]) + "/Icon");
        GameHarness.StepUntil(() => false, 1.1); // the unlock button takes one click a second
        GameHarness.Click(Panel + "Root/Right/DetailPart/Button/UnLockBtn");
        int before = GameHarness.Shared.ServerLog.Count;
        GameHarness.Click(Panel + "GetPanel/ConfirmBtn");
        Assert.True(GameHarness.StepUntil(() => Shows("MountPanel_NeedMoreItem"), 2, 5));
        Assert.DoesNotContain(GameHarness.Shared.ServerLog.Skip(before), l => l.Contains("FASHION(225)"));
        // The server's unlock row for it (type 1, id, star 0; SM_RECORD_ADDROW): it is held, and can be worn.
        GameServer.World world = GameHarness.Shared.Server.World;
        int rec = world.RecordIndex("fashion_unlock_rec");
        StoreArchive ar = StoreArchive.Load(new byte[64], 64);
        string[] row = { "1", "Fash1021", "0" };
        for (int i = 0; i < row.Length; i++) GameServer.World.WriteValue(ar, world.Records[rec].Value[i], row[i]);
        ObjectID role = new ObjectID(world.PlayerId.M_nIdent, world.PlayerId.M_nSerial);
        ((GameCore)Instance.Get<Game>().GetCore()).OnRecordAddRow(0, ref role, rec, 0, 1, LoadArchive.Load(ar.GetData(), ar.GetOffset()));
        Assert.True(GameHarness.StepUntil(() => GameHarness.Find(Panel + "Root/Right/DetailPart/Button/EquipBtn").activeSelf && !GameHarness.Find(Panel + "Root/Right/DetailPart/Button/UnLockBtn").activeSelf, 2, 5));
        CloseWith<FashionPanel>("FashionPanel/Root/ClosedBtn");
    }
}
