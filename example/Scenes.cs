/*
 * The two scenes, built in code as the scene files would hold them: scene 0 is the menu and scene 1
 * the match. Objects, components and the values of their inspector fields; art is a blank
 * placeholder. The names of the buttons a user can press are kept in `buttons`.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static class Scenes
    {
        public const int Terrain = 8, UnitAir = 9, UnitGround = 10, Building = 11, Obstacle = 12,
            Spell = 13, DetectorAir = 14, Detector = 15;

        /// <summary>Every button of the scene: its name, its image and what its click calls.</summary>
        public static List<(string name, Image image, Action<string> click)> buttons = new List<(string, Image, Action<string>)>();

        // Menu
        public static MainMenu mainMenu;
        public static Transform canvas;
        public static Transform optionWindow;

        // Match
        public static Camera camera;
        public static Light light;
        public static Controller controller;
        public static Player player;
        public static UI ui;
        public static Steerage steerage;
        public static GameObject popup;

        public static void Build(int scene)
        {
            buttons.Clear();
            mainMenu = null;
            controller = null;
            if (scene == 0) Menu();
            else Match();
        }

        public static GameObject New(string name, Transform parent = null, int layer = 0)
        {
            var gameObject = new GameObject(name);
            gameObject.layer = layer;
            if (parent) gameObject.transform.SetParent(parent, false);
            return gameObject;
        }

        static Text Label(string name, Transform parent, string text)
        {
            var label = New(name, parent).AddComponent<Text>();
            label.text = text;
            label.color = new Color(0.2f, 0.2f, 0.2f);
            label.raycastTarget = false;
            return label;
        }

        static Image Button(string name, Transform parent, Action<string> onClick)
        {
            var image = New(name, parent).AddComponent<Image>();
            image.color = Color.white;
            Label("Text", image.transform, name);
            buttons.Add((name, image, onClick));
            return image;
        }

        // Scene 0: the main menu with its windows: main, loading, computer's plan, options.
        static void Menu()
        {
            canvas = New("Canvas").transform;
            var main = New("Main", canvas);
            var loading = New("Loading", canvas);
            var plan = New("Plan", canvas);
            var options = New("Options", canvas);
            Label("Text", loading.transform, "Loading...");

            mainMenu = New("MainMenu").AddComponent<MainMenu>();
            mainMenu.canvas = canvas;
            optionWindow = New("OptionWindow", options.transform).transform;
            mainMenu.optionWindow = optionWindow;

            Button("play", main.transform, o => mainMenu.WindowShow(plan));
            Button("options", main.transform, o => mainMenu.WindowShow(options));
            Button("quit", main.transform, o => mainMenu.Quit());
            for (int i = 0; i < 3; i++)
            {
                int type = i;
                Button("plan " + i, plan.transform, o => mainMenu.AIType(type));
            }
            Button("random", plan.transform, o => mainMenu.AIType(-1));
            Button("back", plan.transform, o => mainMenu.Return());
            // One option row: Shadows, whose button's text shows On or Off.
            var row = New("Shadows", optionWindow);
            Text value = null;
            value = Button("option", row.transform, o => mainMenu.OptionSet(value)).GetComponentInChildren<Text>();
            Button("back", options.transform, o => mainMenu.Return());

            foreach (Transform window in canvas) window.gameObject.SetActive(false);
        }

        // Scene 1: the match.
        static void Match()
        {
            var cameraObject = New("Main Camera");
            camera = cameraObject.AddComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = 26;
            cameraObject.transform.position = new Vector3(25, 6, 25);
            cameraObject.transform.rotation = Quaternion.Euler(90, 0, 0);

            light = New("Directional Light").AddComponent<Light>();
            light.shadows = LightShadows.Soft;

            LayerCollisions();

            var general = New("General").AddComponent<General>();
            general.layerTerrain = 1 << Terrain;
            general.layerUnitAir = 1 << UnitAir;
            general.layerUnitGround = 1 << UnitGround;
            general.layerBuilding = 1 << Building;
            general.layerObstacle = 1 << Obstacle;
            general.heroUpgrade = new HeroUpgrade();
            general.race = new[] { Races.Kingdom() };

            var canvasGra = New("Canvas").transform;
            var gameUI = New("GameUI", canvasGra);
            popup = New("Popup", canvasGra);
            var popupMenu = popup.AddComponent<PopupMenu>();
            Button("help", popup.transform, o => popupMenu.Help());
            Button("restart", popup.transform, o => popupMenu.Restart());
            Button("menu", popup.transform, o => popupMenu.Quit());
            popup.SetActive(false);

            controller = New("Controller").AddComponent<Controller>();
            controller.gameUI = gameUI;
            controller.popupMenu = popup;

            var environment = New("Environment").AddComponent<Environment>();
            environment.corpse = Races.Corpse();
            environment.healthBarSprite = Races.HealthBar();

            var fogOfWar = New("FogOfWar").AddComponent<FogOfWar>();
            fogOfWar.transform.position = new Vector3(0, 3, 0);
            fogOfWar.transform.rotation = Quaternion.Euler(90, 0, 0);
            New("Fog", fogOfWar.transform).AddComponent<SpriteRenderer>().sprite = new Sprite();

            var grid = New("Grid").AddComponent<Grid>();

            ui = gameUI.AddComponent<UI>();
            ui.resources = new[] { Label("Gold", gameUI.transform, "0"), Label("Wood", gameUI.transform, "0"), Label("Food", gameUI.transform, "0") };
            ui.communique = Label("Communique", gameUI.transform, "");
            ui.capabilityObject = Races.Prefab(New("Capability"));
            ui.capabilityObject.AddComponent<Image>();
            ui.capabilityParent = New("Capabilities", gameUI.transform).transform;
            ui.capabilityParent.gameObject.SetActive(false);
            ui.capabilityOptions = New("Options", gameUI.transform).transform;
            var contenderObject = New("Contender");
            var contender = contenderObject.AddComponent<Contender>();
            var abilitiesMethod = contenderObject.AddComponent<AbilitiesMethod>();
            abilitiesMethod.contender = contender;
            contender.abilitiesMethod = abilitiesMethod;
            player = New("Player").AddComponent<Player>();
            player.contender = contender;
            player.ui = ui;
            player.buildingTesterObject = Races.BuildingTester();
            player.selectionSprite = Races.Sprite("Selection");
            contender.player = player;

            steerage = New("Steerage").AddComponent<Steerage>();
            New("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
            Button("apply", ui.capabilityOptions, o => steerage.ButtonApply());
            Button("cancel", ui.capabilityOptions, o => steerage.ButtonCancel());
            ui.capabilityOptions.gameObject.SetActive(false);
            ui.groupParent = New("Groups", gameUI.transform);
            ui.groupImage = Images("Group", ui.groupParent.transform, 8);
            ui.groupParent.SetActive(false);
            ui.trainingParent = New("Training", gameUI.transform);
            ui.trainingImage = Images("Training", ui.trainingParent.transform, 9);
            ui.trainingStateBelt = New("Belt", ui.trainingParent.transform).AddComponent<RectTransform>();
            ui.trainingParent.SetActive(false);
            steerage.camera = camera;
            steerage.cameraObject = cameraObject.transform;
            steerage.player = player;
            steerage.areaSelection = New("AreaSelection", canvasGra).AddComponent<RectTransform>();
            Button("army", gameUI.transform, o => steerage.ArmySelectAll());
            Button("buildings", gameUI.transform, o => steerage.BuildingSelecAll());
            Button("build", gameUI.transform, o => steerage.ConstructionMenu());
            Button("group", gameUI.transform, o => steerage.GroupChoose(int.Parse(o)));
            Button("training", gameUI.transform, o => steerage.TrainingCancel(int.Parse(o)));
            Button("capability", gameUI.transform, o => steerage.CapabilityBeginning(Capability(o)));

            var subsoil = New("Subsoil", null, Terrain);
            subsoil.transform.rotation = Quaternion.Euler(90, 0, 0);
            var ground = subsoil.AddComponent<BoxCollider>();
            ground.center = new Vector3(0, 0, 0.5f);
            ground.size = Vector3.one;

            var initializer = New("Initializer").AddComponent<Initializer>();
            initializer.contender = contender;
            initializer.controller = controller;
            initializer.environment = environment;
            initializer.fogOfWar = fogOfWar;
            initializer.contenderModel = Races.ComputerContender();
            initializer.grid = grid;
            initializer.player = player;
            initializer.canvasGra = canvasGra;
            initializer.subsoil = subsoil.transform;
            initializer.light = light;
            initializer.waypointObject = Races.Prefab(New("Waypoint"));
            initializer.waypointObject.AddComponent<Renderer>();
            initializer.waypointMaterial = new[] { new Material(), new Material() };
            initializer.mapGameObject = Maps.Map();
        }

        static Image[] Images(string name, Transform parent, int count)
        {
            var images = new Image[count];
            for (int i = 0; i < count; i++) images[i] = New(name + i, parent).AddComponent<Image>();
            return images;
        }

        /// <summary>The capability icon by its place among the shown icons or by its name.</summary>
        static Transform Capability(string nameOrIndex)
        {
            var icons = new List<Transform>();
            foreach (Transform icon in ui.capabilityParent) if (icon) icons.Add(icon);
            if (int.TryParse(nameOrIndex, out int index)) return icons[index];
            return icons.Find(o => o.name == nameOrIndex) ?? throw new ArgumentException("no icon " + nameOrIndex);
        }

        /// <summary>
        /// The project's layer settings: a detector meets units and buildings (the layer-14 one flyers
        /// too), a spell meets units; no other pair raises triggers.
        /// </summary>
        static void LayerCollisions()
        {
            var meet = new[] {
                (DetectorAir, UnitAir), (DetectorAir, UnitGround), (DetectorAir, Building),
                (Detector, UnitGround), (Detector, Building), (Spell, UnitAir), (Spell, UnitGround)
            };
            for (int a = 0; a < 32; a++)
                for (int b = a; b < 32; b++)
                    Physics.IgnoreLayerCollision(a, b, Array.IndexOf(meet, (a, b)) < 0 && Array.IndexOf(meet, (b, a)) < 0);
        }
    }
}
