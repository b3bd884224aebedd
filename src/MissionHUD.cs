/*
 * Shows the mission offer panel with accept and refuse prompts, one timed on-screen message, and
 * button hints for the car, for landing and for the A interaction. update() reads A or B while the
 * offer is visible: A marks the mission active, B cancels it, and both hide the panel and return
 * the game status to GAME. The timed message is started by messageTextActivate, advanced by
 * missionTextUpdate and drawn by messageTextDraw, which resets it once it passes 3. Each draw
 * method opens and closes its own SpriteBatch and then sets the device back to opaque blending.
 * aHUD.X is shared and moved by several methods, so the A icon sits wherever the last caller put
 * it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using System.Linq;
using System.Xml.Serialization;


namespace DraroRia
{
    /// <summary>
    /// This class shows the HUD of the mission messages and button prompts.
    /// </summary>
    public class MissionHUD
    {
        /// <summary>
        /// Created once in the constructor and reused by every draw method here.
        /// </summary>
        SpriteBatch spritebatch;
        Texture2D messageTex;
        public Texture2D aTex, bTex;
        Texture2D xTex, pUpTex;
        public Texture2D rectangle;
        public bool bVisible;

        /// <summary>
        /// This initializer runs before the constructor body, so Game1.Instance and its gameContent
        /// must already exist when a MissionHUD is built.
        /// </summary>
        SpriteFont font = Game1.Instance.gameContent.Load<SpriteFont>("gamefont");
        Rectangle messageHUD = new Rectangle();
        Rectangle aHUD = new Rectangle();
        Rectangle bHUD = new Rectangle();
        Rectangle xHUD = new Rectangle();
        Rectangle pUpHUD = new Rectangle();
        /// <summary>
        /// These starting values are always overwritten in the constructor by the centring
        /// calculation.
        /// </summary>
        int shiftX = 290;
        int shiftY = 10;
        GraphicsDeviceManager graphics;
        /// <summary>
        /// Zero means no timed message. A positive value grows by the time passed to
        /// missionTextUpdate, and the message is drawn only while the value is between 0 and 3.
        /// </summary>
        public float messageTimer;

        string messageText = "";

        public MissionHUD(GraphicsDeviceManager graphics)
        {
            messageTex = Game1.Instance.gameContent.Load<Texture2D>("message");
            aTex = Game1.Instance.gameContent.Load<Texture2D>("A");
            bTex = Game1.Instance.gameContent.Load<Texture2D>("B");
            xTex = Game1.Instance.gameContent.Load<Texture2D>("X");
            pUpTex = Game1.Instance.gameContent.Load<Texture2D>("PadUp");

            spritebatch = new SpriteBatch(graphics.GraphicsDevice); //Initializes the SpriteBatch.
            // Setting HUDs.
            messageHUD.Height = 700;
            messageHUD.Width = 700;
            // Builds a 700 x 400 translucent black texture. messageTextDraw uses it as the backing
            // behind the timed message and draws only a text-sized part of it.
            rectangle = CreateRectangle(graphics.GraphicsDevice, messageHUD.Width, messageHUD.Height - 300);
            // Centres the 700 x 700 panel in the back buffer; for example, 1280 x 720 gives shiftX
            // = (1280 - 700) / 2 = 290 and shiftY = (720 - 700) / 2 = 10.
            shiftX = (graphics.PreferredBackBufferWidth - messageHUD.Width) / 2;
            shiftY = (graphics.PreferredBackBufferHeight - messageHUD.Height) / 2;
            messageHUD.X = shiftX;
            messageHUD.Y = shiftY;
            aHUD.Height = 64;
            aHUD.Width = 64;
            // A is centred at 5/12 of the width and B at 7/12, both at 15/20 of the height.
            // Integer division runs first, so 1280 / 12 = 106, and 106 * 5 - 32 = 498, while 720 /
            // 20 * 15 = 540.
            aHUD.X = graphics.PreferredBackBufferWidth / 12 * 5 - aHUD.Width / 2;
            aHUD.Y = graphics.PreferredBackBufferHeight / 20 * 15;
            bHUD.Height = 64;
            bHUD.Width = 64;
            bHUD.X = graphics.PreferredBackBufferWidth / 12 * 7 - bHUD.Width / 2;
            bHUD.Y = graphics.PreferredBackBufferHeight / 20 * 15;
            xHUD.Height = 64;
            xHUD.Width = 64;
            // X and PadUp share one slot at 6/12 of the width and 13/20 of the height, which is
            // 468 on a 720-high buffer.
            xHUD.X = graphics.PreferredBackBufferWidth / 12 * 6 - bHUD.Width / 2;
            xHUD.Y = graphics.PreferredBackBufferHeight / 20 * 13;
            pUpHUD.Height = 64;
            pUpHUD.Width = 64;
            pUpHUD.X = graphics.PreferredBackBufferWidth / 12 * 6 - bHUD.Width / 2;
            pUpHUD.Y = graphics.PreferredBackBufferHeight / 20 * 13;
            this.graphics = graphics;


        }
        // Update HUD
        public void update()
        {
            //If a mission is not active and the mission message box is active.
            if (!Game1.Instance.mission.bActive && bVisible)
            {
                // Puts A back at its offer position, because drawXInteractor and drawAInteractor
                // move it to the centre.
                aHUD.X = graphics.PreferredBackBufferWidth / 12 * 5 - aHUD.Width / 2;
                //If A is pressed.
                if (GameUtils.ButtonPressed(Buttons.A))
                {
                    // Accepting keeps the mission and hands control back to gameplay; both buttons
                    // are checked only while no mission is active and the panel is visible.
                    Game1.Instance.mission.bActive = true;
                    bVisible = false;
                    Game1.Instance.gameStatus = Game1.GameStatus.GAME;
                    

                }
                else if (GameUtils.ButtonPressed(Buttons.B))
                {
                    // Refusing cancels the mission but, like accepting, hides the panel and
                    // returns the status to GAME.
                    Game1.Instance.mission.cancel();
                    bVisible = false;
                    Game1.Instance.gameStatus = Game1.GameStatus.GAME;


                }
            }



        }

        #region Message Text

        /// <summary>
        /// Activate Message Text Timer.
        /// </summary>
        public void messageTextActivate()
        {
            // A small positive start is what lets missionTextUpdate begin adding time, since a
            // timer at zero is never advanced.
            messageTimer = 0.1f;
        }


        /// <summary>
        /// Update Message Text on Screen.
        /// </summary>
        public void missionTextUpdate(GraphicsDevice device,float time, string text)
        {
            // The timer only runs after activation. If time is seconds per frame, the message
            // stays up for about 2.9 seconds before messageTextDraw clears it.
            if (messageTimer > 0)
            {
                messageTimer = messageTimer + time;
            }
            // The text is replaced on every call, even while the timer is idle, so the latest text
            // is what gets drawn.
            messageText = text;

        }

        #endregion
        /// <summary>
        /// Creates a Rectangle Texture
        /// </summary>
        #region Create Rectangle
        public Texture2D CreateRectangle(GraphicsDevice device,int width, int height)
        {
            // Every pixel is filled with black at alpha 110 out of 255, which gives a see-through
            // dark backing.
            Texture2D rectangleTexture = new Texture2D(device, width, height, false, SurfaceFormat.Color); //need to make instance of texture2d

            Color[] data = new Color[width * height];
            for (int pixel = 0; pixel < data.Length; pixel++)
            {
                //the function applies the color according to the specified pixel
                data[pixel] = new Color(0, 0, 0, 110);
            }
            //set the color
            rectangleTexture.SetData(data);

            return rectangleTexture;//return the texture to the called object
        }
        #endregion
        public void messageTextDraw(GraphicsDevice device)
        {

            // These early returns skip the reset branch below as well, so the timer is frozen
            // while menus or other screens are showing.
            if (Game1.Instance.gameStatus != Game1.GameStatus.GAME && Game1.Instance.gameStatus != Game1.GameStatus.MINIGAME)
                return;

            if (Game1.Instance.screenManager.GetScreens().Count() > 1)
                return;


            // Outside the window the else branch runs on every call, keeping the timer at zero and
            // clearing the player's tutorial flag.
            if (messageTimer > 0.0f && messageTimer < 3.0f )
            {
                spritebatch.Begin();
                // The text is wrapped by gameMap.divideLines with 30 as its width argument.
                string Text = Game1.Instance.gameMap.divideLines(messageText, 30);
                float FontSize = 1.0f;
                // x centres the wrapped block in the panel, and y puts its top edge at the panel's
                // vertical middle.
                float x = messageHUD.X + messageHUD.Width / 2 - font.MeasureString(Text).X * FontSize / 2;
                float y = messageHUD.Y + messageHUD.Height / 2;
                float textRotation = 0;
                Vector2 textOrigin = new Vector2(0, 0);
                Vector2 textScale = new Vector2(FontSize, FontSize);
                SpriteEffects textSpriteEffects = SpriteEffects.None;
                Rectangle r = new Rectangle();
                // The source rectangle starts at the texture origin and matches the text size, so
                // the backing is exactly as large as the text.
                r.Width = (int)(font.MeasureString(Text).X * FontSize); r.Height = (int)(font.MeasureString(Text).Y * FontSize);
                spritebatch.Draw(rectangle, new Vector2(x, y), r, Color.Gray);
                // The text is drawn 2 pixels in from the backing's corner.
                spritebatch.DrawString(font, Text, new Vector2(x + 2, y + 2), Color.White, textRotation, textOrigin, textScale, textSpriteEffects, 1.0f);
                spritebatch.End();
                // SpriteBatch leaves its own blend state on the device, so opaque blending is set
                // back for whatever is drawn next.
                device.BlendState = BlendState.Opaque;

            }
            else
            {
                messageTimer = 0.0f;
                Game1.Instance.GamePlayer.bTutorial = false;
            }

        }




        /// <summary>
        /// Draw Objective HUD.
        /// </summary>
        public void draw(GraphicsDevice device)
        {

            if (bVisible)
            {



                spritebatch.Begin(); //Begin the Sprite Batch.


                // The font's LineSpacing is cut to 80% for the tighter offer text and restored at
                // the end. The font comes from the content manager, so other users see the change
                // until it is restored.
                int textSize = font.LineSpacing;
                // A is moved to 14% across the panel only for this draw and then put back, so
                // update's position is kept.
                int previousaX = aHUD.X;
                font.LineSpacing = (int)(font.LineSpacing * 0.8f);
                aHUD.X = (int)(messageHUD.X + messageHUD.Width * 0.14f);
                spritebatch.Draw(messageTex, messageHUD, Color.White);
                spritebatch.Draw(aTex, aHUD, Color.White);
                spritebatch.Draw(bTex, bHUD, Color.White);
                // Mission text is wrapped with 41 as the width argument.
                string text = Game1.Instance.gameMap.divideLines(Game1.Instance.mission.MissionString, 41);
                float FontSize = 0.75f;
                // The left edge comes from a fixed sample string rather than from the text itself,
                // so the block starts at the same x whatever the mission says.
                float x = messageHUD.X + messageHUD.Width / 2 - font.MeasureString("111111111111111111111111111111111111111").X * FontSize / 2;
                float y = messageHUD.Y + messageHUD.Height / 5;
                // The title is centred by its own width. At a panel height of 700 the title sits
                // at 700 / 15 ≈ 46.7 and the body at 700 / 5 = 140.
                float x2 = messageHUD.X + messageHUD.Width / 2 - font.MeasureString("WISH").X * FontSize / 2;
                float y2 = messageHUD.Y + messageHUD.Height / 15f;
                float textRotation = 0;
                Vector2 textOrigin = new Vector2(0, 0);
                Vector2 textScale = new Vector2(FontSize, FontSize);
                SpriteEffects textSpriteEffects = SpriteEffects.None;
                spritebatch.DrawString(font, "WISH", new Vector2(x2, y2), //Draw the Mission Title. 
                Color.Black, textRotation, textOrigin, textScale, textSpriteEffects, 1);
                spritebatch.DrawString(font, text, new Vector2(x, y), //Draw the Mission Message. 
                Color.Black, textRotation, textOrigin, textScale, textSpriteEffects, 1);


                // Each label sits just right of its icon, a quarter of the icon's height down.
                spritebatch.DrawString(font, "ACCEPT",
                    new Vector2(aHUD.X + aHUD.Width, aHUD.Y + aHUD.Height / 4),
                    Color.Black, textRotation, textOrigin, textScale, textSpriteEffects, 1);
                spritebatch.DrawString(font, "REFUSE",
                    new Vector2(bHUD.X + bHUD.Width, bHUD.Y + bHUD.Height / 4),
                    Color.Black, textRotation, textOrigin, textScale, textSpriteEffects, 1);

                font.LineSpacing = textSize;
                aHUD.X = previousaX;
                spritebatch.End(); //Close the Sprite Batch.
                device.BlendState = BlendState.Opaque;
                


            }


        }

        public void drawPadUpInteractor(GraphicsDevice device)
        {
            // Shown when the car can be used and the player is not flying, or while the player is
            // already on the car.
            if ((!GlobalVariables.bFlying && GlobalVariables.bCarAvailable) || GlobalVariables.bOnCar)
            {

                // This sets the icon's left edge, not its centre, to half the back-buffer width.
                pUpHUD.X = graphics.PreferredBackBufferWidth / 2;
                spritebatch.Begin(); //Begin the Sprite Batch.
                spritebatch.Draw(pUpTex, pUpHUD, Color.White);
                // The text is drawn twice, black and then white one pixel lower-right, so it reads
                // on light or dark backgrounds.
                string text = Game1.Instance.gameMap.divideLines("Press Digital PAD Up to get on/off the Car", 25);
                float FontSize = 0.75f;
                float x = messageHUD.X + messageHUD.Width / 2 - font.MeasureString(text).X * FontSize / 2;
                float y = pUpHUD.Y + pUpHUD.Height;
                float textRotation = 0;
                Vector2 textOrigin = new Vector2(0, 0);
                Vector2 textScale = new Vector2(FontSize, FontSize);
                SpriteEffects textSpriteEffects = SpriteEffects.None;
                spritebatch.DrawString(font, text, new Vector2(x + 0, y + 0), Color.Black, textRotation, textOrigin, textScale, textSpriteEffects, 1.0f);
                spritebatch.DrawString(font, text, new Vector2(x+1, y+1), Color.White, textRotation, textOrigin, textScale, textSpriteEffects, 1.0f);
                spritebatch.End(); //Close the Sprite Batch.
                device.BlendState = BlendState.Opaque;
            }
        }


        public void drawXInteractor(GraphicsDevice device)
        {
            // Shown only while flying, with a non-zero vertPos and bBackDown not set.
            if (GlobalVariables.bFlying && Game1.Instance.GamePlayer.vertPos != 0 && !Game1.Instance.GamePlayer.bBackDown)
            {

                aHUD.X = graphics.PreferredBackBufferWidth / 12 * 6;
                spritebatch.Begin(); //Begin the Sprite Batch.
                spritebatch.Draw(xTex, xHUD, Color.White);
                string text = Game1.Instance.gameMap.divideLines("Press X button once to land on the road!", 25);
                float FontSize = 0.75f;
                float x = messageHUD.X + messageHUD.Width / 2 - font.MeasureString(text).X * FontSize / 2;
                float y = xHUD.Y + xHUD.Height;
                float textRotation = 0;
                Vector2 textOrigin = new Vector2(0, 0);
                Vector2 textScale = new Vector2(FontSize, FontSize);
                SpriteEffects textSpriteEffects = SpriteEffects.None;
                spritebatch.DrawString(font, text, new Vector2(x + 0, y + 0), Color.Black, textRotation, textOrigin, textScale, textSpriteEffects, 1.0f);
                spritebatch.DrawString(font, text, new Vector2(x + 1, y + 1), Color.White, textRotation, textOrigin, textScale, textSpriteEffects, 1.0f);
                spritebatch.End(); //Close the Sprite Batch.
                device.BlendState = BlendState.Opaque;
            }
        }

        /// <summary>
        /// Same gating as messageTextDraw: the hint appears only during gameplay with a single
        /// screen on the stack.
        /// </summary>
        public void drawAInteractor(GraphicsDevice device)
        {
            if (Game1.Instance.gameStatus != Game1.GameStatus.GAME && Game1.Instance.gameStatus != Game1.GameStatus.MINIGAME)
                return;

            if (Game1.Instance.screenManager.GetScreens().Count() > 1 )
                return;

            // A is shown for an available interaction while the offer panel is hidden, or for the
            // slot machine while no mission is active.
            if ((Game1.Instance.bInteractionActive && !bVisible) || (GlobalVariables.bSlotmachAvailable && !Game1.Instance.mission.bActive))
            {
                // 1280 / 12 * 6 = 636, so the icon's left edge lands just left of centre.
                aHUD.X = graphics.PreferredBackBufferWidth / 12 * 6;
                spritebatch.Begin(); //Begin the Sprite Batch.
                spritebatch.Draw(aTex, aHUD, Color.White);
                spritebatch.End(); //Close the Sprite Batch.
                device.BlendState = BlendState.Opaque;
            }
        }



    }


}
