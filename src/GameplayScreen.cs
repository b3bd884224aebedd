/*
 * The screen under which the game is played. It loads the world when it has been disposed, starts
 * a new game with its intro cut scene, runs Game1.updateGame while it has focus and opens the pause
 * menu on Start. Game1.Draw draws the world itself.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace DraroRia.Screens
{
    class GameplayScreen : GameScreen
    {
        bool drawn = true;

        public override void LoadContent()
        {
            // Play reads the pads from here on, not as a screen that closed earlier left them.
            GameUtils.inputG.Update();

            if (GlobalVariables.bGameDisposed)
            {
                Game1.Instance.LoadGame1Content();
            }

            if (GlobalVariables.bNewGame)
            {
                Game1.Instance.cutScene = new CutScene(Game1.Instance.GraphicsDevice, 1);
                Game1.Instance.saveGame.StartDefaultGame();
            }
            else
            {
                Game1.Instance.gameStatus = Game1.GameStatus.GAME;
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, false);

            // A cut scene reads its skip button when it is drawn, so while one plays the input
            // moves on once a drawn frame and no press falls between two draws.
            if (IsActive && (drawn || Game1.Instance.gameStatus != Game1.GameStatus.CUTSCENE))
            {
                drawn = false;
                Game1.Instance.updateGame(gameTime);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            drawn = true;
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;
            if (Game1.Instance.gameStatus == Game1.GameStatus.GAME && input.IsNewButtonPress(Buttons.Start, ControllingPlayer, out playerIndex))
            {
                ScreenManager.AddScreen(new PauseMenuScreen(), ControllingPlayer);
            }
        }
    }
}
