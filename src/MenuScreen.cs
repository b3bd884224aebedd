/*
 * Keeps an ordered list of menu entries, moves a wrap-around selection through it from menu input,
 * and passes select and cancel to overridable handlers that by default fire the chosen entry or
 * exit the screen. Update tells each entry whether it is the highlighted one. Draw first
 * recomputes entry positions from the back-buffer size and transition progress, then draws the
 * entries and a centred title that slides and fades with the transition.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;

namespace DraroRia
{
    /// <summary>
    /// Base class for screens that contain a menu of options.
    /// </summary>
    internal abstract class MenuScreen : GameScreen
    {
        /// <summary>
        /// Subclasses fill this list, and the order in which they add entries is both the up/down
        /// navigation order and the top-to-bottom drawing order.
        /// </summary>
        protected IList<MenuEntry> MenuEntries
        {
            get
            {
                return menuEntries;
            }
        }

        private int selectedEntry = 0;
        private string menuTitle;

        /// <summary>
        /// Both Y values are replaced from the back-buffer height whenever UpdateMenuEntryLocations
        /// runs, and Draw calls it before using them, so these start values are never what gets
        /// drawn.
        /// </summary>
        private float menuStartY = 200;
        private float menuTitleY = 100;

        private List<MenuEntry> menuEntries = new List<MenuEntry>();

        public MenuScreen(string menuTitle)
        {
            this.menuTitle = menuTitle;
            this.TransitionOnTime = TimeSpan.FromSeconds(0.5);
            this.TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void HandleInput(InputState input)
        {
            // Follows the globally tracked player when one is set, so the input checks below use
            // that player.
            if (GameUtils.ControllingPlayer != null)
            {
                ControllingPlayer = (PlayerIndex)GameUtils.ControllingPlayer;
            }
            // Move to the previous menu entry?
            if (input.IsMenuUp(ControllingPlayer))
            {
                selectedEntry--;

                // Wraps around: with 11 entries, moving up from index 0 selects index 10.
                if (selectedEntry < 0)
                    selectedEntry = menuEntries.Count - 1;
            }

            // Move to the next menu entry?
            if (input.IsMenuDown(ControllingPlayer))
            {
                selectedEntry++;

                if (selectedEntry >= menuEntries.Count)
                    selectedEntry = 0;
            }

            PlayerIndex playerIndex;
            // Select is tested first and cancel only in the else branch, so a frame that reports
            // both only selects.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                OnSelectEntry(selectedEntry,playerIndex);
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                OnCancel(playerIndex);
            }
        }

        protected virtual void OnSelectEntry(int entryIndex,PlayerIndex playerIndex)
        {
            menuEntries[entryIndex].OnSelectEntry(playerIndex);
        }

        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
            ExitScreen();
        }

        /// <summary>
        /// Adapter with the event-handler signature, so an entry's Selected event can be wired
        /// straight to cancelling the screen.
        /// </summary>
        protected void OnCancel(object sender, PlayerIndexEventArgs e)
        {
            OnCancel(e.PlayerIndex);
        }

        protected virtual void UpdateMenuEntryLocations()
        {
            // Squaring eases the slide: a transition position of 0.5 gives an offset of 0.25.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);
            // For example, a 720-pixel back buffer puts the first entry at Y 288 and the title at
            // Y 216.
            this.menuStartY = Game1.Instance.device.PresentationParameters.BackBufferHeight * 0.4f;
            this.menuTitleY = Game1.Instance.device.PresentationParameters.BackBufferHeight * 0.3f;
            Vector2 position = new Vector2(0f, menuStartY);

            for (int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntry menuEntry = menuEntries[i];

                // Centres each entry horizontally: a 1280-wide viewport and a 200-wide entry give
                // X = 540.
                position.X = ScreenManager.GraphicsDevice.Viewport.Width / 2 - menuEntry.GetWidth(this) / 2;

                // Entries slide in from the left while transitioning on and slide out to the right
                // in every other state.
                if (ScreenState == ScreenState.TransitionOn)
                    position.X -= transitionOffset * 256;
                else
                    position.X += transitionOffset * 512;

                menuEntry.Position = position;

                position.Y += menuEntry.GetHeight(this);
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            for (int i = 0; i < menuEntries.Count; i++)
            {
                // No entry is highlighted while the screen is not active.
                bool isSelected = IsActive && (i == selectedEntry);
                menuEntries[i].Update(this, isSelected, gameTime);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // Must run first, because it sets the entry positions and the menuTitleY used below.
            UpdateMenuEntryLocations();

            GraphicsDevice graphics = ScreenManager.GraphicsDevice;
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            spriteBatch.Begin();
            for (int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntry menuEntry = menuEntries[i];
                bool isSelected = IsActive && (i == selectedEntry);
                menuEntry.Draw(this, isSelected, gameTime);
            }

            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);
            Vector2 titlePosition = new Vector2(graphics.Viewport.Width / 2, menuTitleY);
            Vector2 titleOrigin = font.MeasureString(menuTitle) / 2;
            Color titleColor = new Color(192, 192, 192) * TransitionAlpha;
            float titleScale = 1.25f;
            titlePosition.Y -= transitionOffset * 100;

            spriteBatch.DrawString(font, menuTitle, titlePosition, titleColor, 0,
                                   titleOrigin, titleScale, SpriteEffects.None, 0);

            spriteBatch.End();
        }
    }
}
