/*
 * Reads the four game pads once a frame and answers questions about them. A null player in any
 * query means "any pad"; the pad that answered is handed back through the out parameter and kept
 * in actualPlayerIndex.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace DraroRia
{
    public class InputState
    {
        /// <summary>
        /// Pad slot i is cast straight to PlayerIndex, so slots 0 to 3 are pads One to Four.
        /// </summary>
        const int MaxInputs = 4;

        /// <summary>
        /// Current holds this frame's reading and Last the previous frame's; a new press is found
        /// by comparing the two.
        /// </summary>
        public GamePadState[] CurrentGamePadStates = new GamePadState[MaxInputs];
        public GamePadState[] LastGamePadStates = new GamePadState[MaxInputs];

        /// <summary>
        /// The last pad that pressed a button.
        /// </summary>
        public PlayerIndex actualPlayerIndex;

        public void Update()
        {
            for (int i = 0; i < MaxInputs; i++)
            {
                // Shifting before reading is what makes Last one frame old. A second call in the
                // same frame copies the state just read into Last, so a press the first call saw
                // no longer counts as new.
                LastGamePadStates[i] = CurrentGamePadStates[i];
                CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i);
            }
        }

        /// <summary>
        /// Pads are scanned from One to Four, so with a null player and two pads pressing in the
        /// same frame the lower index wins.
        /// </summary>
        public bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            for (int i = 0; i < MaxInputs; i++)
            {
                if (controllingPlayer.HasValue && (int)controllingPlayer.Value != i)
                    continue;

                // The button must be down now and up last frame, so a held button gives true only
                // on its first frame.
                if (CurrentGamePadStates[i].IsButtonDown(button) && LastGamePadStates[i].IsButtonUp(button))
                {
                    playerIndex = (PlayerIndex)i;
                    // actualPlayerIndex changes only on a true result and keeps its old value
                    // otherwise.
                    actualPlayerIndex = playerIndex;
                    return true;
                }
            }
            // With no press the out value still needs a pad: the controlling one, or One when it
            // is null.
            playerIndex = controllingPlayer ?? PlayerIndex.One;
            return false;
        }

        public bool IsMenuSelect(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // If A is newly pressed Start is not checked. If A is not pressed, the second call's
            // playerIndex, either the Start presser or the fallback, is the one returned.
            return IsNewButtonPress(Buttons.A, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex);
        }

        public bool IsMenuCancel(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewButtonPress(Buttons.B, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Back, controllingPlayer, out playerIndex);
        }

        public bool IsMenuUp(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            // Stick directions are tested as buttons, so holding the stick up moves the menu once,
            // on the frame the push starts, and not every frame.
            return IsNewButtonPress(Buttons.DPadUp, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickUp, controllingPlayer, out playerIndex);
        }

        public bool IsMenuDown(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return IsNewButtonPress(Buttons.DPadDown, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickDown, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// The left stick of the controlling pad, or the first pad that moves it.
        /// </summary>
        public Vector2 IsStickLeftMoved(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // Unlike the button queries, stick and trigger reads use only the current state and
            // never set actualPlayerIndex.
            return Read(controllingPlayer, out playerIndex, s => s.ThumbSticks.Left);
        }

        public Vector2 IsStickRightMoved(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return Read(controllingPlayer, out playerIndex, s => s.ThumbSticks.Right);
        }

        public float IsLeftTrigger(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // A trigger is put in X with Y at zero, so Read's nonzero test works on it; a trigger
            // at 0.3 comes back as 0.3.
            return Read(controllingPlayer, out playerIndex, s => new Vector2(s.Triggers.Left, 0)).X;
        }

        public float IsRightTrigger(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return Read(controllingPlayer, out playerIndex, s => new Vector2(s.Triggers.Right, 0)).X;
        }

        /// <summary>
        /// This gives back the first pad, in index order, whose reading is not zero, with that pad
        /// through playerIndex.
        /// </summary>
        Vector2 Read(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex, System.Func<GamePadState, Vector2> value)
        {
            for (int i = 0; i < MaxInputs; i++)
            {
                if (controllingPlayer.HasValue && (int)controllingPlayer.Value != i)
                    continue;

                Vector2 v = value(CurrentGamePadStates[i]);
                // Any nonzero reading counts as movement, however small.
                if (v != Vector2.Zero)
                {
                    playerIndex = (PlayerIndex)i;
                    return v;
                }
            }
            // With no pad moving, the result is zero and playerIndex falls back as in
            // IsNewButtonPress.
            playerIndex = controllingPlayer ?? PlayerIndex.One;
            return Vector2.Zero;
        }
    }
}
