// The main scene as its scene file would hold it: the game's objects, components and references.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Builds the main scene's object tree in code. Build makes the root and one child per Objects
    /// entry, then adds windows, message windows, lists and prefabs. It then calls
    /// SceneWiring.Wire, ClanScene.Build and CampaignScene.Build, and finally adjusts arrays whose
    /// lengths come from Sizes. Steps that index such arrays (tutorial steps, unit icons, sounds,
    /// league marks, shop products) sit after the Wire call.
    /// </summary>
    public static class MainScene
    {
        // The scene's objects, each with its components.
        static readonly Type[][] Objects =
        {
            new[] { typeof(ServerController), typeof(ServerLoaderController), typeof(StaticData) },
            new[] { typeof(OnlineBuffer) },
            new[] { typeof(Interface), typeof(BackButtonController) },
            new[] { typeof(MainPanel) },
            new[] { typeof(MapController), typeof(GlobalZoom) },
            new[] { typeof(Pathfinder) },
            new[] { typeof(Storage) },
            new[] { typeof(BalanceController) },
            new[] { typeof(Player) },
            new[] { typeof(BundleController) },
            new[] { typeof(SoundManager), typeof(SoundStorageMain), typeof(UISound) },
            new[] { typeof(TextController) },
            new[] { typeof(CheatManager) },
            new[] { typeof(GameServiceController) },
            new[] { typeof(CapitalController) },
            new[] { typeof(CapitalMap) },
            new[] { typeof(ClanController) },
            new[] { typeof(ClanWarController) },
            new[] { typeof(ChatController) },
            new[] { typeof(ChatAdditionalSystem) },
            new[] { typeof(TutorialEngine) },
            new[] { typeof(AdditionalTutor) },
            new[] { typeof(LockController) },
            new[] { typeof(StorylineController) },
            new[] { typeof(ExpeditionController) },
            new[] { typeof(RushController) },
            new[] { typeof(BuilderController) },
            new[] { typeof(LeagueController) },
            new[] { typeof(ShopController) },
            new[] { typeof(ArmyTimerController) },
            new[] { typeof(ChainChestsController) },
            new[] { typeof(ChestsBonusController) },
            new[] { typeof(HospitalController) },
            new[] { typeof(Shiner) },
        };

        // Interface's window fields and the class each window object holds (null: a window of no class of its own).
        static readonly Dictionary<string, Type> Windows = new Dictionary<string, Type>
        {
            { "BarrackWindowObject", typeof(BarrackWindow) },
            { "TownhallWindow", typeof(TownHallWindow) },
            { "AcademiaWindow", typeof(AcademiaWindow) },
            { "AlchemistWindow", typeof(AlchemistWindow) },
            { "EmbassyWindow", typeof(EmbassyWindow) },
            { "TreasuryWindow", typeof(TreasuryWindow) },
            { "QuestWindow", typeof(QuestWindow) },
            { "BuildCity", typeof(BuildWindow) },
            { "BattleWindow", typeof(BattleWindow) },
            { "LeagueJoinWindow", typeof(JoinLeagueWindow) },
            { "LeagueRewardWindow", typeof(LeagueRewardWindow) },
            { "AllLeaguesWindow", typeof(AllLeaguesWindow) },
            { "LocationWindow", typeof(LocationWindow) },
            { "RatingWindow", typeof(RatingTopWindow) },
            { "ResourceMessage", typeof(NeedResourceWindow) },
            { "ArmyPointsMessage", typeof(ArmyLimitWindow) },
            { "LeagueAnnonceWindow", typeof(LeagueAnnounceWindow) },
            { "LeagueListWindow", typeof(LeagueTopWindow) },
            { "RatingListWindow", typeof(RankWindow) },
            { "VictoryWindow", typeof(VictoryWindow) },
            { "BattleStatisticsWindow", null },
            { "LoseWindow", typeof(LooseWindow) },
            { "ClanWindow", typeof(ClanWindow) },
            { "ClanListWindow", typeof(ClanListWindow) },
            { "ClanWarMain", typeof(ClanWarWindow) },
            { "PremiumShopWindow", typeof(PremiumShop) },
            { "CityCaptureWindow", typeof(CityCaptureWindow) },
            { "CapitalBuildWindow", typeof(CapitalBuildingWindow) },
            { "ArmyWindow", null },
            { "SettingWindow", typeof(SettingWindow) },
            { "ClanEditWindow", typeof(ClanEditor) },
            { "HouseWindow", typeof(HouseBuildingWindow) },
            { "LevelWindow", typeof(LevelWindow) },
            { "ClanWarList", typeof(ClanWarListWindow) },
            { "SupportWindow", null },
            { "ProfileWindow", typeof(ProfileWindow) },
            { "WarOffice", typeof(WarOfficeWindow) },
            { "StockWindow", typeof(StockController) },
            { "RushWindow", typeof(RushWindow) },
            { "RushOpponentWindow", typeof(RushOpponent) },
            { "RushHistoryWindow", typeof(RushHistory) },
            { "RushRatingWindow", null },
            { "rateUsMessage", null },
            { "expeditionWindow", typeof(CurExpeditionWindow) },
            { "newExpeditionWindow", typeof(NewExpeditionWindow) },
            { "buildersWindow", null },
            { "chainChestsWindow", typeof(ChainChestsWindow) },
            { "bonusChestsWindow", null },
            { "hospitalWindow", null },
            { "helpWindow", typeof(InfoWindow) },
        };

        // Interface.MessageWindows: the codes the scripts show (MsgType, WarningWindowState, WindowMessegeType) and their class.
        static readonly KeyValuePair<int, Type>[] MessageWindows =
        {
            new KeyValuePair<int, Type>(1, typeof(WarningWindow)),
            new KeyValuePair<int, Type>(2, typeof(NextIslandMessage)),
            new KeyValuePair<int, Type>(3, typeof(WarningWindow)),
            new KeyValuePair<int, Type>(4, typeof(NeedBuildingWindow)),
            new KeyValuePair<int, Type>(5, typeof(WarningWindow)),
            new KeyValuePair<int, Type>(6, typeof(WarningWindow)),
            new KeyValuePair<int, Type>(8, typeof(WarningWindow)),
            new KeyValuePair<int, Type>(9, typeof(WarningWindow)),
            new KeyValuePair<int, Type>(11, typeof(WarningWindow)),
        };

        // The tutorial's steps, one for each step id that TutorialEngine.SwitchMethods handles.
        static readonly int[] TutorialSteps = { 1, 2, 3, 4, 10, 20, 30, 40, 50, 60, 70, 80, 90, 91, 100, 110, 120, 130, 140, 150, 160, 170, 180, 190, 200, 210, 220, 230, 240, 250, 260, 270, 300, 310, 320 };

        /// <summary>
        /// Sizes both unit icon arrays in Sizes. The naming loop near the end of Build turns this
        /// count into names, so index 0 becomes "unit1" and index 30 becomes "unit31".
        /// </summary>
        const int Units = 31;
        /// <summary>
        /// Sizes the icon arrays of both the capital building window and the house building window
        /// through Sizes.
        /// </summary>
        const int CapitalBuildings = 17;
        /// <summary>
        /// Sizes both global building icon arrays. It is also the count of cards Capital puts in
        /// the city build window, with card IDs 1 to 3.
        /// </summary>
        const int CityBuildings = 3;

        // Arrays the scripts index, with the sizes they index.
        static readonly Dictionary<string, int> Sizes = new Dictionary<string, int>
        {
            { "MainPanel.topPanelsMode", 2 },
            { "BuilderController.builderCards", 4 },
            { "BuilderCard.buyInfo", 2 },
            { "Storage.iconBG", 3 },
            { "Storage.LeagueIcons", 10 },
            { "Storage.LeagueMiniIcons", 10 },
            { "Storage.DivisionIcons", 3 },
            { "Storage.LanguageIcons", 14 },
            { "Storage.LeaguePlaceIcons", 3 },
            { "Storage.UnitIconsSmall", Units },
            { "Storage.UnitIconsBig", Units },
            { "BarrackWindow.sound", 4 },
            { "BarrackWindow.barrackCards", 8 },
            { "AcademiaWindow.NavButtons", 4 },
            { "AlchemistWindow.Branches", 4 },
            { "CapitalBuildingWindow.icons", CapitalBuildings },
            { "HouseBuildingWindow.icons", CapitalBuildings },
            { "HouseBuildingWindow.soundData", 2 },
            { "ChestsBonusController.cards", 2 },
            { "TutorialEngine.Steps", TutorialSteps.Length },
            { "SoundStorageMain.sounds", Enum.GetValues(typeof(SoundStorageMain.StorageSound)).Length },
            { "SoundManager.MainMusicTrackList", 4 },
            { "JoinLeagueWindow.DefUnitList", 6 },
            { "AllLeaguesWindow.MarkList", BasicLeagues },
            { "RushController.historyRushSwords", 2 },
            { "RushController.historyRushShields", 2 },
            { "RushWindow.ArmyCards", 8 },
            { "RushWindow.RatingLines", 10 },
            { "RushOpponent.UnitCards", 8 },
            { "RushOpponent.ReputationLabels", 4 },
            { "CapitalMap.BuildEndFxPool", 2 },
            { "TownHallWindow.townCardButtonSprites", 2 },
            { "Storage.GlobalBuildingIcons", CityBuildings },
            { "Storage.GlobalBuildingIconsBig", CityBuildings },
            { "SlotContainer.slots", 4 },
            { "SlotContainer.spacingPos", 3 },
            { "Storage.ClanMemberIcons", 4 },
            { "ChatController.MessagesParent", 3 },
            { "ChatWindow.ChatScroll", 3 },
            { "Storage.ResourcesIco", Enum.GetValues(typeof(ResourceType)).Length },
            { "StorylineController.winLoose", 2 },
            { "PremiumShop.allProducts", 5 },
            { "ChainChestsWindow.chainCards", 3 },
            { "ChainChestCard.bgSprites", 2 },
            { "DailyChestPanel.rewards", 5 },
            { "ExpeditionController.bgSprites", Enum.GetValues(typeof(ExpeditionSlotState)).Length },
            { "ExpeditionController.commandersIco", 3 },
            { "ExpeditionController.icoColors", 2 },
            { "NewExpeditionWindow.unitSlots", ExpeditionSlots },
            { "NewExpeditionWindow.commanderSlots", 3 },
            { "NewExpeditionWindow.commanderBonuses", 3 },
            { "ExpeditionAddPanel.expeditionUnits", 24 },
            { "CurExpeditionWindow.historyCards", 20 },
            { "CurExpeditionWindow.curExpeditionUnits", ExpeditionSlots },
            { "CurExpeditionWindow.returnPrice", 2 },
            { "ExpeditionHistoryCard.states", Enum.GetValues(typeof(ExpeditionHistoryCardState)).Length },
            { "AcademiaWindow.UpgradeCardList", 8 },
            { "CardParameters.Parameters", 7 },
        };

        // The components of the objects of GameObject fields (prefabs among them) and of the game classes' own objects.
        static readonly Dictionary<string, Type[]> Holds = new Dictionary<string, Type[]>
        {
            { "CapitalBuildingObject", new[] { typeof(SpriteRenderer), typeof(PolygonCollider2D) } },
            { "FogModel.FogObject", new[] { typeof(MeshRenderer) } },
            { "CityCircle", new[] { typeof(SpriteRenderer) } },
            { "BarrackCard", new[] { typeof(Image) } },
            { "ArmyTimerController.TimerCardPrefab", new[] { typeof(BarrackCardTimer) } },
            { "Interface.CoinEffectPrefab", new[] { typeof(CollectEffect) } },
            { "Interface.ProdEffectPrefab", new[] { typeof(CollectEffect) } },
            { "MainPanel.AnimTextPrefabUp", new[] { typeof(Text) } },
            { "MainPanel.AnimTextPrefabDown", new[] { typeof(Text) } },
            { "MapController.RabbitPrefab", new[] { typeof(BirdAI) } },
            { "MapController.CartPrefab", new[] { typeof(GlobalAI) } },
            { "ChatController.MessagePrefab", new[] { typeof(MessageContainer) } },
            { "ChatController.RequestMessagePrefab", new[] { typeof(RequestContainer) } },
            { "ChatController.InviteMessagePrefab", new[] { typeof(InviteContainer) } },
            { "EmbassyWindow.EmbassyCardPrefab", new[] { typeof(EmbassyCard) } },
            { "QuestWindow.groupGardPrefab", new[] { typeof(QuestGroupCard) } },
            { "AlchemistWindow.BigCardPrefab", new[] { typeof(CommonScienceUpgradeButton) } },
            { "AlchemistWindow.CardPrefab", new[] { typeof(CommonScienceUpgradeButton) } },
            { "LeagueAnnounceWindow.PlacePrefab", new[] { typeof(PlaceLine) } },
            { "ClanTopList.CardPrefab", new[] { typeof(ClanCard) } },
            { "LeagueTopList.CardPrefab", new[] { typeof(LeagueCard) } },
            { "RatingTopList.CardPrefab", new[] { typeof(RatingCard) } },
            { "TopPlayersUpdateGroup.ElementPrefab", new[] { typeof(TopRatingElement) } },
            { "CityCaptureWindow.CaptureButton", new[] { typeof(Image) } },
            { "BuildingPlace", new[] { typeof(SpriteRenderer), typeof(BoxCollider2D) } },
            { "CapitalMap.BuildButtons", new[] { typeof(BuildButtons) } },
            { "Interface.CapitalCamera", new[] { typeof(Camera) } },
            { "Interface.UICamera", new[] { typeof(Camera) } },
            { "Interface.CoinFinalTarget", new[] { typeof(Animator) } },
            { "Interface.ProdFinalTarget", new[] { typeof(Animator) } },
            { "CollectEffect.Coin", new[] { typeof(Image) } },
            { "TreasuryWindow.ProdIco", new[] { typeof(Image) } },
            { "ClanTopList.AdminButtons", new[] { typeof(ClanAdminButtons) } },
            { "ClanWindow.ClanSearchHolder", new[] { typeof(ClanSearchWindow) } },
            { "ProductCard", new[] { typeof(PriceUpdater) } },
            { "Interface.StockButton", new[] { typeof(StockButton) } },
            { "ExpeditionAddCommander.prefab", new[] { typeof(ExpeditionCommanderAddSlot) } },
            { "CurExpeditionWindow.returningContainer", new[] { typeof(Text) } },
            { "AcademiaCard", new[] { typeof(CardParameters), typeof(Image), typeof(Animator) } },
            { "WarScienceCard", new[] { typeof(UIRotation) } },
        };

        /// <summary>
        /// Count of hex prefabs put into MapController.HexesList. Each is named by its one-based
        /// number, "1" through "13".
        /// </summary>
        const int HexTypes = 13;
        // The leagues of the static data (three divisions each), the raids a history window shows.
        const int BasicLeagues = 3;
        /// <summary>
        /// Count of RushOpponent children made under the raid history window and handed to
        /// RushHistory's opponentCards list.
        /// </summary>
        const int HistoryCards = 5;

        /// <summary>
        /// Shared by the new expedition window's unit slots and the current expedition's unit
        /// array, so both arrays get the same length.
        /// </summary>
        const int ExpeditionSlots = 4;

        // The packs the premium shop's cards sell, on each tab (PremiumShop.ShopTabs: sales, gold, crystals, provision).
        static readonly string[][] ShopTabs =
        {
            new[] { "com.telrara.warspirit.pack2", "com.telrara.warspirit.pack3" },
            new[] { "com.telrara.warspirit.gold1" },
            new[] { "com.telrara.warspirit.pack1" },
            new[] { "com.telrara.warspirit.prod1" },
        };

        // Arrays whose elements are the children of one object, in order (the code reads their sibling index).
        static readonly string[] InOrder = { "ChainChestsWindow.chainCards", "NewExpeditionWindow.unitSlots", "NewExpeditionWindow.commanderSlots" };

        /// <summary>
        /// Safe to call again. When StaticContent.Instance is already set, the call only makes sure
        /// a MainController object exists and builds nothing else.
        /// </summary>
        public static void Build()
        {
            // MainController keeps its object (DontDestroyOnLoad); after a battle the main content (StaticContent's root) is still there too.
            if (MainController.Instance == null)
                new GameObject("MainController", typeof(MainController));
            // Returning before any object is made keeps the StaticContent tree single across
            // calls. The MainController check above still runs on every call.
            if (StaticContent.Instance != null)
                return;

            // Each child is named after its first component type. Every later lookup uses
            // GetComponentInChildren from this root, which returns the first match it finds.
            GameObject root = new GameObject("StaticContent", typeof(StaticContent));
            foreach (Type[] types in Objects)
                Child(root, types[0].Name, types);

            // A fresh install's path: no fixed user id (register, then log in with the saved id).
            root.GetComponentInChildren<ServerController>().FakeID = false;

            // Window fields are read from Interface by reflection with Flags, so the field names
            // in Windows and in the later GetField calls must match Interface's fields exactly. A
            // wrong name makes GetField return null, and the call on it throws.
            Interface ui = root.GetComponentInChildren<Interface>();
            // The alchemist's window plays its animation: its Animator is there before the window's Awake looks for it.
            ui.AlchemistWindow.AddComponent<Animator>();
            // Each window gets a CanvasGroup, plus its own class unless the table's value is null,
            // and is then hidden.
            foreach (KeyValuePair<string, Type> w in Windows)
            {
                GameObject window = (GameObject)typeof(Interface).GetField(w.Key, Flags).GetValue(ui);
                window.AddComponent<CanvasGroup>();
                // Null entries, such as ArmyWindow or SupportWindow, keep only the CanvasGroup.
                if (w.Value != null)
                    window.AddComponent(w.Value);
                // Hidden only after its components are added. If the object was active when
                // AddComponent ran, Unity ran each added component's Awake at that moment.
                window.SetActive(false);
            }
            ui.LoadingPanel.AddComponent<LoaderController>();
            // ChatWindow's ChatScroll array is sized 3 in Sizes. ClanScene.Build later parents
            // each chat message holder under ChatScroll[i].
            ui.ChatWindowPanel.AddComponent<ChatWindow>();
            // Replaces any earlier list. Later code asks for windows 3, 4, 8, 9 and 11 from it
            // through GetMessageWindow.
            ui.MessageWindows = new List<WarningWindow>();
            foreach (KeyValuePair<int, Type> m in MessageWindows)
            {
                // Each message window is a child named "Message<code>" carrying a CanvasGroup and
                // its class. The cast on the next line requires every class in MessageWindows to
                // be a WarningWindow.
                GameObject go = Child(ui.gameObject, "Message" + m.Key, typeof(CanvasGroup), m.Value);
                WarningWindow window = (WarningWindow)go.GetComponent(m.Value);
                // Code stores the table's number on the window, so the window built for key 8
                // carries Code 8.
                window.Code = m.Key;
                ui.MessageWindows.Add(window);
                go.SetActive(false);
            }

            // Message 8 (no defence army) leads to the defence editor.
            Button editDefence = Child(ui.GetMessageWindow(8).gameObject, "EditDefence", typeof(Button)).GetComponent<Button>();
            // The click closes message 8 first, then opens the defence editor. Both go through
            // Interface.Instance and MainController.Instance, read when the click happens rather
            // than now.
            editDefence.onClick.AddListener(() => { Interface.Instance.CloseMessageWindow(8); MainController.Instance.ToDefenceEditor(); });

            // The league window's members list; the rating window's list: five groups of five rows under its scroll content.
            Child(ui.LeagueListWindow, "Members", typeof(LeagueTopList));
            // The rating list gets a Content child with the scroll fitter, and its groups are made
            // under that child.
            TopRatingList top = Child(ui.RatingWindow, "Top", typeof(TopRatingList)).GetComponent<TopRatingList>();
            top.scrollFitter = Child(top.gameObject, "Content", typeof(TopScrollContentFitter)).GetComponent<TopScrollContentFitter>();
            // Five groups of five rows, with InitIndex 0 to 4. This matches the layout in
            // ClanScene, where group i starts at row i * 5, so group 3 starts at row 15.
            for (int i = 0; i < 5; i++)
            {
                TopPlayersUpdateGroup group = Child(top.scrollFitter.gameObject, "Group" + i, typeof(TopPlayersUpdateGroup)).GetComponent<TopPlayersUpdateGroup>();
                group.InitIndex = i;
                group.AmountOfElements = 5;
                top.ContentGroups.Add(group);
            }

            // The raid opponent window shows the search result; the history window holds its raid cards.
            GameObject opponentWindow = (GameObject)typeof(Interface).GetField("RushOpponentWindow", Flags).GetValue(ui);
            // Only this opponent window is marked as the search result. The history cards made
            // below keep the default.
            opponentWindow.GetComponent<RushOpponent>().SearchResult = true;
            GameObject historyWindow = (GameObject)typeof(Interface).GetField("RushHistoryWindow", Flags).GetValue(ui);
            List<RushOpponent> history = new List<RushOpponent>();
            for (int i = 0; i < HistoryCards; i++)
                history.Add(Child(historyWindow, "Raid" + i, typeof(RushOpponent)).GetComponent<RushOpponent>());
            // The list is set through reflection with Flags, which reaches the field whether it is
            // public or not.
            typeof(RushHistory).GetField("opponentCards", Flags).SetValue(historyWindow.GetComponent<RushHistory>(), history);

            // The world map's prefabs: a hex for each hex type (named by its number), a city building for each city type.
            GameObject holder = SceneWiring.PrefabHolder(root);
            MapController map = root.GetComponentInChildren<MapController>();
            // A new array replaces whatever HexesList held. Entry i is the hex named i + 1, so
            // entry 0 is "1".
            map.HexesList = new GameObject[HexTypes];
            for (int i = 0; i < HexTypes; i++)
                map.HexesList[i] = Child(holder, (i + 1).ToString(), typeof(SpriteRenderer), typeof(CellInfo));
            // One building prefab per CityType value, named after the value. BuildingType holds
            // the value's integer.
            foreach (Enums.CityType type in Enum.GetValues(typeof(Enums.CityType)))
            {
                GameObject building = Child(holder, type.ToString(), typeof(SpriteRenderer), typeof(Building));
                building.GetComponent<Building>().BuildingType = (int)type;
                map.BuildingList.Add(building);
            }

            // Capital sets the capital's building references and its "Place" and
            // "SpeedUpPanel/SpeedUpButton" children. CampaignScene.Build reads these later for
            // tutorial targets, so this call must come first.
            Capital(root, ui);
            // On the world map: the expedition ship and the daily chest (its reward panel on the interface).
            Child(ui.WorldMap, "ExpeditionShip", typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(ExpeditionShip));
            // The chest is kept for the end of Build, where its tap action and its lock target are
            // set.
            DailyChest chest = Child(ui.WorldMap, "DailyChest", typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(DailyChest)).GetComponent<DailyChest>();
            // The reward panel starts hidden. Its rewards array is sized 5 in Sizes.
            Child(ui.gameObject, "DailyChestPanel", typeof(DailyChestPanel)).SetActive(false);
            // Message 11 exists because the MessageWindows loop above already ran.
            ui.GetMessageWindow(11).gameObject.AddComponent<GameExitDialogue>();
            ui.StockButton.SetActive(false);
            // The new expedition window's add panels (opened when a slot is tapped); the commander cards' prefab points at its panel.
            GameObject newExpedition = (GameObject)typeof(Interface).GetField("newExpeditionWindow", Flags).GetValue(ui);
            // The add panels are children named after their role and start hidden until a slot is
            // tapped.
            Child(newExpedition, "addUnitsPanel", typeof(ExpeditionAddPanel)).SetActive(false);
            Child(newExpedition, "addCommandersPanel", typeof(ExpeditionAddCommander)).SetActive(false);

            // Sciences reads message window 4, so it has to follow the message window loop.
            Sciences(ui);
            SceneWiring.Wire(root, Sizes, Holds);
            // ClanScene.Build indexes chat.MessagesParent and window.ChatScroll, both sized 3 in
            // Sizes, so it runs after Wire.
            ClanScene.Build(root);

            TutorialEngine tutorial = root.GetComponentInChildren<TutorialEngine>();
            // Steps holds TutorialSteps.Length entries through Sizes. Entry i gets the i-th id, so
            // entry 0 is step 1 and entry 4 is step 10.
            for (int i = 0; i < TutorialSteps.Length; i++)
                tutorial.Steps[i].StepId = TutorialSteps[i];
            // CampaignScene.Build picks each step's text, mask target and buttons from the StepId
            // just set, so it must follow this loop.
            CampaignScene.Build(root);

            // The small unit icons are found by their names (unit<id>).
            Storage storage = root.GetComponentInChildren<Storage>();
            // Index 0 becomes "unit1" and index 30 becomes "unit31", so an icon's name is its
            // one-based index.
            for (int i = 0; i < storage.UnitIconsSmall.Length; i++)
                storage.UnitIconsSmall[i].name = "unit" + (i + 1);

            // The sound table: a sound for each StorageSound.
            SoundStorageMain.SoundStorageData[] sounds = (SoundStorageMain.SoundStorageData[])typeof(SoundStorageMain).GetField("sounds", Flags).GetValue(root.GetComponentInChildren<SoundStorageMain>());
            // The array has one entry per StorageSound value through Sizes. Entry i gets the
            // StorageSound whose integer value is i.
            for (int i = 0; i < sounds.Length; i++)
                sounds[i].soundName = (SoundStorageMain.StorageSound)i;

            // All leagues: a mark for each league's first division.
            List<LeagueMark> marks = ui.AllLeaguesWindow.GetComponent<AllLeaguesWindow>().MarkList;
            // Mark i points at league 1 + 3 * i. With three divisions per league, the three marks
            // get 1, 4 and 7.
            for (int i = 0; i < marks.Count; i++)
                marks[i].LeagueID = 1 + 3 * i;

            // The raid leaderboard's lines are the raid rating window's content.
            GameObject rushRating = (GameObject)typeof(Interface).GetField("RushRatingWindow", Flags).GetValue(ui);
            // The ten rating lines are moved under the raid rating window, keeping their local
            // transform values.
            foreach (Text line in root.GetComponentInChildren<RushController>().rushWindow.RatingLines)
                line.transform.SetParent(rushRating.transform, false);
            // The capital's finish effects wait hidden; the city buildings' icons are images.
            foreach (BuildEndFX fx in root.GetComponentInChildren<CapitalMap>().BuildEndFxPool)
                fx.gameObject.SetActive(false);
            // Both building icon arrays hold three objects each, so six icons get an Image.
            foreach (GameObject icon in storage.GlobalBuildingIcons.Concat(storage.GlobalBuildingIconsBig))
                icon.AddComponent<Image>();

            // The builder cards are the builders window's content.
            GameObject buildersWindow = (GameObject)typeof(Interface).GetField("buildersWindow", Flags).GetValue(ui);
            // builderCards is read by reflection with Flags. Its four cards move under the
            // builders window.
            foreach (BuilderCard card in (BuilderCard[])typeof(BuilderController).GetField("builderCards", Flags).GetValue(root.GetComponentInChildren<BuilderController>()))
                card.transform.SetParent(buildersWindow.transform, false);
            // Its store button pays for a builder with real money (a product whose id names a worker, as processBuy reads it).
            Child(buildersWindow, "BuyWorker", typeof(PriceUpdater)).GetComponent<PriceUpdater>().BundleID = "worker";

            // The shop's cards on their tabs, each selling its pack.
            PremiumShop shop = ui.PremiumShopWindow.GetComponent<PremiumShop>();
            // The tab order here must match the rows of ShopTabs: sales, gold, crystals,
            // provision.
            GameObject[] tabs = { shop.SaleStuff, shop.GoldStuff, shop.CrystalStuff, shop.ProdStuff };
            ProductCard[] products = (ProductCard[])typeof(PremiumShop).GetField("allProducts", Flags).GetValue(shop);
            // n runs across all tabs, so products 0 and 1 go to sales, 2 to gold, 3 to crystals
            // and 4 to provision. That uses all five entries that Sizes gives allProducts.
            for (int tab = 0, n = 0; tab < tabs.Length; tab++)
                foreach (string pack in ShopTabs[tab])
                {
                    products[n].transform.SetParent(tabs[tab].transform, false);
                    // Each ProductCard gets a PriceUpdater through Holds. BundleID names the pack
                    // the card sells.
                    products[n++].GetComponent<PriceUpdater>().BundleID = pack;
                }

            // A key "Owner.field" names the owner type and its array field. For example,
            // "ChainChestsWindow.chainCards" makes a child "chainCards" under that window and puts
            // the three cards under it at sibling index 0, 1 and 2.
            foreach (string key in InOrder)
            {
                string[] names = key.Split('.');
                // The search includes inactive objects (true) because the windows were hidden
                // above. If no type matches, Array.Find returns null and the next line throws.
                Component owner = Array.Find(root.GetComponentsInChildren<MonoBehaviour>(true), c => c.GetType().Name == names[0]);
                GameObject parent = Child(owner.gameObject, names[1]);
                // Elements are reparented in array order, so each element's sibling index equals
                // its array index.
                foreach (Component element in (Array)owner.GetType().GetField(names[1], Flags).GetValue(owner))
                    element.transform.SetParent(parent.transform, false);
            }

            // The chain offer's button is the HUD's; the bonus chests' cards are their window's content.
            typeof(ChainChestsController).GetField("button", Flags).SetValue(root.GetComponentInChildren<ChainChestsController>(), root.GetComponentInChildren<MainPanel>().dailyOfferBtn);
            // The two bonus chest cards move under their window, read through reflection like the
            // builders above.
            GameObject bonusChestsWindow = (GameObject)typeof(Interface).GetField("bonusChestsWindow", Flags).GetValue(ui);
            foreach (ChestsBonusCard card in (ChestsBonusCard[])typeof(ChestsBonusController).GetField("cards", Flags).GetValue(root.GetComponentInChildren<ChestsBonusController>()))
                card.transform.SetParent(bonusChestsWindow.transform, false);

            // The chest is tapped as a sprite button and shows while its feature is unlocked.
            ((UnityEngine.Events.UnityEvent)typeof(SpriteButton).GetField("action", Flags).GetValue(chest)).AddListener(chest.Click);
            // The chest becomes one of the DailyBonus lock's targets.
            root.GetComponentInChildren<LockController>().GetLockObject(LockController.LockObject.LockObjectType.DailyBonus).Targets.Add(chest.gameObject);
        }

        // The capital map's buildings: the unique ones on place 0, the houses (3) and the windmills (17) on the places
        // CapitalController.CanBuild opens one after the other. All but the town hall and the treasury (there from the
        // start) stand on a free place; the barracks (2, 6, 7, 8) show their hire bar. A town hall card for each.
        static readonly int[] UniqueBuildings = { 1, 2, 5, 6, 7, 8, 9, 10, 11, 12, 13 };
        /// <summary>
        /// Each pair is a building id and a place id. Houses (3) take places 5, 4, 3 and 2, and
        /// windmills (17) take places 6 to 9.
        /// </summary>
        static readonly int[][] PlacedBuildings = { new[] { 3, 5 }, new[] { 3, 4 }, new[] { 3, 3 }, new[] { 3, 2 }, new[] { 17, 6 }, new[] { 17, 7 }, new[] { 17, 8 }, new[] { 17, 9 } };

        /// <summary>
        /// Builds the hidden capital map, one object per building with its children, plus a
        /// matching town hall card for each. It also fills the city build window's cards.
        /// </summary>
        static void Capital(GameObject root, Interface ui)
        {
            // The map is created here, stored on ui.CapitalMapObj and hidden at once.
            GameObject map = ui.CapitalMapObj = Child(ui.gameObject, "CapitalMapObj");
            map.SetActive(false);
            Child(map, "TreasuryBtn", typeof(TreasuryBtn));
            CapitalMap capital = root.GetComponentInChildren<CapitalMap>();
            GameObject hall = ui.TownhallWindow;
            List<TownHallBuilding> cards = new List<TownHallBuilding>();
            List<int[]> all = new List<int[]>();
            // Unique buildings get place 0, so the list holds the 11 unique buildings followed by
            // the 8 placed ones, 19 in all.
            foreach (int id in UniqueBuildings)
                all.Add(new[] { id, 0 });
            all.AddRange(PlacedBuildings);
            foreach (int[] b in all)
            {
                // Objects are named "Building<id>.<place>", for example "Building1.0" for the town
                // hall and "Building3.5" for the first house.
                GameObject go = Child(map, "Building" + b[0] + "." + b[1]);
                CapitalBuildingObject building = go.AddComponent<CapitalBuildingObject>();
                building.ID = b[0];
                building.PlaceID = b[1];
                // A building counts as unique exactly when its place is 0.
                building.UniqueBuilding = b[1] == 0;
                Child(go, "Progress", typeof(ProgressScript));
                // CampaignScene finds "SpeedUpPanel/SpeedUpButton" by path for tutorial steps 40
                // and 220. Transform.Find returns null if these names change.
                Child(Child(go, "SpeedUpPanel", typeof(SpeedUpPanel)), "SpeedUpButton", typeof(SpeedUpButton));
                // The town hall (1) and the treasury (13) get no Place child. Every other building
                // does, and step 20 finds the barracks' Place by that name.
                if (b[0] != 1 && b[0] != 13)
                    Child(go, "Place", typeof(BuildingPlace));
                if (b[0] == 2 || b[0] == 6 || b[0] == 7 || b[0] == 8)
                    Child(go, "HireBar", typeof(HireBar));
                // These three references are read by CampaignScene's tutorial targets. If an id
                // appeared twice in the table, the later object would win.
                if (b[0] == 1)
                    capital.CityHallObject = building;
                if (b[0] == 2)
                    capital.BarrackObject = building;
                if (b[0] == 9)
                    capital.AcademyObject = building;

                // Each card repeats its building's id and place in its name and fields, so every
                // building gets exactly one card.
                TownHallBuilding card = Child(hall, "Card" + b[0] + "." + b[1], typeof(TownHallBuilding)).GetComponent<TownHallBuilding>();
                card.buildID = b[0];
                card.placeID = b[1];
                // openButton is read from the new card through reflection. It gets an Image and a
                // Text child.
                Button open = (Button)typeof(TownHallBuilding).GetField("openButton", Flags).GetValue(card);
                open.gameObject.AddComponent<Image>();
                Child(open.gameObject, "Text", typeof(Text));
                cards.Add(card);
            }
            // All 19 cards are set at once as the window's buildings array, in the same order as
            // the building objects.
            typeof(TownHallWindow).GetField("buildings", Flags).SetValue(hall.GetComponent<TownHallWindow>(), cards.ToArray());

            // The city build window's cards hold the city buildings in order (the window renumbers those a city allows).
            for (int i = 1; i <= CityBuildings; i++)
            {
                // Cards 1 to 3 get IDs equal to their position and are added to the window's
                // CardList in that order.
                BuildingCard card = Child(ui.BuildCity, "Card" + i, typeof(BuildingCard)).GetComponent<BuildingCard>();
                card.ID = i;
                ui.BuildCity.GetComponent<BuildWindow>().CardList.Add(card);
            }
        }

        // The war office's cards, one for each unit type's branch; message 4's cards, one for each capital building it may ask for.
        static void Sciences(Interface ui)
        {
            // One war office card per unit type 1 to 4. Each card's ID is its type.
            for (int type = 1; type <= 4; type++)
            {
                WarScienceCard card = Child(ui.WarOffice, "Branch" + type, typeof(WarScienceCard)).GetComponent<WarScienceCard>();
                card.ID = type;
                ui.WarOffice.GetComponent<WarOfficeWindow>().CardList.Add(card);
            }
            // The cast holds because MessageWindows maps code 4 to NeedBuildingWindow.
            NeedBuildingWindow need = (NeedBuildingWindow)ui.GetMessageWindow(4);
            need.CardList = new List<BuildingRequestCard>();
            // The unique ids come first, then the placed ids once each. That gives 13 cards: 1, 2,
            // 5 through 13, then 3 and 17.
            foreach (int id in UniqueBuildings.Concat(PlacedBuildings.Select(b => b[0]).Distinct()))
            {
                BuildingRequestCard card = Child(need.gameObject, "Building" + id, typeof(BuildingRequestCard)).GetComponent<BuildingRequestCard>();
                card.BuildingID = id;
                need.CardList.Add(card);
            }
        }

        /// <summary>
        /// Every reflection lookup in this class uses these flags, which reach instance fields
        /// whether they are public or not.
        /// </summary>
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// Every object Build makes goes through Child: it is created with its components and
        /// parented under parent.
        /// </summary>
        static GameObject Child(GameObject parent, string name, params Type[] types)
        {
            GameObject go = new GameObject(name, types);
            // Passing false keeps the new object's local position, rotation and scale as they are,
            // now relative to the parent, instead of keeping its world placement.
            go.transform.SetParent(parent.transform, false);
            return go;
        }
    }
}
