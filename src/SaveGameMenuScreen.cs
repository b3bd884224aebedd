/*
 * Shows ten save slots plus a Back entry, labelling each slot by whether its file exists on the
 * open storage device, or requesting a device when none is open. Choosing a slot opens a
 * confirmation box whose wording depends on that slot's current label. Accepting the box passes
 * the slot's file name to the save object's saveIT, refreshes the labels and closes this screen.
 * The labels therefore carry state: the prompt handlers read them to tell an existing save from an
 * empty one, so they must be set before any slot is chosen.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using System.Xml.Serialization;


namespace DraroRia
{
    /// <summary>
    /// The Save Game Menu Screen lets the user Save the current Game progress to the Storage device.
    /// </summary>
    internal class SaveGameMenuScreen : MenuScreen
    {
        /// <summary>
        /// Slot n maps to file savegameNN.sav; each entry's Text is also read by its prompt handler
        /// as the record of whether that file exists, so it should hold either the slot name or
        /// exactly "empty slot".
        /// </summary>
        MenuEntry LoadGame01;
        MenuEntry LoadGame02;
        MenuEntry LoadGame03;
        MenuEntry LoadGame04;
        MenuEntry LoadGame05;
        MenuEntry LoadGame06;
        MenuEntry LoadGame07;
        MenuEntry LoadGame08;
        MenuEntry LoadGame09;
        MenuEntry LoadGame10;


        /// <summary>
        /// Constructor.
        /// </summary>
        public SaveGameMenuScreen()
            : base("Save Game") 
        {
            // Every slot starts as an empty slot, so the labels hold a valid value even when
            // SetMenuEntryText leaves them untouched, as it does while no storage device is open.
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

            // Slot labels must be set before the entries are added and drawn; if no storage device
            // is open they show empty slots until a device is chosen.
            SetMenuEntryText();

            // A selector that this started has returned by now: list the slots.
            LoadGameMenuEntrySelected(this, null);

            // Create our menu entries.
            MenuEntry ResumeGameMenuEntry = new MenuEntry("Back");
  
            // Hook up menu event handlers.
            LoadGame01.Selected += SaveGame01MenuEntrySelected;
            LoadGame02.Selected += SaveGame02MenuEntrySelected;
            LoadGame03.Selected += SaveGame03MenuEntrySelected;
            LoadGame04.Selected += SaveGame04MenuEntrySelected;
            LoadGame05.Selected += SaveGame05MenuEntrySelected;
            LoadGame06.Selected += SaveGame06MenuEntrySelected;
            LoadGame07.Selected += SaveGame07MenuEntrySelected;
            LoadGame08.Selected += SaveGame08MenuEntrySelected;
            LoadGame09.Selected += SaveGame09MenuEntrySelected;
            LoadGame10.Selected += SaveGame10MenuEntrySelected;
            // Back uses MenuScreen's event-signature OnCancel overload, which exits this screen
            // without saving.
            ResumeGameMenuEntry.Selected += OnCancel;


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
            // Added last, Back sits at index 10, so moving up from the first slot wraps straight
            // to it.
            MenuEntries.Add(ResumeGameMenuEntry);
        }

        /// <summary>
        /// Selects the menu entries text according to the existing save games.
        /// </summary>
        private void SetMenuEntryText()
        {
            // Any exception from the device or file checks is caught below, leaving the labels as
            // far as they had been updated.
            try
            {
                // With no device open, a device selection is requested instead of checking files;
                // the labels stay as they were until a later call runs with a device present.
                if (Game1.Instance.saveGame.storageDevice == null)
                {
                    Game1.Instance.saveGame.bOpeningDevice = true;
                    Game1.Instance.saveGame.getDeviceSelected();
                }
                else
                {
                    // Check for existence of the save files "savegame01.sav" to "savegame10.sav".
                    int iExistence;
                    for (int i = 0; i < 10; i++)
                    {
                        iExistence = 0;
                        // Builds two-digit names: i = 0 gives savegame01.sav, i = 8 gives
                        // savegame09.sav, and only i = 9 takes the else branch, giving
                        // savegame10.sav.
                        if (i < 9)
                        {
                            iExistence = Game1.Instance.saveGame.CheckFileExistence("savegame0" + (i + 1) + ".sav");
                        }
                        else
                        {
                            iExistence = Game1.Instance.saveGame.CheckFileExistence("savegame" + (i + 1) + ".sav");
                        }
                        // A result of -1 resets all ten labels to empty and ends the scan at once,
                        // discarding labels already set earlier in this pass.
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
                        // A result of 1 labels the slot with its save name, and any other value
                        // apart from -1 labels it empty; for example, a result of 1 at i = 3 sets
                        // LoadGame04 to savegame04.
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
                // The exception is thrown if I select the "would you like to save..?"-Message two times in a row
                if (Guide.IsVisible == false)
                {
                    // A new device selection is requested only while the Guide is not visible and
                    // only if the device is missing or no longer connected; otherwise the failure
                    // is dropped and the labels stay as they were.
                    if (Game1.Instance.saveGame.storageDevice == null || !Game1.Instance.saveGame.storageDevice.IsConnected)
                    {
                        Game1.Instance.saveGame.bOpeningDevice = true;
                        Game1.Instance.saveGame.getDeviceSelected();
                    }
                }
            }
        }


        /// <summary>
        /// Refreshes the menu entries text.
        /// </summary>
        void LoadGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Only re-reads the labels; the constructor calls it right after SetMenuEntryText, so
            // the scan runs twice during construction.
            SetMenuEntryText();
        }


        /// <summary>
        /// Event handler for when the "savegame01" menu entry is selected.
        /// </summary>
        void LoadGame01MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Runs from the confirmation box's Accepted event wired in
            // SaveGame01MenuEntrySelected: it hands savegame01.sav to saveIT, re-reads all slot
            // labels, then closes this save screen.
            Game1.Instance.saveGame.saveIT("savegame01.sav");
            SetMenuEntryText();
            ExitScreen();
        }


        /// <summary>
        /// Event handler for when the "savegame02" menu entry is selected.
        /// </summary>
        void LoadGame02MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Same sequence for slot 2 with savegame02.sav; the label refresh happens before
            // ExitScreen, while this screen is still in place.
            Game1.Instance.saveGame.saveIT("savegame02.sav");
            SetMenuEntryText();
            ExitScreen();
        }


        /// <summary>
        /// Event handler for when the "savegame03" menu entry is selected.
        /// </summary>
        void LoadGame03MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Confirmed handler for slot 3: saveIT with savegame03.sav, then the label refresh,
            // then exit.
            Game1.Instance.saveGame.saveIT("savegame03.sav");
            SetMenuEntryText();
            ExitScreen();
        }


        /// <summary>
        /// Event handler for when the "savegame04" menu entry is selected.
        /// </summary>
        void LoadGame04MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Confirmed handler for slot 4, reached only through the Accepted event set up in
            // SaveGame04MenuEntrySelected.
            Game1.Instance.saveGame.saveIT("savegame04.sav");
            SetMenuEntryText();
            ExitScreen();
        }


        /// <summary>
        /// Event handler for when the "savegame05" menu entry is selected.
        /// </summary>
        void LoadGame05MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Confirmed handler for slot 5: saves under savegame05.sav before refreshing and
            // exiting.
            Game1.Instance.saveGame.saveIT("savegame05.sav");
            SetMenuEntryText();
            ExitScreen();
        }


        /// <summary>
        /// Event handler for when the "savegame06" menu entry is selected.
        /// </summary>
        void LoadGame06MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Confirmed handler for slot 6: saves under savegame06.sav before refreshing and
            // exiting.
            Game1.Instance.saveGame.saveIT("savegame06.sav");
            SetMenuEntryText();
            ExitScreen();
        }


        /// <summary>
        /// Event handler for when the "savegame07" menu entry is selected.
        /// </summary>
        void LoadGame07MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Confirmed handler for slot 7: saves under savegame07.sav before refreshing and
            // exiting.
            Game1.Instance.saveGame.saveIT("savegame07.sav");
            SetMenuEntryText();
            ExitScreen();
        }


        /// <summary>
        /// Event handler for when the "savegame08" menu entry is selected.
        /// </summary>
        void LoadGame08MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Confirmed handler for slot 8: saves under savegame08.sav before refreshing and
            // exiting.
            Game1.Instance.saveGame.saveIT("savegame08.sav");
            SetMenuEntryText();
            ExitScreen();
        }


        /// <summary>
        /// Event handler for when the "savegame09" menu entry is selected.
        /// </summary>
        void LoadGame09MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Confirmed handler for slot 9: the last single-digit slot, saved under
            // savegame09.sav.
            Game1.Instance.saveGame.saveIT("savegame09.sav");
            SetMenuEntryText();
            ExitScreen();
        }


        /// <summary>
        /// Event handler for when the "savegame10" menu entry is selected.
        /// </summary>
        void LoadGame10MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Confirmed handler for slot 10, the only file name without a leading zero in its
            // number.
            Game1.Instance.saveGame.saveIT("savegame10.sav");
            SetMenuEntryText();
            ExitScreen();
        }


        /// <summary>
        /// Event handler for when the "savegame01" menu entry is selected.
        /// </summary>
        void SaveGame01MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The wording defaults to overwrite and switches to create only when the label is
            // exactly "empty slot", so it reflects the last SetMenuEntryText scan rather than a
            // fresh check of the file.
            string would = "Are you sure you want to overwrite savegame01?";
            if (LoadGame01.Text.Equals("empty slot"))
            {
                would = "Are you sure you want to create savegame01?";
            }
            MessageBoxScreen confirmLoadGameMessageBox = new MessageBoxScreen(would);

            // Only Accepted is subscribed, so declining the box runs no save code here.
            confirmLoadGameMessageBox.Accepted += LoadGame01MenuEntrySelected;

            // The box is added above this screen for the same controlling player.
            ScreenManager.AddScreen(confirmLoadGameMessageBox, ControllingPlayer);
        }


        /// <summary>
        /// Event handler for when the "savegame02" menu entry is selected.
        /// </summary>
        void SaveGame02MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Slot 2 prompt: the wording comes from LoadGame02's label as last scanned, and
            // acceptance leads to LoadGame02MenuEntrySelected.
            string would = "Are you sure you want to overwrite savegame02?";
            if (LoadGame02.Text.Equals("empty slot"))
            {
                would = "Are you sure you want to create savegame02?";
            }
            MessageBoxScreen confirmLoadGameMessageBox = new MessageBoxScreen(would);

            // A new box and subscription are created on each selection, so the handler is attached
            // once per prompt.
            confirmLoadGameMessageBox.Accepted += LoadGame02MenuEntrySelected;

            ScreenManager.AddScreen(confirmLoadGameMessageBox, ControllingPlayer);
        }


        /// <summary>
        /// Event handler for when the "savegame03" menu entry is selected.
        /// </summary>
        void SaveGame03MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Slot 3 prompt: "create" is used only when LoadGame03 still reads "empty slot".
            string would = "Are you sure you want to overwrite savegame03?";
            if (LoadGame03.Text.Equals("empty slot"))
            {
                would = "Are you sure you want to create savegame03?";
            }
            MessageBoxScreen confirmLoadGameMessageBox = new MessageBoxScreen(would);

            // Accepting runs LoadGame03MenuEntrySelected, which saves savegame03.sav and closes
            // this screen.
            confirmLoadGameMessageBox.Accepted += LoadGame03MenuEntrySelected;

            ScreenManager.AddScreen(confirmLoadGameMessageBox, ControllingPlayer);
        }


        /// <summary>
        /// Event handler for when the "savegame04" menu entry is selected.
        /// </summary>
        void SaveGame04MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Slot 4 prompt, built the same way from LoadGame04's current label.
            string would = "Are you sure you want to overwrite savegame04?";
            if (LoadGame04.Text.Equals("empty slot"))
            {
                would = "Are you sure you want to create savegame04?";
            }
            MessageBoxScreen confirmLoadGameMessageBox = new MessageBoxScreen(would);

            confirmLoadGameMessageBox.Accepted += LoadGame04MenuEntrySelected;

            ScreenManager.AddScreen(confirmLoadGameMessageBox, ControllingPlayer);
        }


        /// <summary>
        /// Event handler for when the "savegame05" menu entry is selected.
        /// </summary>
        void SaveGame05MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Slot 5 prompt, built the same way from LoadGame05's current label.
            string would = "Are you sure you want to overwrite savegame05?";
            if (LoadGame05.Text.Equals("empty slot"))
            {
                would = "Are you sure you want to create savegame05?";
            }
            MessageBoxScreen confirmLoadGameMessageBox = new MessageBoxScreen(would);

            confirmLoadGameMessageBox.Accepted += LoadGame05MenuEntrySelected;

            ScreenManager.AddScreen(confirmLoadGameMessageBox, ControllingPlayer);
        }


        /// <summary>
        /// Event handler for when the "savegame06" menu entry is selected.
        /// </summary>
        void SaveGame06MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Slot 6 prompt, built the same way from LoadGame06's current label.
            string would = "Are you sure you want to overwrite savegame06?";
            if (LoadGame06.Text.Equals("empty slot"))
            {
                would = "Are you sure you want to create savegame06?";
            }
            MessageBoxScreen confirmLoadGameMessageBox = new MessageBoxScreen(would);

            confirmLoadGameMessageBox.Accepted += LoadGame06MenuEntrySelected;

            ScreenManager.AddScreen(confirmLoadGameMessageBox, ControllingPlayer);
        }


        /// <summary>
        /// Event handler for when the "savegame07" menu entry is selected.
        /// </summary>
        void SaveGame07MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Slot 7 prompt, built the same way from LoadGame07's current label.
            string would = "Are you sure you want to overwrite savegame07?";
            if (LoadGame07.Text.Equals("empty slot"))
            {
                would = "Are you sure you want to create savegame07?";
            }
            MessageBoxScreen confirmLoadGameMessageBox = new MessageBoxScreen(would);

            confirmLoadGameMessageBox.Accepted += LoadGame07MenuEntrySelected;

            ScreenManager.AddScreen(confirmLoadGameMessageBox, ControllingPlayer);
        }


        /// <summary>
        /// Event handler for when the "savegame08" menu entry is selected.
        /// </summary>
        void SaveGame08MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Slot 8 prompt, built the same way from LoadGame08's current label.
            string would = "Are you sure you want to overwrite savegame08?";
            if (LoadGame08.Text.Equals("empty slot"))
            {
                would = "Are you sure you want to create savegame08?";
            }
            MessageBoxScreen confirmLoadGameMessageBox = new MessageBoxScreen(would);

            confirmLoadGameMessageBox.Accepted += LoadGame08MenuEntrySelected;

            ScreenManager.AddScreen(confirmLoadGameMessageBox, ControllingPlayer);
        }


        /// <summary>
        /// Event handler for when the "savegame09" menu entry is selected.
        /// </summary>
        void SaveGame09MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Slot 9 prompt, built the same way from LoadGame09's current label.
            string would = "Are you sure you want to overwrite savegame09?";
            if (LoadGame09.Text.Equals("empty slot"))
            {
                would = "Are you sure you want to create savegame09?";
            }
            MessageBoxScreen confirmLoadGameMessageBox = new MessageBoxScreen(would);

            confirmLoadGameMessageBox.Accepted += LoadGame09MenuEntrySelected;

            ScreenManager.AddScreen(confirmLoadGameMessageBox, ControllingPlayer);
        }


        /// <summary>
        /// Event handler for when the "savegame10" menu entry is selected.
        /// </summary>
        void SaveGame10MenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Slot 10 prompt: LoadGame10 is the last slot, and the Back entry follows it in the
            // menu.
            string would = "Are you sure you want to overwrite savegame10?";
            if (LoadGame10.Text.Equals("empty slot"))
            {
                would = "Are you sure you want to create savegame10?";
            }
            MessageBoxScreen confirmLoadGameMessageBox = new MessageBoxScreen(would);

            // Accepting runs LoadGame10MenuEntrySelected, which saves savegame10.sav.
            confirmLoadGameMessageBox.Accepted += LoadGame10MenuEntrySelected;

            ScreenManager.AddScreen(confirmLoadGameMessageBox, ControllingPlayer);
        }
    }
}
