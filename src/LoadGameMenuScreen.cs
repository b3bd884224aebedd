/*
 * Builds the load menu of ten save slots plus Back and labels each slot according to whether its
 * file exists on the chosen storage device. SetMenuEntryText asks SaveGame.CheckFileExistence
 * about savegame01.sav through savegame10.sav and shows the slot name for a file or "empty slot"
 * otherwise. It starts the device selector instead when no device is known. Choosing a filled slot
 * queues the load through SaveGame.loadIT and closes the menu. The file itself is read later, when
 * SaveGame.update runs its state machine.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

using DraroRia.Screens;

namespace DraroRia
{
    /// <summary>
    /// The load game menu lists the save slots and
    /// lets the player load one of them.
    /// </summary>
    class LoadGameMenuScreen : MenuScreen
    {
        #region Initialization

        /// <summary>
        /// One entry per slot file: entry N stands for savegameNN.sav, and its Text also serves as
        /// the filled or empty marker that the select handlers check.
        /// </summary>
        private MenuEntry LoadGame01;
        private MenuEntry LoadGame02;
        private MenuEntry LoadGame03;
        private MenuEntry LoadGame04;
        private MenuEntry LoadGame05;
        private MenuEntry LoadGame06;
        private MenuEntry LoadGame07;
        private MenuEntry LoadGame08;
        private MenuEntry LoadGame09;
        private MenuEntry LoadGame10;

        /// <summary>
        /// Constructor.
        /// </summary>
        public LoadGameMenuScreen() : base("Load Game")
        {
            // Create our menu entries.
            LoadGame01 = new MenuEntry("empty slot");
            LoadGame02 = new MenuEntry("empty slot");
            LoadGame03 = new MenuEntry("empty slot");
            LoadGame04 = new MenuEntry("empty slot");
            LoadGame05 = new MenuEntry("empty slot");
            LoadGame06 = new MenuEntry("empty slot");
            LoadGame07 = new MenuEntry("empty slot");
            LoadGame08 = new MenuEntry("empty slot");
            LoadGame09 = new MenuEntry("empty slot");
            LoadGame10 = new MenuEntry("empty slot");

            // Texts start as empty slots; if no device is connected yet, they stay so until
            // SetMenuEntryText runs again.
            SetMenuEntryText();

            // A selector that this started has returned by now: list the slots.
            LoadGameMenuEntrySelected(this, null);

            // Added after the ten slots, so Back appears last, and it closes the screen through
            // OnCancel.
            MenuEntry Back = new MenuEntry("Back");

            // Hook up menu event handlers.
            LoadGame01.Selected += LoadGame01MenuEntrySelected;
            LoadGame02.Selected += LoadGame02MenuEntrySelected;
            LoadGame03.Selected += LoadGame03MenuEntrySelected;
            LoadGame04.Selected += LoadGame04MenuEntrySelected;
            LoadGame05.Selected += LoadGame05MenuEntrySelected;
            LoadGame06.Selected += LoadGame06MenuEntrySelected;
            LoadGame07.Selected += LoadGame07MenuEntrySelected;
            LoadGame08.Selected += LoadGame08MenuEntrySelected;
            LoadGame09.Selected += LoadGame09MenuEntrySelected;
            LoadGame10.Selected += LoadGame10MenuEntrySelected;
            Back.Selected += OnCancel;

            // Add entries to the menu.
            MenuEntries.Add(LoadGame01);
            MenuEntries.Add(LoadGame02);
            MenuEntries.Add(LoadGame03);
            MenuEntries.Add(LoadGame04);
            MenuEntries.Add(LoadGame05);
            MenuEntries.Add(LoadGame06);
            MenuEntries.Add(LoadGame07);
            MenuEntries.Add(LoadGame08);
            MenuEntries.Add(LoadGame09);
            MenuEntries.Add(LoadGame10);
            MenuEntries.Add(Back);
        }
        /// <summary>
        /// Rescans all ten slots. When no connected device is stored, it only opens the selector
        /// and leaves the texts unchanged. An exception during the scan also ends with the selector
        /// being reopened if the device has gone.
        /// </summary>
        public void SetMenuEntryText()
        {
            try
            {
            if (Game1.Instance.saveGame.storageDevice == null || !Game1.Instance.saveGame.storageDevice.IsConnected)
            {
                Game1.Instance.saveGame.bOpeningDevice = true;
                Game1.Instance.saveGame.getDeviceSelected();
            }
            else
            { 
            // Each check blocks while the container opens, so a full scan opens and closes the
            // container ten times.
            for (int i = 0; i < 10; i++)
            {
                int iExistence = 0;
                // Slot i uses file number i + 1: i = 0 gives savegame01.sav and i = 8 gives
                // savegame09.sav, while i = 9 takes the other branch and gives savegame10.sav
                // without the zero.
                if (i < 9)
                {
                    iExistence = Game1.Instance.saveGame.CheckFileExistence("savegame0" + (i + 1) + ".sav");
                }
                else
                {
                    iExistence = Game1.Instance.saveGame.CheckFileExistence("savegame" + (i + 1) + ".sav");
                }
                // A result of -1 means no connected device was available mid-scan; every slot is
                // then shown empty, even those already found filled, and the scan stops.
                if (iExistence == -1)
                {
                    LoadGame01.Text = "empty slot";
                    LoadGame02.Text = "empty slot";
                    LoadGame03.Text = "empty slot";
                    LoadGame04.Text = "empty slot";
                    LoadGame05.Text = "empty slot";
                    LoadGame06.Text = "empty slot";
                    LoadGame07.Text = "empty slot";
                    LoadGame08.Text = "empty slot";
                    LoadGame09.Text = "empty slot";
                    LoadGame10.Text = "empty slot";
                    return;
                }
                // Labels are the file names without .sav, and these exact strings, with "empty
                // slot", are what the select handlers compare against.
                switch (i)
                {
                    case 0:
                        if (iExistence == 1)
                        {
                            LoadGame01.Text = "savegame01";
                        }
                        else
                        {
                            LoadGame01.Text = "empty slot";
                        }
                        break;
                    case 1:
                        if (iExistence == 1)
                        {
                            LoadGame02.Text = "savegame02";
                        }
                        else
                        {
                            LoadGame02.Text = "empty slot";
                        }
                        break;
                    case 2:
                        if (iExistence == 1)
                        {
                            LoadGame03.Text = "savegame03";
                        }
                        else
                        {
                            LoadGame03.Text = "empty slot";
                        }
                        break;
                    case 3:
                        if (iExistence == 1)
                        {
                            LoadGame04.Text = "savegame04";
                        }
                        else
                        {
                            LoadGame04.Text = "empty slot";
                        }
                        break;
                    case 4:
                        if (iExistence == 1)
                        {
                            LoadGame05.Text = "savegame05";
                        }
                        else
                        {
                            LoadGame05.Text = "empty slot";
                        }
                        break;
                    case 5:
                        if (iExistence == 1)
                        {
                            LoadGame06.Text = "savegame06";
                        }
                        else
                        {
                            LoadGame06.Text = "empty slot";
                        }
                        break;
                    case 6:
                        if (iExistence == 1)
                        {
                            LoadGame07.Text = "savegame07";
                        }
                        else
                        {
                            LoadGame07.Text = "empty slot";
                        }
                        break;
                    case 7:
                        if (iExistence == 1)
                        {
                            LoadGame08.Text = "savegame08";
                        }
                        else
                        {
                            LoadGame08.Text = "empty slot";
                        }
                        break;
                    case 8:
                        if (iExistence == 1)
                        {
                            LoadGame09.Text = "savegame09";
                        }
                        else
                        {
                            LoadGame09.Text = "empty slot";
                        }
                        break;
                    case 9:
                        if (iExistence == 1)
                        {
                            LoadGame10.Text = "savegame10";
                        }
                        else
                        {
                            LoadGame10.Text = "empty slot";
                        }
                        break;
                }
            }
            }
            }
            catch
            {
                // A failure during the scan prompts for a device again only when the Guide is
                // hidden and the device is missing or disconnected.
                if (!Guide.IsVisible)
                {
                    if (Game1.Instance.saveGame.storageDevice == null || !Game1.Instance.saveGame.storageDevice.IsConnected)
                    {
                        Game1.Instance.saveGame.bOpeningDevice = true;
                        Game1.Instance.saveGame.getDeviceSelected();
                    }
                }
            }
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Event handler that refreshes the save slot texts.
        /// </summary>
        private void LoadGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
                // Refreshes the slot labels without loading anything.
                SetMenuEntryText();
        }

        /// <summary>
        /// Ignores an empty slot. Otherwise it clears the new-game flag, queues the load of
        /// savegame01.sav, refreshes the labels and closes the menu; the other nine handlers do the
        /// same for their own file.
        /// </summary>
        private void LoadGame01MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (LoadGame01.Text.Equals("empty slot"))
            {
                return;
            }
            GlobalVariables.bNewGame = false;
            // Only queues the read; game state changes later, when SaveGame.update reaches its
            // ReadyToSave step.
            Game1.Instance.saveGame.loadIT("savegame01.sav");
            // The blocking rescan runs on the screen just before it starts exiting.
            SetMenuEntryText();
            ExitScreen();
        }

        /// <summary>
        /// Same steps as the first slot handler, for savegame02.sav.
        /// </summary>
        private void LoadGame02MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (LoadGame02.Text.Equals("empty slot"))
            {
                return;
            }
            GlobalVariables.bNewGame = false;
            Game1.Instance.saveGame.loadIT("savegame02.sav");
            SetMenuEntryText();
            ExitScreen();
        }

        /// <summary>
        /// Same steps as the first slot handler, for savegame03.sav.
        /// </summary>
        private void LoadGame03MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (LoadGame03.Text.Equals("empty slot"))
            {
                return;
            }
            GlobalVariables.bNewGame = false;
            Game1.Instance.saveGame.loadIT("savegame03.sav");
            SetMenuEntryText();
            ExitScreen();
        }

        /// <summary>
        /// Same steps as the first slot handler, for savegame04.sav.
        /// </summary>
        private void LoadGame04MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (LoadGame04.Text.Equals("empty slot"))
            {
                return;
            }
            GlobalVariables.bNewGame = false;
            Game1.Instance.saveGame.loadIT("savegame04.sav");
            SetMenuEntryText();
            ExitScreen();
        }

        /// <summary>
        /// Same steps as the first slot handler, for savegame05.sav.
        /// </summary>
        private void LoadGame05MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (LoadGame05.Text.Equals("empty slot"))
            {
                return;
            }
            GlobalVariables.bNewGame = false;
            Game1.Instance.saveGame.loadIT("savegame05.sav");
            SetMenuEntryText();
            ExitScreen();
        }

        /// <summary>
        /// Same steps as the first slot handler, for savegame06.sav.
        /// </summary>
        private void LoadGame06MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (LoadGame06.Text.Equals("empty slot"))
            {
                return;
            }
            GlobalVariables.bNewGame = false;
            Game1.Instance.saveGame.loadIT("savegame06.sav");
            SetMenuEntryText();
            ExitScreen();
        }

        /// <summary>
        /// Same steps as the first slot handler, for savegame07.sav.
        /// </summary>
        private void LoadGame07MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (LoadGame07.Text.Equals("empty slot"))
            {
                return;
            }
            GlobalVariables.bNewGame = false;
            Game1.Instance.saveGame.loadIT("savegame07.sav");
            SetMenuEntryText();
            ExitScreen();
        }

        /// <summary>
        /// Same steps as the first slot handler, for savegame08.sav.
        /// </summary>
        private void LoadGame08MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (LoadGame08.Text.Equals("empty slot"))
            {
                return;
            }
            GlobalVariables.bNewGame = false;
            Game1.Instance.saveGame.loadIT("savegame08.sav");
            SetMenuEntryText();
            ExitScreen();
        }

        /// <summary>
        /// Same steps as the first slot handler, for savegame09.sav.
        /// </summary>
        private void LoadGame09MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (LoadGame09.Text.Equals("empty slot"))
            {
                return;
            }
            GlobalVariables.bNewGame = false;
            Game1.Instance.saveGame.loadIT("savegame09.sav");
            SetMenuEntryText();
            ExitScreen();
        }

        /// <summary>
        /// Last slot; its file name has no zero padding, matching the name the scan checks for it.
        /// </summary>
        private void LoadGame10MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (LoadGame10.Text.Equals("empty slot"))
            {
                return;
            }
            GlobalVariables.bNewGame = false;
            Game1.Instance.saveGame.loadIT("savegame10.sav");
            SetMenuEntryText();
            ExitScreen();
        }

        #endregion
    }
}
