/*
 * Runs a real Game1 with the game pad stand-in as Program does, and plays a test script inside its
 * loop. MonoGame cannot Run a second game in one process, so the loop is driven here: SDL's events
 * are pumped as the platform's own loop does, then one frame runs. A script yields a number of frames to wait, or another script to play first.
 * An exception in the script ends the game and is thrown from Run; so is a script that does not
 * end within its frame budget.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace DraroRia.Tests
{
    public static class GameRunner
    {
        class ScriptComponent : GameComponent
        {
            readonly Stack<IEnumerator> scripts = new Stack<IEnumerator>();
            int wait;
            int frames;

            public Exception Error;

            public ScriptComponent(Game game, IEnumerable script)
                : base(game)
            {
                scripts.Push(script.GetEnumerator());
            }

            public override void Update(GameTime gameTime)
            {
                if (++frames > 20000)
                {
                    Error = new TimeoutException("the script did not end");
                    Game.Exit();
                    return;
                }
                if (wait-- > 0)
                    return;
                try
                {
                    while (scripts.Count > 0)
                    {
                        if (!scripts.Peek().MoveNext())
                        {
                            scripts.Pop();
                            continue;
                        }
                        object step = scripts.Peek().Current;
                        if (step is IEnumerable sub)
                        {
                            scripts.Push(sub.GetEnumerator());
                            continue;
                        }
                        wait = (int)step;
                        return;
                    }
                }
                catch (Exception e)
                {
                    Error = e;
                }
                Game.Exit();
            }
        }

        /// <summary>
        /// Starts a fresh game, as the console would after boot: nobody signed in.
        /// </summary>
        public static void Run(Func<Game1, VirtualGamePad, IEnumerable> script)
        {
            object gamers = Gamer.SignedInGamers.GetType().GetField("gamers", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Gamer.SignedInGamers);
            Array.Clear((Array)gamers);

            ScriptComponent driver;
            using (Game1 game = new Game1())
            {
                VirtualGamePad pad = VirtualGamePad.Register(game);
                driver = new ScriptComponent(game, script(game, pad));
                game.Components.Add(driver);

                const BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Instance;
                object platform = typeof(Game).GetField("Platform", hidden).GetValue(game);
                MethodInfo pumpEvents = platform.GetType().GetMethod("SdlRunLoop", hidden);
                FieldInfo isExiting = platform.GetType().GetField("_isExiting", hidden);
                while ((int)isExiting.GetValue(platform) == 0)
                {
                    pumpEvents.Invoke(platform, null);
                    game.RunOneFrame();
                }
            }
            if (driver.Error != null)
                ExceptionDispatchInfo.Capture(driver.Error).Throw();
        }

        /// <summary>
        /// Presses and releases a button on the pad stand-in.
        /// </summary>
        public static IEnumerable Press(VirtualGamePad pad, Buttons button)
        {
            pad.Hold(button);
            yield return 3;
            pad.Release(button);
            yield return 3;
        }

        public static IEnumerable Press(VirtualGamePad pad, params Buttons[] buttons)
        {
            foreach (Buttons b in buttons)
                yield return Press(pad, b);
        }

        public static GameScreen Top(Game1 game)
        {
            GameScreen[] screens = game.screenManager.GetScreens();
            return screens[screens.Length - 1];
        }
    }
}
