/*
 * Renders a city map in two forms with one SpriteBatch: a full-screen map centred on the back
 * buffer with markers and a legend, and a small rotating mini map in a corner with experience,
 * life and angel-power bars. Every marker goes through the same linear mapping from a world X/Z
 * position to map pixels, reading the player, enemies, mission points and shop positions from
 * Game1.Instance on each draw. The constructor loads the textures and lays out the HUD rectangles
 * from the preferred back-buffer size. Each public draw method opens and closes its own Begin/End
 * pair, while the private updateAndDraw helpers only issue Draw calls and so rely on Draw having
 * already called Begin.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input.Touch;

namespace DraroRia
{
    public class GameMap
    {

         /// <summary>
         /// One batch serves every draw method, and XNA throws if Begin is called while a batch is
         /// already open, so drawTutorial, DrawMiniMap and Draw must not be nested.
         /// </summary>
         SpriteBatch spritebatch;
        Texture2D circle;
        Texture2D map;
        Texture2D lifebar;
        Texture2D map_mission;
        Texture2D player;
        Texture2D target;
        Texture2D finish;
        Texture2D shop;
        Texture2D bread;
        Texture2D dress;
        Texture2D book;
        Texture2D jewel;
        Texture2D slotmach;
        Texture2D tutorial;
        Texture2D rectBig;
        Texture2D rectLittle;
        GraphicsDeviceManager graphics;
        /// <summary>
        /// Field initialisers run before the constructor body, so Game1.Instance and its
        /// gameContent must already be set up when a GameMap is created.
        /// </summary>
        SpriteFont font = Game1.Instance.gameContent.Load<SpriteFont>("gamefont");

        /// <summary>
        /// Layout rectangles in screen pixels. targetHUD is shared by enemy and mission-point
        /// markers, and shopHUD by shop markers and the legend; each is rewritten before every Draw
        /// call that uses it.
        /// </summary>
        Rectangle mapHUD = new Rectangle();
        Rectangle lifebarHUD = new Rectangle();
        Rectangle mapMissionHUD = new Rectangle();
        Rectangle miniMapHUD = new Rectangle();
        /// <summary>
        /// Source rectangle inside the map texture that the mini map shows, moved each frame to
        /// follow the player.
        /// </summary>
        Rectangle miniMapCropZone = new Rectangle();
        Rectangle playerHUD = new Rectangle();
        Rectangle playerZoneHUD = new Rectangle();
        Rectangle targetHUD = new Rectangle();
        Rectangle finishHUD = new Rectangle();
        Rectangle shopHUD = new Rectangle();
        Rectangle slotHUD = new Rectangle();
        Rectangle rectBigHUD = new Rectangle();
        Rectangle rectLittleHUD = new Rectangle();

        /// <summary>
        /// Scale factor for the player icon, swung between 0.45 and 0.65 by Draw; big tells whether
        /// it is currently shrinking.
        /// </summary>
        float bounce = 0.5f;
        bool big = false;

        /// <summary>
        /// Replaced in the constructor by the offsets that centre the 700-pixel map; the defaults
        /// 290 and 10 are what a 1280x720 back buffer yields.
        /// </summary>
        int shiftX = 290;
        int shiftY = 10;
        /// <summary>
        /// Tint for most sprites: white RGB leaves texture colours unchanged, with alpha set to
        /// 254.
        /// </summary>
        Color white = new Color();

        public GameMap(GraphicsDeviceManager graphics, ContentManager Content)
        {
            white.R = white.G = white.B = 255;
            white.A = 254;

            // Solid 50x50 squares used as stretchable fills; rectLittle is white, so the tint
            // passed to Draw decides each bar's colour.
            rectBig = CreateRect(graphics.GraphicsDevice , 50 , Color.Black);
            rectLittle = CreateRect(graphics.GraphicsDevice, 50, Color.White);
            
            spritebatch = new SpriteBatch(graphics.GraphicsDevice);
            map = Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("cityMap");
            map_mission = Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("map_mission");
            tutorial = Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("tutorial");
            player = Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("playerHUD");
            circle = Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("map");
            lifebar = Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("lifebar");
            target = Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("target");
            finish = Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Finish");
            shop = Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("LIT_burger");
            bread = Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("LIT_bread");
            dress = Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("LIT_dress");
            book = Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("LIT_book");
            jewel = Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("LIT_jewel");
            slotmach = Content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("LIT_slot");



            //MAP BASE
            mapHUD.Height = 700;
            mapHUD.Width = 700;

            // Centres the map: with a 1280x720 back buffer, (1280 - 700) / 2 = 290 and (720 - 700)
            // / 2 = 10. A back buffer smaller than 700 gives negative offsets, and the map then
            // overhangs the screen.
            shiftX = (graphics.PreferredBackBufferWidth - mapHUD.Width)/2;
            shiftY = (graphics.PreferredBackBufferHeight - mapHUD.Height)/2;
            mapHUD.X = shiftX;
            mapHUD.Y = shiftY;

            lifebarHUD.Height = 143;
            lifebarHUD.Width = 216;
            lifebarHUD.X = 96;
            lifebarHUD.Y = 50;
            


            // Mission panel sized from the back buffer: at 1280x720 it is 320 wide and about 684
            // tall, with X = (int)(290 / 3.9) = 74 and Y equal to the map's top.
            mapMissionHUD.Height = (int)(graphics.PreferredBackBufferHeight * 0.95f);
            mapMissionHUD.Width = (int)(graphics.PreferredBackBufferWidth * 0.25f);
            mapMissionHUD.X = (int)(shiftX / 3.9f);
            mapMissionHUD.Y = shiftY;

            

            //MINI MAP
            miniMapHUD.Height = 100;
            miniMapHUD.Width = 100;

            // Integer division happens before the multiply, so 1280 gives 106 * 10 = 1060 and 720
            // gives 72 * 8 = 576. This point becomes the mini map's centre because DrawMiniMap
            // draws with a 50,50 origin.
            miniMapHUD.X = (graphics.PreferredBackBufferWidth / 12) * 10;
            miniMapHUD.Y = (graphics.PreferredBackBufferHeight / 10) * 8;

            // The crop is 100x100 like the destination, so the mini map shows the texture at
            // one-to-one scale.
            miniMapCropZone.Height = 100;
            miniMapCropZone.Width = 100;
           


            //OTHER
            playerHUD.Height = 16;
            playerHUD.Width = 16;



            //TARGET
            targetHUD.Height = 22;
            targetHUD.Width = 22;

            //FINISH POSITION
            finishHUD.Height = 22;
            finishHUD.Width = 22;

            //SHOP POSITION
            shopHUD.Height = 22;
            shopHUD.Width = 22;

            slotHUD.Height = 22;
            slotHUD.Width = 22;


            rectBigHUD.Height = 16;
            rectBigHUD.Width = 110;
            rectBigHUD.X = 100;
            rectBigHUD.Y = 100;

            // X stays at 105; DrawMiniMap overwrites Y and Width before each of its three bars, so
            // the Y set here is never the one drawn.
            rectLittleHUD.Height = 11;
            rectLittleHUD.Width = 80;
            rectLittleHUD.X = 105;
            rectLittleHUD.Y = 69;
            // Kept so drawTutorial and GetTitleSafeArea can read the back-buffer size and viewport
            // later.
            this.graphics = graphics;
        }

        /// <summary>
        /// Stretches the tutorial image over the whole preferred back buffer in its own batch, then
        /// restores an opaque blend state, because SpriteBatch leaves its own blend settings on the
        /// device and these would otherwise apply to later 3D drawing.
        /// </summary>
        public void drawTutorial(GraphicsDevice device)
        {
            Rectangle zone = new Rectangle();

            zone.Width = graphics.PreferredBackBufferWidth;
            zone.Height = graphics.PreferredBackBufferHeight;
            zone.X = zone.Y = 0;

            

            spritebatch.Begin();
            spritebatch.Draw(tutorial, zone, this.white);
            spritebatch.End();

            device.BlendState = BlendState.Opaque;
        }


        /// <summary>
        /// Converts the player's world position to a point on the big map. Both axes use the same
        /// linear map: 435 on X or 475 on Z lands on the far edge at 700, and each world unit moves
        /// 0.833 pixels. So X = 435 - 840 = -405 lands at (int)(700 - 699.72) = 0. Positions are
        /// truncated to int before scaling. No half-width is subtracted because Draw rotates the
        /// icon about a fixed origin instead.
        /// </summary>
        public void updatePlayerHUD()
        {
            int tempX_player = 0;
            int tempZ_player = 0;

            tempX_player = (int)Game1.Instance.GamePlayer.loadedModel_.Transform.Translation.X;
            tempZ_player = (int)Game1.Instance.GamePlayer.loadedModel_.Transform.Translation.Z;

            playerHUD.X = shiftX  + (int)(700 - ((435 - tempX_player) * 0.833));
            playerHUD.Y = shiftY  + (int)(700 - ((475 - tempZ_player) * 0.833));

        }

        private void updateAndDrawEnemies()
        {
            int tempX_target = 0;
            int tempZ_target = 0;

            // Enemy markers appear only once a fight has started, and dead enemies in the list are
            // skipped.
            if (Game1.Instance.mission.bFightStarted)
            {
                for (int i = 0; i < Game1.Instance.newEnyList.Count; i++)
                {
                    if (Game1.Instance.newEnyList[i].bAlive)
                    {

                        tempX_target = (int)Game1.Instance.newEnyList[i].ENY_loadedModel_.Transform.Translation.X;
                        tempZ_target = (int)Game1.Instance.newEnyList[i].ENY_loadedModel_.Transform.Translation.Z;

                        // Subtracting half the marker size centres the 22-pixel icon on the mapped
                        // point; with X = 435 and shiftX = 290 it sits at 290 - 11 + 700 = 979.
                        targetHUD.X = shiftX - (targetHUD.Width/2) + (int)(700 - ((435 - tempX_target) * 0.833));
                        targetHUD.Y = shiftY - (targetHUD.Height / 2) + (int)(700 - ((475 - tempZ_target) * 0.833));

                        spritebatch.Draw(target, targetHUD, this.white);
                    }
                }
            }
            
        }

        private void updateAndDrawTargets()
        {

            int tempX_target = 0;
            int tempZ_target = 0;

            // Mission points are marked only during an active mission. missionPointsDone is read
            // with the same index as missionPoints, so it must be at least as long.
            if (Game1.Instance.mission.bActive)
            {
                for (int i = 0; i < Game1.Instance.mission.missionPoints.Count; i++)
                {
                    // Points already reached get no marker.
                    if (Game1.Instance.mission.missionPointsDone[i] == false)
                    {

                        tempX_target = (int)Game1.Instance.mission.missionPoints[i].X;
                        tempZ_target = (int)Game1.Instance.mission.missionPoints[i].Z;

                        targetHUD.X = shiftX - (targetHUD.Width / 2) + (int)(700 - ((435 - tempX_target) * 0.833));
                        targetHUD.Y = shiftY - (targetHUD.Height / 2) + (int)(700 - ((475 - tempZ_target) * 0.833));

                        spritebatch.Draw(target, targetHUD, this.white);
                    }
                }
            }
            
        }

        private void updateAndDrawShops()
        {
            // Shops and slot machines are shown only while no mission is active, the inverse of
            // the target and finish markers.
            if (Game1.Instance.mission.bActive == false)
            {
                int tempX_shop, tempZ_shop;

                // Each shop kind uses the same mapping and centring as the other markers,
                // differing only in its position array and texture; an empty array draws nothing.
                for (int i = 0; i < Game1.Instance.mission.posFoodShops.Length; i++)
                {
                    tempX_shop = (int)Game1.Instance.mission.posFoodShops[i].X;
                    tempZ_shop = (int)Game1.Instance.mission.posFoodShops[i].Z;

                    shopHUD.X = shiftX - (shopHUD.Width / 2) + (int)(700 - ((435 - tempX_shop) * 0.833));
                    shopHUD.Y = shiftY - (shopHUD.Height / 2) + (int)(700 - ((475 - tempZ_shop) * 0.833));

                    spritebatch.Draw(shop, shopHUD, this.white);
                }

                
                int tempX_bread, tempZ_bread;

                for (int i = 0; i < Game1.Instance.mission.posBreadShops.Length; i++)
                {
                    tempX_bread = (int)Game1.Instance.mission.posBreadShops[i].X;
                    tempZ_bread = (int)Game1.Instance.mission.posBreadShops[i].Z;

                    shopHUD.X = shiftX - (shopHUD.Width / 2) + (int)(700 - ((435 - tempX_bread) * 0.833));
                    shopHUD.Y = shiftY - (shopHUD.Height / 2) + (int)(700 - ((475 - tempZ_bread) * 0.833));

                    spritebatch.Draw(bread, shopHUD, this.white);
                }


                int tempX_dress, tempZ_dress;

                for (int i = 0; i < Game1.Instance.mission.posDressShops.Length; i++)
                {
                    tempX_dress = (int)Game1.Instance.mission.posDressShops[i].X;
                    tempZ_dress = (int)Game1.Instance.mission.posDressShops[i].Z;

                    shopHUD.X = shiftX - (shopHUD.Width / 2) + (int)(700 - ((435 - tempX_dress) * 0.833));
                    shopHUD.Y = shiftY - (shopHUD.Height / 2) + (int)(700 - ((475 - tempZ_dress) * 0.833));

                    spritebatch.Draw(dress, shopHUD, this.white);
                }


                int tempX_book, tempZ_book;

                for (int i = 0; i < Game1.Instance.mission.posBookShops.Length; i++)
                {
                    tempX_book = (int)Game1.Instance.mission.posBookShops[i].X;
                    tempZ_book = (int)Game1.Instance.mission.posBookShops[i].Z;

                    shopHUD.X = shiftX - (shopHUD.Width / 2) + (int)(700 - ((435 - tempX_book) * 0.833));
                    shopHUD.Y = shiftY - (shopHUD.Height / 2) + (int)(700 - ((475 - tempZ_book) * 0.833));

                    spritebatch.Draw(book, shopHUD, this.white);
                }

                int tempX_jewel, tempZ_jewel;

                for (int i = 0; i < Game1.Instance.mission.posJewelShops.Length; i++)
                {
                    tempX_jewel = (int)Game1.Instance.mission.posJewelShops[i].X;
                    tempZ_jewel = (int)Game1.Instance.mission.posJewelShops[i].Z;

                    shopHUD.X = shiftX - (shopHUD.Width / 2) + (int)(700 - ((435 - tempX_jewel) * 0.833));
                    shopHUD.Y = shiftY - (shopHUD.Height / 2) + (int)(700 - ((475 - tempZ_jewel) * 0.833));

                    spritebatch.Draw(jewel, shopHUD, this.white);
                }

                int tempX_slot, tempZ_slot;


                // Slot machines have no position array. Every mesh of GlowList named exactly
                // Slotmach is marked at its bounding-sphere centre, so each matching mesh gets its
                // own icon.
                foreach (ModelMesh mesh in Game1.Instance.GlowList.Meshes)
                {
                    if (mesh.Name == "Slotmach")
                    {


                        tempX_slot = (int)mesh.BoundingSphere.Center.X;
                        tempZ_slot = (int)mesh.BoundingSphere.Center.Z;



                        slotHUD.X = shiftX - (slotHUD.Width / 2) + (int)(700 - ((435 - tempX_slot) * 0.833));
                        slotHUD.Y = shiftY - (slotHUD.Height / 2) + (int)(700 - ((475 - tempZ_slot) * 0.833));

                        spritebatch.Draw(slotmach, slotHUD, this.white);
                    }

                }


            }
            

        }

        /// <summary>
        /// The finish marker appears at the mission's start point, but only when a mission is
        /// active and bGoBackToStart is set.
        /// </summary>
        private void updateAndDrawFinish()
        {
            if (Game1.Instance.mission.bActive)
            {
                if (Game1.Instance.mission.bGoBackToStart)
                {
                    int tempX_finish = 0;
                    int tempZ_finish = 0;

                    tempX_finish = (int)Game1.Instance.mission.missionStartPoint.X;
                    tempZ_finish = (int)Game1.Instance.mission.missionStartPoint.Z;

                    finishHUD.X = shiftX - (finishHUD.Width / 2) + (int)(700 - ((435 - tempX_finish) * 0.833));
                    finishHUD.Y = shiftY - (finishHUD.Height/2) + (int)(700 - ((475 - tempZ_finish) * 0.833));

                    spritebatch.Draw(finish, finishHUD, this.white);

                }
            }

        }


        /// <summary>
        /// Shrinks the current viewport to a centred fraction of its size. For percent 0.9 on
        /// 1280x720 the border is 0.05, giving X = 64, Y = 36, Width = 1152 and Height = 648. X and
        /// Y come from the border alone, measured from 0,0 rather than from viewport.X and
        /// viewport.Y.
        /// </summary>
        public Rectangle GetTitleSafeArea(float percent)
        {
            Rectangle rect = new Rectangle();
            Viewport viewport = graphics.GraphicsDevice.Viewport;

            rect = new Rectangle(viewport.X, graphics.GraphicsDevice.Viewport.Y,
                graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height);

            float border = (1 - percent) / 2;
            rect.X = (int)(border * rect.Width);
            rect.Y = (int)(border * rect.Height);
            rect.Width = (int)(percent * rect.Width);
            rect.Height = (int)(percent * rect.Height);

            return rect;
        }

        /// <summary>
        /// Draws the corner HUD in one batch: a 100x100 window of the map texture that follows the
        /// player and rotates with the heading, a ring texture around it, and three stat bars under
        /// the lifebar frame.
        /// </summary>
        public void DrawMiniMap(GraphicsDevice device)
        {
            int tempX_player = 0;
            int tempZ_player = 0;

            tempX_player = (int)Game1.Instance.GamePlayer.loadedModel_.Transform.Translation.X;
            tempZ_player = (int)Game1.Instance.GamePlayer.loadedModel_.Transform.Translation.Z;


            // Same shape of mapping as the big map, but scaled by 1.22 against an edge of 1024,
            // then moved back 50 so the player's texel is the crop's centre; at X = 435 the crop
            // starts at 974.
            miniMapCropZone.X = -50 + (int)(1024 - ((435 - tempX_player) * 1.22));
            miniMapCropZone.Y = -50 + (int)(1024 - ((475 - tempZ_player) * 1.22));


            spritebatch.Begin();


            // The heading is taken as atan2(X, Z) of the forward vector, so forward (0,0,1) gives
            // 0 and (1,0,0) gives pi/2. The map is turned by this angle so the view rotates with
            // the player.
            Vector3 forward = Game1.Instance.GamePlayer.loadedModel_.Transform.Forward;


            // Calculate the new rotation angle value.
            float rotationAngle = (float)System.Math.Atan2(forward.X, forward.Z);


            // Calculate the origin of the mini map
            Vector2 backgroundOrigin = new Vector2(50, 50);



            // Default value of the enum, meaning no flipping.
            SpriteEffects spriteEffect = new SpriteEffects(); // SpriteEffects.None;




            // The origin 50,50 is in source-rectangle pixels, so the crop rotates about its
            // centre, and that centre lands on miniMapHUD.X,Y rather than on the rectangle's
            // top-left corner.
            spritebatch.Draw(map, miniMapHUD, miniMapCropZone, white, rotationAngle, backgroundOrigin, spriteEffect, 0);

            // The ring is placed 75 pixels up and left of that centre point and drawn after the
            // map, so it sits on top.
            spritebatch.Draw(circle, new Vector2(miniMapHUD.X - 75, miniMapHUD.Y - 75), Color.White);


            //EXPERIENCE

            rectLittleHUD.Y = 84;
            // Experience as a percentage of the threshold changeLevelMultiplier * level^2. With a
            // multiplier of 10, level 2 and 20 points, this is 100 / 40 * 20 = 50, and the fill
            // below is (int)(50 * 2.05) = 102 pixels.
            float percentEXP = (100.0f / (Game1.Instance.mission.changeLevelMultiplier * (Game1.Instance.mission.level * Game1.Instance.mission.level)))
                * Game1.Instance.mission.experiencePoint;
            
            // Each bar is drawn twice with the same rectangle: first a 204-pixel WhiteSmoke
            // background, then the coloured fill over it, with its width set from the value. The
            // three bars sit 45 pixels apart, at Y 84, 129 and 174.
            rectLittleHUD.Width = 204;
            spritebatch.Draw(rectLittle, rectLittleHUD, Color.WhiteSmoke);
            rectLittleHUD.Width = (int)(percentEXP * 2.05f);
            spritebatch.Draw(rectLittle, rectLittleHUD, Color.YellowGreen);


            //LIFE BAR

            rectLittleHUD.Y = 129;
            rectLittleHUD.Width = 204;
            spritebatch.Draw(rectLittle, rectLittleHUD, Color.WhiteSmoke);
            // Life is scaled at 2.05 pixels per point, so 50 life points fill (int)102.5 = 102
            // pixels.
            rectLittleHUD.Width = (int)(Game1.Instance.mission.lifePoint * 2.05f);
            spritebatch.Draw(rectLittle, rectLittleHUD, Color.Salmon);
            

            //ANGEL POWER

            rectLittleHUD.Y = 174;
            rectLittleHUD.Width = 204;
            spritebatch.Draw(rectLittle, rectLittleHUD, Color.WhiteSmoke);
            // Angel power is filled the same way as life.
            rectLittleHUD.Width = (int)(Game1.Instance.mission.angelPoint * 2.05f);
            spritebatch.Draw(rectLittle, rectLittleHUD, Color.CornflowerBlue);
           

            // The lifebar frame is drawn last so it overlays all three bars.
            spritebatch.Draw(lifebar, lifebarHUD, Color.White);


            spritebatch.End();
            device.BlendState = BlendState.Opaque;
        }


        /// <summary>
        /// Word-wraps text for the mission panel. letter_count tracks characters on the current
        /// line, and a word that brings the count to len or more is moved to a new line with \r\n.
        /// Every word is followed by a space, so the result ends with one. Tracing "aaa bbb ccc"
        /// with len 6: the first word leaves the count at 5; bbb raises it to 9, starts a line and
        /// resets it to 4; ccc raises it to 7 and starts another line.
        /// </summary>
        public string divideLines(string text, int len)
        {
            string outstring = "";
            int letter_count = 0;
            int letter_start = 0;
            // ii walks the text. The inner loops move it past each word, and the loop's own ii++
            // then steps over the separating space.
            for (int j = text.Length, ii = 0; ii < j; ii++)
            {
                string word = "";
                bool has_newline = false;
                letter_start = ii;
                for (int k = letter_start; k < j; k++)
                {
                    has_newline = false;
                    bool space = true;
                    // Collects characters up to the next space into word, counting each one; a \n
                    // is kept as an ordinary character of the word.
                    while (space)
                    {
                        if (text.Substring(k, 1).Equals(" ") == false)
                        {
                            letter_count++;
                            word += text.Substring(k, 1);
                            k++;
                            ii = k;
                        }
                        else
                        {
                            space = false;
                        }
                        if (ii >= j)
                        {
                            space = false;
                        }
                        // When the character just taken is \n, the count restarts for the new line
                        // and the following character is appended as well. has_newline then stops
                        // a space being added if the word ends there.
                        if (k > 0 && k + 1 < j && text.Substring(k - 1, 1).Equals("\n"))
                        {
                            letter_count = 0;
                            space = false;
                            has_newline = true;
                            word += text.Substring(k, 1);
                        }
                    }
                    // At a space the word is complete: the space is counted, ii is left on it, and
                    // k = j ends the inner loop.
                    if (ii < j && text.Substring(k, 1).Equals(" "))
                    {
                        letter_count++;
                        ii = k;
                        k = j;
                    }
                }
                // The word has already been counted, so the test includes it; a fitting word adds
                // one more to the count besides the space counted above.
                if (letter_count < len)
                {
                    letter_count++;
                    if (has_newline)
                    {
                        outstring += word;
                    }
                    else
                    {
                        outstring = outstring + word + " ";
                    }
                }
                else
                {
                    // Wrapping restarts the count at the word plus its space, for example 4 for a
                    // three-letter word.
                    outstring = outstring + "\r\n" + word + " ";
                    letter_count = word.Length + 1;
                }
            }
            return outstring;
        }


        /// <summary>
        /// Draws the full-screen map view in one batch, back to front, since later sprites cover
        /// earlier ones. The order is: the grey mission background, the mission panel when a
        /// mission is active, the map, the shop, enemy, target and finish markers, the player icon,
        /// and finally the legend.
        /// </summary>
        public void Draw(GraphicsDevice device)
        {
            

            spritebatch.Begin();

            //fond mission
            Rectangle mainframe = new Rectangle();
            mainframe.Width = device.Viewport.Width;
            mainframe.Height = device.Viewport.Height;
            // The source rectangle is as large as the viewport and starts at 0,0, and the texture
            // is tinted grey.
            spritebatch.Draw(Game1.Instance.missionHUD.rectangle, new Vector2(0, 0), mainframe, Color.Gray);

            
            if (Game1.Instance.mission.bActive)
            {
                // The font's line spacing is cut to 80% for the wrapped mission text and put back
                // afterwards. A SpriteFont loaded through a ContentManager is a cached, shared
                // instance, so leaving it changed would affect other text drawn with gamefont.
                int spacing = font.LineSpacing;
                font.LineSpacing = (int)(spacing * 0.8f);

                // Wraps the mission text at 16 counted characters per line.
                string temp = divideLines(Game1.Instance.mission.MissionString, 16);
                // Text positions scale the panel's X and Y: at 1280x720 the heading starts at
                // (103.6, 50) and the body at (103.6, 160).
                Vector2 FontPos = new Vector2(mapMissionHUD.X * 1.4f, mapMissionHUD.Y * 5);
                float textRotation = 0f;
                Vector2 textOrigin = new Vector2(0, 0);
                Vector2 textScale = new Vector2(0.8f, 0.8f);
                SpriteEffects spriteEffect = new SpriteEffects();

                spritebatch.Draw(map_mission, mapMissionHUD, this.white);
                spritebatch.DrawString(font, "ACTIVE MISSION", FontPos, Color.Black, textRotation, textOrigin, textScale, spriteEffect, 1f);
                spritebatch.DrawString(font, temp, new Vector2(mapMissionHUD.X * 1.4f , mapMissionHUD.Y * 16), Color.Black, textRotation, textOrigin, textScale, spriteEffect, 1f);
            

                font.LineSpacing = spacing;
            }
            spritebatch.Draw(map, mapHUD, this.white);

            // Draw order matters only where markers overlap. Shops and the target and finish
            // markers are mutually exclusive on bActive, while enemies depend on bFightStarted and
            // can show alongside targets.
            updateAndDrawShops();

            updateAndDrawEnemies();
            updateAndDrawTargets();
            updateAndDrawFinish();


            //player
            updatePlayerHUD();
            
            // Same heading angle as the mini map, but the icon is drawn with its negative, so it
            // turns the opposite way to the mini map.
            Vector3 forward = Game1.Instance.GamePlayer.loadedModel_.Transform.Forward;


            // Calculate the new rotation angle value.
            float rotationAngle = (float)System.Math.Atan2(forward.X, forward.Z);


            // Calculate the origin of the ship
            Vector2 shipOrigin = new Vector2(16, 16);
            
            SpriteEffects spriteEffect2 = new SpriteEffects();


            //bounce LOGIC
            if (big == false)
            {
                // Each Draw call moves bounce by 0.012 toward its current limit. From 0.45 it
                // passes 0.65 after about 17 calls, then clamps and reverses, so the icon pulses
                // between 45% and 65% of its texture width.
                bounce += 0.012f;
            }
            else
            {
                bounce -= 0.012f;
            }

            // Clamping before flipping keeps bounce inside 0.45 to 0.65, even though 0.012 steps
            // do not land on the limits exactly.
            if (bounce > 0.65f)
            {
                bounce = 0.65f;
                big = true;
            }
            else if (bounce < 0.45f)
            {
                bounce = 0.45f;
                big = false;
            }

            // For a 32-pixel texture the icon ranges from 14 to 20 pixels square.
            playerHUD.Width = playerHUD.Height = (int)(player.Width * bounce);



            playerZoneHUD.X = 0;
            playerZoneHUD.Y = 0;
            // The source is a square the width of the texture, taken from its top-left corner.
            playerZoneHUD.Width = playerZoneHUD.Height = player.Width;

            // shipOrigin is in source pixels, so point 16,16 of the texture lands on the mapped
            // player position and the icon rotates about it.
            spritebatch.Draw(player, playerHUD, playerZoneHUD, white, -rotationAngle, shipOrigin, spriteEffect2, 0);

            // The legend reuses shopHUD and is drawn last, so it sits on top of the map markers.
            updateAndDrawLegenda();

            spritebatch.End();
            device.BlendState = BlendState.Opaque;

        }

        /// <summary>
        /// Draws the legend to the right of the map: a level line, one icon and label per row for
        /// the markers that can currently appear, and the player icon. Each label is drawn twice,
        /// black and then white one pixel lower and to the right, to give shadowed text.
        /// </summary>
        private void updateAndDrawLegenda()
        {
            float Scale = 0.75f;
            float temp = 0;
            float textRotation = 0f;
            Vector2 textOrigin = new Vector2(0, 0);
            Vector2 textScale = new Vector2(Scale, Scale);
            SpriteEffects spriteEffect = new SpriteEffects();

            
            // With the 1280x720 layout, X = 290 / 2 + 700 / 2.1 = 145 + 333.3, truncated to 478,
            // and Y is about (700 / 28) * 1.8 = 45.
            shopHUD.X = (int)((mapHUD.X / 2) + mapHUD.Width / 2.1f);
            temp = shopHUD.X;
            shopHUD.Y = (int)((mapHUD.Height / 28) * 1.8f);


            spritebatch.DrawString(font, "Current Level : " + Game1.Instance.mission.level, new Vector2(temp, shopHUD.Y), Color.Black, textRotation, textOrigin, textScale, spriteEffect, 1f);
            spritebatch.DrawString(font, "Current Level : " + Game1.Instance.mission.level , new Vector2(temp + 1, shopHUD.Y + 1), Color.White, textRotation, textOrigin, textScale, spriteEffect, 1f);



            // Icons sit at 290 + 595 = 885, and labels two icon widths further right at 929. Rows
            // are spaced by 700 / 14 = 50, so row n is near 50 * (n + 0.1).
            shopHUD.X = (int)(mapHUD.X + mapHUD.Width*0.85f);
            temp = shopHUD.X + shopHUD.Width * 2;

            // With no mission, the rows list the five shop kinds and the slot machine. During a
            // mission only the target and finish rows are shown, reusing rows 5 and 6.
            if (Game1.Instance.mission.bActive == false)
            {
                shopHUD.Y = (int)((mapHUD.Height / 14) * 1.1f);
                spritebatch.Draw(shop, shopHUD, this.white);

                spritebatch.DrawString(font, "Fast Food", new Vector2(temp, shopHUD.Y), Color.Black, textRotation, textOrigin, textScale, spriteEffect, 1f);
                spritebatch.DrawString(font, "Fast Food", new Vector2(temp + 1, shopHUD.Y + 1), Color.White, textRotation, textOrigin, textScale, spriteEffect, 1f);

                shopHUD.Y = (int)((mapHUD.Height / 14) * 2.1f);
                spritebatch.Draw(bread, shopHUD, this.white);

                spritebatch.DrawString(font, "Bread Shop", new Vector2(temp, shopHUD.Y), Color.Black, textRotation, textOrigin, textScale, spriteEffect, 1f);
                spritebatch.DrawString(font, "Bread Shop", new Vector2(temp + 1, shopHUD.Y + 1), Color.White, textRotation, textOrigin, textScale, spriteEffect, 1f);

                shopHUD.Y = (int)((mapHUD.Height / 14) * 3.1f);
                spritebatch.Draw(dress, shopHUD, this.white);

                spritebatch.DrawString(font, "Dress Shop", new Vector2(temp, shopHUD.Y), Color.Black, textRotation, textOrigin, textScale, spriteEffect, 1f);
                spritebatch.DrawString(font, "Dress Shop", new Vector2(temp + 1, shopHUD.Y + 1), Color.White, textRotation, textOrigin, textScale, spriteEffect, 1f);

                shopHUD.Y = (int)((mapHUD.Height / 14) * 4.1f);
                spritebatch.Draw(book, shopHUD, this.white);

                spritebatch.DrawString(font, "Book Shop", new Vector2(temp, shopHUD.Y), Color.Black, textRotation, textOrigin, textScale, spriteEffect, 1f);
                spritebatch.DrawString(font, "Book Shop", new Vector2(temp + 1, shopHUD.Y + 1), Color.White, textRotation, textOrigin, textScale, spriteEffect, 1f);

                shopHUD.Y = (int)((mapHUD.Height / 14) * 5.1f);
                spritebatch.Draw(jewel, shopHUD, this.white);

                spritebatch.DrawString(font, "Jewelry", new Vector2(temp, shopHUD.Y), Color.Black, textRotation, textOrigin, textScale, spriteEffect, 1f);
                spritebatch.DrawString(font, "Jewelry", new Vector2(temp + 1, shopHUD.Y + 1), Color.White, textRotation, textOrigin, textScale, spriteEffect, 1f);


                shopHUD.Y = (int)((mapHUD.Height / 14) * 6.1f);
                spritebatch.Draw(slotmach, shopHUD, this.white);

                spritebatch.DrawString(font, "Mini Game", new Vector2(temp, shopHUD.Y), Color.Black, textRotation, textOrigin, textScale, spriteEffect, 1f);
                spritebatch.DrawString(font, "Mini Game", new Vector2(temp + 1, shopHUD.Y + 1), Color.White, textRotation, textOrigin, textScale, spriteEffect, 1f);
            }
            else
            {
                shopHUD.Y = (int)((mapHUD.Height / 14) * 5.1f);
                spritebatch.Draw(target, shopHUD, this.white);

                spritebatch.DrawString(font, "Target", new Vector2(temp, shopHUD.Y), Color.Black, textRotation, textOrigin, textScale, spriteEffect, 1f);
                spritebatch.DrawString(font, "Target", new Vector2(temp + 1, shopHUD.Y + 1), Color.White, textRotation, textOrigin, textScale, spriteEffect, 1f);


                shopHUD.Y = (int)((mapHUD.Height / 14) * 6.1f);
                spritebatch.Draw(finish, shopHUD, this.white);
 
                spritebatch.DrawString(font, "End Mission", new Vector2(temp, shopHUD.Y), Color.Black, textRotation, textOrigin, textScale, spriteEffect, 1f);
                spritebatch.DrawString(font, "End Mission", new Vector2(temp + 1, shopHUD.Y + 1), Color.White, textRotation, textOrigin, textScale, spriteEffect, 1f);
            }

            // The player row is shown in both cases, with the icon at the fixed 22-pixel marker
            // size rather than the bouncing one.
            shopHUD.Y = (int)((mapHUD.Height / 14) * 7.1f);
            spritebatch.Draw(player, shopHUD, this.white);

            spritebatch.DrawString(font, "Player", new Vector2(temp, shopHUD.Y), Color.Black, textRotation, textOrigin, textScale, spriteEffect, 1f);
            spritebatch.DrawString(font, "Player", new Vector2(temp + 1, shopHUD.Y + 1), Color.White, textRotation, textOrigin, textScale, spriteEffect, 1f);

        }


        /// <summary>
        /// Builds a transparent texture of side 2 * radius + 2 holding a one-pixel white circle
        /// outline. Stepping the angle by 1 / radius moves about one pixel along the circumference
        /// per step, so the outline has no gaps. For radius 10 the texture is 22 pixels wide and
        /// about 63 points are plotted.
        /// </summary>
        public Texture2D CreateCircle(GraphicsDevice device , int radius)
        {
            int outerRadius = radius * 2 + 2; // So circle doesn't go out of bounds
            Texture2D texture = new Texture2D(device, outerRadius, outerRadius);

            Color[] data = new Color[outerRadius * outerRadius];

            // Colour the entire texture transparent first.
            for (int i = 0; i < data.Length; i++)
                data[i] = Color.Transparent;

            // Work out the minimum step necessary using trigonometry + sine approximation.
            double angleStep = 1f / radius;

            for (double angle = 0; angle < Math.PI * 2; angle += angleStep)
            {
                // Use the parametric definition of a circle: http://en.wikipedia.org/wiki/Circle#Cartesian_coordinates
                int x = (int)Math.Round(radius + radius * Math.Cos(angle));
                int y = (int)Math.Round(radius + radius * Math.Sin(angle));

                // x and y run from 0 to 2 * radius, and the extra 1 shifts each point right by one
                // column, which still stays inside the 2 * radius + 2 width.
                data[y * outerRadius + x + 1] = Color.White;
            }

            texture.SetData(data);
            return texture;
        }  



        /// <summary>
        /// Makes a size-by-size texture filled with one colour, for stretching over rectangles.
        /// </summary>
        public Texture2D CreateRect(GraphicsDevice device, int size, Color color)
        {
            Texture2D texture = new Texture2D(device, size, size);
            Color[] data = new Color[size*size];

            for (int i = 0; i < data.Length; i++)
                data[i] = color;
           

            texture.SetData(data);
            return texture;
        }


    }
}
