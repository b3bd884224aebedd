/*
 * Holds the stack of screens. Each frame it updates them from the top down: the top screen with
 * focus handles input, and a screen that is not a popup covers those beneath it. Draw draws every
 * screen that is not hidden, bottom first. Screens added before the manager has loaded its content
 * load theirs when it does.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DraroRia
{
    public class ScreenManager : DrawableGameComponent
    {
        /// <summary>
        /// screens runs bottom first, top last; screensToUpdate is a per-frame copy that is emptied
        /// from its end.
        /// </summary>
        List<GameScreen> screens = new List<GameScreen>();
        List<GameScreen> screensToUpdate = new List<GameScreen>();

        /// <summary>
        /// One InputState is shared by all screens and is advanced once a frame, at the start of
        /// Update.
        /// </summary>
        public InputState input = new InputState();

        Texture2D blankTexture;
        /// <summary>
        /// In XNA, base.Initialize of a DrawableGameComponent runs LoadContent, so this flag is
        /// still false then; screens added before it are loaded by LoadContent's loop, not by
        /// AddScreen.
        /// </summary>
        bool isInitialized;

        public SpriteBatch SpriteBatch { get; private set; }

        public SpriteFont Font { get; private set; }

        public ScreenManager(Game game)
            : base(game)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            isInitialized = true;
        }

        protected override void LoadContent()
        {
            SpriteBatch = new SpriteBatch(GraphicsDevice);
            Font = Game.Content.Load<SpriteFont>("menufont");
            blankTexture = new Texture2D(GraphicsDevice, 1, 1);
            // A single white pixel that FadeBackBufferToBlack stretches and tints.
            blankTexture.SetData(new[] { Color.White });

            foreach (GameScreen screen in screens)
            {
                screen.LoadContent();
            }
        }

        protected override void UnloadContent()
        {
            foreach (GameScreen screen in screens)
            {
                screen.UnloadContent();
            }
        }

        public override void Update(GameTime gameTime)
        {
            input.Update();

            screensToUpdate.Clear();
            // Working on a copy lets screens add or remove screens while they update without
            // breaking this loop.
            screensToUpdate.AddRange(screens);

            bool otherScreenHasFocus = false;
            bool coveredByOtherScreen = false;

            while (screensToUpdate.Count > 0)
            {
                // Taking from the end updates the top screen first, and each screen gets flags
                // that describe only the screens above it.
                GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];
                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                // Only a screen coming on or active takes focus or covers others; one
                // transitioning off or hidden passes both flags down unchanged.
                if (screen.ScreenState == ScreenState.TransitionOn || screen.ScreenState == ScreenState.Active)
                {
                    if (!otherScreenHasFocus)
                    {
                        // Only the first such screen from the top gets input. With a pause menu
                        // over gameplay, the menu takes input and the gameplay screen then updates
                        // with otherScreenHasFocus true.
                        screen.HandleInput(input);
                        otherScreenHasFocus = true;
                    }

                    if (!screen.IsPopup)
                    {
                        // A popup leaves the screens beneath it uncovered, so they stay Active and
                        // are still drawn behind it.
                        coveredByOtherScreen = true;
                    }
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // The array copy keeps the loop valid if a screen's Draw adds or removes screens.
            foreach (GameScreen screen in screens.ToArray())
            {
                // Screens still transitioning off are drawn; only those that have reached Hidden
                // are skipped.
                if (screen.ScreenState != ScreenState.Hidden)
                {
                    screen.Draw(gameTime);
                }
            }
        }

        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer)
        {
            screen.ControllingPlayer = controllingPlayer;
            screen.ScreenManager = this;
            // Clearing the flag lets a screen that was exiting start again when added.
            screen.IsExiting = false;

            // Before initialization the screen's content is loaded later by LoadContent's loop.
            if (isInitialized)
            {
                screen.LoadContent();
            }

            screens.Add(screen);
        }

        public void RemoveScreen(GameScreen screen)
        {
            if (isInitialized)
            {
                screen.UnloadContent();
            }

            screens.Remove(screen);
            // Removing it from the working list too stops a screen that exits during this frame's
            // Update from being updated again below.
            screensToUpdate.Remove(screen);
        }

        public GameScreen[] GetScreens()
        {
            return screens.ToArray();
        }

        /// <summary>
        /// Darkens what is already drawn, used by popups.
        /// </summary>
        public void FadeBackBufferToBlack(float alpha)
        {
            Viewport viewport = GraphicsDevice.Viewport;

            SpriteBatch.Begin();
            // The sprite batch's default blending makes black times alpha darken the image; 0.5
            // halves what is already on screen.
            SpriteBatch.Draw(blankTexture, new Rectangle(0, 0, viewport.Width, viewport.Height), Color.Black * alpha);
            SpriteBatch.End();
        }
    }
}
