/*
 * Checks the menus from a fresh start: the screen stack on launch, signing in with Start, the four
 * settings of the options menu, and the exit question that cancel brings up. Each test waits 30
 * frames for the start menu before its first press.
 */
using System.Collections;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static DraroRia.Tests.GameRunner;

namespace DraroRia.Tests
{
    public class MenuTests
    {
        [Fact]
        public void TheGameStartsOnTheStartMenu()
        {
            // The script ignores the runner's arguments and reads Game1.Instance instead.
            Run((game, pad) => Script());

            IEnumerable Script()
            {
                yield return 30;
                Game1 game = Game1.Instance;
                Assert.Equal(Game1.GameStatus.MENU, game.gameStatus);
                // The stack, bottom to top, is exactly the background and the start menu.
                Assert.Equal(new[] { typeof(BackgroundScreen), typeof(StartMenuScreen) }, game.screenManager.GetScreens().Select(s => s.GetType()));
                Assert.Equal(ScreenState.Active, Top(game).ScreenState);
            }
        }

        [Fact]
        public void StartSignsInAProfileThenOpensTheMainMenu()
        {
            Run((game, pad) => Script(game, pad));

            IEnumerable Script(Game1 game, VirtualGamePad pad)
            {
                yield return 30;
                // Guide reports trial mode, and because Run clears the signed-in gamers before
                // each game, no profile is signed in for player one.
                Assert.True(Guide.IsTrialMode);
                Assert.Null(Gamer.SignedInGamers[PlayerIndex.One]);

                // The first Start signs in player one but leaves the start menu on top; the second
                // opens the main menu, controlled by player one.
                yield return Press(pad, Buttons.Start);
                Assert.NotNull(Gamer.SignedInGamers[PlayerIndex.One]);
                Assert.IsType<StartMenuScreen>(Top(game));

                yield return Press(pad, Buttons.Start);
                Assert.IsType<MainMenuScreen>(Top(game));
                Assert.Equal(PlayerIndex.One, Top(game).ControllingPlayer);
            }
        }

        [Fact]
        public void OptionsChangeDifficultyYAxisMusicAndVolume()
        {
            Run((game, pad) => Script(game, pad));

            IEnumerable Script(Game1 game, VirtualGamePad pad)
            {
                yield return 30;
                // Start, Start to the main menu, then down twice to the options entry.
                yield return Press(pad, Buttons.Start, Buttons.Start, Buttons.DPadDown, Buttons.DPadDown, Buttons.A);
                Assert.IsType<OptionsMenuScreen>(Top(game));
                yield return 40;

                int difficulty = GlobalVariables.difficulty;
                bool yAxis = GlobalVariables.Yaxis, music = GlobalVariables.bMusicOn;
                int volume = GlobalVariables.musicVol;

                yield return Press(pad, Buttons.A);
                // Difficulty cycles through three values: from 2, the next A gives 0.
                Assert.Equal((difficulty + 1) % 3, GlobalVariables.difficulty);
                yield return Press(pad, Buttons.DPadDown, Buttons.A);
                Assert.Equal(!yAxis, GlobalVariables.Yaxis);
                yield return Press(pad, Buttons.DPadDown, Buttons.A);
                Assert.Equal(!music, GlobalVariables.bMusicOn);
                yield return Press(pad, Buttons.DPadDown, Buttons.A);
                Assert.Equal(volume + 1, GlobalVariables.musicVol);
                // The entry two below the volume one lowers it: two presses of A take volume + 1
                // down to volume - 1.
                yield return Press(pad, Buttons.DPadDown, Buttons.DPadDown, Buttons.A, Buttons.A);
                Assert.Equal(volume - 1, GlobalVariables.musicVol);

                // B returns to the main menu, checked after 40 frames.
                yield return Press(pad, Buttons.B);
                yield return 40;
                Assert.IsType<MainMenuScreen>(Top(game));
            }
        }

        [Fact]
        public void CancelOnTheStartMenuAsksAndAcceptingEndsTheGame()
        {
            Run((game, pad) => Script(game, pad));

            IEnumerable Script(Game1 game, VirtualGamePad pad)
            {
                yield return 30;
                yield return Press(pad, Buttons.B);
                MessageBoxScreen box = Assert.IsType<MessageBoxScreen>(Top(game));
                Assert.Contains("Are you sure you want to exit the Game?", (string)Field(box, "message"));

                yield return Press(pad, Buttons.A);
                // Accepting exits the game, so Run's frame loop ends before this point and the
                // script never reaches Assert.Fail; the test passes only if the game stops within
                // these frames.
                yield return 30;
                Assert.Fail("the game is still running");
            }
        }
    }
}
