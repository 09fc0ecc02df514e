/*
 * Builds the menu and main scenes as object graphs in code, using small helpers that each create
 * one object and hand it back so calls can nest. BuildMenu and BuildMain both call Common first,
 * which creates a fresh inactive root that Prefab parents every template under, so Common must run
 * before any Prefab call. BuildMain then makes the sky, effects, player, floor, gameController and
 * enemies, and calls BuildInterface last, because BuildInterface finds the gameController object
 * by tag. Controller fields are filled straight after each component is added, and button
 * callbacks read those fields only when clicked.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Builds the "menu" and "main" scenes in code: every object, tag, layer, inspector value, button
    /// and prefab that the scripts look up. Art and sound are blank placeholders.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Static and shared by every helper; each Common call replaces it with a new inactive
        /// root. If it were still null, Obj would leave a prefab at the scene root instead.
        /// </summary>
        static Transform prefabs;

        #region helpers
        /// <summary>
        /// Tag and layer are set before parenting. The tag must be defined in the project, or Unity
        /// rejects the assignment. SetParent with false keeps the new object's local identity
        /// transform.
        /// </summary>
        static GameObject Obj(string name, Transform parent = null, string tag = "Untagged", int layer = 0)
        {
            GameObject g = new GameObject(name) { tag = tag, layer = layer };
            if (parent != null) g.transform.SetParent(parent, false);
            return g;
        }

        // Prefabs live under an inactive root, outside the running scene.
        static GameObject Prefab(string name, string tag = "Untagged", int layer = 0, float scale = 1)
        {
            // Because the root is inactive, scripts on the template do not wake while it sits
            // there.
            GameObject g = Obj(name, prefabs, tag, layer);
            // Scale is uniform; for example, a shot passes 0.4 and gets 0.4 on every axis.
            g.transform.localScale = new Vector3(scale, scale, scale);
            // Each prefab gets its own white material carrying the prefab's name, so placeholders
            // can be told apart by name.
            g.AddComponent<MeshRenderer>().sharedMaterial = Mat(name, new Color(1, 1, 1));
            return g;
        }

        /// <summary>
        /// setup runs after AddComponent returns. On an active object the component's Awake has
        /// already run by then and cannot see these values; under the inactive prefab root it has
        /// not.
        /// </summary>
        static T Add<T>(GameObject g, Action<T> setup = null) where T : Component
        {
            T c = g.AddComponent<T>();
            if (setup != null) setup(c);
            return c;
        }

        static Material Mat(string name, Color color) { return new Material { name = name, color = color }; }
        static AudioClip Clip(string name) { return new AudioClip { name = name }; }
        static Sprite Pic(string name) { return new Sprite { name = name }; }

        /// <summary>
        /// The RectTransform is requested at construction, so the cast below is valid. Position is
        /// set after parenting and in world space, so (960, 540) is the centre of a 1920 x 1080
        /// layout. The default size is 100 x 60.
        /// </summary>
        static GameObject Ui(string name, Transform parent, float x = 0, float y = 0, float w = 100, float h = 60)
        {
            GameObject g = new GameObject(name, typeof(RectTransform));
            g.transform.SetParent(parent, false);
            g.transform.position = new Vector3(x, y, 0);
            ((RectTransform)g.transform).sizeDelta = new Vector2(w, h);
            return g;
        }

        /// <summary>
        /// Full-screen panel. The CanvasGroup is added before effectsUI because effectsUI's fades
        /// read it with GetComponent. The panel is deactivated last so every component exists
        /// first; only callers passing true get a visible panel.
        /// </summary>
        static GameObject Panel(string name, Transform parent, bool active = false)
        {
            GameObject g = Ui(name, parent, 960, 540, 1920, 1080);
            g.AddComponent<CanvasGroup>();
            g.AddComponent<effectsUI>();
            g.SetActive(active);
            return g;
        }

        static Text Label(string name, Transform parent, string text = "")
        {
            Text t = Ui(name, parent).AddComponent<Text>();
            t.text = text;
            return t;
        }

        static Image Picture(string name, Transform parent)
        {
            return Ui(name, parent).AddComponent<Image>();
        }

        /// <summary>
        /// The Image is the graphic the Button targets and receives clicks on. The listener is
        /// bound now, but lambdas passed in read controller fields only at click time.
        /// </summary>
        static GameObject Btn(string name, Transform parent, Action onClick, float x = 0, float y = 0)
        {
            GameObject g = Ui(name, parent, x, y);
            g.AddComponent<Image>();
            g.AddComponent<Button>().onClick.AddListener(onClick);
            return g;
        }

        /// <summary>
        /// hits false keeps the sphere collider disabled; tileEffect uses this. The two durations
        /// go to floorExplosionController unchanged, for example 0.3 and 0.5 for the player's
        /// blast.
        /// </summary>
        static void Blast(GameObject g, float colliderDuration, float totalDuration, bool hits = true)
        {
            // Created first so the setup lambda below can capture it.
            SphereCollider c = g.AddComponent<SphereCollider>();
            c.enabled = hits;
            Add<floorExplosionController>(g, f => { f.collider = c; f.colliderDuration = colliderDuration; f.totalDuration = totalDuration; });
        }

        /// <summary>
        /// Every shot shares this setup: layer 13, scale 0.4, a sphere collider, a Rigidbody
        /// without gravity, and ProjectileMode.ToPlayer. The proton's shot also starts as ToPlayer
        /// here.
        /// </summary>
        static GameObject Shot(string name)
        {
            GameObject g = Prefab(name, "Untagged", 13, 0.4f);
            g.AddComponent<SphereCollider>();
            g.AddComponent<Rigidbody>().useGravity = false;
            g.AddComponent<projectileController>().mode = ProjectileMode.ToPlayer;
            return g;
        }

        /// <summary>
        /// Enum.GetValues returns values sorted by value, so material i belongs to skin id i (0 to
        /// 4) and lines up with PLAYER_SKIN.
        /// </summary>
        static List<Material> Skins()
        {
            List<Material> mats = new List<Material>();
            foreach (SkinsNames skin in Enum.GetValues(typeof(SkinsNames)))
                mats.Add(Mat("skin " + skin, new Color(1, 1, 1)));
            return mats;
        }

        /// <summary>
        /// With "MainCamera" the music AudioSource goes on the camera itself. Any other tag gets a
        /// separate object with that tag, which BuildMain uses for "Sound_Music".
        /// </summary>
        static void Common(string musicTag)
        {
            prefabs = Obj("prefabs").transform;
            prefabs.gameObject.SetActive(false);
            // The MainCamera tag is what lets Camera.main find this camera in BuildMain.
            GameObject cam = Obj("Main Camera", null, "MainCamera");
            cam.transform.position = new Vector3(2.5f, 5, 0);
            cam.AddComponent<Camera>();
            if (musicTag == "MainCamera") cam.AddComponent<AudioSource>();
            else Obj("music", null, musicTag).AddComponent<AudioSource>();
            // Without an EventSystem, neither the Buttons nor the EventTriggers below would
            // receive pointer input.
            Obj("EventSystem").AddComponent<EventSystem>();
        }
        #endregion

        public static void BuildMenu()
        {
            Common("MainCamera");
            menuController menu = Obj("menuController").AddComponent<menuController>();
            menu.gameObject.AddComponent<AudioSource>();
            menu.playerPreview = Obj("playerPreview");
            menu.playerPreview.AddComponent<MeshRenderer>();
            menu.allCubesMat = Skins();
            // Five prices, one per skin id in enum order; id 0 costs 0, and Core's defaults mark
            // SKIN0 as owned.
            menu.cubesPrices = new List<int> { 0, 300, 500, 800, 1000 };
            foreach (SkinsNames skin in Enum.GetValues(typeof(SkinsNames)))
                menu.allCubesSkins.Add(Pic("picture " + skin));
            menu.soundClick = Clip("click");
            menu.soundBuy = Clip("buy");

            Transform canvas = Ui("Canvas", null, 960, 540, 1920, 1080).transform;
            menu.selectedLevelText = Label("levelText", canvas);
            // The onClick handlers are empty; the level arrows act only through the PointerDown
            // and PointerUp triggers added below.
            menu.prevLvl = Btn("prevLevel", canvas, () => { }, 700, 540);
            menu.nextLvl = Btn("nextLevel", canvas, () => { }, 1220, 540);
            foreach (GameObject arrow in new[] { menu.prevLvl, menu.nextLvl })
            {
                // Next gives +1 and previous gives -1. The local copy fixes each arrow's step
                // inside its own callback.
                int step = arrow == menu.nextLvl ? 1 : -1;
                Add<EventTrigger>(arrow, t =>
                {
                    t.triggers.Add(new EventTrigger.Entry { eventID = EventTriggerType.PointerDown, callback = e => menu.ChangeLevelEnter(step) });
                    t.triggers.Add(new EventTrigger.Entry { eventID = EventTriggerType.PointerUp, callback = e => menu.ChangeLevelLeave() });
                });
            }
            Btn("play", canvas, menu.InitGame, 960, 400);
            menu.userPoints = Label("points", canvas);
            // These key strings match the PlayerPrefs keys Core defaults to 1 and the audio tags
            // used in Common and BuildMain.
            menu.sfxIcon = Btn("sfxButton", canvas, () => menu.VolumeControl("Sound_SFX")).GetComponent<Image>();
            menu.musicIcon = Btn("musicButton", canvas, () => menu.VolumeControl("Sound_Music")).GetComponent<Image>();
            Btn("shop", canvas, menu.ShowShop);
            // panelSkins is assigned further down, but the lambda reads the field only when
            // clicked, so the build order still works.
            Btn("skins", canvas, () => { menu.HideAllPanels(); menu.panelSkins.SetActive(true); });
            Btn("vote", canvas, menu.ShowVote);
            Btn("exit", canvas, menu.ShowExitGame);

            // The only menu panel that starts visible.
            menu.panelRewarded = Panel("panelRewarded", canvas, true);
            Label("rewardedText", menu.panelRewarded.transform, "Watch a video for points");
            Btn("watchVideo", menu.panelRewarded.transform, menu.RequestRewardedVideo);

            menu.panelShop = Panel("panelShop", canvas);
            menu.shopPoints = Label("shopPoints", menu.panelShop.transform);
            for (int i = 1; i <= 4; i++)
            {
                // Copied per pass: the lambda would otherwise capture the shared loop variable and
                // see 5 for every button once the loop ends.
                int skill = i;
                menu.skillsQtys.Add(Label("skill" + i + "Qty", menu.panelShop.transform));
                Btn("buySkill" + i, menu.panelShop.transform, () => menu.BuySkill(skill));
            }
            Btn("closeShop", menu.panelShop.transform, menu.HideAllPanels);

            menu.panelSkins = Panel("panelSkins", canvas);
            // Ids 0 to 4 match the SkinsNames values, so LoadSkin(id) receives a valid skin id.
            for (int i = 0; i < 5; i++)
            {
                int id = i;
                Btn("skin" + i, menu.panelSkins.transform, () => menu.LoadSkin(id));
            }
            Btn("closeSkins", menu.panelSkins.transform, menu.HideAllPanels);
            // Nested inside panelSkins, so deactivating panelSkins also hides it. closeSkin below
            // closes only this inner panel.
            menu.panelSkin = Panel("panelSkin", menu.panelSkins.transform);
            Transform main = Ui("main", menu.panelSkin.transform).transform;
            Picture("cube", main);
            Label("description", main);
            Transform buyOrUse = Btn("buyOrUse", main, menu.BuyOrUse).transform;
            Label("use", buyOrUse, "Use");
            Label("buyText", buyOrUse, "Buy");
            // The price label sits inside the cubeBuy picture, which sits inside the buyOrUse
            // button.
            Label("price", Picture("cubeBuy", buyOrUse).transform);
            Btn("closeSkin", menu.panelSkin.transform, () => menu.panelSkin.SetActive(false));

            menu.panelVote = Panel("panelVote", canvas);
            Label("voteText", menu.panelVote.transform, "Do you like the game?");
            for (int i = 1; i <= 5; i++)
            {
                // Copied for the same reason as skill, so the star buttons pass 1 to 5.
                int stars = i;
                Btn("star" + i, menu.panelVote.transform, () => menu.Rate(stars));
            }
            Btn("closeVote", menu.panelVote.transform, menu.HideAllPanels);

            menu.panelExit = Panel("panelExit", canvas);
            Label("exitText", menu.panelExit.transform, "Exit the game?");
            Btn("exitYes", menu.panelExit.transform, menu.ExitGame);
            Btn("exitNo", menu.panelExit.transform, menu.HideAllPanels);
        }

        public static void BuildMain()
        {
            // Music gets its own object tagged Sound_Music here, unlike the menu, which plays it
            // from the camera.
            Common("Sound_Music");
            // Relies on Common having tagged the camera MainCamera; otherwise Camera.main would
            // return null here.
            Camera.main.gameObject.AddComponent<camController>();
            Obj("sfx", null, "Sound_SFX").AddComponent<AudioSource>();
            GameObject skyObject = Obj("sky");
            skyObject.AddComponent<MeshRenderer>().sharedMaterial = Mat("sky", new Color(1, 1, 1));
            backgroundController sky = skyObject.AddComponent<backgroundController>();

            // Effects that only show, and go by themselves after a while.
            GameObject tileEffect = Prefab("tileEffect");
            tileEffect.AddComponent<ParticleSystem>();
            // A visual-only blast: its collider stays disabled, and it gets durations of 0 and 1.
            Blast(tileEffect, 0, 1, false);
            GameObject dust = Prefab("smasherDust");
            dust.AddComponent<ParticleSystem>();

            // The player and its prefabs.
            GameObject player = Obj("player", null, "Player");
            player.transform.position = new Vector3(0, 0.02f, 0);
            player.AddComponent<MeshRenderer>();
            player.AddComponent<SphereCollider>();
            // Gravity is off, so the Rigidbody does not pull the player down.
            player.AddComponent<Rigidbody>().useGravity = false;
            player.AddComponent<AudioSource>();
            playerController pc = player.AddComponent<playerController>();
            // A separate list from the menu's; each scene builds its own five skin materials in
            // the same order.
            pc.allCubesMat = Skins();
            pc.soundResurrect = Clip("resurrect"); pc.soundShield = Clip("shield"); pc.soundTeleport = Clip("teleport");
            pc.playerTrail = Prefab("playerTrail");
            pc.playerTrail.AddComponent<ParticleSystem>();
            pc.playerTrail.AddComponent<followObject>();
            pc.playerDie = Prefab("playerDie", "Untagged", 0, 0.5f);
            pc.playerDie.AddComponent<explosionRepulsion>();
            for (int i = 0; i < 8; i++)
            {
                GameObject piece = Obj("piece" + i, pc.playerDie.transform);
                // The integer arithmetic places the eight pieces at the corners of a 2 x 2 x 2
                // cube. For example, i = 0 gives (-0.5, -0.5, -0.5) and i = 5 gives (0.5, -0.5,
                // 0.5). At scale 0.9 they leave small gaps between them.
                piece.transform.localPosition = new Vector3(i % 2 - 0.5f, i / 2 % 2 - 0.5f, i / 4 - 0.5f);
                piece.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                piece.AddComponent<MeshRenderer>();
                piece.AddComponent<BoxCollider>();
                // Gravity starts off; explosionRepulsion.DoExplosion turns it on for each piece as
                // it pushes them apart.
                piece.AddComponent<Rigidbody>().useGravity = false;
            }
            // Layer 11 and scale 6, with a collider live for 0.3 of its 0.5 duration. It is handed
            // to skillsController, not to the floor.
            GameObject blast = Prefab("blast", "Untagged", 11, 6);
            Blast(blast, 0.3f, 0.5f);
            player.AddComponent<skillsController>().blast = blast;

            // The floor.
            GameObject floorObject = Obj("floorEngine", null, "floorEngine");
            floorObject.AddComponent<tileQualities>();
            floorEngine floor = floorObject.AddComponent<floorEngine>();
            floor.cubeScale = 1;
            floor.tileTouchedEffect = tileEffect;
            floor.soundTouchTile = Clip("touch"); floor.soundBreakTile = Clip("break");
            GameObject gift = Prefab("gift", "itemsForPlayer", 9, 0.5f);
            gift.AddComponent<BoxCollider>();
            gift.AddComponent<randomizeGift>();
            floor.gifts.Add(gift);
            floor.teleportTile = Prefab("teleport");
            // Uses floorEngine's own cubeHeight value, read at this moment; the electric tile
            // below is sized the same way.
            floor.teleportTile.transform.localScale = new Vector3(1, floor.cubeHeight, 1);
            floor.teleportTile.AddComponent<BoxCollider>();
            // All axes are frozen and gravity is off, so physics never moves the teleport tile.
            floor.teleportTile.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
            floor.teleportTile.GetComponent<Rigidbody>().useGravity = false;
            floor.teleportTile.AddComponent<tileController>();
            floor.repairer = Prefab("repairer", "enemy", 0, 0.5f);
            floor.repairer.AddComponent<SphereCollider>();
            floor.repairer.AddComponent<Rigidbody>().useGravity = false;
            floor.repairer.AddComponent<AudioSource>();
            Obj("waves", floor.repairer.transform).AddComponent<ParticleSystem>();
            GameObject repairCanvas = Ui("Canvas", floor.repairer.transform);
            // The repairer's canvas and progress picture are created first and then captured by
            // the setup lambda.
            Add<repairerController>(floor.repairer, r => { r.canvas = repairCanvas; r.repairProgress = Picture("repairProgress", repairCanvas.transform); });

            // The game, its enemies in the order the tutorials name them, and the smasher.
            GameObject gameObject = Obj("gameController", null, "gameController");
            gameObject.AddComponent<giftShieldController>();
            gameController game = gameObject.AddComponent<gameController>();
            game.levelForced = -1;
            game.backController = sky;
            game.tileBase = Mat("tile", new Color(1, 1, 1));
            game.backCubeMat = Mat("backCube", new Color(1, 1, 1));
            // These four lists are kept at three entries each.
            game.tileColors = new List<Color> { new Color(0.2f, 0.4f, 0.8f), new Color(0.8f, 0.3f, 0.2f), new Color(0.2f, 0.7f, 0.3f) };
            game.backgroundCompatibility = new List<string> { "", "0", "1" };
            game.colorsTop = new List<Color> { new Color(0.1f, 0.1f, 0.3f), new Color(0.9f, 0.6f, 0.3f), new Color(0.2f, 0.5f, 0.5f) };
            game.colorsBottom = new List<Color> { new Color(0.5f, 0.2f, 0.6f), new Color(0.9f, 0.9f, 0.6f), new Color(0.1f, 0.3f, 0.2f) };
            game.pointObject = Prefab("pointCube", "PointsCube", 9, 0.2f);
            game.pointObject.AddComponent<BoxCollider>();
            // This Rigidbody keeps its default gravity, and a ConstantForce sits alongside it.
            game.pointObject.AddComponent<Rigidbody>();
            game.pointObject.AddComponent<ConstantForce>();
            game.pointObject.AddComponent<AudioSource>();
            game.pointObject.AddComponent<pointObjectController>();

            GameObject bolt = Enemy("bolt");
            GameObject electric = Prefab("electricTile");
            electric.transform.localScale = new Vector3(1, floor.cubeHeight, 1);
            GameObject electricity = Prefab("electricity", "Untagged", 13);
            Blast(electricity, 1, 1.2f);
            // The electricity blast has a collider live for 1 of 1.2 and is attached to the trap
            // tile as its final effect.
            Add<trapTile>(electric, t => { t.finalEffect = electricity; t.finalStayDuration = 1; });
            Add<boltController>(bolt, b => { b.projectile = Shot("boltShot"); b.electricTile = electric; });

            GameObject fire = Enemy("fire");
            GameObject bomb = Prefab("bomb", "Untagged", 0, 0.4f);
            bomb.AddComponent<SphereCollider>();
            bomb.AddComponent<Rigidbody>();
            bomb.AddComponent<AudioSource>();
            GameObject explosion = Prefab("explosion", "Untagged", 13, 2);
            Blast(explosion, 0.5f, 1);
            // Each bomb carries its own explosion, which has a scale of 2 and a collider live for
            // 0.5 of 1.
            bomb.AddComponent<bombController>().explosionEffect = explosion;
            fire.AddComponent<fireController>().bomb = bomb;

            GameObject ice = Enemy("ice");
            GameObject marker = Prefab("iceMarker");
            marker.AddComponent<AudioSource>();
            GameObject iceBlast = Prefab("iceBlast", "Untagged", 13, 1.5f);
            Blast(iceBlast, 0.5f, 1);
            Add<iceController>(ice, c => { c.adviceEffect = marker; c.explosionEffect = iceBlast; });

            GameObject eye = Enemy("eye");
            eye.AddComponent<AudioSource>();
            // A child of the eye prefab, offset 0.8 along x, which eyeOrbit moves. The same object
            // is handed to eyeController.
            GameObject eyeBall = Obj("eye", eye.transform);
            eyeBall.transform.localPosition = new Vector3(0.8f, 0, 0);
            eyeBall.AddComponent<MeshRenderer>();
            eyeBall.AddComponent<eyeOrbit>();
            Add<eyeController>(eye, c => { c.projectile = Shot("eyeShot"); c.eye = eyeBall; });

            GameObject proton = Enemy("proton");
            proton.AddComponent<protonController>().projectile = Shot("protonShot");
            // Index 0 (bolt) pairs with tutorials[3] in BuildInterface, up to index 4 (proton),
            // which pairs with tutorials[7].
            game.enemies = new List<GameObject> { bolt, fire, ice, eye, proton };

            game.smasher = Prefab("smasher", "enemy", 13);
            game.smasher.AddComponent<BoxCollider>();
            Add<smasherController>(game.smasher, s => { s.shadow = Prefab("smasherShadow"); s.smasherDust = dust; });

            // Must run last: BuildInterface looks up the gameController object created above and
            // hooks its sky button.
            BuildInterface(pc);
        }

        /// <summary>
        /// Every enemy is tagged "enemy", scaled to 0.8 and set at height 0.3. The prefab root sits
        /// at the origin, so the world position equals the local one.
        /// </summary>
        static GameObject Enemy(string name)
        {
            GameObject g = Prefab(name, "enemy", 0, 0.8f);
            g.transform.position = new Vector3(0, 0.3f, 0);
            return g;
        }

        static void BuildInterface(playerController pc)
        {
            GameObject uiObject = Obj("interfaceController", null, "interfaceController");
            uiObject.AddComponent<AudioSource>();
            interfaceController ui = uiObject.AddComponent<interfaceController>();
            ui.soundCompleted = Clip("completed"); ui.soundClick = Clip("click");
            // Skills are numbered 1 to 4, so each of these lists gets four clips.
            for (int i = 1; i <= 4; i++)
            {
                ui.soundsSkills.Add(Clip("skill" + i));
                ui.soundsCongratz.Add(Clip("congratz" + i));
            }

            Transform canvas = Ui("Canvas", null, 960, 540, 1920, 1080).transform;
            ui.panelGame = Panel("panelGame", canvas, true);
            Transform game = ui.panelGame.transform;
            ui.level = Label("level", game);
            ui.tilesLeft = Label("tilesLeft", game);
            ui.progressPercent = Label("progressPercent", game);
            ui.progressCircle = Picture("progressCircle", game);
            ui.points = Label("points", game);
            ui.fpsText = Label("fps", game);
            Btn("options", game, ui.ShowHideOptions, 1850, 1000);
            ui.joystick = Ui("Joystick", game);
            ui.joystick.AddComponent<Image>();
            // A single FixedJoystick component serves both the interface and the player's
            // controls.
            pc.joystick = ui.joystick.AddComponent<FixedJoystick>();
            Ui("Handle", ui.joystick.transform).AddComponent<Image>();
            // This list is replaced outright, while skillsButtons and the sound lists are added
            // to.
            ui.skillsQty = new List<Text>();
            for (int i = 1; i <= 4; i++)
            {
                int skill = i;
                // Buttons stack up the right edge at x 1800; y = 100 + i * 150 gives 250 for skill
                // 1 and 700 for skill 4.
                GameObject button = Btn("skill" + i, game, () => ui.UseSkill(skill), 1800, 100 + i * 150);
                button.tag = "avoidZoom";
                Picture("pic", button.transform);
                // The timer starts hidden.
                Picture("timer", button.transform).gameObject.SetActive(false);
                // Each count label sits inside a qtyBack picture on its button, in skill order.
                ui.skillsQty.Add(Label("skill" + i + "Qty", Picture("qtyBack", button.transform).transform));
                ui.skillsButtons.Add(button);
            }
            ui.comboSection = Ui("comboSection", game);
            ui.comboSection.AddComponent<CanvasGroup>();
            Label("message", ui.comboSection.transform).gameObject.AddComponent<scaleZoom>();
            Label("combo", ui.comboSection.transform).gameObject.AddComponent<scaleZoom>();
            ui.bonusSection = Ui("bonusSection", game);
            ui.bonusSection.AddComponent<CanvasGroup>();
            Label("bonusMessage", ui.bonusSection.transform);

            ui.panelCompleted = Panel("panelCompleted", canvas);
            Label("completedText", ui.panelCompleted.transform, "Level completed!");
            Btn("next", ui.panelCompleted.transform, ui.NextLevel);
            Btn("repeatCompleted", ui.panelCompleted.transform, ui.RepeatLevel);
            Btn("homeCompleted", ui.panelCompleted.transform, ui.GoMenu);

            ui.panelOptions = Panel("panelOptions", canvas);
            Transform options = ui.panelOptions.transform;
            Btn("resume", options, ui.ShowHideOptions);
            ui.sfxIcon = Btn("sfxButton", options, () => ui.VolumeControl("Sound_SFX")).GetComponent<Image>();
            ui.musicIcon = Btn("musicButton", options, () => ui.VolumeControl("Sound_Music")).GetComponent<Image>();
            // FindGameObjectWithTag finds the gameController created in BuildMain, so this lookup
            // depends on the build order there.
            gameController gc = GameObject.FindGameObjectWithTag("gameController").GetComponent<gameController>();
            Btn("sky", options, gc.ChangeColorSky);
            Btn("optionsHome", options, ui.GoMenu);

            ui.panelDead = Panel("panelDead", canvas);
            Transform main = Ui("main", ui.panelDead.transform).transform;
            Btn("repeat", main, ui.RepeatLevel);
            Btn("home", main, ui.GoMenu);
            Label("dieText", main, "The cube broke");
            Label("diePercent", main);
            Label("retryText", main, "Go on?");
            ui.retryProgress = Picture("retryProgress", main);
            // The points button passes 1 and the video button passes 2.
            Btn("retryPayCubes", main, () => ui.ConfirmResurrect(1));
            Label("retryPayText", main, "150 points");
            Btn("retryPayVideo", main, () => ui.ConfirmResurrect(2));

            // Index 0 is left empty so that tutorial i sits at index i. The loop starts at 1, and
            // panels[0] stays null.
            string[] tutorials = { "", "Roll the cube onto every tile", "The repair bot heals tiles: touch it to break it", "Bolt: keep off its electric tiles",
                "Fire: its bombs explode", "Ice: leave the marked tile", "Eye: it follows you and shoots", "Proton: it shoots four ways" };
            GameObject[] panels = new GameObject[tutorials.Length];
            string[] names = { "", "panelTutorial", "panelTutorial2", "panelTutorialElec", "panelTutorialFire", "panelTutorialIce", "panelTutorialEye", "panelTutorialProt" };
            for (int i = 1; i < tutorials.Length; i++)
            {
                // Copied so that each OK button hides its own tutorial number.
                int index = i;
                panels[i] = Panel(names[i], canvas);
                Label("tutorialText", panels[i].transform, tutorials[i]);
                // The button name is derived from the panel name; for example, "panelTutorialElec"
                // becomes "okTutorialElec".
                Btn(names[i].Replace("panel", "ok"), panels[i].transform, () => ui.HideTutorial(index));
            }
            // Maps the built panels 1 to 7 onto the interface fields, in the same order as the
            // tutorial texts.
            ui.panelTutorial = panels[1]; ui.panelTutorial2 = panels[2]; ui.panelTutorialElec = panels[3];
            ui.panelTutorialFire = panels[4]; ui.panelTutorialIce = panels[5]; ui.panelTutorialEye = panels[6]; ui.panelTutorialProt = panels[7];
        }
    }
}
