/*
 * A three-reel slot minigame drawn over the full screen, with bets and payouts in the mission's
 * experience points. update is a state machine over SlotStatus. In GO, each reel scrolls its crop
 * window through a five-symbol strip texture until its own timer passes 3.5, 4.5 or 5.5 seconds,
 * then lands on a random symbol. When all three have landed, the payout goes to experiencePoint
 * and to the session counter wins, and the state becomes STOP. In STOP, A stakes 2 points and
 * spins again, or shows an ERROR message when the player has 2 or fewer; B, or enough points for
 * the next level, returns the game to GAME. reinit clears the session, and draw renders reels,
 * frame, prompts and counts.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace DraroRia
{
    public class SlotMachine
    {
        /// <summary>
        /// An unset field holds STOP, the enum's first member, so the first update waits for a
        /// button press.
        /// </summary>
        private SlotStatus slotStatus;
        private SpriteBatch spritebatch;
        private Texture2D slotBaseTex;
        private Texture2D objsTex;
        private int screenWidth;
        private int screenHeight;
        private int startY;
        /// <summary>
        /// Session total of points won. It is the payout delta taken in GO, so the 2-point stakes
        /// deducted in STOP are not subtracted from it.
        /// </summary>
        private int wins;

        /// <summary>
        /// Milliseconds each reel has spun so far; compared against its stop time in objUpdate.
        /// </summary>
        private float Atimer;
        private float Btimer;
        private float Ctimer;
        /// <summary>
        /// -1 marks a reel still spinning; 0–4 is the symbol row it landed on.
        /// </summary>
        private int objAindex;
        private int objBindex;
        private int objCindex;

        /// <summary>
        /// Loaded when the object is built, so Game1.Instance must already exist before SlotMachine
        /// is constructed.
        /// </summary>
        private SpriteFont font = Game1.Instance.gameContent.Load<SpriteFont>("gamefont");

        private Rectangle slotBaseHUD = new Rectangle();

        private Rectangle objAHUD = new Rectangle();
        private Rectangle objBHUD = new Rectangle();
        private Rectangle objCHUD = new Rectangle();

        private Rectangle objACropZone = new Rectangle();
        private Rectangle objBCropZone = new Rectangle();
        private Rectangle objCCropZone = new Rectangle();

        private Rectangle aHUD = new Rectangle();
        private Rectangle bHUD = new Rectangle();

        private Color white = new Color();

        private System.Random rand = new System.Random();


        /// <summary>
        /// Lays everything out as fractions of the back buffer. For 1280x720: screenHeight =
        /// (int)(720*1.005) = 723, each reel is 1280/9 = 142 wide and 723/6 = 120 tall, and reel A
        /// sits at x = (int)(1280*0.387) = 495, y = (int)(723*0.69) = 498.
        /// </summary>
        public SlotMachine(GraphicsDeviceManager graphics, ContentManager Content)
        {
            white.R = 255;
            white.G = 255;
            white.B = 255;
            white.A = 254;

            this.screenWidth = graphics.PreferredBackBufferWidth;
            this.screenHeight = (int)(graphics.PreferredBackBufferHeight * 1.005f);
            this.startY = 0;
            this.spritebatch = new SpriteBatch(graphics.GraphicsDevice);
            this.slotBaseTex = Content.Load<Texture2D>("slotBase");
            this.objsTex = Content.Load<Texture2D>("objsSlot");
            this.slotBaseHUD.Width = this.screenWidth;
            this.slotBaseHUD.Height = this.screenHeight;
            this.slotBaseHUD.X = 0;
            this.slotBaseHUD.Y = this.startY;

            this.objAHUD.Height = this.screenHeight / 6;
            this.objAHUD.Width = this.screenWidth / 9;
            this.objAHUD.X = (int)(this.screenWidth * 0.387f);
            this.objAHUD.Y = (int)(this.screenHeight * 0.69f);
            // Crop zones show one symbol of the reel texture (a fifth of its height, its whole
            // width) and only set their size here. Y is driven by objUpdate and by the STOP state.
            this.objACropZone.Height = this.objsTex.Height / 5;
            this.objACropZone.Width = this.objsTex.Width;
            this.objBHUD.Height = this.screenHeight / 6;
            this.objBHUD.Width = this.screenWidth / 9;
            this.objBHUD.X = (int)(this.screenWidth * 0.502f);
            this.objBHUD.Y = (int)(this.screenHeight * 0.69f);
            this.objBCropZone.Height = this.objsTex.Height / 5;
            this.objBCropZone.Width = this.objsTex.Width;
            this.objCHUD.Height = this.screenHeight / 6;
            this.objCHUD.Width = this.screenWidth / 9;
            this.objCHUD.X = (int)(this.screenWidth * 0.614f);
            this.objCHUD.Y = (int)(this.screenHeight * 0.69f);
            this.objCCropZone.Height = this.objsTex.Height / 5;
            this.objCCropZone.Width = this.objsTex.Width;

            // The A and B button icons are a fixed 64x64 pixels at any resolution; only their
            // position scales.
            this.aHUD.Height = 64;
            this.aHUD.Width = 64;
            this.aHUD.X = (int)(this.screenWidth * 0.35f);
            this.aHUD.Y = (int)(this.screenHeight * 0.47f);

            this.bHUD.Height = 64;
            this.bHUD.Width = 64;
            this.bHUD.X = (int)(this.screenWidth * 0.65f);
            this.bHUD.Y = (int)(this.screenHeight * 0.47f);
        }


        /// <summary>
        /// Resets session winnings and spin state but leaves slotStatus alone. Exit only happens
        /// from STOP, so a reopened slot waits in STOP for A.
        /// </summary>
        public void reinit()
        {
            this.wins = 0;
            this.objAindex = this.objBindex = this.objCindex = -1;
            this.Atimer = this.Btimer = this.Ctimer = 0f;
        }


        /// <summary>
        /// The reels are drawn before the full-screen frame, so they show only where the frame
        /// texture is transparent. Origin is half the crop width in source pixels, so each reel is
        /// centred horizontally on its HUD X rather than starting there.
        /// </summary>
        public void draw(GraphicsDevice device)
        {
            this.spritebatch.Begin();
            float rotation = 0f;
            Vector2 origin = new Vector2(this.objACropZone.Width / 2, 0f);
            SpriteEffects spriteEfects = SpriteEffects.None;
            this.spritebatch.Draw(this.objsTex, this.objAHUD, this.objACropZone, this.white, rotation, origin, spriteEfects, 0f);
            this.spritebatch.Draw(this.objsTex, this.objBHUD, this.objBCropZone, this.white, rotation, origin, spriteEfects, 0f);
            this.spritebatch.Draw(this.objsTex, this.objCHUD, this.objCCropZone, this.white, rotation, origin, spriteEfects, 0f);
            this.spritebatch.Draw(this.slotBaseTex, this.slotBaseHUD, this.white);
            this.spritebatch.Draw(Game1.Instance.missionHUD.aTex, this.aHUD, Color.White);
            this.spritebatch.Draw(Game1.Instance.missionHUD.bTex, this.bHUD, Color.White);
            float scale = 0.5f;
            rotation = 0f;
            origin = new Vector2(0.0f, 0.0f);
            Vector2 textScale = new Vector2(scale, scale);
            // screenHeight / 10 is integer division before the 5.5 multiply, e.g. 723/10 = 72,
            // then 72*5.5 = 396.
            this.spritebatch.DrawString(this.font, "Press A to play!", new Vector2(this.screenWidth * 0.3f, this.screenHeight / 10 * 5.5f), Color.White, rotation, origin, textScale, spriteEfects, 1f);
            this.spritebatch.DrawString(this.font, "Press B to Exit!", new Vector2(this.screenWidth * 0.6f, this.screenHeight / 10 * 5.5f), Color.White, rotation, origin, textScale, spriteEfects, 1f);
            scale = 0.8f;
            textScale = new Vector2(scale, scale);
            // Current experience points and this session's winnings, drawn over the frame in
            // black.
            this.spritebatch.DrawString(this.font, Game1.Instance.mission.experiencePoint.ToString(), new Vector2(this.screenWidth * 0.72f, this.screenHeight * 0.69f), Color.Black, rotation, origin, textScale, spriteEfects, 1f);
            this.spritebatch.DrawString(this.font, this.wins.ToString(), new Vector2(this.screenWidth * 0.74f, this.screenHeight * 0.83f), Color.Black, rotation, origin, textScale, spriteEfects, 1f);
            this.spritebatch.End();
            // SpriteBatch leaves its own blend state set, so this puts opaque blending back for
            // whatever draws next.
            device.BlendState = BlendState.Opaque;
        }

         
        /// <summary>
        /// Acts only while index is -1. Each frame adds the frame's millisecond component to both
        /// the crop Y, moving one texel per millisecond, and the timer. Y wraps to 0 once it passes
        /// five symbol heights. Because the timer is checked before it is increased, a reel lands
        /// on the first frame after the timer already exceeds time. It then picks 0–4 uniformly,
        /// snaps the crop to that row and plays the select sound.
        /// </summary>
        private void objUpdate(ref int index, ref float timer, int time, ref Rectangle cropzone, GameTime gameTime)
        {
            int symbolHeight = this.objsTex.Height / 5;
            if (index == -1)
            {
                if (timer > time)
                {
                    index = this.rand.Next(5);
                    cropzone.Y = index * symbolHeight;
                    GameSound.soundMenuSelectInstance.Play();
                }
                else
                {
                    cropzone.Y += gameTime.ElapsedGameTime.Milliseconds;
                    if (cropzone.Y > 5 * symbolHeight)
                        cropzone.Y = 0;
                    timer += gameTime.ElapsedGameTime.Milliseconds;
                }
            }
        }


        /// <summary>
        /// Runs once per frame while the slot is shown.
        /// </summary>
        public void update(GameTime gameTime)
        {
            int symbolHeight = this.objsTex.Height / 5;
            switch (this.slotStatus)
            {
                case SlotStatus.GO:
                    // Called every frame of a spin, so the menu-move sound repeats whenever it
                    // ends until the state leaves GO.
                    Game1.Instance.gSound.SoundPlayLoop(GameSound.soundMenuMoveInstance, 1f);
                    // The stop times of 3500, 4500 and 5500 ms make the reels land left to right
                    // about a second apart.
                    this.objUpdate(ref this.objAindex, ref this.Atimer, 3500, ref this.objACropZone, gameTime);
                    this.objUpdate(ref this.objBindex, ref this.Btimer, 4500, ref this.objBCropZone, gameTime);
                    this.objUpdate(ref this.objCindex, ref this.Ctimer, 5500, ref this.objCCropZone, gameTime);
                    if (this.objAindex != -1 && this.objBindex != -1 && this.objCindex != -1)
                    {
                        // Points before the payout; the difference afterwards feeds wins and
                        // chooses the win or lose sound. Payouts are tested in order, so 0,0,0
                        // pays only 80, not 80 plus the 10 for a third-reel 0. A 2,2,2 pays 120,
                        // and 1,3,0 pays 10. Any other result pays nothing.
                        int experiencePoint = Game1.Instance.mission.experiencePoint;
                        if (this.objAindex == 0 && this.objBindex == 0 && this.objCindex == 0)
                            Game1.Instance.mission.experiencePoint += 80;
                        else if (this.objAindex == 1 && this.objBindex == 1 && this.objCindex == 1)
                            Game1.Instance.mission.experiencePoint += 20;
                        else if (this.objAindex == 2 && this.objBindex == 2 && this.objCindex == 2)
                            Game1.Instance.mission.experiencePoint += 120;
                        else if (this.objAindex == 4 && this.objBindex == 4 && this.objCindex == 4)
                            Game1.Instance.mission.experiencePoint += 50;
                        else if (this.objAindex == 3 && this.objBindex == 3 && this.objCindex == 3)
                            Game1.Instance.mission.experiencePoint += 100;
                        else if (this.objCindex == 0)
                            Game1.Instance.mission.experiencePoint += 10;
                        this.wins += Game1.Instance.mission.experiencePoint - experiencePoint;
                        if (experiencePoint != Game1.Instance.mission.experiencePoint)
                            GameSound.soundCorrectInstance.Play();
                        else
                            GameSound.soundIncorrectInstance.Play();
                        // The next frame runs the STOP case, which pins the crop windows to the
                        // landed rows.
                        this.slotStatus = SlotStatus.STOP;
                    }
                    break;
                case SlotStatus.STOP:
                    // Re-applied every frame in STOP, so the reels show exactly the landed
                    // symbols.
                    this.objACropZone.Y = this.objAindex * symbolHeight;
                    this.objBCropZone.Y = this.objBindex * symbolHeight;
                    this.objCCropZone.Y = this.objCindex * symbolHeight;
                    if (GameUtils.ButtonPressed(Buttons.A))
                    {
                        this.objAindex = this.objBindex = this.objCindex = -1;
                        this.Atimer = this.Btimer = this.Ctimer = 0f;
                        // More than 2 points are required, so a player with exactly 2 gets the
                        // error. The 2-point stake is taken before the spin starts.
                        if (Game1.Instance.mission.experiencePoint > 2)
                        {
                            Game1.Instance.mission.experiencePoint -= 2;
                            this.slotStatus = SlotStatus.GO;
                        }
                        else
                        {
                            this.slotStatus = SlotStatus.ERROR;
                            // ERROR stays until missionHUD.messageTimer equals exactly 0f.
                            Game1.Instance.missionHUD.messageTimer = 0.1f;
                            GameSound.soundIncorrectInstance.Play();
                        }
                    }
                    else
                    {
                        // Leaves automatically once points exceed
                        // changeLevelMultiplier*level*level, e.g. above 900 for a multiplier of
                        // 100 at level 3. An A press in the same frame is handled first and starts
                        // a spin instead.
                        if (GameUtils.ButtonPressed(Buttons.B) || Game1.Instance.mission.experiencePoint > Game1.Instance.mission.changeLevelMultiplier * Game1.Instance.mission.level * Game1.Instance.mission.level)
                        {
                            Game1.Instance.gameStatus = Game1.GameStatus.GAME;
                        }
                    }
                    break;
                case SlotStatus.ERROR:
                    // The HUD message is updated every frame with the elapsed seconds; control
                    // returns to STOP only when messageTimer reaches 0f.
                    Game1.Instance.missionHUD.missionTextUpdate(Game1.Instance.device, (float)gameTime.ElapsedGameTime.TotalSeconds, "You need some experience points to bet on this slot!");
                    if (Game1.Instance.missionHUD.messageTimer == 0f)
                    {
                        this.slotStatus = SlotStatus.STOP;
                    }
                    break;
            }
        }

        private enum SlotStatus
        {
            STOP,
            ERROR,
            GO,
        }
    }
}
