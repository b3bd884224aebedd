/*
 * Runs a real Game1 with the game pad stand-in as Program does, and plays a test script between
 * its frames. MonoGame cannot Run a second game in one process, so the loop is driven here: SDL's
 * events are pumped as the platform's own loop does, then one frame runs. A script yields a number
 * of frames to wait, or another script to play first. An exception in the script ends the game and
 * is thrown from Run; so is a script that does not end within its frame budget.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using DraroRia.Screens;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace DraroRia.Tests
{
    public static class GameRunner
    {
        static Dictionary<FieldInfo, object> initialStatics;

        /// <summary>
        /// Starts a fresh game, as a new process would: the game's static state as it starts, and
        /// nobody signed in.
        /// </summary>
        public static void Run(Func<Game1, VirtualGamePad, IEnumerable> script)
        {
            if (initialStatics == null)
            {
                initialStatics = typeof(Game1).Assembly.GetTypes()
                    .Where(t => !t.IsGenericTypeDefinition)
                    .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    .Where(f => !f.IsLiteral && !f.IsInitOnly)
                    .ToDictionary(f => f, f => f.GetValue(null));
            }
            foreach (var pair in initialStatics)
                pair.Key.SetValue(null, pair.Value is Array array ? array.Clone() : pair.Value);
            object gamers = Gamer.SignedInGamers.GetType().GetField("gamers", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Gamer.SignedInGamers);
            Array.Clear((Array)gamers);

            Exception error = null;
            using (Game1 game = new Game1())
            {
                VirtualGamePad pad = VirtualGamePad.Register(game);
                var scripts = new Stack<IEnumerator>();
                scripts.Push(script(game, pad).GetEnumerator());
                int wait = 0;

                const BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Instance;
                object platform = typeof(Game).GetField("Platform", hidden).GetValue(game);
                MethodInfo pumpEvents = platform.GetType().GetMethod("SdlRunLoop", hidden);
                FieldInfo isExiting = platform.GetType().GetField("_isExiting", hidden);
                for (int frame = 0; (int)isExiting.GetValue(platform) == 0; frame++)
                {
                    pumpEvents.Invoke(platform, null);
                    game.RunOneFrame();
                    if (wait-- > 0)
                        continue;
                    try
                    {
                        if (frame > 5000)
                            throw new TimeoutException("the script did not end");
                        wait = Step(scripts);
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    if (wait < 0 || error != null)
                        game.Exit();
                }
            }
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>
        /// Plays the scripts on to their next wait; -1 when they have ended.
        /// </summary>
        static int Step(Stack<IEnumerator> scripts)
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
                return (int)step;
            }
            return -1;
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

        /// <summary>
        /// From the start menu: signs in, opens the main menu, starts a new game and skips the
        /// intro with A, as a player does.
        /// </summary>
        public static IEnumerable StartNewGame(VirtualGamePad pad)
        {
            yield return 30;
            yield return Press(pad, Buttons.Start, Buttons.Start, Buttons.A);
            yield return WaitFor(() => Top(Game1.Instance) is GameplayScreen, 120);
            yield return Press(pad, Buttons.A);
            yield return WaitFor(() => Game1.Instance.gameStatus == Game1.GameStatus.GAME, 30);
        }

        /// <summary>
        /// A new game whose five basic hints are behind the player, as a loaded save has them.
        /// </summary>
        public static IEnumerable PlayAfterTutorial(VirtualGamePad pad)
        {
            yield return StartNewGame(pad);
            Tutorials.bMoveTutorialDone = Tutorials.bKickTutorialDone = Tutorials.bMapTutorialDone = true;
            Tutorials.bPauseTutorialDone = Tutorials.bControlsTutorialDone = true;
            Tutorials.bMoveTutorialDoing = Tutorials.bKickTutorialDoing = false;
            Tutorials.bInteractionTutorialDone = Tutorials.bKameTutorialDone = Tutorials.bTargetTutorialDone = true;
            Tutorials.bHitTutorialDone = Tutorials.bFlyTutorialDone = true;
            Game1.Instance.missionHUD.messageTimer = 0;
            yield return 2;
        }

        public static void Teleport(Game1 game, Vector3 position)
        {
            Matrix m = game.GamePlayer.loadedModel_.Transform;
            m.Translation = new Vector3(position.X, 0, position.Z);
            game.GamePlayer.loadedModel_.Transform = m;
        }

        public static IEnumerable WaitFor(Func<bool> done, int frames = 600, [CallerFilePath] string file = "", [CallerLineNumber] int line = 0)
        {
            for (int i = 0; i < frames && !done(); i++)
                yield return 0;
            Assert.True(done(), "waited in vain at " + System.IO.Path.GetFileName(file) + ":" + line);
        }

        const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;

        public static object Field(object target, string name)
        {
            return target.GetType().GetField(name, Hidden).GetValue(target);
        }

        public static void SetField(object target, string name, object value)
        {
            FieldInfo field = target.GetType().GetField(name, Hidden);
            field.SetValue(target, value is int && field.FieldType.IsEnum ? Enum.ToObject(field.FieldType, value) : value);
        }

        public static GameScreen Top(Game1 game)
        {
            GameScreen[] screens = game.screenManager.GetScreens();
            return screens[screens.Length - 1];
        }
    }
}
