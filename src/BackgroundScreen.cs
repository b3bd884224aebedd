/*
 * The picture behind the menus. It stays under every other screen and does not transition off
 * when covered.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace DraroRia
{
    class BackgroundScreen : GameScreen
    {
        Texture2D backgroundTexture;

        public BackgroundScreen()
        {
            // Both fades last half a second, so the picture's TransitionAlpha climbs from 0 to 1
            // over 0.5 s after the screen is added.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void LoadContent()
        {
            backgroundTexture = ScreenManager.Game.Content.Load<Texture2D>("background");
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Passing false for coveredByOtherScreen makes the base class always move
            // TransitionPosition toward 0, so the state settles at Active rather than Hidden and
            // ScreenManager keeps drawing it.
            base.Update(gameTime, otherScreenHasFocus, false);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            spriteBatch.Begin();
            // The texture is stretched to the whole viewport whatever its own size, and at a
            // TransitionPosition of 0.5 it is drawn at half brightness.
            spriteBatch.Draw(backgroundTexture, new Rectangle(0, 0, viewport.Width, viewport.Height), Color.White * TransitionAlpha);
            spriteBatch.End();
        }
    }
}
