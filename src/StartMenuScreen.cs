/*
 * The first menu, with a single entry. Selecting it checks trial mode, the storage device and
 * sign-in in turn before pushing MainMenuScreen. If a check fails, a prompt is started and the
 * player must select the entry again. Cancelling opens an exit confirmation popup.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;


namespace DraroRia
{
    /// <summary>
    /// The start menu screen is the first menu shown, waiting for the player to press Start.
    /// </summary>
    class StartMenuScreen : MenuScreen
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public StartMenuScreen()
            : base("START MENU")
        {
            //Switch the game status to the Menu.
            if (Game1.Instance != null)
                Game1.Instance.gameStatus = Game1.GameStatus.MENU;

            // Create "Start Game" entrees.
            MenuEntry startGameMenuEntry = new MenuEntry("Press Start to Begin");

            // Hook up event handlers.
            startGameMenuEntry.Selected += StartGameMenuEntrySelected;

            // Add entries to the menu.
            MenuEntries.Add(startGameMenuEntry);

        }


        /// <summary>
        /// Event handler for when the Start Game menu entry is selected.
        /// </summary>
        void StartGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {


            // Trial mode skips the storage-device check and needs only sign-in on the selecting
            // controller.
            if (Guide.IsTrialMode == true)
            {


                // SignedInGamers is null for a controller with no profile signed in.
                if (Gamer.SignedInGamers[e.PlayerIndex] == null)
                {
                    if (!Guide.IsVisible)
                    {
                        // Guide.Show calls throw while the Guide is already open, so the
                        // visibility check avoids that. The arguments request one pane that does
                        // not require an online profile.
                        Guide.ShowSignIn(1, false);
                    }
                }
                else
                    ScreenManager.AddScreen(new MainMenuScreen(), e.PlayerIndex);

            }
            else
            {

                // Storage comes first; after starting device selection the method returns without
                // going on to the main menu.
                if (Game1.Instance.saveGame.storageDevice == null || !Game1.Instance.saveGame.storageDevice.IsConnected)
                {
                    //If the saveGame storage device is not connected enable bOpeningDevice and invoke getDeviceSelected.
                    Game1.Instance.saveGame.bOpeningDevice = true;
                    Game1.Instance.saveGame.getDeviceSelected();
                }
                else if (Gamer.SignedInGamers[e.PlayerIndex] == null)
                {
                    // If the player is not signed in, then prompt them to do so.
                    if (!Guide.IsVisible)
                    {
                        Guide.ShowSignIn(1, false);
                    }
                }
                else
                {
                    // The main menu is owned by the player who selected the entry.
                    ScreenManager.AddScreen(new MainMenuScreen(),e.PlayerIndex);
                }
            }
           
        }
        /// <summary>
        /// Cancel does not exit at once; it opens a confirmation owned by the same player.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            const string message = "Are you sure you want to exit the Game?";

            MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen(message);

            // Only Accepted is handled, so cancelling just closes the popup and leaves this menu
            // showing.
            confirmExitMessageBox.Accepted += ConfirmExitMessageBoxAccepted;

            ScreenManager.AddScreen(confirmExitMessageBox, playerIndex);
        }

        void ConfirmExitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // Ends the whole game, not just this screen.
            ScreenManager.Game.Exit();
        }
    }


}
