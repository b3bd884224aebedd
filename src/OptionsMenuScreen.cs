/*
 * Defines a menu event argument that carries a player index, and the options screen that uses it.
 * Each entry's handler changes a setting in GlobalVariables and then rebuilds every label through
 * SetMenuEntryText, so the text always matches the current state. Difficulty cycles through three
 * names, the camera Y-axis and music settings toggle, and the music volume stays between 1 and
 * 100.
 */
#region Using Statements
using System;

using Microsoft.Xna.Framework;
#endregion

namespace DraroRia
{
    class PlayerIndexEventArgs : EventArgs
    {
        private PlayerIndex playerIndex;
        public PlayerIndexEventArgs(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
        }

        public PlayerIndex PlayerIndex
        {
            get { return playerIndex; }
        }
    }

    class OptionsMenuScreen : MenuScreen
    {
        #region Fields

        /// <summary>
        /// currentDiff is static, so the chosen difficulty survives when the screen is rebuilt. Its
        /// label reads currentDiff, not GlobalVariables.difficulty.
        /// </summary>
        static string[] difficulties = { "Easy", "Medium", "Hard" };
        static int currentDiff = 0;
        MenuEntry difficultyMenuEntry;
        MenuEntry yAxisMenuEntry;
        MenuEntry musicMenuEntry;
        MenuEntry volumeUpMenuEntry;
        MenuEntry volumeMenuEntry;
        MenuEntry volumeDownMenuEntry;

       
        #endregion

        #region Initialization

        public OptionsMenuScreen()
            : base("Options")
        {
            // Create our menu entries.
            difficultyMenuEntry = new MenuEntry(string.Empty);
            // Entries start with empty text. SetMenuEntryText fills them in before they are shown.
            yAxisMenuEntry = new MenuEntry(string.Empty);
            musicMenuEntry = new MenuEntry(string.Empty);
            volumeUpMenuEntry = new MenuEntry(string.Empty);
            volumeMenuEntry = new MenuEntry(string.Empty);
            volumeDownMenuEntry = new MenuEntry(string.Empty);

            SetMenuEntryText();

            MenuEntry back = new MenuEntry("Back");

            // Hook up menu event handlers.
            difficultyMenuEntry.Selected += DifficultyMenuEntrySelected;
            yAxisMenuEntry.Selected += YAxisMenuEntrySelected;
            musicMenuEntry.Selected += MusicMenuEntrySelected;
            volumeUpMenuEntry.Selected += VolumeUpMenuEntrySelected;
            volumeMenuEntry.Selected += VolumeMenuEntrySelected;
            volumeDownMenuEntry.Selected += VolumeDownMenuEntrySelected;
           
            back.Selected += OnCancel;

            // Add entries to the menu.
            MenuEntries.Add(difficultyMenuEntry);
            // The order of these calls sets the order of the entries on screen, with Back last.
            MenuEntries.Add(yAxisMenuEntry);
            MenuEntries.Add(musicMenuEntry);
            MenuEntries.Add(volumeUpMenuEntry);
            MenuEntries.Add(volumeMenuEntry);
            MenuEntries.Add(volumeDownMenuEntry);
            MenuEntries.Add(back);
        }


        void SetMenuEntryText()
        {
            difficultyMenuEntry.Text = "Difficulty: " + difficulties[currentDiff];
            yAxisMenuEntry.Text = "Camera Y-Axis: " + (GlobalVariables.Yaxis ? "on" : "off");
            musicMenuEntry.Text = "Music: " + (GlobalVariables.bMusicOn ? "on" : "off");
            volumeUpMenuEntry.Text = "Volume Up";
            // Shows the current music volume as a plain number.
            volumeMenuEntry.Text = "" + GlobalVariables.musicVol;
            volumeDownMenuEntry.Text = "Volume Down";
        }

        void DifficultyMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Cycles 0, 1, 2 and back to 0: Hard (2) gives (2+1)%3 = 0, which is Easy.
            currentDiff = (currentDiff + 1) % difficulties.Length;
            GlobalVariables.difficulty = currentDiff;
            SetMenuEntryText();
        }


 
        void YAxisMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            GlobalVariables.Yaxis = !GlobalVariables.Yaxis;
            SetMenuEntryText();
        }


        void MusicMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            GlobalVariables.bMusicOn = !GlobalVariables.bMusicOn;
            SetMenuEntryText();
        }

        void VolumeUpMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Raises the volume only while it is below 100, so the value tops out at 100.
            if (GlobalVariables.musicVol < 100)
            {
                GlobalVariables.musicVol += 1;
                SetMenuEntryText();
            }
        }

        void VolumeMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Selecting the number only redraws the labels.
            SetMenuEntryText();
        }

        void VolumeDownMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Lowers the volume only while it is above 1, so the value never drops below 1.
            if (GlobalVariables.musicVol > 1)
            {
                GlobalVariables.musicVol -= 1;
                SetMenuEntryText();
            }
        }
       
        #endregion
    }
}
