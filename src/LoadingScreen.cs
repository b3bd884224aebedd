/*
 * Shows a transition screen between sets of game screens. Load tells every current screen to exit
 * and adds a LoadingScreen. Draw notices once the others are gone and this screen is fully on, and
 * the next Update swaps it for the requested screens. While it waits, it cycles an animated
 * Loading message, which is drawn only when the load is marked slow.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;


namespace DraroRia
{
    /// <summary>
    /// The loading screen coordinates transitions between the menu system and the
    /// game itself for normal gameplay.
    /// </summary>
    class LoadingScreen : GameScreen
    {
        /// <summary>
        /// counter counts Draw calls from 0 up to maxCounter and picks how many dots message shows.
        /// </summary>
        int counter;
        int maxCounter = 75;
        string message = "Loading.";

        bool loadingIsSlow;
        bool otherScreensAreGone;

        /// <summary>
        /// Null entries are allowed and are skipped when the screens are added.
        /// </summary>
        GameScreen[] screensToLoad;
        #region Initialization

        /// <summary>
        /// The constructor is private: loading screens should
        /// be activated via the static Load method instead.
        /// </summary>
        private LoadingScreen(ScreenManager screenManager, bool loadingIsSlow,
                              GameScreen[] screensToLoad)
        {
            this.loadingIsSlow = loadingIsSlow;
            this.screensToLoad = screensToLoad;

            // The screen fades in over half a second, and the TransitionAlpha from that fade tints
            // the text.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
        }


        /// <summary>
        /// Activates the loading screen.
        /// </summary>
        public static void Load(ScreenManager screenManager, bool loadingIsSlow,
                                PlayerIndex? controllingPlayer,
                                params GameScreen[] screensToLoad)
        {
            // Tell all the current screens to transition off.
            foreach (GameScreen screen in screenManager.GetScreens())
                screen.ExitScreen();

            // Create and activate the loading screen.
            LoadingScreen loadingScreen = new LoadingScreen(screenManager,
                                                            loadingIsSlow,
                                                            screensToLoad);

            screenManager.AddScreen(loadingScreen, controllingPlayer);
        }


        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates the loading screen.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                            bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // If all the previous screens have finished transitioning
            // off, it is time to actually perform the load.
            if (otherScreensAreGone)
            {
                // Removes itself before adding the new screens, which receive this screen's
                // ControllingPlayer.
                ScreenManager.RemoveScreen(this);

                foreach (GameScreen screen in screensToLoad)
                {
                    if (screen != null)
                    {
                        ScreenManager.AddScreen(screen, ControllingPlayer);
                    }
                }

                // Once the load has finished, we use ResetElapsedTime to tell
                // the  game timing mechanism that we have just finished a very
                // long frame, and that it should not try to catch up.
                ScreenManager.Game.ResetElapsedTime();
            }
        }


        /// <summary>
        /// Draws the loading screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // If we are the only active screen, that means all the previous screens
            // must have finished transitioning off. We check for this in the Draw
            // method, rather than in Update, because it isn't enough just for the
            // screens to be gone: in order for the transition to look good we must
            // have actually drawn a frame without them before we perform the load.
            if ((ScreenState == ScreenState.Active) &&
                (ScreenManager.GetScreens().Length == 1))
            {
                // This only sets the flag; the screen swap waits for the following Update call.
                otherScreensAreGone = true;
            }

            // The counter runs from 0 to 75 and wraps, so one cycle is 76 Draw calls: 0 to 25
            // shows one dot, 26 to 50 two, and 51 to 75 three. At 60 draws a second a cycle lasts
            // about 1.3 seconds, and its speed follows the frame rate rather than time.
            counter++;
            if (counter > maxCounter)
                counter = 0;

            if (counter > 50)
            {
                message = "Loading...";
            }
            else if (counter > 25)
            {
                message = "Loading..";
            }
            else if (counter >= 0)
            {
                message = "Loading.";
            }

            // The gameplay screen takes a while to load, so we display a loading
            // message while that is going on, but the menus load very quickly, and
            // it would look silly if we flashed this up for just a fraction of a
            // second while returning from the game to the menus. This parameter
            // tells us how long the loading is going to take, so we know whether
            // to bother drawing the message.
            if (loadingIsSlow)
            {
                SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
                SpriteFont font = ScreenManager.Font;

                Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
                Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
                Vector2 textSize = font.MeasureString(message);
                // Centres the text: a 1280 by 720 viewport and 200 by 40 text give position (540,
                // 340).
                Vector2 textPosition = (viewportSize - textSize) / 2;

                // Multiplying by TransitionAlpha fades the text in and out with the screen
                // transition.
                Color color = Color.White * TransitionAlpha;

                spriteBatch.Begin();
                spriteBatch.DrawString(font, message, textPosition, color);
                spriteBatch.End();
            }
        }



        #endregion
    }
}
