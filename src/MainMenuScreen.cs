/*
 * The main menu, opened from the start menu by the player who pressed Start. New Game and Load
 * Game make that player the one who controls the game; cancel goes back to the start menu.
 */
using DraroRia.Screens;

namespace DraroRia
{
    class MainMenuScreen : MenuScreen
    {
        public MainMenuScreen()
            : base("Main Menu")
        {
            // Also where the last cut scene hands back to the menus.
            if (Game1.Instance != null)
                Game1.Instance.gameStatus = Game1.GameStatus.MENU;

            MenuEntry newGameMenuEntry = new MenuEntry("New Game");
            MenuEntry loadGameMenuEntry = new MenuEntry("Load Game");
            MenuEntry optionsMenuEntry = new MenuEntry("Options");

            newGameMenuEntry.Selected += NewGameMenuEntrySelected;
            loadGameMenuEntry.Selected += LoadGameMenuEntrySelected;
            optionsMenuEntry.Selected += OptionsMenuEntrySelected;

            MenuEntries.Add(newGameMenuEntry);
            MenuEntries.Add(loadGameMenuEntry);
            MenuEntries.Add(optionsMenuEntry);
        }

        void NewGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            GameUtils.ControllingPlayer = e.PlayerIndex;
            GlobalVariables.bNewGame = true;
            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, new GameplayScreen());
        }

        void LoadGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            GameUtils.ControllingPlayer = e.PlayerIndex;
            ScreenManager.AddScreen(new LoadGameMenuScreen(), e.PlayerIndex);
        }

        void OptionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new OptionsMenuScreen(), e.PlayerIndex);
        }
    }
}
