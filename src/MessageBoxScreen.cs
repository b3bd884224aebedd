/*
 * A popup screen that asks for confirmation. Its text is built once in the constructor, optionally
 * with A/B usage lines added. HandleInput raises Accepted or Cancelled with the index of the
 * player who pressed the button, then exits the screen. Draw dims the screens below and centres
 * the text on a padded gradient panel that fades with the transition.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace DraroRia
{
    /// <summary>
    /// A popup message box screen, used to display "are you sure?"
    /// confirmation messages.
    /// </summary>
    class MessageBoxScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// The final displayed text, including any usage lines, so MeasureString in Draw sizes the
        /// panel to it.
        /// </summary>
        string message;
        Texture2D gradientTexture;

        #endregion

        #region Events

        /// <summary>
        /// Raised at most once before the screen exits, and only if a handler is attached.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Accepted;
        public event EventHandler<PlayerIndexEventArgs> Cancelled;

        #endregion

        #region Initialization


        /// <summary>
        /// Constructor automatically includes the standard "A=ok, B=cancel"
        /// usage text prompt.
        /// </summary>
        public MessageBoxScreen(string message)
            : this(message, true)
        {
        }


        /// <summary>
        /// Constructor lets the caller specify whether to include the standard
        /// "A=ok, B=cancel" usage text prompt.
        /// </summary>
        public MessageBoxScreen(string message, bool includeUsageText)
        {
            // The usage lines are part of the measured text, so they make the panel taller.
            if (includeUsageText)
            {
                this.message = message + "\nA button = ok\nB button = cancel";
            }
            else
            {
                this.message = message;
            }

            // As a popup, this screen lets the screens below it keep drawing underneath.
            IsPopup = true;

            // Both fades take 0.2 seconds, and TransitionAlpha in Draw follows them.
            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }

        /// <summary>
        /// Loads graphics content for this screen. This uses the shared ContentManager
        /// provided by the Game class, so the content will remain loaded forever.
        /// Whenever a subsequent MessageBoxScreen tries to load this same content,
        /// it will just get back another reference to the already loaded data.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            // The gradient is stretched over the whole background rectangle in Draw.
            gradientTexture = content.Load<Texture2D>("gradient");
        }

        #endregion

        #region Handle Input


        /// <summary>
        /// Responds to user input, accepting or cancelling the message box.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Filled by the input checks with the index of the player who pressed, and passed on
            // to the handlers.
            PlayerIndex playerIndex;

            // The input is tested for the controlling player; when no player
            // is in control, an accepting input on any connected gamepad counts.
            //
            // This is because the message box is displaying information
            // about a situation that applies to the whole game, not just
            // to the individual player who triggered it.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                // Events with no subscribers are null, so each one is checked before it is raised.
                if (Accepted != null)
                    Accepted(this, new PlayerIndexEventArgs(playerIndex));

                // Exit the message box.
                ExitScreen();
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                // Cancel follows the same path as accept: the handler, if any, runs before the
                // screen exits.
                if (Cancelled != null)
                    Cancelled(this, new PlayerIndexEventArgs(playerIndex));

                // Exit the message box.
                ExitScreen();
            }
        }

        #endregion

        #region Draw


        /// <summary>
        /// Draws the message box.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);


            // Center the message text in the viewport.
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            // For example, a 1280 x 720 viewport with text measuring 400 x 100 gives a text
            // position of (440, 310).
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 textSize = font.MeasureString(message);
            Vector2 textPosition = (viewportSize - textSize) / 2;

            // The background includes a border somewhat larger than the text itself.
            const int hPadding = 32;
            const int vPadding = 16;

            // Continuing that example, the panel is (408, 294) with a size of 464 x 132.
            Rectangle backgroundRectangle = new Rectangle((int)textPosition.X - hPadding,
                                                          (int)textPosition.Y - vPadding,
                                                          (int)textSize.X + hPadding * 2,
                                                          (int)textSize.Y + vPadding * 2);

            // Fade the popup alpha during transitions.
            Color color = Color.White * TransitionAlpha;

            // The panel and the text share a white colour scaled by TransitionAlpha, so both fade
            // together.
            spriteBatch.Begin();

            // Draw the background rectangle.
            spriteBatch.Draw(gradientTexture, backgroundRectangle, color);

            // Draw the message box text.
            spriteBatch.DrawString(font, message, textPosition, color);

            spriteBatch.End();
        }


        #endregion
    }
}
