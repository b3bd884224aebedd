/*
 * Opened by Start in play: resume, or save and load the game.
 */
using Microsoft.Xna.Framework;

namespace DraroRia.Screens
{
    class PauseMenuScreen : MenuScreen
    {
        public PauseMenuScreen()
            : base("Paused")
        {
            IsPopup = true;

            MenuEntry resumeGameMenuEntry = new MenuEntry("Resume Game");
            MenuEntry saveGameMenuEntry = new MenuEntry("Save Game");
            MenuEntry loadGameMenuEntry = new MenuEntry("Load Game");

            resumeGameMenuEntry.Selected += OnCancel;
            saveGameMenuEntry.Selected += (sender, e) => ScreenManager.AddScreen(new SaveGameMenuScreen(), ControllingPlayer);
            loadGameMenuEntry.Selected += (sender, e) => ScreenManager.AddScreen(new LoadGameMenuScreen(), ControllingPlayer);

            MenuEntries.Add(resumeGameMenuEntry);
            MenuEntries.Add(saveGameMenuEntry);
            MenuEntries.Add(loadGameMenuEntry);
        }

        /// <summary>
        /// Play is paused, but a save or load chosen here goes on.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            Game1.Instance.saveGame.update(gameTime);
        }
    }
}
