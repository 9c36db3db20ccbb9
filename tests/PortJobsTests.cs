using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

// The port jobs from the start, each in a host process of its own: a new game, the intro begun, and the intro's warp to the
// starter port (TravelController.WarpToSilberblum, which the intro's end calls), then the port's own buttons and panels.
public class PortJobsTests
{
    static readonly string[] ToPort =
    {
        "frames 300", "call MainMenuController BeginNewGame", "frames 300", "call TravelController WarpToSilberblum", "frames 900",
    };

    static string Run(params string[] commands)
    {
        var saves = HostRun.Saves();
        try { return HostRun.Run(saves, HostRun.NewGame.Concat(ToPort).Concat(commands).Append("quit").ToArray()); }
        finally { if (Directory.Exists(saves)) Directory.Delete(saves, true); }
    }

    // A district's button (its click wired to OnClickActionButton) opens its panel, a facility's button in it runs the
    // facility's connection.
    static string[] District(string district) => new[] { $"call ActionButton@{district}Button OnClickActionButton", "frames 30" };
    static string[] Open(string district, string facility) =>
        District(district).Concat(new[] { $"call Button@{facility}Button/button OnSubmit null", "frames 60" }).ToArray();

    // A left click on a CustomButton: the mouse button released this frame, then the click.
    static string[] Click(string button) =>
        new[] { "click left", "frames 1", $"call CustomButton@{button} OnPointerClick null", "frames 10" };

    // The store's offers in the order it lists them (airframes, then by rank and name), then the player's hold.
    const string Offer = "TradingItemButton(Clone)";
    const int Frigate = 0, Crate = 12, Ration = 13, HoldCrate = 14, HoldRation = 15; // the officers for hire (1, 2) follow the frigate
    const string Money = "call TextMeshProUGUI@currentMissionText get_text";
    const string Speech = "call TextMeshProUGUI@PersistenceScene/messageText get_text"; // the merchant's speech bubble

    static string[] Steps(params object[] steps) => steps.SelectMany(s => s as string[] ?? new[] { (string)s }).ToArray();

    // A new game docked and left; a file of the autosave taken on docking changed as a voyage or won battles change it; then
    // a second start continues it into the port.
    static string Resume(string file, Action<JObject> change, params object[] steps)
    {
        var saves = HostRun.Saves();
        try
        {
            HostRun.Run(saves, HostRun.NewGame.Concat(ToPort).Append("quit").ToArray());
            var path = Path.Combine(saves, "AKA", "a1", file);
            var save = JObject.Parse(File.ReadAllText(path));
            change(save);
            File.WriteAllText(path, save.ToString());
            return HostRun.Run(saves, Steps("frames 300", "key Space", "frames 300", "call MainMenuController ContinueGame", "frames 1500").Concat(Steps(steps)).Append("quit").ToArray());
        }
        finally { if (Directory.Exists(saves)) Directory.Delete(saves, true); }
    }

    // The districts of the starter port and each facility's panel, opened by their buttons.
    [Fact]
    public void EachFacilityOpensFromItsDistrict()
    {
        var output = Run(Steps(
            Open("CommunityPlaza", "TradingHouse"), "call PersistencePanel GetFirstPopup", "call MerchantPanel ClosePopup", "frames 30",
            Open("CommunityPlaza", "HarbourMaster"), "call PersistencePanel GetFirstPopup", "call FacilityQuestPanel ClosePopup", "frames 30",
            Open("Manufactories", "Workshop"), "call PersistencePanel GetFirstPopup", "call ProductionFacilityPanel ClosePopup", "frames 30",
            Open("Warehouse", "WarehouseStorage"), "call PersistencePanel GetFirstPopup", "call WarehouseStoragePanel ClosePopup", "frames 30",
            Open("Dock", "Hangar"), "call PersistencePanel GetFirstPopup", "call ShipsRosterPanel ClosePopup", "frames 30",
            Open("Dock", "SupplyDepot"), "call SupplyStationPanel get_IsPopupShowing"));
        Assert.DoesNotContain("Exception", output);
        foreach (var panel in new[] { "merchantPanel (MerchantPanel)", "facilityQuestPanel (FacilityQuestPanel)", "factoryPanel (ProductionFacilityPanel)",
                     "warehouseStoragePanel (WarehouseStoragePanel)", "shipsRosterPanel (ShipsRosterPanel)" })
            Assert.Contains("[host] PersistencePanel.GetFirstPopup returned " + panel, output);
        Assert.Contains("[host] SupplyStationPanel.get_IsPopupShowing returned True", output);
    }

    // Two ration packs bought and one sold: the money and the stocks change when the trade closes; the frigate then costs
    // more than is left and is refused, in the merchant's line for it.
    [Fact]
    public void BuyingTwoItemsAndSellingOneChangesMoneyAndStock()
    {
        var output = Run(Steps(
            Open("CommunityPlaza", "TradingHouse"),
            $"call TextMeshProUGUI@{Offer}/itemNameText#{Frigate} get_text", $"call TextMeshProUGUI@{Offer}/itemNameText#{Ration} get_text",
            Click($"{Offer}/button#{Ration}"), Click($"{Offer}/button#{Ration}"),
            $"call TradingItemButton@{Offer}#{HoldRation} get_RefID", Click($"{Offer}/button#{HoldRation}"), Click($"{Offer}/button#{Frigate}"),
            "frames 60", Speech, "call MerchantPanel ClosePopup", "frames 30", Money,
            Open("CommunityPlaza", "TradingHouse"),
            $"call TextMeshProUGUI@{Offer}/stackableCountText#{Frigate} get_text", $"call TextMeshProUGUI@{Offer}/stackableCountText#{Ration} get_text",
            $"call TextMeshProUGUI@{Offer}/stackableCountText#{HoldRation} get_text"));
        Assert.DoesNotContain("Exception", output);
        Assert.Contains($"[host] TextMeshProUGUI@{Offer}/itemNameText#{Frigate}.get_text returned Tramp Frigate", output);
        Assert.Contains($"[host] TextMeshProUGUI@{Offer}/itemNameText#{Ration}.get_text returned Ration Pack", output);
        Assert.Contains($"[host] TradingItemButton@{Offer}#{HoldRation}.get_RefID returned ration_pack", output);
        Assert.Contains("[host] TextMeshProUGUI@PersistenceScene/messageText.get_text returned merchant_playerfund", output);
        Assert.Contains("[host] TextMeshProUGUI@currentMissionText.get_text returned 976", output);
        Assert.Contains($"[host] TextMeshProUGUI@{Offer}/stackableCountText#{Frigate}.get_text returned 1", output);
        Assert.Contains($"[host] TextMeshProUGUI@{Offer}/stackableCountText#{Ration}.get_text returned 8", output);
        Assert.Contains($"[host] TextMeshProUGUI@{Offer}/stackableCountText#{HoldRation}.get_text returned 2", output);
    }

    // The warehouse's next level takes 300 and two supply crates: with one crate the upgrade is refused, with two more
    // bought it is made and takes its cost.
    [Fact]
    public void AnUpgradeIsRefusedThenMade()
    {
        const string Level = "call TextMeshProUGUI@WarehouseStorageButton/levelText get_text";
        var output = Run(Steps(
            District("Warehouse"), Level,
            "call Button@WarehouseStorageButton/upgradeButton OnSubmit null", "frames 10", Level, Money,
            Open("CommunityPlaza", "TradingHouse"), Click($"{Offer}/button#{Crate}"), Click($"{Offer}/button#{Crate}"), "call MerchantPanel ClosePopup", "frames 30", Money,
            District("Warehouse"),
            "call Button@WarehouseStorageButton/upgradeButton OnSubmit null", "frames 10", Level, Money));
        Assert.DoesNotContain("Exception", output);
        var levels = output.Split('\n').Where(l => l.StartsWith("[host] TextMeshProUGUI@WarehouseStorageButton/levelText")).ToArray();
        Assert.Equal(new[] { "(1/2)", "(1/2)", "(2/2)" }, levels.Select(l => l.Substring(l.IndexOf('('))).ToArray());
        Assert.Equal(new[] { "1,000", "900", "600" }, output.Split('\n').Where(l => l.StartsWith("[host] TextMeshProUGUI@currentMissionText")).Select(l => l.Split(' ').Last()).ToArray());
    }

    // A supply crate moves from the ship's hold to the warehouse and back, then to the warehouse again, where it is
    // discarded (the panel's dump mode shows a discard button on each stack it holds).
    [Fact]
    public void ItemsMoveBetweenShipAndWarehouseAndAreDiscarded()
    {
        const string Slot = "PersistenceScene/partGrpParent/InventoryItemToggle(Clone)";
        const string Hold = "call InventoryItemToggle@" + Slot + "#0 get_ItemId";
        const string Discard = "InventoryItemToggle(Clone)/dumpButton";
        var output = Run(Steps(
            Open("Warehouse", "WarehouseStorage"), Hold,
            Click($"{Slot}/normalButton#0"), Hold, $"call InventoryItemToggle@{Slot}#25 get_ItemId",
            Click($"{Slot}/normalButton#25"), Hold,
            Click($"{Slot}/normalButton#0"), Hold,
            "call Toggle@dumpToggle set_isOn true", "frames 5", $"list {Discard}:",
            $"call Button@{Discard} OnSubmit null", "frames 10", "# discarded", $"list {Discard}:"));
        Assert.DoesNotContain("Exception", output);
        var ids = output.Split('\n').Where(l => l.StartsWith("[host] InventoryItemToggle@")).Select(l => l.Split(' ').Last()).ToArray();
        Assert.Equal(new[] { "supply_crate", "ration_pack", "supply_crate", "supply_crate", "ration_pack" }, ids);
        var discard = $"[PersistenceScene] partGrpParent/{Discard}: RectTransform, Button";
        var lists = output.Split("scene PersistenceScene");
        Assert.Contains(discard, lists[1]);
        Assert.DoesNotContain(discard, lists[2]);
    }

    // The workshop before it is built needs an upgrade: its order controls are hidden and a press on the order button places
    // nothing.
    [Fact]
    public void AnUnbuiltWorkshopHidesItsOrderButton()
    {
        var output = Run(Steps(Open("Manufactories", "Workshop"), "call Button@placeOrderButton get_isActiveAndEnabled",
            "call Button@placeOrderButton OnSubmit null", "frames 30"));
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("[host] Button@placeOrderButton.get_isActiveAndEnabled returned False", output);
    }

    // The workshop is built, its one recipe ordered: the order waits while the warehouse holds no supply crate, starts once
    // one is moved there, and after an hour's rest (game time passing) its four ration packs are in the warehouse.
    [Fact]
    public void ACraftOrderDeliversAfterGameTimePasses()
    {
        const string Status = "call TextMeshProUGUI@CurrentProductionRow/statusText get_text";
        const string Slot = "PersistenceScene/partGrpParent/InventoryItemToggle(Clone)";
        var output = Run(Steps(
            District("Manufactories"), "call Button@WorkshopButton/upgradeButton OnSubmit null", "frames 10",
            "call Button@WorkshopButton/button OnSubmit null", "frames 60", "call Button@placeOrderButton OnSubmit null", "frames 30", Status,
            "call ProductionFacilityPanel ClosePopup", "frames 30",
            Open("Warehouse", "WarehouseStorage"), Click($"{Slot}/normalButton#0"), "call WarehouseStoragePanel ClosePopup", "frames 30",
            Open("Manufactories", "Workshop"), Status, "call ProductionFacilityPanel ClosePopup", "frames 30",
            Open("Dock", "SupplyDepot"), "call Button@plusHourButton OnSubmit null", "frames 5", "call Button@nightRestButton OnSubmit null", "frames 600",
            Open("Warehouse", "WarehouseStorage"), $"call InventoryItemToggle@{Slot}#25 get_ItemId", $"call TextMeshProUGUI@{Slot}/stackableCountText#25 get_text"));
        Assert.DoesNotContain("Exception", output);
        var status = output.Split('\n').Where(l => l.StartsWith("[host] TextMeshProUGUI@CurrentProductionRow/statusText")).Select(l => l.Split(' ').Last()).ToArray();
        Assert.Equal(new[] { "production_status_onhold", "production_status_inprogress" }, status);
        Assert.Contains($"[host] InventoryItemToggle@{Slot}#25.get_ItemId returned ration_pack", output);
        Assert.Contains($"[host] TextMeshProUGUI@{Slot}/stackableCountText#25.get_text returned 4", output);
    }

    // After a voyage that burnt 200 of the fleet's 600 fuel the supply station's refill is paid for; the fleet is then full
    // and a refill is refused; an hour's rest is paid for (the crew's pay) and passes the clock an hour on.
    [Fact]
    public void ARefillIsPaidForThenRefusedForAFullFleetAndARestIsPaidFor()
    {
        string[] Refill = { "call Button@refillAllButton OnSubmit null", "frames 1", "call Button@payButton OnSubmit null", "frames 5", Money };
        var output = Resume("ShipDetails", save => save["ShipDetails"]["0"]["ShipDetail"][0]["Fuel"] = 400,
            Open("Dock", "SupplyDepot"), "call TextMeshProUGUI@totalCostTxt get_text", Refill, "call Button@refillAllButton get_interactable", Refill,
            "call Button@plusHourButton OnSubmit null", "frames 5", "call TextMeshProUGUI@PORT/restCostTxt get_text",
            "call Button@nightRestButton OnSubmit null", "frames 600", Money);
        Assert.DoesNotContain("Exception", output);
        Assert.Equal(new[] { "960", "960", "900" }, output.Split('\n').Where(l => l.StartsWith("[host] TextMeshProUGUI@currentMissionText")).Select(l => l.Split(' ').Last()).ToArray());
        Assert.Contains("[host] Button@refillAllButton.get_interactable returned False", output);
        Assert.Contains("[host] TextMeshProUGUI@PORT/restCostTxt.get_text returned 60", output);
    }

    // The flagship short of crew (50 of 60, after losses) with the second-hand frigate as escort: its handle drawn up to 58 takes
    // 8 crew from the escort; a full refill of the fleet's 10 missing crew is paid for and fills both ships.
    [Fact]
    public void AFullCrewRefillOverflowingTheFlagshipFillsTheEscortToo()
    {
        const string Flagship = "call TextMeshProUGUI@flagShipCrewAmountTxt get_text", Escort = "call TextMeshProUGUI@posOneCrewAmountTxt get_text";
        var output = Resume("GameSession", save => save["GameSession"]["PlayerFlagshipState"]["ShipCrew"][0]["_value"] = 50,
            HostRun.BuyTheSecondHandFrigate, Open("Dock", "SupplyDepot"),
            "call OnCrewHandleClicked@HoldingFlag SetHolding true", "call Slider@flagShipCrewSlider set_value 58", "call CrewRefillGroup OnFlagshipAmountChange",
            "call OnCrewHandleClicked@HoldingFlag SetHolding false", Flagship, Escort,
            "call Button@refillAllButton OnSubmit null", "frames 1", "call TextMeshProUGUI@totalCostTxt get_text", "call Button@payButton OnSubmit null", "frames 5",
            Flagship, Escort, Money);
        Assert.DoesNotContain("Exception", output);
        string[] Crew(string field) => output.Split('\n').Where(l => l.StartsWith($"[host] TextMeshProUGUI@{field}.get_text")).Select(l => l.Split(' ').Last()).ToArray();
        Assert.Equal(new[] { "58", "60" }, Crew("flagShipCrewAmountTxt"));
        Assert.Equal(new[] { "52", "60" }, Crew("posOneCrewAmountTxt"));
        Assert.Contains("[host] TextMeshProUGUI@totalCostTxt.get_text returned 50", output);
        Assert.Contains("[host] TextMeshProUGUI@currentMissionText.get_text returned 26", output);
    }

    // The harbour master's line: the first quest is accepted and hands over a contract, which the journal lists; the second
    // wants two ration packs and the contract, so with one pack it cannot be delivered; with another bought it is
    // delivered, pays 300 and recruits a gunner, who takes the gunner's post on the flagship's bridge (the roster's second
    // officer slot), and the journal no longer lists the contract.
    [Fact]
    public void AQuestIsAcceptedDeliveredAndRewardedAndShowsInTheQuestLog()
    {
        const string Quest = "call TextMeshProUGUI@PORT/questNameText get_text";
        const string Deliver = "Button@PORT/deliveryButton";
        const string Log = "call QuestLogTab@QuestLogTabs[0] get_isActiveAndEnabled";
        var output = Run(Steps(
            Open("CommunityPlaza", "HarbourMaster"), Quest, $"call {Deliver} OnSubmit null", "frames 400", Quest, $"call {Deliver} get_interactable",
            "call FacilityQuestPanel ClosePopup", "frames 30",
            "call PersistencePanel OpenQuestLog", "frames 30", Log, "call QuestLogManager ContainedItemID harbour_contract", "call QuestLogPanel ClosePopup", "frames 30",
            Open("CommunityPlaza", "TradingHouse"), Click($"{Offer}/button#{Ration}"), "call MerchantPanel ClosePopup", "frames 30", Money,
            Open("CommunityPlaza", "HarbourMaster"), $"call {Deliver} get_interactable", $"call {Deliver} OnSubmit null", "frames 400", Money,
            "call FacilityQuestPanel ClosePopup", "frames 30",
            "call PersistencePanel OpenQuestLog", "frames 30", Log, "call QuestLogManager ContainedItemID harbour_contract",
            "call QuestLogPanel ClosePopup", "frames 30", "call PersistencePanel OpenOfficerCareer", "frames 60", "list \"Portrait \"",
            "call OfficerRosterPanel ClosePopup", "frames 30", "call PersistencePanel OpenShipRoster", "frames 60", "call \"Image@1 Slot 1/officerIcon\" get_enabled"));
        Assert.DoesNotContain("Exception", output);
        var quests = output.Split('\n').Where(l => l.StartsWith("[host] TextMeshProUGUI@PORT/questNameText")).Select(l => l.Substring(l.IndexOf("returned") + 9)).ToArray();
        Assert.Equal(new[] { "Work at the harbour", "Rations for the crews" }, quests);
        var delivery = output.Split('\n').Where(l => l.StartsWith($"[host] {Deliver}.get_interactable")).Select(l => l.Split(' ').Last()).ToArray();
        Assert.Equal(new[] { "False", "True" }, delivery);
        var log = output.Split('\n').Where(l => l.StartsWith("[host] QuestLog")).Select(l => l.Split(' ').Last()).ToArray();
        Assert.Equal(new[] { "True", "True", "False", "False" }, log);
        Assert.Equal(new[] { "980", "1,280" }, output.Split('\n').Where(l => l.StartsWith("[host] TextMeshProUGUI@currentMissionText")).Select(l => l.Split(' ').Last()).ToArray());
        Assert.Contains("[PersistenceScene] Portrait 1: RectTransform, OfficerLabelTemplate", output);
        Assert.Contains("[host] Image@1 Slot 1/officerIcon.get_enabled returned True", output);
    }

    // The officer hover panel shows an officer's skills and traits in its icons (an icon hovered shows its skill's name): the
    // engineer for hire at the trading house (offer 2, a fresh level 1) Guns Overload and Salvager; the navigator (offer 1)
    // is hired, and the harbour master's second quest recruits Hans; in the roster the captain shows Full Assault, Hans
    // Fire at Will, the navigator after him Focus Fire and Haggler, and Hans hovered again no trait.
    [Fact]
    public void HoveringAnOfficerShowsTheirSkillsAndTraits()
    {
        const string Deliver = "call Button@PORT/deliveryButton OnSubmit null";
        static string[] Skill(string icon) => new[] { $"call SkillLevelIcon@officerHoverDetailPanel/{icon} OnPointerEnter null", "call TextMeshProUGUI@PersistenceScene/skillNameText get_text" };
        const string Trait = "officerHoverDetailPanel/passiveSkillIcons[0]";
        var output = Run(Steps(
            Open("CommunityPlaza", "HarbourMaster"), Deliver, "frames 400", "call FacilityQuestPanel ClosePopup", "frames 30",
            Open("CommunityPlaza", "TradingHouse"), $"call TradingItemButton@{Offer}#2 OnPointerEnter null", Skill("activeSkillIcons[0]"), Skill("passiveSkillIcons[0]"),
            Click($"{Offer}/button#{Ration}"), Click($"{Offer}/button#1"), "call MerchantPanel ClosePopup", "frames 30",
            Open("CommunityPlaza", "HarbourMaster"), Deliver, "frames 400", "call FacilityQuestPanel ClosePopup", "frames 30", "call PersistencePanel OpenShipRoster", "frames 60",
            "call \"OfficerSlotButton@1 Slot 0\" OnPointerEnter null", Skill("activeSkillIcons[0]"), "call \"OfficerSlotButton@1 Slot 1\" OnPointerEnter null", Skill("activeSkillIcons[0]"),
            "call \"OfficerSlotButton@1 Slot 2\" OnPointerEnter null", Skill("activeSkillIcons[0]"), Skill("passiveSkillIcons[0]"), $"list {Trait}",
            "call \"OfficerSlotButton@1 Slot 1\" OnPointerEnter null", $"list {Trait}"));
        Assert.DoesNotContain("Exception", output);
        Assert.Equal(new[] { "Guns Overload", "Salvager", "Full Assault", "Fire at Will", "Focus Fire", "Haggler" },
            output.Split('\n').Where(l => l.StartsWith("[host] TextMeshProUGUI@PersistenceScene/skillNameText")).Select(l => l.Substring(l.IndexOf("returned") + 9)).ToArray());
        Assert.Equal(new[] { false, true }, output.Split('\n').Where(l => l.StartsWith("[PersistenceScene] " + Trait)).Select(l => l.Contains("(inactive)")));
    }

    // The fleet's crates: a fuel crate and an ammunition crate bought at the armoury (its offers past the four weapons, by name)
    // show their buttons in TRAVEL; with the tanks below capacity (400 of 600 fuel, 100 of 200 ammunition) a press on each opens
    // its crate: the tank fills up to its capacity (a crate holds more) and the crate leaves the hold, its button with it.
    [Fact]
    public void CratesBoughtInPortFillTheTanksInTravel()
    {
        const int AmmoCrate = 4, FuelCrate = 6;
        string[] Tanks = { "call Button@TRAVEL/playerFuelButton get_isActiveAndEnabled", "call Button@TRAVEL/playerAmmoButton get_isActiveAndEnabled",
            "call TextMeshProUGUI@TRAVEL/fuelBar/text get_text", "call TextMeshProUGUI@TRAVEL/ammoBar/text get_text" };
        var output = Resume("ShipDetails", save => { save["ShipDetails"]["0"]["ShipDetail"][0]["Fuel"] = 400; save["ShipDetails"]["0"]["ShipDetail"][0]["Ammo"] = 100; },
            Open("Shipyard", "Armoury"), Click($"{Offer}/button#{AmmoCrate}"), Click($"{Offer}/button#{FuelCrate}"), "call MerchantPanel ClosePopup", "frames 30",
            "call PortController LeavePort", "frames 900", Tanks, "call Button@TRAVEL/playerFuelButton OnSubmit null", "call Button@TRAVEL/playerAmmoButton OnSubmit null",
            "frames 300", Tanks);
        Assert.DoesNotContain("Exception", output);
        Assert.Equal(new[] { "True", "True", "400", "100", "False", "False", "600", "200" },
            output.Split('\n').Where(l => l.StartsWith("[host] Button@TRAVEL/player") || l.StartsWith("[host] TextMeshProUGUI@TRAVEL/")).Select(l => l.Split(' ').Last()).ToArray());
    }

    // The harbour master's first quest guides to the harbour (port 0): once it is taken, the harbour's button on the world map
    // is the quest's marker.
    [Fact]
    public void TheFirstQuestMarksTheHarbourOnTheWorldMap()
    {
        const string Marker = "call LocationPointButton@Harbour_0 get_IsQuestMarker";
        var output = Run(Steps(Marker, Open("CommunityPlaza", "HarbourMaster"), "call Button@PORT/deliveryButton OnSubmit null", "frames 400", Marker));
        Assert.DoesNotContain("Exception", output);
        Assert.Equal(new[] { "False", "True" }, output.Split('\n').Where(l => l.StartsWith("[host] LocationPointButton@Harbour_0")).Select(l => l.Split(' ').Last()).ToArray());
    }

    // The harbour master's contract guides: once the first quest hands it over, the objective panel shows its objective; the
    // storyline's first act lists the task it and the second quest's reference tick, ticked once the quest line is done.
    [Fact]
    public void TheQuestLinesContractShowsItsObjectiveAndTicksTheStorylinesTask()
    {
        string[] Deliver = Steps(Open("CommunityPlaza", "HarbourMaster"), "call Button@PORT/deliveryButton OnSubmit null", "frames 400", "call FacilityQuestPanel ClosePopup", "frames 30");
        string[] Storyline = { "call PersistencePanel OpenStoryline", "frames 60", "call TextMeshProUGUI@StoryLineTab(Clone)/detailTab get_text",
            "call Image@StoryLineTab(Clone)/checkIcon get_isActiveAndEnabled", "call StoryLinePanel ClosePopup", "frames 30" };
        var output = Run(Steps(Deliver, "call ObjectivePanel get_IsShowing", "call TextMeshProUGUI@objectiveText get_text", Storyline,
            Open("CommunityPlaza", "TradingHouse"), Click($"{Offer}/button#{Ration}"), "call MerchantPanel ClosePopup", "frames 30", Deliver, Storyline));
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("[host] ObjectivePanel.get_IsShowing returned True", output);
        Assert.Contains("[host] TextMeshProUGUI@objectiveText.get_text returned Bring two ration packs to the harbour master.", output);
        Assert.Contains("[host] TextMeshProUGUI@StoryLineTab(Clone)/detailTab.get_text returned Supply the harbour's crews", output);
        Assert.Equal(new[] { "False", "True" }, output.Split('\n').Where(l => l.StartsWith("[host] Image@StoryLineTab(Clone)/checkIcon")).Select(l => l.Split(' ').Last()).ToArray());
    }

    // The captain, back from five won battles (the experience they give), needs two ration packs for level 2: with the
    // hold's one the promote button is refused; with another bought she is promoted.
    [Fact]
    public void AnOfficerIsRefusedPromotionThenPromoted()
    {
        string[] Career = { "call PersistencePanel OpenOfficerCareer", "frames 60", "call OfficerDetailPanel SwitchCareerTab true", "frames 10",
            "call TextMeshProUGUI@lvTxt get_text", "call Button@promoteBtn get_interactable" };
        var output = Resume("OfficerWorld", save => save["Officers"]["0"]["CurrentEXP"][0]["_value"] = 5,
            Career, "call OfficerRosterPanel ClosePopup", "frames 30",
            Open("CommunityPlaza", "TradingHouse"), Click($"{Offer}/button#{Ration}"), "call MerchantPanel ClosePopup", "frames 30", Career,
            "call Button@promoteBtn OnSubmit null", "frames 10", "call Button@rightBtn OnSubmit null", "frames 60",
            "call Button@middleBtn OnSubmit null", "frames 60", "call TextMeshProUGUI@lvTxt get_text");
        Assert.DoesNotContain("Exception", output);
        Assert.Equal(new[] { "False", "True" }, output.Split('\n').Where(l => l.StartsWith("[host] Button@promoteBtn")).Select(l => l.Split(' ').Last()).ToArray());
        Assert.Equal(new[] { "1", "1", "2" }, output.Split('\n').Where(l => l.StartsWith("[host] TextMeshProUGUI@lvTxt")).Select(l => l.Split(' ').Last()).ToArray());
    }

    // The storyline panel lists the first act; the tracking panel, opened from a ration pack's magnifier in the store,
    // shows where it trades: this port buys it 20% under its median price.
    [Fact]
    public void TheStorylineAndTrackingPanelsShowTheirData()
    {
        var output = Run(Steps(
            "call PersistencePanel OpenStoryline", "frames 60", "call TextMeshProUGUI@StoryLineGroup(Clone)/actName get_text", "call StoryLinePanel ClosePopup", "frames 30",
            Open("CommunityPlaza", "TradingHouse"), $"call TradingItemButton@{Offer}#{Ration} OnPointerEnter null", "frames 2",
            $"call Button@{Offer}/magnifyButton OnSubmit null", "frames 30", "call ItemTrackingPanel get_IsShowingPopup",
            "call TextMeshProUGUI@priceTxt get_text", "call TextMeshProUGUI@percentTxt#3 get_text"));
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("[host] TextMeshProUGUI@StoryLineGroup(Clone)/actName.get_text returned Act One", output);
        Assert.Contains("[host] ItemTrackingPanel.get_IsShowingPopup returned True", output);
        Assert.Contains("[host] TextMeshProUGUI@priceTxt.get_text returned 20", output);
        Assert.Contains("[host] TextMeshProUGUI@percentTxt#3.get_text returned -20%", output);
    }

    // The player profile panel picks the second emblem and a red colour; closing it keeps them, and the top bar's emblem
    // shows them.
    [Fact]
    public void ThePlayerProfileChangesEmblemAndColour()
    {
        var output = Run(Steps(
            "call PersistencePanel OpenPlayerProfilePanel", "frames 60", "call Toggle@EmblemSlotToggle(Clone)/toggle#1 set_isOn true",
            "call PlayerProfilePanel OpenColorPicker", "call G_CUIColorPicker set_Color 1,0,0,1", "call PlayerProfilePanel ClosePopup", "frames 30",
            "call Image@emblemIcon get_sprite", "call Image@emblemIcon get_color"));
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("[host] Image@emblemIcon.get_sprite returned T_IconSprite_CompanyEmblem_2 (UnityEngine.Sprite)", output);
        Assert.Contains("[host] Image@emblemIcon.get_color returned RGBA(1.000, 0.000, 0.000, 1.000)", output);
    }

    // A save made in port from the side settings; the settings button pressed again while its save panel is open closes both
    // (the side settings close their save panel themselves); back to the main menu, Continue loads the save into the port.
    [Fact]
    public void ASaveMadeInPortLoadsBackIntoPort()
    {
        var output = Run(Steps(
            "call PersistencePanel OpenSettingPanel", "frames 30", "call InGameSideSettingsPanel OnClickSaveGame", "frames 30",
            "call SaveLoadSlot@newSaveSlot OnSlotToggled true", "call SaveLoadPanel@saveGamePanel OnSaveLoadButtonClicked", "frames 60",
            "call PersistencePanel OpenSettingPanel", "frames 30",
            "call InGameSideSettingsPanel OnClickExitToMainMenu", "frames 5", "call ConfirmationPanel OnClickConfirm", "frames 600",
            "call SceneController GetCurrentGameMode", "call MainMenuController ContinueGame", "frames 1500",
            "call SceneController GetCurrentGameMode", "list DockButton:"));
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("[host] SceneController.GetCurrentGameMode returned MAINMENU", output);
        Assert.Contains("[host] SceneController.GetCurrentGameMode returned PORT", output);
        Assert.Contains("[PORT] facilitiesBuildingContainer/DockButton: RectTransform, ActionButton, ParentNotifyableUI", output);
    }

    // The flagship is renamed by typing its new name; the second-hand frigate is bought (after the hold's crate and ration are sold) and
    // joins as an escort, and while in the fleet it cannot be sent away; taken out of the fleet, it is sent to the outpost
    // (opened by the harbour master's contract), arrives there during an hour's rest, is sent back, and on its way here is sold.
    [Fact]
    public void AShipIsRenamedAndASecondOneBoughtMovedAndSold()
    {
        const string Send = "call Button@PersistenceScene/sendShipButton#1 OnSubmit null";
        const string Destination = "call TextMeshProUGUI@destinationText get_text";
        var output = Run(Steps(
            "call PersistencePanel OpenShipRoster", "frames 60", "call ShipsRosterPanel OnClickRename", "type Sea Hawk", "key Enter", "frames 10",
            "call TextMeshProUGUI@shipNameText get_text", "call ShipsRosterPanel ClosePopup", "frames 30",
            Open("CommunityPlaza", "HarbourMaster"), "call Button@PORT/deliveryButton OnSubmit null", "frames 400", "call FacilityQuestPanel ClosePopup", "frames 30",
            Open("CommunityPlaza", "TradingHouse"), Click($"{Offer}/button#{HoldCrate}"), $"call TradingItemButton@{Offer}#{HoldRation} get_RefID",
            Click($"{Offer}/button#{HoldRation}"), Click($"{Offer}/button#{Frigate}"), "call MerchantPanel ClosePopup", "frames 60", Money,
            "call PersistencePanel OpenShipRoster", "frames 60", "call ShipsRosterPanel OnSwitchCurrentSelectedShip 1", "frames 10",
            "call \"Toggle@Title 1/toggle\" set_isOn false", "call \"Toggle@Title 1/toggle\" set_isOn true", "call Button@sendAirshipButton get_interactable",
            "call \"Toggle@Title Undo/toggle\" set_isOn false", "call \"Toggle@Title Undo/toggle\" set_isOn true", "call Button@changeAirshipButton OnSubmit null", "frames 10",
            "call ShipsRosterPanel OnSwitchCurrentSelectedShip 0", "frames 10",
            "call \"Toggle@Title 1/toggle\" set_isOn false", "call \"Toggle@Title 1/toggle\" set_isOn true", "frames 10",
            "call Button@sendAirshipButton OnSubmit null", "frames 30", Destination, Send, "frames 30",
            "call ShipTransferPanel ClosePopup", "call ShipsRosterPanel ClosePopup", "frames 30",
            Open("Dock", "SupplyDepot"), "call Button@plusHourButton OnSubmit null", "frames 5", "call Button@nightRestButton OnSubmit null", "frames 600",
            "call SupplyStationPanel ClosePopup", "frames 30",
            "call PersistencePanel OpenShipRoster", "frames 60", "call \"Toggle@Title 1/toggle\" set_isOn false", "call \"Toggle@Title 1/toggle\" set_isOn true", "frames 10",
            "call Button@sendAirshipButton OnSubmit null", "frames 30", Destination, Send, "frames 30", "call ShipsRosterPanel ClosePopup", "frames 30",
            Open("CommunityPlaza", "TradingHouse"), "call MerchantPlayerOfferSection OnFilterToggle Hangar", "call MerchantPlayerOfferSection OnSubFilterToggle Hangar_All",
            $"call TradingItemButton@{Offer}#{HoldCrate} get_RefID", Click($"{Offer}/button#{HoldCrate}"), "call MerchantPanel ClosePopup", "frames 60", Money));
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("[host] TextMeshProUGUI@shipNameText.get_text returned Sea Hawk", output);
        Assert.Contains("[host] Button@sendAirshipButton.get_interactable returned False", output);
        Assert.Contains($"[host] TradingItemButton@{Offer}#{HoldRation}.get_RefID returned ration_pack", output);
        Assert.Equal(new[] { "Outpost", "Harbour" }, output.Split('\n').Where(l => l.StartsWith("[host] TextMeshProUGUI@destinationText")).Select(l => l.Split(' ').Last()).ToArray());
        Assert.Contains($"[host] TradingItemButton@{Offer}#{HoldCrate}.get_RefID returned Tship_1", output);
        Assert.Equal(new[] { "76", "702" }, output.Split('\n').Where(l => l.StartsWith("[host] TextMeshProUGUI@currentMissionText")).Select(l => l.Split(' ').Last()).ToArray());
    }

    // Sending the second-hand frigate away, a search lists only the ports whose names match: none for the port it is in, which
    // is no destination, and the outpost's row for the outpost.
    [Fact]
    public void TheShipTransferSearchListsOnlyMatchingPorts()
    {
        const string Search = "call SearchInput@searchInput#5 OnValueChanged ";
        var output = Run(Steps(HostRun.BuyTheSecondHandFrigate,
            "call PersistencePanel OpenShipRoster", "frames 60", "call ShipsRosterPanel OnSwitchCurrentSelectedShip 1", "frames 10",
            "call \"Toggle@Title Undo/toggle\" set_isOn false", "call \"Toggle@Title Undo/toggle\" set_isOn true", "call Button@changeAirshipButton OnSubmit null", "frames 10",
            "call ShipsRosterPanel OnSwitchCurrentSelectedShip 0", "frames 10", "call \"Toggle@Title 1/toggle\" set_isOn false", "call \"Toggle@Title 1/toggle\" set_isOn true",
            "frames 10", "call Button@sendAirshipButton OnSubmit null", "frames 30", Search + "Harbour", "frames 2", "list locations[0]", Search + "Out", "frames 2", "list locations[0]"));
        Assert.DoesNotContain("Exception", output);
        Assert.Equal(new[] { false, true }, output.Split('\n').Where(l => l.StartsWith("[PersistenceScene] locations[0]")).Select(l => !l.Contains("(inactive)")).ToArray());
    }
}
