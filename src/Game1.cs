/*
 * Runs the game's top-level loop. The constructor sets up the device, screen manager, water
 * component and save data. Initialize creates the car and ENY pools and the map and slot machine,
 * and LoadGame1Content loads the city models, collision meshes, waypoints, actors and HUD, then
 * clears GlobalVariables.bGameDisposed. Update only passes the player index to the screen
 * manager's input and runs the components, while updateGame advances the world according to
 * gameStatus. Draw picks a path by gameStatus, and drawGame renders the 3D scene into the bloom
 * scene target before drawing the minimap and overlays to the back buffer. The static Instance
 * lets other classes reach the shared lists, camera, lights and mission.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using KiloWatt.Animation;
using KiloWatt.Animation.Graphics;
using KiloWatt.Animation.Animation;


namespace DraroRia
{
    public class Game1 : Microsoft.Xna.Framework.Game, IScene
    {
        /// <summary>
        /// Selects which branch updateGame and Draw take each frame; MENU is the starting value,
        /// and a state with no case in a switch does nothing there.
        /// </summary>
        public enum GameStatus { MENU, GAME, MINIGAME, SAVE, MAP, TUTORIAL, DIALOGUE, MESSAGE, CUTSCENE, MISSION };
        /// <summary>
        /// Asset names loaded through the default Content manager in LoadContent, before any world
        /// content; a name added here loads at startup.
        /// </summary>
        private static readonly string[] preloadAssets = new string[]
        {
            "gradient"
        };


        public GameStatus gameStatus = GameStatus.MENU;
        /// <summary>
        /// A second content manager rooted at Content; every world model in LoadGame1Content comes
        /// from it rather than from the default Content manager.
        /// </summary>
        public ContentManager gameContent;

        private GraphicsDeviceManager graphics;
        /// <summary>
        /// Set from graphics.GraphicsDevice at the start of every Draw and drawGame call;
        /// updateGame passes it to missionHUD, so that call uses the device stored by the most
        /// recent draw.
        /// </summary>
        public GraphicsDevice device;

        /// <summary>
        /// drawGame starts from this each frame as d and sets every field it uses before drawing,
        /// including lightAmbient, which it changes per ENY and then restores.
        /// </summary>
        public KiloWatt.Animation.Graphics.DrawDetails drawDetails_ = new KiloWatt.Animation.Graphics.DrawDetails();
        public Matrix projection;
        public Matrix view;

        /// <summary>
        /// Starts pointing straight down; UpdateLight moves X and Z between about 0 and 1 without
        /// renormalizing, and drawGame hands its negation to the models as lightDir.
        /// </summary>
        public Vector3 lightDirection = Vector3.Normalize(new Vector3(0, -1, 0));
        /// <summary>
        /// Day/night brightness per channel, kept between about 0.1 and 1 by UpdateLight; drawGame
        /// builds the ambient color and the fog distance from it.
        /// </summary>
        public Vector3 AmbientLight = new Vector3(1, 1, 1);

        /// <summary>
        /// Phase flag for UpdateLight: while true the ambient light dims toward 0.1, while false it
        /// brightens toward 1, and it flips when all three channels pass their limit.
        /// </summary>
        public bool sunRise = true;

        public Vector3 DiffuseLight = new Vector3(0.713f, 0.713f, 0.713f);

        private SpriteBatch spriteBatch;

        public ModelDraw currentModel;
        public ModelDraw treeModel;
        public ModelDraw eiffellModel;

        public Model GlowList;
        /// <summary>
        /// The collision and light meshes are plain Models, so they are never drawn through
        /// ScenePrepare/SceneDraw here; CollisionWalls is passed to
        /// TranspObjectsUtils.DrawShadowCity every frame.
        /// </summary>
        public Model CollisionWalls;
        public Model CollisionFloor;
        public Model CollisionFloorNPC;
        public Model CarLights;

        public Matrix CameraPos;

        public Plane wallPlane;

        public NPC_Waypoints waypoints = new NPC_Waypoints();
        /// <summary>
        /// Not filled in this class; updateGame and drawGame move, animate and draw its NPCs only
        /// while no fight is running or mission.bKiller is set.
        /// </summary>
        public List<NPC> newNpcList = new List<NPC>();

        /// <summary>
        /// Fixed pool of 15 created in Initialize; entries are updated and drawn only while bAlive,
        /// and the list index is what GamePlayer.currentTargetIndex is compared with for the red
        /// highlight.
        /// </summary>
        public List<ENY> newEnyList = new List<ENY>();

        public CAR_Waypoints car_waypoints = new CAR_Waypoints();
        /// <summary>
        /// GlobalVariables.CAR_NUM cars are created in Initialize, and each receives its list index
        /// in CAR_load.
        /// </summary>
        public List<CAR> newCarList = new List<CAR>();

        /// <summary>
        /// Updated and drawn only while GlobalVariables.bEifell is set, but drawGame calls its
        /// drawBomb every frame.
        /// </summary>
        public BOSS Boss = new BOSS();

        /// <summary>
        /// Set in the constructor; this class also reaches its own fields, such as gameContent and
        /// GameCamera, through it.
        /// </summary>
        public static Game1 Instance;

        public GameSound gSound = new GameSound();
        public ModelDraw bombModel;

        public BloomComponent bloom;

                /// <summary>
                /// Index into BloomSettings.PresetSettings that BloomInit applies.
                /// </summary>
                private int bloomSettingsIndex = 4;

        public Player GamePlayer = new Player();
        public Twister twister = new Twister();
        public Camera GameCamera = new Camera();
        public SkyBox GameSky = new SkyBox();
        public GameMap gameMap;
        public Mission mission;
        public bool bInteractionActive, bGirl, bEvil;
        public int actualMissionType;
        public string actualActorName = "";
        public MissionHUD missionHUD;

        public ScreenManager screenManager;

        public CutScene cutScene;

        public WaterI water;

        public SlotMachine slotMachine;

        public SaveGame saveGame;

        /// <summary>
        /// Order matters here: the screen manager and water are registered as components, and
        /// Instance is set before the content root is assigned through it.
        /// </summary>
        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            // A 1280x720 back buffer with vsync, so frames are paced to the display refresh.
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            graphics.SynchronizeWithVerticalRetrace = true;

            gameContent = new ContentManager(Services, "Content");
            Content.RootDirectory = "Content";

            screenManager = new ScreenManager(this);
            Components.Add(screenManager);

            // Activate the first screens.
            screenManager.AddScreen(new BackgroundScreen(), null);
            screenManager.AddScreen(new StartMenuScreen(), null);

            // The water is a component placed at y = -10, and updateGame and drawGame also call
            // its update and draw directly.
            water = new WaterI(this, "");
            water.Position = new Vector3(0, -10, 0);
            Components.Add(water);

            Instance = this;
            Instance.gameContent.RootDirectory = "Content";

            saveGame = new SaveGame();
            // Created during construction because updateGame calls saveGame.update in every game
            // status.
            saveGame.create();
        }

        /// <summary>
        /// Creates and registers the bloom component whose sceneRenderTarget drawGame renders into,
        /// so drawGame needs this to have run; LoadGame1Content calls it first.
        /// </summary>
        public void BloomInit()
        {
            bloom = new BloomComponent(this);
            Components.Add(bloom);
            bloom.Settings = BloomSettings.PresetSettings[bloomSettingsIndex];
            bloom.Visible = true;
        }

        protected override void Initialize()
        {
            // All three points have y = 0, so the plane is the horizontal plane at ground level.
            wallPlane = new Plane(new Vector3(-200.0f, 0.0f, 0.0f), new Vector3(0.0f, 0.0f, -200.0f), new Vector3(200.0f, 0.0f, 200.0f));

            // NPC setup and the car and ENY pools are created before base.Initialize, which in XNA
            // runs LoadContent; the models of these objects load later, in LoadGame1Content.
            GameUtils.initNPCs();

            for (int i = 0; i < GlobalVariables.CAR_NUM; i++)
            {
                CAR newCAR = new CAR();
                newCarList.Add(newCAR);
            }

            for (int i = 0; i < 15; i++)
            {
                ENY newENY = new ENY();
                newEnyList.Add(newENY);
            }
            

            base.Initialize();

            // Moved here to enable relative values
            gameMap = new GameMap(this.graphics, Instance.gameContent);
            slotMachine = new SlotMachine(this.graphics, Instance.gameContent);

            // The cut scene exists only for a new game; drawGame advances it while gameStatus is
            // CUTSCENE.
            if (GlobalVariables.bNewGame)
            {
                cutScene = new CutScene(graphics.GraphicsDevice, 1);
            }

        }

        /// <summary>
        /// Loads only the startup assets and the sounds; the world waits for LoadGame1Content.
        /// </summary>
        protected override void LoadContent()
        {
            foreach (var asset in preloadAssets)
            {
                // Loaded as object only to fill the content cache, and the result is discarded;
                // later loads of the same name from this manager return the cached asset.
                Content.Load<object>(asset);
            }

            gSound.SoundLoad();
        }

        /// <summary>
        /// Loads everything drawGame and updateGame touch, so it has to run before any world state
        /// is entered. Waypoints load before the player, and both waypoint lists are updated with
        /// zero elapsed time before the NPC and car models load.
        /// </summary>
        public void LoadGame1Content()
        {
            BloomInit();

            spriteBatch = new SpriteBatch(base.GraphicsDevice);

            GameSky.SkyBoxLoad();

            // Path.GetFileName on a bare asset name returns it unchanged, so each ModelDraw is
            // named after its asset.
            currentModel = new ModelDraw(Instance.gameContent.Load<Model>("city"), Path.GetFileName("city"));
            currentModel.Attach(this);

            treeModel = new ModelDraw(Instance.gameContent.Load<Model>("tree"), Path.GetFileName("tree"));
            treeModel.Attach(this);

            eiffellModel = new ModelDraw(Instance.gameContent.Load<Model>("eiffellhd"), Path.GetFileName("eiffellhd"));
            eiffellModel.Attach(this);

            GlowList = Instance.gameContent.Load<Model>("dummy");
            CollisionWalls = Instance.gameContent.Load<Model>("collisionW");
            CollisionFloor = Instance.gameContent.Load<Model>("collisionF");
            CollisionFloorNPC = Instance.gameContent.Load<Model>("collisionNPC");
            CarLights = Instance.gameContent.Load<Model>("car_light");

            waypoints.LoadNPCWaypoints();            

            car_waypoints.LoadCARWaypoints();

            GamePlayer.PlayerLoad();

            GameUtils.updateWayPointsList(0);
            GameUtils.updateCARWayPointsList(0);

            twister.load();

            GameUtils.loadNPCs();

            for (int i = 0; i < newCarList.Count; i++)
            {
                newCarList[i].CAR_load(i);
            }

            for (int i = 0; i < newEnyList.Count; i++)
            {
                newEnyList[i].LoadENY();
            }
            
            Boss.LoadENY();

            bombModel = new ModelDraw(Instance.gameContent.Load<Model>("bomb"), Path.GetFileName("bomb"));
            bombModel.Attach(this);

            mission = new Mission();

            missionHUD = new MissionHUD(graphics);

            GlobalVariables.bGameDisposed = false; // Game Components loaded
        }

        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// The active controller index from GameUtils is copied into the screen manager's input
        /// before base.Update runs the components, so the menus read the same pad as play.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            Instance.screenManager.input.actualPlayerIndex = GameUtils.inputG.actualPlayerIndex;
            base.Update(gameTime);
            gSound.SoundPlayLoops();
        }

        /// <summary>
        /// Advances one frame of play: input and save state update in every status, then only the
        /// branch for the current gameStatus runs. In GAME the movers update first, then the camera
        /// and game input, then animations, boss, water, mission and light, so animations see this
        /// frame's positions.
        /// </summary>
        public void updateGame(GameTime gameTime)
        {
            GameUtils.inputG.Update();
            saveGame.update(gameTime);

            switch (gameStatus)
            {
                case GameStatus.GAME:
                    Tutorials.update(gameTime);

                    GamePlayer.PlayerUpdate(gameTime);

                    if (GlobalVariables.bEifell)
                    {
                        twister.updateEifell(gameTime);
                    }
                    else
                    {
                        twister.update(gameTime);
                    }

                    // Waypoints are updated with the Milliseconds part of the elapsed time, an
                    // int, so a 60 fps frame of about 16.7 ms passes 16.
                    GameUtils.updateWayPointsList(gameTime.ElapsedGameTime.Milliseconds);

                    // NPCs stop moving while a fight runs unless mission.bKiller is set; the same
                    // test guards their animation here and their drawing and shadows in drawGame.
                    if (!mission.bFightStarted || mission.bKiller)
                    {
                        for (int i = 0; i < newNpcList.Count; i++)
                        {
                            newNpcList[i].NPC_Move(gameTime);
                        }
                    }

                    GameUtils.updateCARWayPointsList(gameTime.ElapsedGameTime.Milliseconds);

                    for (int i = 0; i < newCarList.Count; i++)
                    {
                        newCarList[i].CAR_update(gameTime);
                    }

                    for (int i = 0; i < newEnyList.Count; i++)
                    {
                        if (newEnyList[i].bAlive)
                        {
                            newEnyList[i].ENY_update(gameTime);
                        }
                    }


                    // The camera updates after every mover, so it reads the positions from this
                    // frame.
                    GameCamera.CameraUpdate(gameTime);
                    GameUtils.updateGameInput();


                    // While GamePlayer.bTutorial is set, the hint text is refreshed every frame
                    // with the frame time in seconds.
                    if (GamePlayer.bTutorial)
                    {
                        missionHUD.missionTextUpdate(device, (float)gameTime.ElapsedGameTime.TotalSeconds, "Complete a mission to refill your Angelic Energy to fly again!");
                    }
                    GamePlayer.PlayerUpdateAnimations(gameTime);


                    if (!mission.bFightStarted || mission.bKiller)
                    {
                        for (int i = 0; i < newNpcList.Count; i++)
                        {
                            newNpcList[i].UpdateNPCAnimations(gameTime);
                        }
                    }

                    for (int i = 0; i < newCarList.Count; i++)
                    {
                        newCarList[i].CAR_updateAnim(gameTime);
                    }

                    if (GlobalVariables.bEifell)
                    {
                        Boss.ENY_update(gameTime);
                    }

                    water.update(gameTime);

                    mission.missionUpdate(gameTime);

                    // The day/night cycle advances only in GAME, so the light stays fixed in MAP,
                    // TUTORIAL, MESSAGE and the other states.
                    UpdateLight(gameTime);

                    break;

                // Y returns from the map to play; in MAP the world is still drawn but not updated.
                case GameStatus.MAP:
                    if (GameUtils.ButtonPressed(Buttons.Y))
                    {
                        gameStatus = GameStatus.GAME;
                    }
                    break;

                // Back leaves the tutorial; like MAP, the world is drawn but frozen meanwhile.
                case GameStatus.TUTORIAL:
                    if (GameUtils.ButtonPressed(Buttons.Back))
                    {
                        gameStatus = GameStatus.GAME;
                    }
                    break;

                case GameStatus.MINIGAME:

                    slotMachine.update(gameTime);
                    break;

                // Only missionHUD updates, so the world stays paused behind the message.
                case GameStatus.MESSAGE:
                    missionHUD.update();
                    break;

                case GameStatus.SAVE:

                    break;

                case GameStatus.DIALOGUE:

                    break;
            }
        }
        /// <summary>
        /// MENU draws the components straight to the back buffer; MINIGAME draws only the slot
        /// machine and message text; the world states all go through drawGame; SAVE and DIALOGUE
        /// draw nothing here.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            device = graphics.GraphicsDevice;

            switch (gameStatus)
            {
                case GameStatus.GAME:
                    drawGame(gameTime);
                    break;

                case GameStatus.MINIGAME:
                    slotMachine.draw(device);
                    missionHUD.messageTextDraw(device);
                    break;

                case GameStatus.MENU:
                    // The back buffer is bound explicitly before clearing, since the world states
                    // render into the bloom scene target.
                    GraphicsDevice.SetRenderTargets(null);
                    device.Clear(Color.Black);
                    base.Draw(gameTime);
                    break;

                case GameStatus.SAVE:

                    break;

                case GameStatus.MAP:
                    drawGame(gameTime);
                    break;

                case GameStatus.TUTORIAL:
                    drawGame(gameTime);
                    break;

                case GameStatus.DIALOGUE:

                    break;

                case GameStatus.MESSAGE:
                    drawGame(gameTime);
                break;


                case GameStatus.CUTSCENE:
                    drawGame(gameTime);
                    break;
            }
        }

        /// <summary>
        /// Renders in order: sky, city and its shadow, the bEifell model, water, the player, NPCs,
        /// cars, ENYs, boss and bomb, then the shadow passes, facing objects, trees, car lights,
        /// twister and the component draws, all into the bloom scene target. After the target is
        /// released, the minimap and HUD layers are drawn straight to the back buffer.
        /// </summary>
        public void drawGame(GameTime gameTime)
        {
            device = graphics.GraphicsDevice;

            switch (gameStatus)
            {
                case GameStatus.GAME:
                case GameStatus.MAP:
                case GameStatus.TUTORIAL:
                case GameStatus.MESSAGE:
                case GameStatus.CUTSCENE:

                    this.GraphicsDevice.SetRenderTargets(this.bloom.sceneRenderTarget);
                    device.Clear(Color.Black);


                    // The world is moved by camPos, turned by cameraRotation and then cameraArc
                    // (both in degrees), then viewed from behind; with cameraDistance 10 the eye
                    // sits at z = -10 looking toward z = -5.
                    view = Matrix.CreateTranslation(GameCamera.camPos) * Matrix.CreateRotationY(MathHelper.ToRadians(GameCamera.cameraRotation)) * Matrix.CreateRotationX(MathHelper.ToRadians(GameCamera.cameraArc)) * Matrix.CreateLookAt(new Vector3(0, 0, -GameCamera.cameraDistance), new Vector3(0, 0, -GameCamera.cameraDistance / 2f), Vector3.Up);
                    // The far plane also limits how far is drawn: 1200 on foot, 3000 while bFlying
                    // or bEifell is set.
                    float distZ = 1200; //Fog

                    if (GlobalVariables.bFlying)
                    {
                        distZ = 3000;
                    }
                    if (GlobalVariables.bEifell)
                    {
                        distZ = 3000;
                    }

                    // The field of view is pi/4 scaled by camAngle, so a camAngle of 1 gives 45
                    // degrees; the near plane is 0.05.
                    projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4 * Instance.GameCamera.camAngle, device.Viewport.AspectRatio, 0.05f, distZ);

                    // Used both for viewInv and by every shadow pass below.
                    Matrix inverseViewMatrix = Matrix.Invert(view);

                    GameSky.SkyBoxDraw(view, projection);

                    DrawDetails d = drawDetails_;
                    d.dev = device;
                    d.fogColor = new Vector4(0.1f, 0.1f, 0.1f, 0.75f);
                    d.fogHeight = 0f;
                    // With bFlying or bEifell, fog distance follows AmbientLight.X: 3320 at full
                    // light and 332 at 0.1. On foot it is 320 plus 200 times the average ambient:
                    // 520 at full light and 340 at 0.1.
                    if (GlobalVariables.bFlying || GlobalVariables.bEifell)
                    {
                        d.fogDistance = AmbientLight.X * 3320;
                    }
                    else
                    {
                        d.fogDistance = 320f + 200f * ((AmbientLight.X + AmbientLight.Y + AmbientLight.Z) / 3f);
                    }
                    d.fogDepth = -1000f;
                    d.lightAmbient = new Vector4(AmbientLight.X, AmbientLight.Y, AmbientLight.Z, 1.0f);
                    d.lightDiffuse = new Vector4(DiffuseLight.X, DiffuseLight.Y, DiffuseLight.Z, 0);
                    d.lightDir = -lightDirection;

                    d.viewInv = inverseViewMatrix;
                    // XNA uses row vectors, so view * projection applies the view first.
                    d.viewProj = view * projection;
                    d.world = Matrix.Identity;

                    currentModel.ScenePrepare(d);

                    // SceneDrawTransparent runs only when SceneDraw returns true; every model
                    // below follows the same pattern.
                    if (currentModel.SceneDraw(d, 0))
                    {
                        currentModel.SceneDrawTransparent(d, 0);
                    }

                    TranspObjectsUtils.DrawShadowCity(CollisionWalls);

                    if (GlobalVariables.bEifell)
                    {
                        eiffellModel.ScenePrepare(d);
                        if (eiffellModel.SceneDraw(d, 0))
                        {
                            eiffellModel.SceneDrawTransparent(d, 0);
                        }
                    }

                    //Draw other
                    water.draw(gameTime);

                    // The player's model is skipped while bFlying, bFPS or bEifell is set.
                    if (!GlobalVariables.bFlying && !GlobalVariables.bFPS && !GlobalVariables.bEifell)
                    {
                        GamePlayer.loadedModel_.ScenePrepare(d);
                        if (GamePlayer.loadedModel_.SceneDraw(d, 0))
                        {
                            GamePlayer.loadedModel_.SceneDrawTransparent(d, 0);
                        }
                    }

                    if (!mission.bFightStarted || mission.bKiller)
                    {
                        for (int i = 0; i < newNpcList.Count; i++)
                        {
                            Matrix pos = newNpcList[i].NPC_loadedModel_.Transform;
                            // Actors whose position GameUtils.isBehind reports are skipped, here
                            // and in the shadow loops below.
                            if (!GameUtils.isBehind(pos.Translation))
                            {
                                newNpcList[i].NPC_loadedModel_.ScenePrepare(d);
                                if (newNpcList[i].NPC_loadedModel_.SceneDraw(d, 0))
                                {
                                    newNpcList[i].NPC_loadedModel_.SceneDrawTransparent(d, 0);
                                }
                            }
                        }
                    }

                    for (int i = 0; i < newCarList.Count; i++)
                    {
                        Matrix pos = newCarList[i].CAR_loadedModel_.Transform;
                        if (!GameUtils.isBehind(pos.Translation))
                        {
                            newCarList[i].CAR_loadedModel_.ScenePrepare(d);
                            if (newCarList[i].CAR_loadedModel_.SceneDraw(d, 0))
                            {
                                newCarList[i].CAR_loadedModel_.SceneDrawTransparent(d, 0);
                            }
                        }
                    }

                    for (int i = 0; i < newEnyList.Count; i++)
                    {
                        if (newEnyList[i].bAlive)
                        {
                            Matrix pos = newEnyList[i].ENY_loadedModel_.Transform;
                            if (!GameUtils.isBehind(pos.Translation))
                            {
                                // The targeted ENY is tinted red and the others get the normal
                                // ambient; a nonzero deadTimer then overrides both with yellow at
                                // alpha 0.3, so a dying target shows yellow, not red.
                                if (i == GamePlayer.currentTargetIndex)
                                {
                                    d.lightAmbient = new Vector4(1.0f, 0.0f, 0.0f, 1.0f);
                                }
                                else
                                {
                                    d.lightAmbient = new Vector4(AmbientLight.X, AmbientLight.Y, AmbientLight.Z, 1.0f);
                                }

                                if (newEnyList[i].deadTimer != 0)
                                {
                                    d.lightAmbient = new Vector4(1.0f, 1.0f, 0.0f, 0.3f);
                                }

                                newEnyList[i].ENY_loadedModel_.ScenePrepare(d);
                                if (newEnyList[i].ENY_loadedModel_.SceneDraw(d, 0))
                                {
                                    newEnyList[i].ENY_loadedModel_.SceneDrawTransparent(d, 0);
                                }
                            }
                        }
                    }

                    // Restored so the boss and the later passes use the normal ambient color
                    // rather than the last ENY's tint.
                    d.lightAmbient = new Vector4(AmbientLight.X, AmbientLight.Y, AmbientLight.Z, 1.0f);

                    if (GlobalVariables.bEifell)
                    {
                        Boss.ENY_loadedModel_.ScenePrepare(d);
                        if (Boss.ENY_loadedModel_.SceneDraw(d, 0))
                        {
                            Boss.ENY_loadedModel_.SceneDrawTransparent(d, 0);
                        }
                    }

                    // Called whatever bEifell is, unlike the boss model above.
                    Instance.Boss.drawBomb();

                    // NEW Shadows
                    if (!GlobalVariables.bFlying && !GlobalVariables.bEifell)
                    {
                        // The player's shadow depends only on bFlying and bEifell, so it is still
                        // drawn while bFPS hides the model.
                        GamePlayer.DrawShadowMP(inverseViewMatrix, view, projection);
                    }

                    if (!mission.bFightStarted || mission.bKiller)
                    {
                        for (int i = 0; i < newNpcList.Count; i++)
                        {
                            Matrix pos = newNpcList[i].NPC_loadedModel_.Transform;
                            if (!GameUtils.isBehind(pos.Translation))
                            {
                                newNpcList[i].NPC_DrawShadowMP(inverseViewMatrix, view, projection);
                            }
                        }
                    }

                    for (int i = 0; i < newEnyList.Count; i++)
                    {
                        if (newEnyList[i].bAlive)
                        {
                            Matrix pos = newEnyList[i].ENY_loadedModel_.Transform;
                            if (!GameUtils.isBehind(pos.Translation) && newEnyList[i].bAlive)
                            {
                                newEnyList[i].ENY_DrawShadowMP(inverseViewMatrix, view, projection);
                            }
                        }
                    }

                    for (int i = 0; i < newCarList.Count; i++)
                    {
                        if (!GameUtils.isBehind(newCarList[i].CAR_loadedModel_.Transform.Translation))
                        {
                            newCarList[i].CAR_DrawShadowMP(inverseViewMatrix, view, projection);
                        }
                    }

                    // Facing objects, trees and car lights come after all opaque models and
                    // shadows; trees are left out while bEifell is set.
                    TranspObjectsUtils.DrawFacingObjects(view, projection, gameTime);
                    if (!GlobalVariables.bEifell)
                    {
                        TranspObjectsUtils.DrawTrees();
                    }

                    TranspObjectsUtils.DrawCarLights();
                    twister.draw();
                    // Runs the registered components' drawing while the bloom scene target is
                    // still bound.
                    base.Draw(gameTime);

                    // From here on everything draws directly to the back buffer.
                    GraphicsDevice.SetRenderTargets(null);

                    gameMap.DrawMiniMap(device);

                    missionHUD.drawAInteractor(device);
                    missionHUD.drawXInteractor(device);
                    missionHUD.drawPadUpInteractor(device);
                    missionHUD.messageTextDraw(device);

                    // The cut scene is advanced from here, during drawing, because updateGame has
                    // no CUTSCENE case.
                    if (gameStatus == GameStatus.CUTSCENE)
                    { 
                        cutScene.update(gameTime);

                    }

                    // Each overlay is drawn only in its own state, over the minimap and HUD.
                    if (gameStatus == GameStatus.TUTORIAL)
                    {
                        gameMap.drawTutorial(device);
                    }

                    if (gameStatus == GameStatus.MAP)
                    {
                        gameMap.Draw(device);
                    }

                    if (gameStatus == GameStatus.MESSAGE)
                    {
                        missionHUD.draw(device);
                    }
                    break;
            }
        }

        /// <summary>
        /// The step per frame is the elapsed seconds divided by GlobalVariables.TimeDivider, capped
        /// at 0.1. For example, at 60 fps with a TimeDivider of 100 the step is about 0.000167, so
        /// ambient X falls from 1 to 0.1 in about 5400 frames, or 90 seconds.
        /// </summary>
        private void UpdateLight(GameTime gameTime)
        {
            float itime = (float)gameTime.ElapsedGameTime.TotalSeconds;
            itime /= GlobalVariables.TimeDivider;

            // The cap keeps one long frame from moving the cycle by more than 0.1.
            if (itime > 0.1f)
            {
                itime = 0.1f;
            }

            // Sunrise
            if (sunRise)
            {
                if (lightDirection.X < 1)
                {
                    lightDirection.X += itime;
                }

                if (lightDirection.Z < 1)
                {
                    lightDirection.Z += itime;
                }

                if (AmbientLight.X > 0.1f)
                {
                    AmbientLight.X -= itime;
                }

                if (AmbientLight.Y > 0.1f)
                {
                    AmbientLight.Y -= itime;
                }

                if (AmbientLight.Z > 0.1f)
                {
                    AmbientLight.Z = AmbientLight.Z - itime / 1.5f;
                }

                // Switches to brightening only when all three channels are below 0.1.
                if (AmbientLight.X < 0.1f && AmbientLight.Y < 0.1f && AmbientLight.Z < 0.1f)
                {
                    sunRise = false;
                }
            }
            else
            {
                // Brightening phase: the light direction's X and Z fall back toward 0, ambient X
                // rises at twice the step, Y at the step and Z at half, so from 0.1 X reaches 1
                // first, then Y, then Z.
                if (lightDirection.X > 0)
                {
                    lightDirection.X -= itime;
                }
                    
                if (lightDirection.Z > 0)
                {
                    lightDirection.Z -= itime;
                }

                if (AmbientLight.X < 1)
                {
                    AmbientLight.X += itime*2;
                }
                    
                if (AmbientLight.Y < 1)
                {
                    AmbientLight.Y += itime;
                }

                if (AmbientLight.Z < 1)
                {
                    AmbientLight.Z = AmbientLight.Z + itime / 2;
                }
                
                if(AmbientLight.X >= 1 && AmbientLight.Y >= 1 && AmbientLight.Z > 1)
                {
                    sunRise = true;
                }
            }
        }

        #region IScene Members

        public int TechniqueIndex(string technique)
        {
            return 0;
        }

        public void AddRenderable(ISceneRenderable sr)
        {
        }

        public void RemoveRenderable(ISceneRenderable sr)
        {
        }

        public ISceneTexture GetSceneTexture()
        {
            return null;
        }

        public void Clear()
        {
        }
        #endregion
    }
}
