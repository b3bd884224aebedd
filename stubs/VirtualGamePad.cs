/*
 * Stand-in for the game pad: no pad exists here. It attaches an SDL virtual game controller, which
 * MonoGame's GamePad reads as player one, and each frame mirrors the keyboard onto it (keys in the
 * README) together with the buttons and sticks that Hold sets.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace DraroRia
{
    public class VirtualGamePad : GameComponent
    {
        const string Sdl = "libSDL2-2.0.so.0";

        [DllImport(Sdl)] static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport(Sdl)] static extern int SDL_JoystickDetachVirtual(int deviceIndex);
        [DllImport(Sdl)] static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport(Sdl)] static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);
        [DllImport(Sdl)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);

        // SDL's game controller buttons, in its order.
        static readonly Buttons[] buttons =
        {
            Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back, Buttons.BigButton, Buttons.Start,
            Buttons.LeftStick, Buttons.RightStick, Buttons.LeftShoulder, Buttons.RightShoulder,
            Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight
        };

        static readonly Dictionary<Keys, Buttons> keys = new Dictionary<Keys, Buttons>
        {
            { Keys.Space, Buttons.A }, { Keys.B, Buttons.B }, { Keys.X, Buttons.X }, { Keys.Y, Buttons.Y },
            { Keys.Enter, Buttons.Start }, { Keys.Back, Buttons.Back },
            { Keys.V, Buttons.LeftStick }, { Keys.M, Buttons.RightStick },
            { Keys.Z, Buttons.LeftShoulder }, { Keys.C, Buttons.RightShoulder },
            { Keys.T, Buttons.DPadUp }, { Keys.G, Buttons.DPadDown }, { Keys.F, Buttons.DPadLeft }, { Keys.H, Buttons.DPadRight }
        };

        readonly int deviceIndex;
        readonly IntPtr joystick;
        readonly HashSet<Buttons> held = new HashSet<Buttons>();
        Vector2 heldLeft, heldRight;
        float heldLeftTrigger, heldRightTrigger;

        public VirtualGamePad(Game game)
            : base(game)
        {
            deviceIndex = SDL_JoystickAttachVirtual(1, 6, 15, 1);
            joystick = SDL_JoystickOpen(deviceIndex);
        }

        public static VirtualGamePad Register(Game game)
        {
            VirtualGamePad pad = new VirtualGamePad(game);
            game.Components.Add(pad);
            return pad;
        }

        /// <summary>
        /// Holds a button down until Release.
        /// </summary>
        public void Hold(Buttons button)
        {
            held.Add(button);
        }

        public void Release(Buttons button)
        {
            held.Remove(button);
        }

        /// <summary>
        /// Holds the sticks (up is +Y) and triggers (0..1) where they are set.
        /// </summary>
        public void Hold(Vector2 leftStick, Vector2 rightStick, float leftTrigger, float rightTrigger)
        {
            heldLeft = leftStick;
            heldRight = rightStick;
            heldLeftTrigger = leftTrigger;
            heldRightTrigger = rightTrigger;
        }

        public override void Update(GameTime gameTime)
        {
            KeyboardState k = Keyboard.GetState();

            for (int i = 0; i < buttons.Length; i++)
            {
                bool down = held.Contains(buttons[i]);
                foreach (KeyValuePair<Keys, Buttons> pair in keys)
                {
                    down |= pair.Value == buttons[i] && k.IsKeyDown(pair.Key);
                }
                SDL_JoystickSetVirtualButton(joystick, i, (byte)(down ? 1 : 0));
            }

            // The keyboard sets each stick axis only to -1, 0 or 1, and a diagonal puts both axes
            // at full. A real stick also moves through the values between.
            Vector2 left = heldLeft + Direction(k, Keys.A, Keys.D, Keys.S, Keys.W) + Direction(k, Keys.Left, Keys.Right, Keys.Down, Keys.Up);
            Vector2 right = heldRight + Direction(k, Keys.J, Keys.L, Keys.K, Keys.I);
            SetAxis(0, left.X);
            SetAxis(1, -left.Y);
            SetAxis(2, right.X);
            SetAxis(3, -right.Y);
            // A trigger's whole travel spans the axis, released at its lowest.
            SetAxis(4, Math.Max(heldLeftTrigger, k.IsKeyDown(Keys.Q) ? 1 : 0) * 2 - 1);
            SetAxis(5, Math.Max(heldRightTrigger, k.IsKeyDown(Keys.E) ? 1 : 0) * 2 - 1);
        }

        protected override void Dispose(bool disposing)
        {
            SDL_JoystickDetachVirtual(deviceIndex);
            base.Dispose(disposing);
        }

        static Vector2 Direction(KeyboardState k, Keys left, Keys right, Keys down, Keys up)
        {
            return new Vector2((k.IsKeyDown(right) ? 1 : 0) - (k.IsKeyDown(left) ? 1 : 0), (k.IsKeyDown(up) ? 1 : 0) - (k.IsKeyDown(down) ? 1 : 0));
        }

        void SetAxis(int axis, float value)
        {
            SDL_JoystickSetVirtualAxis(joystick, axis, (short)Math.Round(MathHelper.Clamp(value, -1, 1) * 32767.5f - 0.5f));
        }
    }
}
