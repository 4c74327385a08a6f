using System;
using System.Collections.Generic;
using System.Reflection;
using BRARIVEL.FaceGuess.Systems;
using GameToolkit.Localization;
using PRIVINO;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEditor.Events;

namespace Example
{
    /// <summary>
    /// The game's scene, built in code as the Unity scene holds it: every object with the game's own
    /// components and its Inspector references, blank placeholder art, and buttons wired to the
    /// game's handlers. Build it after EngineLoop.Reset() and before EngineLoop.LoadScene().
    /// </summary>
    public static class SceneBuilder
    {
        // Screen-space layout of a 1080x1920 canvas, anchored positions from its centre.
        const float W = 1080, H = 1920;

        public static Scene Build(bool pets = false)
        {
            var s = new Scene();
            LocalizationSettings.Instance.AvailableLanguages.Clear();
            LocalizationSettings.Instance.AvailableLanguages.AddRange(new[] { SystemLanguage.English, SystemLanguage.Polish, SystemLanguage.German });

            // Systems first, so the objects below can reference them.
            var engineGo = Root(s, "GameEngine");
            var engine = s.Engine = engineGo.AddComponent<GameEngine>();
            s.PlayerVals = BuildPlayerVals(s, pets);
            s.Sound = BuildSound(s);
            var locals = Root(s, "LocalsManager").AddComponent<LocalsManager>();
            var leaderboards = Root(s, "Leaderboards").AddComponent<LeaderboardsAccessor>();
            var notifications = Root(s, "Notifications").AddComponent<Notifications>();
            var purchaser = Root(s, "Purchaser").AddComponent<Purchaser>();
            s.Adverts = BuildAdverts(s);
            // Cooldowns of the bonuses (the spin and income ones show the spin badge) and daily items.
            var timers = Root(s, "Timers");
            TimedItem Timer(string key, bool spin)
            {
                var ti = Child(timers, key).AddComponent<TimedItem>();
                ti.itemKey = key;
                ti.isspin = spin;
                return ti;
            }
            var spinTimer = s.SpinTimer = Timer("SpinTimer", true);
            var attackTimer = s.AttackTimer = Timer("AttackTimer", false);
            s.IncomeTimer = Timer("IncomeTimer", true);
            var subscriptionDaily = Child(timers, "SubscriptionDaily").AddComponent<DailyItem>();
            subscriptionDaily.itemKey = "subscriptionDaily";
            var freeBonusesDaily = Child(timers, "FreeBonusesDaily").AddComponent<DailyItem>();
            freeBonusesDaily.itemKey = "freeBonusesDaily";

            BuildCamera(s);
            s.Boosters = BuildBoosters(s);
            BuildWorlds(s);
            BuildAttack(s);
            BuildGui(s, locals, leaderboards);

            engine.playerVals = s.PlayerVals;
            engine.guiController = s.Gui;
            engine.followCamera = s.Camera;
            engine.aquariumContainer = s.Worlds;
            engine.purchaser = purchaser;
            engine.soundEngine = s.Sound;
            engine.localsManager = locals;
            engine.boostersContainer = s.Boosters;
            engine.attackHandler = s.Attack;
            engine.advertsManager = s.Adverts;
            engine.leaderboardsAccessor = leaderboards;
            engine.notifications = notifications;
            engine.tutorial = s.Tutorial;
            engine.burstManager = s.Burst;
            engine.spinTimer = spinTimer;
            engine.attackTimer = attackTimer;
            engine.subscriptionDaily = subscriptionDaily;
            engine.freeBonusesDaily = freeBonusesDaily;
            return s;
        }

        // ---------------------------------------------------------------- systems

        static PlayerVals BuildPlayerVals(Scene s, bool pets)
        {
            var go = Root(s, "PlayerVals");
            var pv = go.AddComponent<PlayerVals>();
            pv.petsEmpire = pets;
            // One Stored* component per saved value, each on its own child and keyed by its name;
            // PlayerVals passes the defaults when it loads them.
            foreach (var f in typeof(PlayerVals).GetFields())
                if (typeof(StoredValue).IsAssignableFrom(f.FieldType))
                {
                    var v = (StoredValue)Child(go, f.Name).AddComponent(f.FieldType);
                    v.storeKey = f.Name;
                    f.SetValue(pv, v);
                }
            return pv;
        }

        static SoundEngine BuildSound(Scene s)
        {
            var go = Root(s, "SoundEngine");
            var se = go.AddComponent<SoundEngine>();
            // One bank per ClipType, MUSIC first (the pets variant swaps its clip 0), each with a clip
            // for every value of the enum that indexes it.
            var banks = new List<SoundBank>();
            void Bank(ClipType type, Type clipEnum, bool loop)
            {
                var names = Enum.GetNames(clipEnum);
                var clips = new AudioClip[names.Length];
                for (int i = 0; i < names.Length; i++) clips[i] = Clip(type + "_" + names[i]);
                banks.Add(new SoundBank { type = type, clips = clips, loop = loop, audSource = Child(go, type.ToString()).AddComponent<AudioSource>() });
            }
            Bank(ClipType.MUSIC, typeof(MusicType), true);
            Bank(ClipType.UI_EFFECT, typeof(UIClipType), false);
            Bank(ClipType.UI_EXTERNAL, typeof(UIExternal), false);
            Bank(ClipType.GAMEPLAY_EFFECT, typeof(GameplayEffect), false);
            Bank(ClipType.ENVIRONMENT, typeof(EnvironmentEffect), false);
            Bank(ClipType.SPECIAL_GAMEPLAY, typeof(GameplaySpecialEffect), false);
            se.soundBanks = banks.ToArray();
            se.petsMusicDef = Clip("MUSIC_PETS");
            return se;
        }

        static AdvertsManager BuildAdverts(Scene s)
        {
            var go = Root(s, "AdvertsManager");
            var am = go.AddComponent<AdvertsManager>();
            var unity = Child(go, "UnityAds").AddComponent<UnityAdsAdvertisingNetwork>();
            unity.networkIndex = 1;
            am.androidNetworks.Add(unity);
            am.iosNetworks.Add(unity);
            am.unityAds = unity;
            am.interstitialMinTimeout = 60f;
            return am;
        }

        static void BuildCamera(Scene s)
        {
            // Rig (FollowCamera, PinchToZoom) > shaker (CameraShaker) > camera: the shaker's local
            // offsets move the camera around the rig's position.
            var rig = Root(s, "CameraRig");
            rig.transform.position = new Vector3(0, 0, -10);
            var shaker = Child(rig, "Shaker");
            var camGo = Child(shaker, "MainCamera");
            var cam = s.MainCamera = camGo.AddComponent<Camera>();
            cam.orthographicSize = 8;
            var fc = s.Camera = rig.AddComponent<FollowCamera>();
            fc.cam = cam;
            fc.shaker = shaker.AddComponent<CameraShaker>();
            fc.shaker.shakeRadius = 0.15f;
            fc.pinch = rig.AddComponent<PinchToZoom>();
            fc.pinch.cam = fc;
        }

        static BoostersContainer BuildBoosters(Scene s)
        {
            var go = Root(s, "BoostersContainer");
            var bc = go.AddComponent<BoostersContainer>();
            bc.boosters = new List<BoosterData>();
            // dataId indexes SpecialCard.specialDescriptors.
            (string name, BoosterType type, float mul)[] kinds =
            {
                ("Double Coins", BoosterType.COIN_MULTIPLIER, 2f),
                ("Tap Master", BoosterType.TAP_MASTER, 1f),
                ("Dragon Guard", BoosterType.DRAGON_DEFENDER, 1f),
            };
            for (int i = 0; i < kinds.Length; i++)
            {
                var b = Child(go, kinds[i].name.Replace(" ", "")).AddComponent<BoosterData>();
                b.dataId = i;
                b.boosterName = kinds[i].name.ToUpper();
                b.boosterType = kinds[i].type;
                b.boosterMultiplier = kinds[i].mul;
                bc.boosters.Add(b);
            }
            bc.uihandler = go.AddComponent<BoostersUIHandler>();
            return bc;
        }

        // ---------------------------------------------------------------- worlds

        /// <summary>A creature kind of the sample content.</summary>
        class Kind
        {
            public string name; public ulong basePrice, priceMod, hitIncome; public int hitStrength = 1, attack, diamonds = 2, forDiamonds = 1;
            public float speed = 3f; public int one = -1, two = -1, booster = -1, heroTime = 1, prefHero = -1; public string model = "timber";
            public string en, pl;
        }

        static void BuildWorlds(Scene s)
        {
            var root = Root(s, "AquariumContainer");
            var ac = s.Worlds = root.AddComponent<AquariumContainer>();
            ac.aquariums = new List<AquariumData>();
            // Two worlds: plain kinds, a kind merged from two others (and one from two of a kind),
            // attackers, and special heroes with the three boosters. dataIds are world*10 + index.
            var worlds = new[]
            {
                new { name = "FOREST", price = 0ul, gems = 0, reward = 0ul, tap = 1ul, kinds = new[]
                {
                    new Kind { name = "Lumberjack", basePrice = 10, priceMod = 5, hitIncome = 2, en = "LUMBERJACK", pl = "DRWAL" },
                    new Kind { name = "Miner", basePrice = 50, priceMod = 10, hitIncome = 5, speed = 2.5f, en = "MINER", pl = "GÓRNIK" },
                    new Kind { name = "Knight", basePrice = 150, priceMod = 40, hitIncome = 8, hitStrength = 2, attack = 2, one = 0, two = 1, model = "rotated" },
                    new Kind { name = "Archer", basePrice = 400, priceMod = 100, hitIncome = 20, hitStrength = 3, attack = 5, one = 2, two = 2, model = "rotated" },
                    new Kind { name = "Wizard", basePrice = 0, priceMod = 0, hitIncome = 50, attack = 3, booster = 0, heroTime = 1, diamonds = 5, prefHero = 2, model = "spine" },
                    new Kind { name = "Tapper", basePrice = 0, priceMod = 0, hitIncome = 30, booster = 1, heroTime = 1, diamonds = 4, prefHero = 2, model = "spine" },
                    new Kind { name = "Guardian", basePrice = 0, priceMod = 0, hitIncome = 40, attack = 4, booster = 2, heroTime = 2, diamonds = 6, prefHero = 3, model = "spine" },
                }},
                new { name = "OCEAN", price = 50000ul, gems = 30, reward = 20000ul, tap = 3ul, kinds = new[]
                {
                    new Kind { name = "Fisherman", basePrice = 500, priceMod = 100, hitIncome = 30, en = "FISHERMAN", pl = "RYBAK" },
                    new Kind { name = "Sailor", basePrice = 1500, priceMod = 300, hitIncome = 60 },
                    new Kind { name = "Pirate", basePrice = 4000, priceMod = 800, hitIncome = 150, hitStrength = 2, attack = 3, one = 0, two = 1, model = "rotated" },
                    new Kind { name = "Captain", basePrice = 0, priceMod = 0, hitIncome = 300, attack = 6, booster = 0, heroTime = 2, diamonds = 8, prefHero = 2, model = "spine" },
                }},
            };
            AquariumData prev = null;
            for (int w = 0; w < worlds.Length; w++)
            {
                var wd = worlds[w];
                var data = Child(root, Title(wd.name)).AddComponent<AquariumData>();
                data.dataId = w;
                data.aquariumName = wd.name;
                data.aquariumPrice = wd.price;
                data.diamondsPrice = wd.gems;
                data.unlockReward = wd.reward;
                data.tapIncomeModifier = wd.tap;
                data.fishes = new List<FishData>();
                for (int k = 0; k < wd.kinds.Length; k++)
                {
                    var fd = Child(data.gameObject, wd.kinds[k].name).AddComponent<FishData>();
                    fd.dataId = w * 10 + k;
                    data.fishes.Add(fd);
                }
                for (int k = 0; k < wd.kinds.Length; k++) FillKind(s, data.fishes[k], wd.kinds[k], data.fishes);
                if (prev != null)
                {
                    prev.nextAquariumData = data;
                    data.prevFish = prev.fishes[3];
                }
                data.aquariumEnvironment = BuildEnvironment(s, data);
                ac.aquariums.Add(data);
                s.Kinds.AddRange(data.fishes);
                prev = data;
            }
        }

        static void FillKind(Scene s, FishData fd, Kind k, List<FishData> all)
        {
            fd.fishName = k.name.ToUpper();
            fd.basePrice = k.basePrice;
            fd.priceModifier = k.priceMod;
            fd.hitIncome = k.hitIncome;
            fd.hitStrength = k.hitStrength;
            fd.startSpeed = k.speed;
            fd.attackStrength = k.attack;
            fd.diamondsPrice = k.diamonds;
            fd.amountForDiamonds = k.forDiamonds;
            fd.heroTime = k.heroTime;
            fd.maxFishes = k.booster >= 0 ? 3 : 200;
            fd.isSpecialHero = k.booster >= 0;
            if (k.booster >= 0) fd.booster = s.Boosters.boosters[k.booster];
            if (k.one >= 0) { fd.fishOne = all[k.one]; fd.fishTwo = all[k.two]; }
            if (k.prefHero >= 0) fd.prefHero = all[k.prefHero];
            fd.releatedHeroes = new FishData[0];
            if (k.en != null)
            {
                fd.localizedName = Localized(k.name, k.en, k.pl);
            }
            fd.fishModel = UiModelPrefab(k.name + "Model");
            fd.icon = k.attack > 0 ? IconPrefab(k.name + "Icon") : null;
            fd.fishPrefab = CreaturePrefab(k.name, k.model);
        }

        /// <summary>The creature on the board: a trigger body (the dragon's flames touch it) and its model.</summary>
        static GameObject CreaturePrefab(string name, string model)
        {
            var go = new GameObject(name);
            go.transform.localScale = new Vector3(0.5f, 0.5f, 1);
            var fish = go.AddComponent<Fish>();
            var body = Child(go, "Body");
            var col = body.AddComponent<CircleCollider2D>();
            col.isTrigger = true;
            col.radius = 0.4f;
            var m = Child(go, "Model");
            Sprite(m);
            AnimatedModel am;
            if (model == "timber")
            {
                var t = m.AddComponent<AnimatedTimber>();
                t.scalledModel = Child(m, "Body").transform;
                Sprite(t.scalledModel.gameObject);
                t.tool = Child(m, "Tool", new Vector3(0.3f, 0.2f, 0)).transform;
                t.toolPos = Child(m, "ToolPos", new Vector3(0.3f, 0.2f, 0)).transform;
                am = t;
            }
            else if (model == "rotated")
            {
                am = m.AddComponent<AnimRotatedModel>();
            }
            else
            {
                var sp = m.AddComponent<AnimSpineModel>();
                sp.anim = Child(m, "Skeleton").AddComponent<SkeletonAnimation>();
                am = sp;
            }
            am.resourcePos = Child(m, "ResourcePos", new Vector3(0, 0.5f, 0)).transform;
            fish.model = am;
            return Prefab(go);
        }

        static Environment BuildEnvironment(Scene s, AquariumData data)
        {
            var go = Root(s, Title(data.aquariumName) + "Environment");
            var env = go.AddComponent<Environment>();
            env.aquariumData = data;
            env.shakerHandler = go.AddComponent<Shaker>();
            var boardGo = Child(go, "Board");
            var board = env.board = boardGo.AddComponent<Board>();
            board.basePosition = Child(boardGo, "BasePosition").transform;
            board.backgroundPos = Child(boardGo, "Background", new Vector3(0, 0, 1)).transform;
            board.backgroundPrefabs = new List<GameObject> { SpritePrefab("Grass"), SpritePrefab("Flowers") };
            var resource = SpritePrefab("Resource");
            // Cell kinds in level order (BlocksLevel allows more of them as the rings regrow).
            board.cellPrefabs = new List<Cell>();
            int[] energies = { 1, 2, 4 };
            for (int i = 0; i < energies.Length; i++) board.cellPrefabs.Add(CellPrefab("Cell" + energies[i], energies[i], resource));
            var layer = new GameObject("BlockLayer");
            layer.AddComponent<BlockLayer>();
            var level = new GameObject("BlocksLevel");
            level.AddComponent<BlocksLevel>().layerPrefab = Prefab(layer);
            board.blocksLevel = Prefab(level);
            // Bases grow with their level; the cells around each base cell are cleared.
            board.bases = new List<Base>
            {
                BasePrefab("Base0", new Vector2(0, 0)),
                BasePrefab("Base1", new Vector2(0, 0), new Vector2(-1, 0), new Vector2(1, 0)),
                BasePrefab("Base2", new Vector2(0, 0), new Vector2(-1, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(0, -1)),
            };
            var parts = new GameObject("BuildParticles");
            Child(parts, "Dust").AddComponent<ParticleSystem>();
            board.buildParticles = Prefab(parts);
            var smok = Child(go, "SmokManager");
            env.smokManager = smok.AddComponent<SmokManager>();
            env.smokManager.smokPrefab = DragonPrefab("Dragon");
            return env;
        }

        static Cell CellPrefab(string name, int energy, GameObject resource)
        {
            var go = new GameObject(name);
            var cell = go.AddComponent<Cell>();
            cell.maxEnergy = energy;
            cell.resourceMiniature = resource;
            cell.collid = Child(go, "Collider");
            cell.collid.layer = 8;
            cell.collid.AddComponent<BoxCollider2D>().size = new Vector2(0.9f, 0.9f);
            cell.modelsPrefabs = new[] { CellModelPrefab(name + "Tree", true), CellModelPrefab(name + "Rock", false) };
            return Prefab(go).GetComponent<Cell>();
        }

        static CellModel CellModelPrefab(string name, bool animated)
        {
            var go = new GameObject(name);
            var cm = go.AddComponent<CellModel>();
            cm.normalModel = Child(go, "Normal");
            Sprite(cm.normalModel);
            if (animated) cm.normalModel.AddComponent<SkeletonAnimation>().AnimationName = "idle";
            cm.destroyedModel = Child(go, "Stump");
            Sprite(cm.destroyedModel);
            cm.toGoTransform = Child(go, "Target").transform;
            return Prefab(go).GetComponent<CellModel>();
        }

        static Base BasePrefab(string name, params Vector2[] cells)
        {
            var go = new GameObject(name);
            var b = go.AddComponent<Base>();
            b.baseCells = cells;
            b.model = Child(go, "Model").transform;
            Sprite(b.model.gameObject);
            b.baseDestPosition = Child(go, "Door", new Vector3(0, -0.3f, 0)).transform;
            return Prefab(go).GetComponent<Base>();
        }

        static GameObject DragonPrefab(string name)
        {
            var go = new GameObject(name);
            var sm = go.AddComponent<AnimatedSmok>();
            go.AddComponent<Rigidbody2D>();
            sm.anim = Child(go, "Model").AddComponent<SkeletonAnimation>();
            sm.anims = new[] { Anim("fly"), Anim("tap", false), Anim("puff", false) };
            sm.diamondsSkin = "diamonds";
            sm.coinsSkin = "coins";
            sm.energyBar = EnergyBarObject(go, new Vector3(0, 1.2f, 0));
            sm.clickableLapka = Child(go, "TapHint", new Vector3(0.5f, -0.5f, 0));
            sm.clickableLapka.transform.localScale = Vector3.zero;
            sm.flames = Child(go, "Flames", new Vector3(0, -1f, 0)).AddComponent<ParticleSystem>();
            sm.flamesCollider = Child(go, "FlamesCollider", new Vector3(0, -1.5f, 0));
            var fc = sm.flamesCollider.AddComponent<BoxCollider2D>();
            fc.isTrigger = true;
            fc.size = new Vector2(1f, 2f);
            sm.flamesCollider.SetActive(false);
            sm.audioSrc = go.AddComponent<AudioSource>();
            sm.audioSrc.clip = Clip("DRAGON_FLAMES");
            return Prefab(go);
        }

        static EnergyBar EnergyBarObject(GameObject parent, Vector3 pos)
        {
            var go = parent != null ? Child(parent, "EnergyBar", pos) : new GameObject("EnergyBar");
            var eb = go.AddComponent<EnergyBar>();
            eb.minPos = Child(go, "Min", new Vector3(-1, 0, 0)).transform;
            eb.maxPos = Child(go, "Max", new Vector3(0, 0, 0)).transform;
            eb.barTr = Child(go, "Bar").transform;
            Sprite(eb.barTr.gameObject);
            return eb;
        }

        static void BuildAttack(Scene s)
        {
            var go = Root(s, "AttackHandler");
            var ah = s.Attack = go.AddComponent<AttackHandler>();
            ah.scenePosition = Child(go, "ScenePosition", new Vector3(0, -100, 0)).transform;
            var scene = new GameObject("BattleScene");
            var sc = scene.AddComponent<AttackScene>();
            sc.backgroundPosition = Child(scene, "BackgroundPosition", new Vector3(0, 0, 1)).transform;
            sc.basePosition = Child(scene, "OpponentBase", new Vector3(0, 4, 0)).transform;
            sc.cameraPosition = Child(scene, "CameraPosition", new Vector3(0, 1, -10)).transform;
            sc.playerPos = Child(scene, "PlayerLine", new Vector3(0, -3, 0)).transform;
            sc.opponentPos = Child(scene, "OpponentLine", new Vector3(0, 2, 0)).transform;
            var bar = EnergyBarObject(null, Vector3.zero);
            sc.progressPrefab = Prefab(bar.gameObject);
            ah.attackScenePrefab = Prefab(scene);
        }

        // ---------------------------------------------------------------- GUI

        static void BuildGui(Scene s, LocalsManager locals, LeaderboardsAccessor leaderboards)
        {
            var es = Root(s, "EventSystem");
            s.EventSystem = es.AddComponent<EventSystem>();
            var guiCamGo = Root(s, "GUICamera");
            guiCamGo.transform.position = new Vector3(W / 2, H / 2, -100);
            var guiCam = s.GuiCamera = guiCamGo.AddComponent<Camera>();
            guiCam.orthographicSize = H / 2;

            var root = Root(s, "GUI");
            var canvas = root.AddComponent<Canvas>();
            var canvasRect = root.GetComponent<RectTransform>();
            var gui = s.Gui = root.AddComponent<GUIController>();
            gui.canvasRect = canvasRect;
            gui.canvas = canvas;
            gui.guiCamera = guiCam;
            gui.gameplayCam = s.MainCamera;
            gui.scaller = root.AddComponent<CanvasScaler>();
            gui.scaller.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            gui.scaller.referenceResolution = new Vector2(W, H);
            s.Raycaster = root.AddComponent<GraphicRaycaster>();
            Set(gui, "_audioSource", root.AddComponent<AudioSource>());
            s.Camera.m_Raycaster = s.Raycaster;
            s.Camera.m_EventSystem = s.EventSystem;
            var engine = s.Engine;
            var t = root.transform;

            // --- the screens indexed by ScreenType
            gui.screens = new UICanvas[Enum.GetValues(typeof(ScreenType)).Length];
            var main = gui.screens[(int)ScreenType.MAIN] = CanvasOf<UICanvas>(t, "Main", ShowCanvasMode.AlwaysVisible);
            var merge = gui.screens[(int)ScreenType.MERGE] = CanvasOf<UICanvas>(t, "Merge", ShowCanvasMode.AlwaysVisible, 0, -640, W, 480);
            var petsScreen = gui.screens[(int)ScreenType.PETS] = CanvasOf<UICanvas>(t, "Pets", ShowCanvasMode.AlwaysVisible, 0, -640, W, 480);
            var multipliers = gui.screens[(int)ScreenType.MULTIPLIERS] = CanvasOf<UICanvas>(t, "Multipliers", ShowCanvasMode.AlwaysVisible, 420, -230, 200, 100);
            main.relatedScreens = new[] { merge };
            var mt = main.transform;
            gui.coinsCounter = Label(mt, "Coins", "0", -250, 880);
            gui.shifted = new[] { gui.coinsCounter.gameObject.AddComponent<ShiftedElement>() };
            gui.shifted[0].shiftDelta = new Vector2(0, -60);
            gui.levelLabel = Label(mt, "Level", "1", 0, 800);
            var barGo = Ui(mt, "LevelBar", 0, 740, 600, 40);
            gui.levelProgress = barGo.AddComponent<ProgressBar>();
            gui.levelProgress.filled = true;
            gui.levelProgress.progressImg = Img(barGo.transform, "Fill", 0, 0, 600, 40, false);
            gui.levelProgress.progress = gui.levelProgress.progressImg.transform;
            gui.levelHand = Ui(mt, "LevelHand", 0, -250, 100, 100);
            gui.levelHand.SetActive(false);
            gui.imLocked = Img(mt, "Locked", 0, -250, 100, 100, false);
            UiButton(mt, "Options", 470, 880, 110, 110, () => gui.showOptions(true));
            UiButton(mt, "ChangeWorld", 470, 450, 120, 120, () => gui.showChangeWorld(true));
            gui.newWorldNotif = Ui(mt, "NewWorldBadge", 520, 500, 40, 40);
            gui.newWorldNotif.SetActive(false);

            // Level-up button, bar-side counters and the multiplier button.
            gui.nextLevelButton = CanvasOf<LevelUpBut>(t, "LevelUp", ShowCanvasMode.Additive, 0, -300, 320, 160);
            gui.nextLevelButton.animat = Child(gui.nextLevelButton.gameObject, "Animation").AddComponent<SkeletonGraphic>().NoRaycast();
            gui.nextLevelButton.pulsing = gui.nextLevelButton.gameObject.AddComponent<PulsingButton>();
            gui.nextLevelButton.pulsing.enabled = false;
            gui.nextLevelButton.clickable = UiButton(gui.nextLevelButton.transform, "LevelUpButton", 0, 0, 320, 160, engine.onLevelUpPressed).gameObject;
            gui.diamondsCounterScreen = CanvasOf<UICanvas>(t, "DiamondsCounter", ShowCanvasMode.AlwaysVisible, 250, 880, 300, 100);
            gui.diamondsCounter = Label(gui.diamondsCounterScreen.transform, "Diamonds", "0", 0, 0);
            UiButton(gui.diamondsCounterScreen.transform, "Shop", 120, 0, 80, 80, () => gui.showBuyMoreDiamonds(true));
            gui.buyMultiplier = Label(UiButton(multipliers.transform, "Multiplier", 0, 0, 200, 100, engine.onMultiplierPressed).transform, "Value", "x1", 0, 0);

            // --- cards: the scroller in the merge screen and the tabs above it
            var scrollGo = Ui(merge.transform, "Cards", 0, -30, W, 400);
            scrollGo.AddComponent<ScrollRect>();
            var scroller = gui.cardsContainer = scrollGo.AddComponent<CardsScroller>();
            scroller.scrolledCont = Ui(scrollGo.transform, "Content", 0, 0, W, 400).GetComponent<RectTransform>();
            scroller.firstPos = Ui(scrollGo.transform, "FirstPos", -390, 0, 10, 10).GetComponent<RectTransform>();
            scroller.secondPos = Ui(scrollGo.transform, "SecondPos", -100, 0, 10, 10).GetComponent<RectTransform>();
            scroller.cardPrefab = FishCardPrefab(false);
            scroller.specialCardPrefab = FishCardPrefab(true);
            scroller.aquariumCardPrefab = AquariumCardPrefab();
            var tabsGo = Ui(merge.transform, "Tabs", 0, 200, W, 80);
            var tabs = gui.mainTabs = tabsGo.AddComponent<Tabs>();
            tabs.selectedColor = Color.white;
            tabs.deselectedColor = new Color(0.5f, 0.5f, 0.5f);
            var tabTypes = (TabType[])Enum.GetValues(typeof(TabType));
            tabs.tabs = new TabButton[tabTypes.Length];
            for (int i = 0; i < tabTypes.Length; i++)
            {
                var tb = tabs.tabs[i] = PlainButton(tabsGo.transform, "Tab" + Title(tabTypes[i].ToString()), -360 + 360 * i, 0, 340, 80, null).gameObject.AddComponent<TabButton>();
                tb.type = tabTypes[i];
                tb.tabs = tabs;
                Wire(tb.GetComponent<Button>(), tb.onPressed);
            }
            gui.mergeObjects = new[] { Img(merge.transform, "MergeFrame", 0, 0, W, 480, false).gameObject };
            gui.petsObjects = new[] { Img(petsScreen.transform, "PetsFrame", 0, 0, W, 480, false).gameObject, Img(merge.transform, "PetsCardsFrame", 0, 0, W, 480, false).gameObject };

            // --- bonuses, attack and VIP buttons with their badges
            gui.bonusesButton = CanvasOf<UICanvas>(t, "BonusesButton", ShowCanvasMode.Additive, -460, 600, 120, 120);
            UiButton(gui.bonusesButton.transform, "Bonuses", 0, 0, 120, 120, () => gui.showBonusesScreen(true));
            gui.newSpinNotif = Ui(gui.bonusesButton.transform, "SpinBadge", 50, 50, 40, 40);
            gui.newSpinNotif.SetActive(false);
            gui.attackButton = CanvasOf<UICanvas>(t, "AttackButton", ShowCanvasMode.Additive, -460, 450, 120, 120);
            UiButton(gui.attackButton.transform, "Attack", 0, 0, 120, 120, () => gui.showAttackScreen(true));
            gui.newAttackNotif = Ui(gui.attackButton.transform, "AttackBadge", 50, 50, 40, 40);
            gui.newAttackNotif.SetActive(false);
            gui.vipButton = CanvasOf<UICanvas>(t, "VipButton", ShowCanvasMode.Additive, 470, 600, 120, 120);
            UiButton(gui.vipButton.transform, "Vip", 0, 0, 120, 120, engine.onVipPressed);

            // --- popups
            var bonuses = Popup<BonusesScreen>(t, "BonusesScreen", out var bp);
            gui.bonusesScreen = bonuses;
            UiButton(bp, "BonusesClose", 380, 500, 100, 100, gui.hideBonusesScreen);
            var vipSpin = Bonus(bp, "SpinVip", BonusType.SPIN_WHEEL, s.SpinTimer, 0, -250);
            vipSpin.forVideo = false;
            vipSpin.diamondsPrice = 3;
            bonuses.buttons = new[] { Bonus(bp, "Spin", BonusType.SPIN_WHEEL, s.SpinTimer, 0, 450), Bonus(bp, "Income", BonusType.INCOME_GAIN, s.IncomeTimer, 0, 100), vipSpin };
            var attack = Popup<UICanvas>(t, "AttackScreen", out var ap);
            gui.attackScreen = attack;
            UiButton(ap, "AttackClose", 380, 500, 100, 100, gui.hideAttackScreen);
            var attackBonus = Bonus(ap, "AttackPlayer", BonusType.ATTACK_PLAYER, s.AttackTimer, 0, 150);
            attackBonus.attackInfo = Label(ap, "AttackInfo", "BUY ATTACKERS TO FIGHT", 0, 0).gameObject;
            attackBonus.attackInfo.SetActive(false);
            gui.rescueScreen = Popup<UICanvas>(t, "RescueScreen", out var rp);
            Label(rp, "RescueTitle", "YOUR ARMY LOST!", 0, 200);
            UiButton(rp, "RescueVideo", 0, -200, 400, 120, engine.onRescuePressed);
            UiButton(rp, "RescueClose", 380, 650, 100, 100, engine.onRescueClosed);

            // The wheel's slices are laid out in world space, so its panel does not scale in.
            var spin = gui.spinScreen = Popup<SpinScreen>(t, "SpinScreen", out var sp, false);
            var wheelGo = Ui(sp, "Wheel", 0, 100, 800, 800);
            var wheel = spin.spinWheel = wheelGo.AddComponent<SpinWheel>();
            wheel.wheelCenter = wheelGo.GetComponent<RectTransform>();
            wheel.initialPos = Ui(wheelGo.transform, "FirstSlice", 0, 300, 10, 10).GetComponent<RectTransform>();
            wheel.pointer = Ui(sp, "Pointer", 0, 520, 60, 100).GetComponent<RectTransform>();
            wheel.fieldPrefab = WheelFieldPrefab();
            var fieldTypes = Enum.GetNames(typeof(FieldType));
            spin.dests = new RectTransform[fieldTypes.Length];
            for (int i = 0; i < fieldTypes.Length; i++)
                spin.dests[i] = Ui(sp, "Dest" + Title(fieldTypes[i]), -300 + 300 * i, 860, 10, 10).GetComponent<RectTransform>();
            UiButton(sp, "Spin", 0, -450, 300, 120, spin.start);
            UiButton(sp, "SpinClose", 380, 650, 100, 100, () => gui.showSpinScreen(false));

            gui.rewardScreen = Popup<UICanvas>(t, "RewardScreen", out var rw);
            gui.rewardTitle = Label(rw, "RewardTitle", "LEVEL UP BONUS", 0, 300);
            gui.rewardVal = Label(rw, "RewardValue", "0", -200, 0);
            gui.doubledRewardVal = Label(rw, "DoubledRewardValue", "0", 200, 0);
            gui.noSubscriptionButsCoins = Ui(rw, "RewardButtons", 0, -250, 800, 150);
            UiButton(gui.noSubscriptionButsCoins.transform, "Collect", -200, 0, 300, 120, engine.onCollectRewardPressed);
            UiButton(gui.noSubscriptionButsCoins.transform, "Double", 200, 0, 300, 120, engine.onDoubleRewardPressed);
            gui.subscriptionButsCoins = Ui(rw, "RewardButtonsVip", 0, -250, 800, 150);
            UiButton(gui.subscriptionButsCoins.transform, "CollectVip", 0, 0, 300, 120, engine.onCollectRewardPressed);
            gui.rewardDiamondsScreen = Popup<UICanvas>(t, "RewardDiamondsScreen", out var rd);
            gui.rewardDiamondsVal = Label(rd, "RewardDiamondsValue", "0", 0, 0);
            gui.noSubscriptionButsDiamonds = Ui(rd, "DiamondsButtons", 0, -250, 800, 150);
            UiButton(gui.noSubscriptionButsDiamonds.transform, "CollectDiamonds", -200, 0, 300, 120, engine.onCollectDiamondsPressed);
            UiButton(gui.noSubscriptionButsDiamonds.transform, "DoubleDiamonds", 200, 0, 300, 120, engine.onDoubleDiamondsPressed);
            gui.subscriptionButsDiamonds = Ui(rd, "DiamondsButtonsVip", 0, -250, 800, 150);
            UiButton(gui.subscriptionButsDiamonds.transform, "CollectDiamondsVip", 0, 0, 300, 120, engine.onCollectDiamondsPressed);
            gui.subscriptionReward = Popup<UICanvas>(t, "SubscriptionReward", out var srw);
            UiButton(srw, "SubscriptionCollect", 0, -250, 300, 120, engine.onCollectSubscriptionReward);

            var nw = gui.newAquarium = Popup<NewWorldScreen>(t, "NewWorldScreen", out var nwp);
            nw.anim = Child(nw.gameObject, "Animation").AddComponent<SkeletonGraphic>().NoRaycast();
            nw.inAnim = Anim("in", false);
            nw.idleAnim = Anim("idle");
            nw.reward = Label(nwp, "NewWorldReward", "+0", 0, 0);
            UiButton(nwp, "NewWorldGo", 0, -300, 300, 120, nw.goToNextAquarium);

            var cw = gui.changeWorld = Popup<ChangeWorldScreen>(t, "ChangeWorldScreen", out var cwp);
            cw.back = Img(cw.transform, "Back", 0, 0, W, H, false).rectTransform;
            var completed = Localized("Completed", "COMPLETED", "UKOŃCZONO", "ABGESCHLOSSEN");
            WorldButton[] WorldButtons(string prefix)
            {
                var r = new WorldButton[s.Worlds.aquariums.Count];
                for (int i = 0; i < r.Length; i++)
                {
                    var b = PlainButton(cwp, prefix + i, 0, 300 - 350 * i, 800, 300, null);
                    var wb = r[i] = b.gameObject.AddComponent<WorldButton>();
                    Wire(b, wb.onPressed);
                    var bt = b.transform;
                    wb.worldName = Label(bt, "Name", "", 0, 100);
                    wb.peopleCounter = Label(bt, "People", "0", -250, 0);
                    wb.income = Label(bt, "Income", "0", 0, 0);
                    wb.completed = Label(bt, "Completed", "0%", 250, 0);
                    wb.completedLab = completed;
                    wb.lockedBack = Img(bt, "LockedBack", 0, 0, 800, 300, false).gameObject;
                    wb.unlockedBack = Img(bt, "UnlockedBack", 0, 0, 800, 300, false).gameObject;
                }
                return r;
            }
            cw.buttons = WorldButtons("SelectWorld");
            cw.petsButtons = WorldButtons("SelectPetsWorld");
            foreach (var b in (s.PlayerVals.petsEmpire ? cw.buttons : cw.petsButtons)) b.gameObject.SetActive(false);
            UiButton(cwp, "PrevWorld", -300, -600, 150, 120, engine.onPrevWorldPressed);
            UiButton(cwp, "NextWorld", 300, -600, 150, 120, engine.onNextWorldPressed);
            UiButton(cwp, "ChangeWorldClose", 380, 650, 100, 100, () => gui.showChangeWorld(false));

            var fi = gui.fishInfo = Popup<NewFishInfo>(t, "NewFishInfo", out var fip);
            fi.sm1 = Ui(fip, "Small1", -200, -100, 100, 100).GetComponent<RectTransform>();
            fi.sm2 = Ui(fip, "Small2", 200, -100, 100, 100).GetComponent<RectTransform>();
            fi.big = Ui(fip, "Big", 0, 150, 200, 200).GetComponent<RectTransform>();
            fi.fishName = Label(fip, "NewFishName", "", 0, 400);
            UiButton(fip, "NewFishClose", 0, -400, 300, 120, gui.hideNewFish);

            var gems = gui.moreGems = Popup<MoreGemsScreen>(t, "GemsScreen", out var gp);
            var products = (ProductsConsumable[])Enum.GetValues(typeof(ProductsConsumable));
            var gemButtons = new List<GemsBuyButton>();
            for (int i = 0; i <= products.Length; i++)
            {
                bool video = i == products.Length;
                var gb = PlainButton(gp, video ? "GemsForVideo" : "Buy" + Title(products[i].ToString()), 0, 400 - 220 * i, 700, 180, null).gameObject.AddComponent<GemsBuyButton>();
                gb.buyForVideo = video;
                if (!video) gb.product = products[i];
                gb.diamVal = video ? 5 : 0;
                gb.prizeLabel = Label(gb.transform, "Price", video ? "FREE" : "", 200, 0);
                Wire(gb.GetComponent<Button>(), gb.handlePressed);
                gemButtons.Add(gb);
            }
            gems.buttons = gemButtons.ToArray();
            UiButton(gp, "GemsClose", 380, 750, 100, 100, () => gui.showBuyMoreDiamonds(false));

            var opt = gui.optionsScreen = Popup<OptionsScreen>(t, "OptionsScreen", out var op);
            opt.back = Img(opt.transform, "Back", 0, 0, W, H, false).rectTransform;
            var optNames = (OptionButton[])Enum.GetValues(typeof(OptionButton));
            opt.buttons = new OnOffObject[optNames.Length];
            UnityAction[] optActions = { engine.onMusicPressed, engine.onSoundPressed, engine.onPinchZoomPressed, engine.onAdsTrackingPressed };
            for (int i = 0; i < optNames.Length; i++)
            {
                var b = UiButton(op, Title(optNames[i].ToString()), 0, 450 - 160 * i, 500, 130, optActions[i]);
                var oo = opt.buttons[i] = b.gameObject.AddComponent<OnOffObject>();
                oo.onObject = Label(b.transform, "On", "ON", 150, 0).gameObject;
                oo.offObject = Label(b.transform, "Off", "OFF", 150, 0).gameObject;
            }
            opt.adsTrackingOn = opt.buttons[(int)OptionButton.ADS_TRACKING].onObject;
            opt.adsTrackingOff = opt.buttons[(int)OptionButton.ADS_TRACKING].offObject;
            UiButton(op, "LanguagePrev", -300, -250, 120, 120, locals.setPrevLanguage);
            UiButton(op, "LanguageNext", 300, -250, 120, 120, locals.setNextLanguage);
            UiButton(op, "Leaderboards", -200, -450, 300, 120, engine.onLeaderboardsPressed);
            UiButton(op, "Achievements", 200, -450, 300, 120, leaderboards.showAchievements);
            UiButton(op, "OptionsClose", 380, 750, 100, 100, () => gui.showOptions(false));

            gui.vipOffer = Popup<UICanvas>(t, "VipOffer", out var vp);
            gui.subscriptionPrice = Label(vp, "SubscriptionPrice", "", 0, 300);
            gui.sybscriptionDescription = Label(vp, "SubscriptionDescription", "", 0, 0);
            UiButton(vp, "VipBuy", 0, -400, 400, 140, engine.onSubscribePressed);
            UiButton(vp, "VipClose", 380, 750, 100, 100, () => gui.showVipOffer(false));
            gui.offlineWarning = Popup<UICanvas>(t, "OfflineWarning", out var ow);
            Label(ow, "OfflineText", "CANNOT CONNECT TO THE STORE", 0, 0);
            UiButton(ow, "OfflineClose", 0, -300, 300, 120, () => gui.showCannotLoadSubscription(false));

            // --- overlays without buttons
            gui.blackScreen = CanvasOf<UICanvas>(t, "Black", ShowCanvasMode.Additive);
            Img(gui.blackScreen.transform, "BlackImage", 0, 0, W, H, true).color = Color.black;
            gui.focusScreen = CanvasOf<UICanvas>(t, "Focus", ShowCanvasMode.Additive);
            Img(gui.focusScreen.transform, "FocusDim", 0, 0, W, H, false);
            gui.focusScreenSpeedUp = CanvasOf<UICanvas>(t, "FocusSpeedUp", ShowCanvasMode.Additive);
            Img(gui.focusScreenSpeedUp.transform, "FocusSpeedUpDim", 0, 0, W, H, false);
            gui.maskGameplayScreen = CanvasOf<UICanvas>(t, "MaskGameplay", ShowCanvasMode.Additive, 0, 0, 300, 300);
            gui.hintScreen = CanvasOf<UICanvas>(t, "HintScreen", ShowCanvasMode.Additive);
            gui.attackValueScreen = CanvasOf<UICanvas>(t, "AttackValue", ShowCanvasMode.Additive, -250, 780, 200, 80);
            gui.attackValue = Label(gui.attackValueScreen.transform, "AttackValueText", "0", 0, 0);
            var oi = Ui(t, "OpponentInfo", 0, 500, 600, 200);
            gui.opponentInfo = oi.AddComponent<UIElement>();
            gui.opponentInfo.HideOnStart = true;
            gui.opponentName = Label(oi.transform, "OpponentName", "", 0, 40);
            gui.opponentStr = Label(oi.transform, "OpponentStrength", "0", 0, -40);

            // --- booster timer panel, income labels, bubbles, hint finger, bursts
            var bui = CanvasOf<BoosterUI>(t, "BoosterUI", ShowCanvasMode.Additive, 300, 760, 300, 100);
            bui.boosterTime = Label(bui.transform, "BoosterTime", "", 0, -20);
            bui.boosterMulti = Label(bui.transform, "BoosterMulti", "", 0, 20);
            s.Boosters.uihandler.boosters = new List<BoosterUI> { bui };
            gui.incomePrefab = IncomePrefab("Income");
            gui.incomeDiamondsPRefab = IncomePrefab("IncomeDiamonds");
            gui.babels = new Babel[2];
            for (int i = 0; i < 2; i++)
            {
                var bb = PlainButton(t, "Babel" + i, -600, 0, 150, 150, null);
                var babel = gui.babels[i] = bb.gameObject.AddComponent<Babel>();
                Wire(bb, babel.onPressed);
                babel.rt = bb.GetComponent<RectTransform>();
                babel.skeleton = Child(bb.gameObject, "Skeleton").AddComponent<SkeletonGraphic>().NoRaycast();
                float y = i == 0 ? 200 : 400;
                babel.waypoints = new[]
                {
                    Ui(t, "Babel" + i + "Start", -650, y, 1, 1).GetComponent<RectTransform>(),
                    Ui(t, "Babel" + i + "Mid1", -200, y + 150, 1, 1).GetComponent<RectTransform>(),
                    Ui(t, "Babel" + i + "Mid2", 200, y - 150, 1, 1).GetComponent<RectTransform>(),
                    Ui(t, "Babel" + i + "End", 650, y, 1, 1).GetComponent<RectTransform>(),
                };
                bb.gameObject.SetActive(false);
            }
            var finger = Ui(t, "HintFinger", 0, -1100, 120, 120);
            var hf = gui.hintFinger = finger.AddComponent<HintFinger>();
            hf.canvas = canvas;
            hf.cam = guiCam;
            hf.tr = finger.GetComponent<RectTransform>();
            hf.botFinger = Img(finger.transform, "Finger", 0, 0, 120, 120, false).transform;
            var burstGo = Root(s, "BurstManager");
            var bm = s.Burst = burstGo.AddComponent<BurstManager>();
            bm.guiCamera = guiCam;
            bm.bursts = new[] { Child(burstGo, "CoinsBurst").AddComponent<ParticleSystem>(), Child(burstGo, "DiamondsBurst").AddComponent<ParticleSystem>() };

            BuildTutorial(s, t);
        }

        static void BuildTutorial(Scene s, Transform t)
        {
            var go = Ui(t, "Tutorial", 0, 0, 10, 10);
            var tut = s.Tutorial = go.AddComponent<Tutorial>();
            UIElement Finger(string name, float x, float y)
            {
                var e = Ui(go.transform, name, x, y, 120, 120).AddComponent<UIElement>();
                e.HideOnStart = true;
                Img(e.transform, name + "Image", 0, 0, 120, 120, false);
                return e;
            }
            tut.initialFinger = Finger("InitialFinger", -390, -640);
            tut.speedUpFinger = Finger("SpeedUpFinger", 0, 0);
            tut.boostersFinger = Finger("BoostersFinger", 300, -800);
            tut.messageEl = Finger("Message", 0, 600);
            tut.messg = Label(tut.messageEl.transform, "MessageText", "", 0, 0);
            var su = tut.speedUp = Ui(tut.speedUpFinger.transform, "SpeedUpFish", 0, 0, 10, 10).AddComponent<SpeedUpFish>();
            su.parentelem = tut.speedUpFinger;
            su.startTr = Ui(su.transform, "Start", -200, 0, 1, 1).GetComponent<RectTransform>();
            su.destTr = Ui(su.transform, "Dest", 200, 0, 1, 1).GetComponent<RectTransform>();
            su.fish = Img(su.transform, "Fish", -200, 0, 80, 80, false).rectTransform;

            var king = tut.king = CanvasOf<TalkingKing>(t, "TalkingKing", ShowCanvasMode.Additive, 0, -500, W, 600);
            king.mcanvas = s.Gui;
            king.kingAnim = Child(king.gameObject, "King").AddComponent<SkeletonGraphic>().NoRaycast();
            king.chmurka = Ui(king.transform, "Bubble", 0, -562, 800, 300).GetComponent<RectTransform>();
            king.hints = new List<Hint>();
            (TutorialHint type, string text, float time)[] hints =
            {
                (TutorialHint.TUTORIAL1_LUMBERJACK, "BUY YOUR FIRST LUMBERJACK!", -1f),
                (TutorialHint.TUTORIAL2_TAP_TO_SPEEDUP, "TAP THE BOARD TO SPEED THEM UP!", 6f),
            };
            foreach (var h in hints)
            {
                var hint = Ui(king.chmurka, "Hint" + Title(h.type.ToString()), 0, 0, 800, 300).AddComponent<Hint>();
                hint.hintType = h.type;
                hint.time = h.time;
                hint.churkaYModif = 40;
                Label(hint.transform, "Text", h.text, 0, 0);
                hint.gameObject.SetActive(false);
                king.hints.Add(hint);
            }
        }

        // ---------------------------------------------------------------- UI prefabs

        /// <summary>A creature card; the special variant (heroes bought with diamonds) has the same parts plus its descriptors and time.</summary>
        static GameObject FishCardPrefab(bool special)
        {
            var root = Ui(null, special ? "SpecialCard" : "FishCard", 0, 0, 280, 380);
            Img(root.transform, "Frame", 0, 0, 280, 380, true);
            var button = root.AddComponent<Button>();
            root.AddComponent<UIElement>();
            FishCard c = special ? root.AddComponent<SpecialCard>() : root.AddComponent<FishCard>();
            c.lockedColor = new Color(0.5f, 0.5f, 0.5f);
            c.unlockedColor = Color.white;
            var t = root.transform;
            var av = c.availableCard = Ui(t, "Available", 0, 0, 280, 380).GetComponent<RectTransform>();
            var na = c.notAvailableCard = Ui(t, "Covered", 0, 0, 280, 380).GetComponent<RectTransform>();
            Img(na, "CoveredBack", 0, 0, 280, 380, false);
            Label(na, "QuestionMark", "?", 0, 40);
            var at = av.transform;
            int backs = 2;
            c.backNormals = new GameObject[backs]; c.backFirsts = new GameObject[backs]; c.lockedBacks = new GameObject[backs];
            c.backNormalsPets = new GameObject[backs]; c.backFirstsPets = new GameObject[backs];
            for (int i = 0; i < backs; i++)
            {
                c.backNormals[i] = Img(at, "BackNormal" + i, 0, 0, 280, 380, false).gameObject;
                c.backFirsts[i] = Img(at, "BackFirst" + i, 0, 0, 280, 380, false).gameObject;
                c.lockedBacks[i] = Img(na, "LockedBack" + i, 0, 0, 280, 380, false).gameObject;
                c.backNormalsPets[i] = Img(at, "BackNormalPets" + i, 0, 0, 280, 380, false).gameObject;
                c.backFirstsPets[i] = Img(at, "BackFirstPets" + i, 0, 0, 280, 380, false).gameObject;
                // The pets backs start hidden: only the pets variant's cards switch them.
                c.backNormalsPets[i].SetActive(false);
                c.backFirstsPets[i].SetActive(false);
            }
            c.backNormal = c.backNormals[0];
            c.backFirst = c.backFirsts[0];
            c.fishName = Label(at, "Name", "", 0, 160);
            c.singleFishPos = Marker(at, "SinglePos", 0, 40);
            c.merdedFishPos = Marker(at, "MergedPos", 50, 40);
            c.mergedObject = Ui(at, "Merged", -80, 40, 120, 120);
            c.firstFishPos = Marker(c.mergedObject.transform, "FirstPos", -30, 30);
            c.secondFishPos = Marker(c.mergedObject.transform, "SecondPos", 30, -30);
            c.iconPos = Marker(t, "IconPos", -110, 150);
            c.hitIncome = Ui(at, "HitIncome", 0, -40, 120, 40).GetComponent<RectTransform>();
            c.income = Label(c.hitIncome, "Income", "", 0, 0);
            c.counter = Label(at, "Counter", "0", 100, 150);
            c.priceObj = Ui(at, "Price", 0, -110, 240, 60);
            c.price = Label(c.priceObj.transform, "PriceText", "", 0, 0);
            c.maxObj = Label(at, "Max", "MAX", 0, -110).gameObject;
            c.multiplyInfo = Ui(at, "Multiply", 100, -70, 60, 40);
            c.multiply = Label(c.multiplyInfo.transform, "MultiplyText", "x1", 0, 0);
            c.unlockedObjs = new[] { Img(at, "UnlockedGlow", 0, 0, 280, 380, false).gameObject };
            c.lockedObjs = new[] { Img(at, "LockedShade", 0, 0, 280, 380, false).gameObject };
            c.toColorUnlocked = new List<Text> { c.price, c.income };
            c.toColorIcons = new List<Image>();
            c.uncoveredInfo = Ui(t, "UncoveredInfo", 0, 200, 280, 40);
            c.coveredInfo = Ui(t, "CoveredInfo", 0, 200, 280, 40);
            c.uncoverPrice = Label(c.coveredInfo.transform, "UncoverPrice", "", 0, 0);
            // Info bubbles shown above the card (more creatures needed to merge).
            c.moreNeeded = Ui(t, "MoreNeeded", 0, 320, 280, 200);
            c.infoBigPos = Marker(c.moreNeeded.transform, "InfoBig", -60, 0);
            c.infoSmallPos = Marker(c.moreNeeded.transform, "InfoSmall", 60, 0);
            c.multiInfo = Label(c.moreNeeded.transform, "MultiInfo", "", 60, -60);
            c.multiInfo2 = Label(c.moreNeeded.transform, "MultiInfo2", "", -60, -60);
            c.moreNeededUncovered = Ui(t, "MoreNeededUncovered", 0, 320, 280, 200);
            c.infoUncoveredSmallPos = Marker(c.moreNeededUncovered.transform, "InfoUncoveredSmall", 0, 0);
            // Hidden until a press shows them (SpecialCard.init, unlike FishCard.init, does not hide them).
            c.moreNeeded.SetActive(false);
            c.moreNeededUncovered.SetActive(false);
            c.attackCounter = Ui(at, "AttackCounter", 110, 80, 60, 60);
            c.attackValue = Label(c.attackCounter.transform, "AttackValue", "", 0, 0);
            // The gem button under the card: uncover a covered card or buy for diamonds.
            var gems = PlainButton(t, "Gems", 0, -230, 220, 70, null);
            c.diamondsButton = gems.gameObject;
            c.diamondsPrice = Label(gems.transform, "DiamondsPrice", "", -40, 0);
            c.diamondsMulti = Label(gems.transform, "DiamondsMulti", "", 60, 0);
            Wire(gems, special ? c.onPressed : c.buyForDiamonds);
            Wire(button, c.onPressed);
            if (special)
            {
                var sc = (SpecialCard)c;
                sc.timeLabel = Label(at, "Time", "", 0, -160);
                sc.specialDescriptors = new GameObject[3];
                for (int i = 0; i < 3; i++) sc.specialDescriptors[i] = Label(at, "Descriptor" + i, ((BoosterType)i).ToString(), 0, 100).gameObject;
                Wire(PlainButton(na, "Locked", 0, 0, 280, 380, null), sc.onLockedPressed);
            }
            return Prefab(root);
        }

        static GameObject AquariumCardPrefab()
        {
            var root = Ui(null, "WorldCard", 0, 0, 280, 380);
            Img(root.transform, "Frame", 0, 0, 280, 380, true);
            var button = root.AddComponent<Button>();
            var c = root.AddComponent<AquariumCard>();
            var t = root.transform;
            c.anim = Child(root, "Animation").AddComponent<SkeletonGraphic>().NoRaycast();
            c.anims = new[] { Anim("unlock") };
            c.fishPos = Marker(t, "FishPos", 0, 40);
            c.owned = Ui(t, "Owned", 0, -110, 240, 60);
            c.ownedLabel = Label(t, "OwnedLabel", "", 0, 150);
            c.price = Ui(t, "Price", 0, -110, 240, 60);
            c.aquariumPrice = Label(c.price.transform, "PriceText", "", 0, 0);
            c.fishRequired = Label(t, "FishRequired", "NEXT WORLD", 0, -60).gameObject;
            c.lockObj = Img(t, "Lock", 0, 0, 100, 100, false).gameObject;
            var gems = PlainButton(t, "Gems", 0, -230, 220, 70, null);
            c.diamondsButton = gems.gameObject;
            c.diamondsPrice = Label(gems.transform, "DiamondsPrice", "", 0, 0);
            Wire(gems, c.onDiamondsPressed);
            Wire(button, c.onPressed);
            return Prefab(root);
        }

        static GameObject WheelFieldPrefab()
        {
            var root = Ui(null, "WheelField", 0, 0, 150, 150);
            var f = root.AddComponent<WheelField>();
            f.multiplier = Label(root.transform, "Amount", "", 0, -40);
            f.coinImage = Img(root.transform, "Coin", 0, 20, 60, 60, false);
            f.diamondImage = Img(root.transform, "Diamond", 0, 20, 60, 60, false);
            f.heroPos = Marker(root.transform, "HeroPos", 0, 20);
            return Prefab(root);
        }

        static GameObject IncomePrefab(string name)
        {
            var root = Ui(null, name, 0, 0, 200, 60);
            var ib = root.AddComponent<IncomeBonus>();
            ib.im = Img(root.transform, "Icon", -70, 0, 50, 50, false);
            ib.income = Label(root.transform, "Value", "", 30, 0);
            return Prefab(root);
        }

        static GameObject UiModelPrefab(string name)
        {
            var root = Ui(null, name, 0, 0, 120, 120);
            Img(root.transform, "Sprite", 0, 0, 120, 120, false);
            return Prefab(root);
        }

        static GameObject IconPrefab(string name)
        {
            var root = Ui(null, name, 0, 0, 50, 50);
            Img(root.transform, "Image", 0, 0, 50, 50, false);
            return Prefab(root);
        }

        static GameObject SpritePrefab(string name)
        {
            var go = new GameObject(name);
            Sprite(go);
            return Prefab(go);
        }

        // ---------------------------------------------------------------- building blocks

        static BonusButton Bonus(Transform parent, string name, BonusType type, TimedItem timer, float x, float y)
        {
            var go = Ui(parent, name + "BonusPanel", x, y, 700, 300);
            var b = go.AddComponent<BonusButton>();
            b.bonType = type;
            b.timedItem = timer;
            b.activeButton = UiButton(go.transform, name + "Bonus", 0, 0, 600, 160, b.onActivePressed).gameObject;
            var inactive = UiButton(go.transform, name + "BonusWait", 0, 0, 600, 160, b.onInactivePressed);
            b.inactiveButton = inactive.gameObject;
            b.progressImage = Img(inactive.transform, "Progress", 0, -60, 500, 20, false);
            b.toGoTime = Label(inactive.transform, "Remaining", "", 0, 0);
            b.vipOption = Label(go.transform, "VipOption", "FREE FOR VIP", 0, 110).gameObject;
            b.normalOption = Label(go.transform, "VideoOption", "WATCH VIDEO", 0, 110).gameObject;
            return b;
        }

        /// <summary>A popup canvas: a full-screen dim that blocks taps and a panel that scales in and out.</summary>
        static T Popup<T>(Transform parent, string name, out Transform panel, bool animated = true) where T : UICanvas
        {
            var c = CanvasOf<T>(parent, name, ShowCanvasMode.Additive);
            Img(c.transform, name + "Dim", 0, 0, W, H, true).color = new Color(0, 0, 0, 0.5f);
            var p = Ui(c.transform, name + "Panel", 0, 0, 900, 1600);
            Img(p.transform, name + "PanelImage", 0, 0, 900, 1600, true);
            var e = p.AddComponent<UIElement>();
            e.EnableAnimationsIn = e.EnableAnimationsOut = animated;
            foreach (var set in new[] { e.AnimationsIn, e.AnimationsOut })
            {
                set.BaseAnimationScale.Enabled = true;
                set.BaseAnimationScale.Duration = 0.2f;
                set.BaseAnimationScale.HiddenScale = Vector3.zero;
            }
            panel = p.transform;
            return c;
        }

        static T CanvasOf<T>(Transform parent, string name, ShowCanvasMode mode, float x = 0, float y = 0, float w = W, float h = H) where T : UICanvas
        {
            var c = Ui(parent, name, x, y, w, h).AddComponent<T>();
            Set(c, "_canvasName", name);
            c.ShowMode = mode;
            c.deactivateOnStart = true;
            c.relatedScreens = new UICanvas[0];
            return c;
        }

        static Button PlainButton(Transform parent, string name, float x, float y, float w, float h, UnityAction onClick)
        {
            var go = Ui(parent, name, x, y, w, h);
            go.AddComponent<Image>();
            var b = go.AddComponent<Button>();
            if (onClick != null) Wire(b, onClick);
            return b;
        }

        /// <summary>A PRIVINO UIButton: the Button's click reaches the handler through UIButton.OnClick.</summary>
        static Button UiButton(Transform parent, string name, float x, float y, float w, float h, UnityAction onClick)
        {
            var b = PlainButton(parent, name, x, y, w, h, null);
            var ub = b.gameObject.AddComponent<UIButton>();
            UnityEventTools.AddPersistentListener(ub.OnClick, onClick);
            ub.OnClickAudioClip = ClickClip;
            return b;
        }

        /// <summary>A button's listener as the Inspector stores it: persistent, so a prefab's clones call their own components.</summary>
        static void Wire(Button b, UnityAction call) => UnityEventTools.AddPersistentListener(b.onClick, call);

        static Text Label(Transform parent, string name, string text, float x, float y)
        {
            var l = Ui(parent, name, x, y, 300, 60).AddComponent<Text>();
            l.text = text;
            l.raycastTarget = false;
            return l;
        }

        static Image Img(Transform parent, string name, float x, float y, float w, float h, bool raycast)
        {
            var i = Ui(parent, name, x, y, w, h).AddComponent<Image>();
            i.raycastTarget = raycast;
            return i;
        }

        static RectTransform Marker(Transform parent, string name, float x, float y)
        {
            return Ui(parent, name, x, y, 10, 10).GetComponent<RectTransform>();
        }

        static GameObject Ui(Transform parent, string name, float x, float y, float w, float h)
        {
            var go = new GameObject(name, typeof(RectTransform));
            var rt = go.GetComponent<RectTransform>();
            if (parent != null) rt.SetParent(parent, false);
            rt.anchoredPosition = new Vector2(x, y);
            rt.sizeDelta = new Vector2(w, h);
            return go;
        }

        static GameObject Root(Scene s, string name)
        {
            var go = new GameObject(name);
            s.Roots.Add(go);
            return go;
        }

        static GameObject Child(GameObject parent, string name, Vector3 localPos = default)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = localPos;
            return go;
        }

        static void Sprite(GameObject go) => go.AddComponent<SpriteRenderer>();

        static GameObject Prefab(GameObject go)
        {
            EngineLoop.MarkPrefab(go);
            return go;
        }

        /// <summary>A localized text asset: English, Polish and, when given, German.</summary>
        static LocalizedText Localized(string name, string en, string pl, string de = null)
        {
            var t = new LocalizedText { name = name };
            t.values[SystemLanguage.English] = en;
            t.values[SystemLanguage.Polish] = pl;
            if (de != null) t.values[SystemLanguage.German] = de;
            return t;
        }

        static AnimationDefine Anim(string name, bool loop = true) => new AnimationDefine { animName = name, loop = loop };

        static AudioClip ClickClip => Clip("CLICK");

        static AudioClip Clip(string name) => new AudioClip { name = name };

        static string Title(string enumName)
        {
            var parts = enumName.ToLower().Split('_');
            for (int i = 0; i < parts.Length; i++) if (parts[i].Length > 0) parts[i] = char.ToUpper(parts[i][0]) + parts[i].Substring(1);
            return string.Join("", parts);
        }

        static SkeletonGraphic NoRaycast(this SkeletonGraphic g) { g.raycastTarget = false; return g; }

        /// <summary>Sets a private [SerializeField] field, as the scene file does.</summary>
        static void Set(object target, string field, object value)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (f != null) { f.SetValue(target, value); return; }
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }
    }
}
