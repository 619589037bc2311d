/*
 * Builds the game's two scenes in code. Register ties index 0 to BuildInit, which makes only the
 * loading canvas, and index 1 to BuildMain, and it sets the price text for each store product.
 * BuildMain makes the camera and an inactive Prefabs root for templates. It then makes a Managers
 * object holding GameController and the service components, and a Screens object whose
 * GameUIMovementManager slides between screens. The screen builders run in a fixed order because
 * later ones read references that earlier ones stored on GameController. Placeholders runs last,
 * so every component already exists when empty art and sound fields are filled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EZObjectPools;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using static Build;

/// <summary>The game's two scenes, as the editor holds them: scene 0 loads, scene 1 is the game.</summary>
public static class Scenes
{
    /// <summary>
    /// Each name is also a map id: BuildMenu loads Resources/Maps/&lt;name&gt;.json for it, so a
    /// name with no file makes the menu build throw.
    /// </summary>
    private static readonly string[] Modes = { "Classic", "Zero", "Max", "Frozen", "Painter", "Unicorn", "Heart" };

    public static void Register()
    {
        Engine.RegisterScene(0, BuildInit);
        Engine.RegisterScene(1, BuildMain);
        // Fixed price text keyed by product id, so the store shows the same prices on every run.
        UnityPurchasing.PriceLabels[IAPController.kProductID_RemoverPowerUp] = "$0.99";
        UnityPurchasing.PriceLabels[IAPController.kProductID_DoublerPowerUp] = "$0.99";
        UnityPurchasing.PriceLabels[IAPController.kProductID_UndoPowerUp] = "$0.99";
        UnityPurchasing.PriceLabels[IAPController.kProductID_CoinPack] = "$0.99";
        UnityPurchasing.PriceLabels[IAPController.kProductID_BigCoinPack] = "$2.99";
        UnityPurchasing.PriceLabels[IAPController.kProductID_RemoveAds] = "$2.99";
        UnityPurchasing.PriceLabels[IAPController.kProductID_LargeCombo] = "$9.99";
        UnityPurchasing.PriceLabels[IAPController.kProductID_MegaCombo] = "$19.99";
    }

    public static string Map(string id)
    {
        // Reads from a Resources/Maps folder beside the running program. File.ReadAllText throws
        // if the file is missing.
        return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Maps", id + ".json"));
    }

    private static void BuildInit()
    {
        var canvas = Go("Canvas").transform;
        // GameInit's loading image is a child of the same canvas as GameInit.
        Add<GameInitBehaviour>("GameInit", canvas).loadingImage = Img("Loading", canvas);
    }

    public static void BuildMain()
    {
        Go("Main Camera").AddComponent<Camera>();
        // Templates live under this inactive root, so they never show on screen themselves.
        var prefabs = Go("Prefabs", null, false).transform;
        var canvas = Go("Canvas").transform;
        var managers = Go("Managers", canvas);
        var game = managers.AddComponent<GameController>();
        // These are only attached here, in this order and on one object, and are given no
        // settings.
        foreach (var type in new[] { typeof(PlayerDataManagement), typeof(AppManager), typeof(AdsManager), typeof(AnalyticManager), typeof(DialogsManager),
            typeof(NativeLeaderboardController), typeof(IAPController), typeof(InputManager), typeof(TouchInputManager) })
        {
            managers.AddComponent(type);
        }
        var firebase = managers.AddComponent<FirebaseManager>();
        // Only JSON files whose name parses as a MapID, ignoring case, become map contents; other
        // files are skipped. Each kept file is read again through Map.
        firebase.mapContents = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources", "Maps"), "*.json")
            .Select(f => Path.GetFileNameWithoutExtension(f))
            .Where(id => Enum.TryParse<FirebaseManager.MapID>(id, true, out _))
            .Select(id => new FirebaseManager.MapContents { mapID = Enum.Parse<FirebaseManager.MapID>(id, true), mapSettings = Map(id) })
            .ToArray();
        managers.AddComponent<GameTextManager>();
        managers.AddComponent<TileSpriteManager>();
        var sound = managers.AddComponent<SoundManager>();
        // Two AudioSources sit on the same object: the first goes to music and the second to
        // effects.
        sound.backgroudMusicAudioSource = managers.AddComponent<AudioSource>();
        sound.effectAudioSource = managers.AddComponent<AudioSource>();
        sound.randomMatchSound = Clips("match", 3);
        // Background music clips are 60 seconds long and the rest 0.3 seconds, the same lengths
        // Placeholders gives to fields ending in Bgm and to other clips.
        sound.randomMainGameBgm = Clips("inGameBgm", 3, 60f).ToList();
        sound.randomUnicornSound = Clips("unicorn", 2);
        sound.randomZeroSound = Clips("zero", 2);

        var screens = Go("Screens", canvas);
        var movement = screens.AddComponent<GameUIMovementManager>();
        movement.rectTransform = Rect(screens);
        // Screen positions step by 1080: game at -1080, options at -2160, shop at -3240 and daily
        // leaderboard at -4320.
        movement.gamePos = -1080;
        movement.optionPos = -2160;
        movement.shopPos = -3240;
        movement.dailyLeaderboardPos = -4320;
        movement.timeDelay = 0.3f;

        // Pools come first, then screens in dependency order. BuildGame reaches
        // game.mainMenuController and the first child of its list, so BuildMenu must run before
        // it. BuildOption and BuildShop put icons under the game's option and shop buttons, so
        // BuildGame must run before them.
        BuildPools(managers, prefabs);
        BuildMenu(game, screens.transform);
        BuildGame(game, screens.transform, prefabs);
        BuildOption(game, screens.transform, prefabs);
        BuildShop(game, screens.transform);
        BuildDailyLeaderboard(game, screens.transform, prefabs);
        var multi = managers.AddComponent<MultiResolutionHelper>();
        // Wired after every screen, because its targets come from BuildMenu and BuildGame.
        // topUIRect is the GameTop group that holds the coin bar.
        multi.mainGameRect = game.mainGameRect;
        multi.board = game.boardTransform;
        multi.topUIRect = Rect(game.coinBarBehaviour.transform.parent.gameObject);
        multi.shopBtnRect = Rect(game.gameUIController.btnShop.gameObject);
        multi.optionBtnRect = Rect(game.gameUIController.btnOption.gameObject);
        multi.mainMenuScrollRect = Rect(game.mainMenuController.scrollMenu.gameObject);
        // Runs after every object exists, so empty art and sound fields on managers, screens and
        // prefab templates all get blanks.
        Placeholders();
    }

    private static EZObjectPool Pool(GameObject managers, string name, GameObject template, int size, bool grow = false)
    {
        // Only callers that pass grow true get a pool that resizes; all others keep PoolSize
        // fixed.
        var pool = Add<EZObjectPool>(name, managers.transform);
        pool.Template = template;
        pool.PoolSize = size;
        pool.AutoResize = grow;
        return pool;
    }

    private static GameObject Effect(string name, Transform prefabs, bool heart = false)
    {
        // Effect templates start inactive under prefabs. The heart one also gets a
        // HeartEffectBehaviour linked to its spine helper and its fly script.
        var go = Go(name, prefabs, false);
        var spine = go.AddComponent<SpineAnimHelper>();
        if (heart)
        {
            var effect = go.AddComponent<HeartEffectBehaviour>();
            effect.spine = spine;
            effect.flyScript = go.AddComponent<FlyToTargetBehaviour>();
        }
        return go;
    }

    private static void BuildPools(GameObject managers, Transform prefabs)
    {
        // The tile template's button starts disabled. Its listener is the tile's own OnClick,
        // which Player.ClickTile fires through the button.
        var tile = Add<TileBehaviour>("Tile", prefabs, false);
        tile.rectTile = Rect(tile.gameObject);
        tile.tileImage = Img("TileImage", tile.transform);
        tile.crownImage = Img("Crown", tile.transform);
        tile.frozenImage = Img("Ice", tile.transform);
        tile.tileButton = tile.gameObject.AddComponent<Button>();
        tile.tileButton.enabled = false;
        tile.tileButton.onClick.AddListener(tile.OnClick);
        var coin = Img("Coin", prefabs, false).gameObject;

        var pools = managers.AddComponent<ObjectPoolManager>();
        // Pool sizes: 40 tiles, growing when needed, then fixed pools of 10 unicorn, 4 heart, 10
        // explode, 20 painter and 20 coin effects.
        pools.emptyTilePool = Pool(managers, "TilePool", tile.gameObject, 40, true);
        pools.unicornEffectPool = Pool(managers, "UnicornEffects", Effect("UnicornEffect", prefabs), 10);
        pools.heartEffectPool = Pool(managers, "HeartEffects", Effect("HeartEffect", prefabs, true), 4);
        pools.explodeEffectPool = Pool(managers, "ExplodeEffects", Effect("ExplodeEffect", prefabs), 10);
        pools.painterEffectPool = Pool(managers, "PainterEffects", Effect("PainterEffect", prefabs), 20);
        pools.coinEffectPool = Pool(managers, "CoinEffects", coin, 20);
    }

    private static void BuildMenu(GameController game, Transform screens)
    {
        // The menu group starts fully visible at alpha 1; the other screens built later start at
        // 0.
        var menuGroup = Group("Menu", screens, 1);
        var menuObj = menuGroup.gameObject;
        var menu = menuObj.AddComponent<MainMenuController>();
        game.mainMenuController = menu;
        menu.mainMenuObj = menuGroup;
        menu.coinBar = Add<CoinBarBehaviour>("MenuCoins", menuObj.transform);
        menu.coinBar.txtCoin = Label("MenuCoinText", menu.coinBar.transform);
        // ModeList starts inactive, so none of the cards under it are clickable by name until it
        // is turned on.
        menu.scrollMenu = Add<ScrollRect>("ModeList", menuObj.transform, false);
        var list = menu.scrollMenu.transform;

        // MoreGames has to stay the list's first child: BuildGame reaches it by GetChild(0) to
        // give it to GameUIController and add ShowMoreGame.
        var more = Btn("MoreGames", list).transform;
        // MoreGameButton is a non-public field, so it is written through Set.
        Set(menu, "MoreGameButton", more);
        menu.luckyWheelMenuButton = Btn("Wheel", list, game.ShowLuckyWheel).gameObject;
        menu.luckyWheelCounterObj = Go("WheelCounter", list);
        menu.txtLuckyWheelTimer = Label("WheelTimer", menu.luckyWheelCounterObj.transform);
        Btn("FreePowerUp", list, menu.OnClickFreePowerUp);
        Btn("MapEditor", list, menu.OnTapOpenMapEditor);

        var today = Add<TodayChallengesController>("DailyCard", list);
        game.todayChallenge = today;
        today.mainMenuController = menu;
        // The Daily button's object name is what Player.Click matches, and the card itself is the
        // key PrintCrowns uses for the daily crown line.
        today.button = Btn("Daily", today.transform, today.OnClick);
        today.txtTitle = Label("DailyTitle", today.transform, "Today's challenge");
        today.txtTime = Label("DailyTime", today.transform);
        today.endTimeObj = today.txtTime.gameObject;
        today.topPriceObj = Go("DailyPrize", today.transform);
        today.txtTotalPrice = Label("DailyPrizeCoins", today.topPriceObj.transform);
        today.txtNetworkState = Label("DailyState", today.transform);
        today.txtRanking = Label("DailyRanking", today.transform);
        // The same pure red that Player.Print flags as "(red)".
        today.redColor = new Color(1, 0, 0);
        // Three crowns, DailyCrown1 to DailyCrown3, which Player.Print counts against
        // sprWhiteCrown.
        today.crowns = Images("DailyCrown", today.transform, 3);

        var buttons = new List<MainMenuButtonController>();
        foreach (var mode in Modes)
        {
            var card = Add<MainMenuButtonController>(mode + "Card", list);
            card.mapId = mode;
            // Each card parses its mode's map JSON into a MapSetting, and its title text comes
            // from that map's mapName.
            card.map = JsonUtility.FromJson<MapSetting>(Map(mode));
            card.mainMenuController = menu;
            Btn(mode, card.transform, card.OnClick);
            card.imgMenu = Img(mode + "Image", card.transform);
            card.txtTitle = Label(mode + "Title", card.transform, card.map.mapName);
            card.crownHolder = Go(mode + "Crowns", card.transform);
            card.crowns = Images(mode + "Crown", card.crownHolder.transform, 3);
            card.coinBarObj = Go(mode + "Price", card.transform);
            card.txtCoinRequire = Label(mode + "PriceText", card.coinBarObj.transform);
            card.txtNoty = Label(mode + "State", card.transform);
            // Player.Screen reports "unlock panel" whenever any card's panel is active in the
            // hierarchy; every panel starts active here.
            var panel = Go(mode + "UnlockPanel", card.transform);
            card.unlockPanel = Rect(panel);
            card.txtCoinRequireInPanel = Label(mode + "UnlockPrice", panel.transform);
            // Yes and No are also the names used on the first-time and rating panels, so a click
            // by name goes to whichever of them is clickable first.
            card.btnYes = Btn("Yes", panel.transform);
            card.btnNo = Btn("No", panel.transform);
            buttons.Add(card);
        }
        menu.allMainMenuButton = buttons.ToArray();

        // Player.Screen detects this panel only by whether any FirstTimePanel can be found.
        var first = Add<FirstTimePanel>("FirstTime", menuObj.transform);
        first.imgBackground = first.gameObject.AddComponent<Image>();
        first.canvasGroup = first.gameObject.AddComponent<CanvasGroup>();
        first.scrollRect = menu.scrollMenu;
        Label("FirstTimeQuestion", first.transform, "Have you played 2048 before?");
        Btn("Yes", first.transform, first.OnClickYes);
        Btn("No", first.transform, first.OnClickNo);
        // The classic tutorial starts inactive, under the menu rather than the panel.
        first.classicTutorial = Go("MenuClassicTutorial", menuObj.transform, false);
        Label("MenuClassicTutorialText", first.classicTutorial.transform, "Swipe to move the tiles. Two tiles with the same number merge into one.");
        Btn("GotIt", first.classicTutorial.transform, first.HideClassicTutorial);

        // BuildSpinner reads game.mainMenuController.coinBar, so it runs only after the menu and
        // its coin bar have been set.
        BuildSpinner(game, menuObj.transform);
    }

    private static void BuildSpinner(GameController game, Transform menu)
    {
        // The wheel starts hidden: alpha 0, state Disappear, and moved to x 1080, which matches
        // its disappearPosX.
        var spinnerGroup = Group("LuckyWheel", menu, 0);
        var spinner = spinnerGroup.gameObject.AddComponent<SpinnerController>();
        game.spinnerController = spinner;
        spinner.canvasGroup = spinnerGroup;
        spinner.state = SpinnerController.State.Disappear;
        spinner.moveRect = Rect(spinnerGroup.gameObject);
        spinner.disappearPosX = 1080;
        spinner.moveRect.anchoredPosition = new Vector2(1080, 0);
        // Eight rewards in wheel order; the index is what links each one to its chance in
        // listPercent.
        spinner.listReward = new[]
        {
            new SpinReward { rewardType = SpinRewardType.Coin, quantity = 50 },
            new SpinReward { rewardType = SpinRewardType.Powerup, powerupType = PowerUpType.Remover, quantity = 1 },
            new SpinReward { rewardType = SpinRewardType.Coin, quantity = 20 },
            new SpinReward { rewardType = SpinRewardType.Powerup, powerupType = PowerUpType.Doubler, quantity = 1 },
            new SpinReward { rewardType = SpinRewardType.Coin, quantity = 100 },
            new SpinReward { rewardType = SpinRewardType.Powerup, powerupType = PowerUpType.Undo, quantity = 2 },
            new SpinReward { rewardType = SpinRewardType.Jackpot, quantity = 1 },
            new SpinReward { rewardType = SpinRewardType.None }
        };
        // The chances line up with listReward by index and add up to 100. For example, index 6,
        // the jackpot, has 2, and index 7, no reward, has 18.
        spinner.listPercent = new[] { 15f, 15f, 20f, 10f, 5f, 15f, 2f, 18f };

        var wheel = Add<SpinWheelController>("Wheel", spinnerGroup.transform);
        spinner.wheelController = wheel;
        Set(wheel, "highSpeed", 1000f);
        Set(wheel, "lowSpeed", 200f);
        Set(wheel, "accel", 1000f);
        // totalItem matches the eight entries in listReward and listPercent.
        Set(wheel, "totalItem", 8);
        var arrow = Add<SpinArrowController>("Arrow", spinnerGroup.transform);
        arrow.rectTransformArrow = Rect(arrow.gameObject);

        // The reward view starts inactive; Player.Screen reports "wheel reward" through Visible.
        var reward = Add<SpinRewardController>("WheelReward", spinnerGroup.transform, false);
        spinner.rewardController = reward;
        var rt = reward.transform;
        var youGot = Label("YouGot", rt, "You got");
        var powerup = Go("PowerupReward", rt);
        var coins = Go("CoinReward", rt);
        var jackpot = Go("JackpotReward", rt);
        Label("JackpotText", jackpot.transform, "Jackpot!");
        var none = Go("NoReward", rt);
        Label("NoRewardText", none.transform, "Better luck next time");
        Set(reward, "txtYouGot", youGot);
        // allGroup collects the "You got" label and all four outcome groups.
        Set(reward, "allGroup", new[] { youGot.gameObject, powerup, coins, jackpot, none });
        Set(reward, "powerupGroup", powerup);
        Set(reward, "imgPowerUpIcon", Img("PowerupIcon", powerup.transform));
        Set(reward, "txtPowerupQuantity", Label("PowerupQuantity", powerup.transform));
        Set(reward, "coinGroup", coins);
        Set(reward, "txtCoinQuantity", Label("CoinQuantity", coins.transform));
        Set(reward, "jackpotGroup", jackpot);
        Set(reward, "noneGroup", none);
        Set(reward, "startCoinPos", rt);
        // Coins fly from the reward view to the menu's coin bar.
        Set(reward, "endCoinPos", game.mainMenuController.coinBar.transform);
        Set(reward, "anim", reward.gameObject.AddComponent<Animator>());

        // Player's WheelTurning reads btnSpin's active and interactable flags to decide whether to
        // keep the clock running.
        spinner.btnSpin = Btn("Spin", spinnerGroup.transform, spinner.OnTouchSpin);
        spinner.btnClose = Btn("Close", spinnerGroup.transform, spinner.OnTouchClose);
        spinner.btnClaim = Btn("Claim", spinnerGroup.transform, spinner.OnTouchClaim);
        spinner.btnReSpin = Btn("Respin", spinnerGroup.transform, spinner.OnTouchRespin);
        spinner.btnX2Reward = Btn("X2", spinnerGroup.transform, spinner.OnTouchX2Reward);
    }

    private static BoardManager Board(string name, Transform parent, Transform prefabs, HolderBehaviour holder)
    {
        // Each board starts hidden at alpha 0 and Paused. All three boards share one holder
        // template and sit under the same Board object.
        var group = Group(name, parent, 0);
        var board = group.gameObject.AddComponent<BoardManager>();
        board.state = GameState.Paused;
        board.canvasGroup = group;
        board.gridLayoutGroup = Add<GridLayoutGroup>("Grid", group.transform);
        board.boardHolder = board.gridLayoutGroup.transform;
        board.tileMovingHolder = Go("Tiles", group.transform).transform;
        board.holderPrefab = holder;
        board.txtNameMode = Label(name + "Mode", group.transform);
        return board;
    }

    private static PowerUpButtonController PowerUp(GameController game, string name, PowerUpType type, Transform parent, Transform miniShops)
    {
        // Made without handlers, because the PowerUpButtonController that handles the click must
        // be added to the same object first.
        var button = Btn(name, parent);
        var power = button.gameObject.AddComponent<PowerUpButtonController>();
        button.onClick.AddListener(power.OnTouchPowerUp);
        power.type = type;
        power.badge = Go(name + "Badge", button.transform);
        power.txtNumber = Label(name + "Count", power.badge.transform);

        // The mini shop starts inactive at alpha 0. Player.Screen shows "mini shop" only once some
        // MiniShopController can be found.
        var group = Group(name + "Shop", miniShops, 0, false);
        var shop = group.gameObject.AddComponent<MiniShopController>();
        power.miniShop = shop;
        shop.canvasGroup = group;
        shop.powerType = type;
        // Quantities and prices pair by index: 3 for 60 coins, or 10 for 180.
        shop.quantities = new[] { 3, 10 };
        shop.prices = new[] { 60, 180 };
        shop.freeBonus = 1;
        shop.notEnoughColor = new Color(1, 0, 0);
        shop.txtQuantities = new[] { Label(name + "ShopQuantity1", group.transform), Label(name + "ShopQuantity2", group.transform) };
        shop.txtPrices = new[] { Label(name + "ShopPrice1", group.transform), Label(name + "ShopPrice2", group.transform) };
        shop.btnBuys = new[] { Btn("Buy1", group.transform), Btn("Buy2", group.transform) };
        shop.txtFreeBonus = Label(name + "ShopFree", group.transform);
        shop.btnWatchVideo = Btn("FreeVideo", group.transform);
        Btn("Close", group.transform, shop.Hide);
        // The title slides between 0 and 300.
        shop.title = Mover(Go(name + "ShopTitle", group.transform), 0, 300);
        // This is the CanvasGroup that Group added to GameTop, so PowerUp needs
        // game.coinBarBehaviour to be set already.
        shop.topCanvasGroup = game.coinBarBehaviour.transform.parent.gameObject.GetComponent<CanvasGroup>();
        shop.coinBar = Add<CoinBarBehaviour>(name + "ShopCoins", group.transform);
        shop.coinBar.txtCoin = Label(name + "ShopCoinText", shop.coinBar.transform);
        return power;
    }

    private static void BuildGame(GameController game, Transform screens, Transform prefabs)
    {
        var gameGroup = Group("Game", screens, 0);
        var root = gameGroup.transform;
        game.mainGameRect = Rect(gameGroup.gameObject);
        game.mainMenuController.mainGameObj = gameGroup;
        // The coin bar sits in the GameTop group, whose CanvasGroup PowerUp and BuildTarget also
        // take as their top group.
        var coins = Add<CoinBarBehaviour>("Coins", Group("GameTop", root, 1).transform);
        coins.txtCoin = Label("CoinText", coins.transform);
        game.coinBarBehaviour = coins;
        game.txtBoardGameName = Label("BoardName", root);

        var score = Go("ScoreBoard", root).AddComponent<ScoreTracker>();
        score.scoreText = Label("Score", score.transform, "0");
        score.bestScoreText = Label("Best", score.transform, "0");

        var holder = Add<HolderBehaviour>("Holder", prefabs);
        holder.tileHolder = Rect(Go("TileHolder", holder.transform));
        var board = Go("Board", root);
        game.boardTransform = Rect(board);
        // Three boards, one per grid size, all using the same holder template.
        game.gameManager4x4 = Board("Board4x4", board.transform, prefabs, holder);
        game.gameManager5x5 = Board("Board5x5", board.transform, prefabs, holder);
        game.gameManager6x6 = Board("Board6x6", board.transform, prefabs, holder);

        game.txtHintsClear = Label("HintRemove", root, "Tap a tile to remove it");
        game.txtHintsX2 = Label("HintDoubler", root, "Tap a tile to double it");
        game.txtCanNotUsePowerup = Label("HintNoMorePowerUps", root, "You can not use more power-ups in this game");
        // Disabled as Text components, so Player.Print skips these hints until they are enabled.
        game.txtHintsClear.enabled = game.txtHintsX2.enabled = game.txtCanNotUsePowerup.enabled = false;

        var ui = Go("GameUI", root).AddComponent<GameUIController>();
        game.gameUIController = ui;
        var bottom = Go("Bottom", root).transform;
        var miniShops = Go("MiniShops", root).transform;
        // Bottom parts slide to -300 when hidden and the top buttons to 300.
        ui.botUI = Mover(bottom.gameObject, 0, -300);
        var shop = Btn("Shop", root, game.OpenShopPanel);
        ui.btnShop = Mover(shop.gameObject, 0, 300);
        var option = Btn("Option", root, game.OpenOptionPanel);
        ui.btnOption = Mover(option.gameObject, 0, 300);
        // Called after game.coinBarBehaviour is set, since PowerUp reads its parent's CanvasGroup.
        game.btnRemoverPowerUp = PowerUp(game, "Remover", PowerUpType.Remover, bottom, miniShops);
        game.btnDoublerPowerUp = PowerUp(game, "Doubler", PowerUpType.Doubler, bottom, miniShops);
        game.btnUndoPowerUp = PowerUp(game, "Undo", PowerUpType.Undo, bottom, miniShops);
        ui.btnClear = Mover(game.btnRemoverPowerUp.gameObject, 0, -300);
        ui.btnX2 = Mover(game.btnDoublerPowerUp.gameObject, 0, -300);
        ui.btnUndo = Mover(game.btnUndoPowerUp.gameObject, 0, -300);
        ui.grRemover = game.btnRemoverPowerUp.gameObject.AddComponent<CanvasGroup>();
        ui.grUndo = game.btnUndoPowerUp.gameObject.AddComponent<CanvasGroup>();
        ui.animRemover = game.btnRemoverPowerUp.gameObject.AddComponent<Animator>();
        ui.animX2 = game.btnDoublerPowerUp.gameObject.AddComponent<Animator>();
        ui.animUndo = game.btnUndoPowerUp.gameObject.AddComponent<Animator>();
        ui.btnRetry = Mover(Btn("Retry", root, game.OnTouchRestart).gameObject, 0, -300);
        // Kept as playButtonObj so BuildTarget can reuse the same Play button.
        ui.playButtonObj = Btn("Play", root, game.OnTouchPlay);
        ui.btnPlay = Mover(ui.playButtonObj.gameObject, 0, -300);
        Btn("Leaderboard", root, ui.ShowNativerLeaderboard);
        // Opens the daily leaderboard by hand, in this order: pause the current board, move the
        // screens, call OnShow, then make the panel's group visible, interactive and
        // raycast-blocking.
        Btn("DailyLeaderboard", root, () =>
        {
            game.currentGameManager.state = GameState.Paused;
            GameUIMovementManager.Instance.ShowDailyLeaderboard();
            game.dailyLeaderboard.OnShow();
            game.dailyLeaderboard.canvasGroup.alpha = 1;
            game.dailyLeaderboard.canvasGroup.interactable = true;
            game.dailyLeaderboard.canvasGroup.blocksRaycasts = true;
        });
        // The same MoreGames transform already given to the menu, reached as the first child of
        // the mode list.
        Set(ui, "MoreGameButton", game.mainMenuController.scrollMenu.transform.GetChild(0));
        game.mainMenuController.scrollMenu.transform.GetChild(0).GetComponent<Button>().onClick.AddListener(ui.ShowMoreGame);

        // These read objects made above: the coin bar, the Play button and boardTransform.
        BuildTarget(game, root, coins);
        BuildTutorial(game, root);
        BuildEnd(game, root);
    }

    private static void BuildTarget(GameController game, Transform root, CoinBarBehaviour coins)
    {
        // Starts hidden at alpha 0, and moves to -2000 when it disappears.
        var group = Group("Target", root, 0);
        var target = group.gameObject.AddComponent<TargetManager>();
        game.targetManager = target;
        target.canvasGroup = group;
        target.moveObject = Rect(group.gameObject);
        target.disappearPos = -2000;
        target.topGroup = coins.transform.parent.GetComponent<CanvasGroup>();
        target.titleGroup = Mover(Go("TargetTitle", group.transform), 0, 300);
        target.txtTargetInfo = Label("TargetInfo", group.transform, "Reach these tiles to win crowns and coins");
        // The target panel uses the game's Play button rather than one of its own.
        target.btnPlay = game.gameUIController.playButtonObj;
        target.btnSkip = Btn("Skip", group.transform, target.OnClickSkip);
        target.btnX2Reward = Btn("DoubleReward", group.transform, target.OnClickDoubleReward);
        game.gameUIController.btnSkip = target.btnSkip;
        game.gameUIController.btnX2Reward = target.btnX2Reward;
        // Three goals, numbered 1 to 3 in their object names.
        target.goals = new GoalBehaviour[3];
        for (int i = 0; i < 3; i++)
        {
            var goal = Add<GoalBehaviour>("Goal" + (i + 1), group.transform);
            var gt = goal.transform;
            goal.tileImg = Img("GoalTile" + (i + 1), gt);
            goal.crownAndCoinGroup = Go("GoalReward" + (i + 1), gt);
            goal.crownImg = Img("GoalCrown" + (i + 1), goal.crownAndCoinGroup.transform);
            goal.txtCoin = Label("GoalCoins" + (i + 1), goal.crownAndCoinGroup.transform);
            goal.coinHolder = gt;
            goal.coinTarget = coins.transform;
            goal.tick = Img("GoalDone" + (i + 1), gt);
            // The bonus starts inactive.
            goal.coinBonus = Go("GoalBonus" + (i + 1), gt, false);
            goal.txtCoinBonus = Label("GoalBonusCoins" + (i + 1), goal.coinBonus.transform);
            goal.slot = Rect(goal.gameObject);
            // A goal slot shrinks from 300x100 to 300x60 once its goal is finished.
            goal.normalSize = new Vector2(300, 100);
            goal.finishSize = new Vector2(300, 60);
            target.goals[i] = goal;
        }
    }

    private static void BuildTutorial(GameController game, Transform root)
    {
        // Starts hidden at alpha 0, with 1080 as its disappear position.
        var group = Group("Tutorial", root, 0);
        var tutorial = group.gameObject.AddComponent<TutorialController>();
        game.tutorialController = tutorial;
        tutorial.canvasGroup = group;
        tutorial.moveObject = Rect(group.gameObject);
        tutorial.disappearPos = 1080;
        var t = group.transform;
        // Of the labels made here, only SpecialRule starts active; each rule label starts
        // inactive.
        tutorial.textSpecialRule = Label("SpecialRule", t, "Special rule").gameObject;
        tutorial.classicTut = Label("ClassicRule", t, "Swipe to move all tiles. Two equal tiles merge into their sum.", false).gameObject;
        tutorial.classicTutMini = Label("ClassicRuleMini", t, "Swipe to move; equal tiles merge.", false).gameObject;
        tutorial.holderOfOther = Go("OtherRules", t, false);
        var other = tutorial.holderOfOther.transform;
        tutorial.heartTut = Label("HeartRule", other, "Two hearts merge and raise a tile and its neighbour.", false).gameObject;
        tutorial.frozenTut = Label("FrozenRule", other, "Frozen tiles don't move; merge an equal tile into one to break the ice.", false).gameObject;
        tutorial.maxTut = Label("MaxRule", other, "Two Max tiles merge into the biggest number on the board.", false).gameObject;
        tutorial.painterTut = Label("PainterRule", other, "Merge the painter tile to paint every smaller tile.", false).gameObject;
        tutorial.painter128Tut = Label("Painter128Rule", other, "Merge the 128 painter to paint every smaller tile.", false).gameObject;
        tutorial.unicornTut = Label("UnicornRule", other, "Merge the unicorn to upgrade other tiles.", false).gameObject;
        tutorial.zeroTut = Label("ZeroRule", other, "Zeros merge into zero and fly away when you are stuck.", false).gameObject;
        // allTut lists all nine rule objects, classic ones included.
        tutorial.allTut = new[] { tutorial.classicTut, tutorial.classicTutMini, tutorial.heartTut, tutorial.frozenTut, tutorial.maxTut,
            tutorial.painterTut, tutorial.painter128Tut, tutorial.unicornTut, tutorial.zeroTut };

        // Starts inactive; Player.Screen checks this panel with activeSelf rather than its alpha.
        var rating = Group("Rating", root, 0, false);
        var panel = rating.gameObject.AddComponent<RatingPanelBehaviour>();
        game.ratingPanelBehaviour = panel;
        panel.canvasGroup = rating;
        panel.chatBoxRect = Rect(Go("RatingChat", rating.transform));
        panel.txtMessage = Label("RatingMessage", panel.chatBoxRect);
        panel.btnYes = Btn("Yes", rating.transform);
        panel.btnNo = Btn("No", rating.transform);
        panel.txtNo = Label("RatingNo", panel.btnNo.transform);
    }

    private static void BuildEnd(GameController game, Transform root)
    {
        // Starts hidden at alpha 0 in its Disappear state, at -2000, with flyPos 2000.
        var outGroup = Group("OutOfMoves", root, 0);
        var outOfMoves = outGroup.gameObject.AddComponent<PanelOutOfMoveBehaviour>();
        game.outOfMovePanel = outOfMoves;
        outOfMoves.canvasGroup = outGroup;
        outOfMoves.state = PanelOutOfMoveBehaviour.State.Disappear;
        outOfMoves.rectTransform = Rect(outGroup.gameObject);
        outOfMoves.disappearPos = -2000;
        outOfMoves.flyPos = 2000;
        Label("OutOfMovesText", outGroup.transform, "No more moves!");
        // The countdown bar's full size is 600x20.
        outOfMoves.timeEndProgress = Rect(Go("Countdown", outGroup.transform));
        outOfMoves.sizeNormal = new Vector2(600, 20);
        Btn("Skip", outGroup.transform, outOfMoves.Skip);

        var endGroup = Group("EndGame", root, 0);
        // The end controller sits on its own object beside the EndGame group, not inside it.
        // Player.Screen reads the group's alpha through endgameCanvasGroup.
        var end = Go("EndGameController", root).AddComponent<GameEndBehaviour>();
        game.gameEndController = end;
        end.endgameCanvasGroup = endGroup;
        end.boardTransform = game.boardTransform;
        end.boardHolder = Go("EndBoardPlace", endGroup.transform).transform;
        end.endGameScore = Label("EndScore", endGroup.transform);
        end.tileImage = Img("EndModeTile", endGroup.transform);
        end.crownImage = Img("EndModeCrown", endGroup.transform);
        end.frozenImage = Img("EndModeIce", endGroup.transform);
        end.newHighScore = Label("NewHighScore", endGroup.transform, "New high score!", false).gameObject;
        end.normalScale = Vector3.one;
        // smallScale is seven tenths of normalScale.
        end.smallScale = Vector3.one * 0.7f;
        end.buttonShareHolder = Go("EndShare", endGroup.transform).transform;
        var share = end.buttonShareHolder.gameObject.AddComponent<TakePictureAndShare>();
        // The Share button calls TakePictureAndShare on the share holder.
        Btn("Share", end.buttonShareHolder, share.Share);

        var chat = endGroup.gameObject.AddComponent<ChatboxEndgameBehaviour>();
        game.chatboxEndGameBehaviour = chat;
        // The chat box starts inactive.
        chat.chatBox = Go("EndChat", endGroup.transform, false);
        chat.txtMessage = Label("EndChatText", chat.chatBox.transform);
        game.askForPushNotification = Go("AskForPush", root).AddComponent<AskForPushNotification>();
    }

    private static void BuildOption(GameController game, Transform screens, Transform prefabs)
    {
        // Starts inactive at alpha 0.
        var group = Group("Options", screens, 0, false);
        var option = group.gameObject.AddComponent<OptionController>();
        game.optionController = option;
        game.optionPanelRect = Rect(group.gameObject);
        option.canvasGroup = group;
        var t = group.transform;
        // The normal and arrow icons go under the game's Option button, with the arrow hidden at
        // first.
        option.iconNormal = Go("OptionIcon", game.gameUIController.btnOption.transform);
        option.iconArrow = Go("OptionArrow", game.gameUIController.btnOption.transform, false);
        // Each toggle is a button whose handler is given before ToggleButtonBehaviour is added.
        option.musicToggle = Toggle("Music", t, option.OnTouchMusicToggle);
        option.soundToggle = Toggle("Sound", t, option.OnTouchSoundToggle);
        Btn("Facebook", t, option.OnTouchFacebook);
        Btn("Twitter", t, option.OnTouchTwiter);
        Btn("Mail", t, option.OnTouchMail);
        Btn("Credits", t, option.OnTouchInfo);
        Btn("Restart", t, option.OnTouchRestart);
        Btn("Rules", t, option.OnTouchRules);
        Btn("Resume", t, option.OnTouchResume);
        Btn("Language", t, option.OnTouchChangeLanguage);
        option.txtLangName = Label("LanguageName", t);
        option.googlePlayGroup = Go("GooglePlayGroup", t);
        option.imgGooglePlayButton = Btn("GooglePlay", option.googlePlayGroup.transform, option.OnTouchGooglePlayButton).gameObject.AddComponent<Image>();
        option.txtGooglePlayStatus = Label("GooglePlayStatus", option.googlePlayGroup.transform);

        var languages = Group("LanguageList", t, 0, false);
        var select = languages.gameObject.AddComponent<SelectLanguageBehaviour>();
        option.selectLanguageBehaviour = select;
        select.canvasGroup = languages;
        select.holder = languages.transform;
        // The language button template sits under the inactive prefabs root. Its txtName is the
        // text Player.Matches compares.
        var template = Add<ButtonLanguageBehaviour>("LanguageButton", prefabs);
        template.txtName = Label("LanguageButtonText", template.transform);
        template.gameObject.AddComponent<Button>().onClick.AddListener(template.OnClick);
        select.buttonLanguagePrefab = template.gameObject;

        // Starts at alpha 0; Player.Screen reports "credits" while that alpha is above 0.
        var creditGroup = Group("CreditsPanel", t, 0);
        var credit = creditGroup.gameObject.AddComponent<CreditBehaviour>();
        game.gameUIController.credit = credit;
        credit.canvasGroup = creditGroup;
        credit.txtInfo = Label("CreditsText", creditGroup.transform);
        Btn("CloseCredits", creditGroup.transform, credit.Hide);
    }

    private static ToggleButtonBehaviour Toggle(string name, Transform parent, UnityEngine.Events.UnityAction handler)
    {
        // The knob sits at x 40 when on and -40 when off.
        var toggle = Btn(name, parent, handler).gameObject.AddComponent<ToggleButtonBehaviour>();
        toggle.rectTransform = Rect(Go(name + "Knob", toggle.transform));
        toggle.imageButton = toggle.gameObject.AddComponent<Image>();
        toggle.posXOn = 40;
        toggle.posXOff = -40;
        return toggle;
    }

    private static void BuildShop(GameController game, Transform screens)
    {
        // Starts inactive at alpha 0.
        var group = Group("ShopPanel", screens, 0, false);
        var shop = group.gameObject.AddComponent<ShopController>();
        game.shopController = shop;
        game.shopPanelRect = Rect(group.gameObject);
        shop.canvasGroup = group;
        var t = group.transform;
        shop.iconNormal = Go("ShopIcon", game.gameUIController.btnShop.transform);
        shop.iconArrow = Go("ShopArrow", game.gameUIController.btnShop.transform, false);
        shop.coinBar = Add<CoinBarBehaviour>("ShopCoins", t);
        shop.coinBar.txtCoin = Label("ShopCoinText", shop.coinBar.transform);
        shop.coinTarget = shop.coinBar.transform;
        shop.notEnoughColor = new Color(1, 0, 0);
        // Coin prices: 100 each for remover and undo, 120 for doubler.
        shop.removerPrice = 100;
        shop.undoPrice = 100;
        shop.doublerPrice = 120;
        // Each price label sits inside its own buy button.
        shop.txtRemoverPrice = Label("RemoverPrice", Btn("BuyRemover", t, shop.OnTouchBuyRemover).transform);
        shop.txtUndoPrice = Label("UndoPrice", Btn("BuyUndo", t, shop.OnTouchBuyUndo).transform);
        shop.txtDoublerPrice = Label("DoublerPrice", Btn("BuyDoubler", t, shop.OnTouchBuyDoubler).transform);
        var video = Btn("WatchVideo", t, shop.OnTouchWatchVideo);
        // The watch-video button's CanvasGroup is what the shop is given, not the button.
        shop.btnWatchAds = video.gameObject.AddComponent<CanvasGroup>();
        shop.coinPack = Btn("CoinPack", t, shop.OnTouchBuyCoinPack).transform;
        shop.txtCoinPackPrice = Label("CoinPackPrice", shop.coinPack);
        shop.bigCoinPack = Btn("BigCoinPack", t, shop.OnTouchBuyBigCoinPack).transform;
        shop.txtBigCoinPackPrice = Label("BigCoinPackPrice", shop.bigCoinPack);
        Btn("LargeCombo", t, shop.OnTouchBuyLargeCombo);
        Btn("MegaCombo", t, shop.OnTouchBuyMegaCombo);
        Btn("RemoveAds", t, shop.OnTouchRemoveAds);
        Btn("RestorePurchases", t, shop.OnTouchRestorePurchase);
        Btn("Resume", t, shop.OnTouchResume);
    }

    private static RankItemBehaviour RankItem(string name, Transform parent)
    {
        // One rank row: tile, crown, name, rank and score, plus an Image on the row itself.
        var item = Add<RankItemBehaviour>(name, parent);
        item.imgTile = Img(name + "Tile", item.transform);
        item.imgCrown = Img(name + "Crown", item.transform);
        item.txtName = Label(name + "Name", item.transform);
        item.txtRank = Label(name + "Rank", item.transform);
        item.txtSocre = Label(name + "Score", item.transform);
        item.imgHolder = item.gameObject.AddComponent<Image>();
        return item;
    }

    private static void BuildDailyLeaderboard(GameController game, Transform screens, Transform prefabs)
    {
        // Starts at alpha 0; Player.Screen reports "daily leaderboard" while that alpha is above
        // 0.
        var group = Group("DailyLeaderboardPanel", screens, 0);
        var board = group.gameObject.AddComponent<DailyLeaderboardBehaviour>();
        game.dailyLeaderboard = board;
        board.canvasGroup = group;
        var t = group.transform;
        // The rank row template sits under prefabs; the player's own rows are built in place.
        board.rankPrefab = RankItem("Rank", prefabs);
        board.moveObj = Rect(Go("Lists", t));
        // The yesterday list's position is given as x 1080.
        board.yesterdayPosX = 1080;
        var today = Go("TodayList", board.moveObj).transform;
        var yesterday = Go("YesterdayList", board.moveObj).transform;
        board.leaderboardHolder = today.gameObject;
        board.rankHolder = today;
        board.rankHolderYesterday = yesterday;
        board.rankItemOfPlayer = RankItem("You", t);
        board.line = Go("YouLine", t);
        // The yesterday row for the player sits inside the yesterday list, while today's sits on
        // the panel.
        board.rankItemOfPlayerYesterday = RankItem("YouYesterday", yesterday);
        board.lineYesterday = Go("YouYesterdayLine", yesterday);
        board.txtTopPlayer = Label("TopPlayers", t);
        board.txtNoInternet = Label("LeaderboardState", t);
        board.takePictureAndShareBehaviour = group.gameObject.AddComponent<TakePictureAndShare>();
        board.tellYourFriends = Rect(Label("TellYourFriends", t, "Tell your friends!").gameObject);
        // A zero scale makes Player.Visible treat this label, and anything under it, as hidden.
        board.tellYourFriends.localScale = Vector3.zero;
        board.imgTodayButton = Btn("Today", t, board.OnClickToday).gameObject.AddComponent<Image>();
        board.imgYesterdayButton = Btn("Yesterday", t, board.OnClickYesterday).gameObject.AddComponent<Image>();
        board.btnConnectGoogle = Btn("ConnectGoogle", t, board.OnClickLogin);
        board.btnConnectApple = Btn("ConnectApple", t, board.OnClickLogin);
        // Both connect buttons call OnClickLogin, and the Apple one starts inactive.
        board.btnConnectApple.gameObject.SetActive(false);
        board.btnShare = Btn("Share", t, board.OnClickShare);
        Btn("Resume", t, board.OnClickResume);
        // The touch control gets a reference to the same board.
        group.gameObject.AddComponent<DailyLeaderboardTouchControl>().dailyLeaderboard = board;
    }
}
