using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace DraroRia {
    /// <summary>
    /// Tutorial progress lives in static flags; "Done" means a hint has started at least once,
    /// "Doing" means it is still on screen.
    /// </summary>
    public class Tutorials {

        // Moving with both sticks tutorial
        public static bool  bMoveTutorialDone;
        public static bool  bMoveTutorialDoing;

        // Kicking with B tutorial
        public static bool  bKickTutorialDone;
        public static bool  bKickTutorialDoing;

        // Interactions A tutorial
        public static bool  bInteractionTutorialDone;
        public static bool  bInteractionTutorialDoing;

        // Map Y buttons tutorial
        public static bool  bMapTutorialDone;
        public static bool  bMapTutorialDoing;

        // Controls BACK buttons tutorial
        public static bool  bControlsTutorialDone;
        public static bool  bControlsTutorialDoing;

        // Pause-Save START buttons tutorial
        public static bool  bPauseTutorialDone;
        public static bool  bPauseTutorialDoing;

        // Kamehammeha A tutorial
        public static bool  bKameTutorialDone;
        public static bool  bKameTutorialDoing;

        // Targetting LT tutorial
        public static bool  bTargetTutorialDone;
        public static bool  bTargetTutorialDoing;

        // Hit/Hamburgers tutorial
        public static bool  bHitTutorialDone;
        public static bool  bHitTutorialDoing;

        // Fly tutorial
        public static bool  bFlyTutorialDone;
        public static bool  bFlyTutorialDoing;


        /// <summary>
        /// Each tutorial returns true while its hint is showing, which lets update stop there and
        /// show one hint at a time.
        /// </summary>
        public static bool MoveTutorial(GameTime time) {

            // Activate the Mission text
            if ( bMoveTutorialDone == false ) {
                // Done is set on first entry, so a hint can never start a second time unless the
                // flags are reset.
                Game1.Instance.missionHUD.messageTextActivate();
                bMoveTutorialDone = true;
                bMoveTutorialDoing = true;
            }

            if ( bMoveTutorialDoing == true ) {

                    // If tutorial is over, don't continue it
                    if (    GameUtils.StickLeftMoved().Y != 0.0f &&
                            GameUtils.RightTriggerLen() > 0.0f) {
                        // Zeroing the message timer hides the hint immediately once the player has
                        // done what it asks.
                        Game1.Instance.missionHUD.messageTimer = 0.0f;
                        bMoveTutorialDoing = false;
                        return false;
                    }

                    // -------------- Mission notes -------------- 
                    // Activate Mission Text
                    Game1.Instance.missionHUD.messageTextActivate();

                    // Update Mission text
                    Game1.Instance.missionHUD.missionTextUpdate(Game1.Instance.device,
                        (float)time.ElapsedGameTime.TotalSeconds,
                        @"-> Move LEFT STICK to move!
-> Move RIGHT STICK to rotate the Camera!
-> Walk and keep RIGHT TRIGGER pressed to run!");
                    // ------------------------------------------
                
                return true;
            }

            return false;
        }

        public static bool KickTutorial(GameTime time) {

            // Activate the Mission text
            if (bKickTutorialDone == false) {
                Game1.Instance.missionHUD.messageTextActivate();
                bKickTutorialDone = true;
                bKickTutorialDoing = true;
            }

            if (bKickTutorialDoing == true) {

                // If tutorial is over, don't continue it
                if (GameUtils.ButtonPressed(Buttons.B)) {
                    Game1.Instance.missionHUD.messageTimer = 0.0f;
                    bKickTutorialDoing = false;
                    return false;
                }

                // -------------- Mission notes -------------- 
                // Activate Mission Text
                Game1.Instance.missionHUD.messageTextActivate();

                // Update Mission text
                Game1.Instance.missionHUD.missionTextUpdate(Game1.Instance.device,
                    (float)time.ElapsedGameTime.TotalSeconds,
                    @"-> Press the B Button to execute a rotating Kick.
-> Just use it to beat your enemies :)");
                // ------------------------------------------

                return true;
            }

            return false;
        }

        public static bool InteractionTutorial(GameTime time) {

            // Activate the Mission text
            if (bInteractionTutorialDone == false) {
                Game1.Instance.missionHUD.messageTextActivate();
                bInteractionTutorialDone = true;
                bInteractionTutorialDoing = true;
            }

            if (bInteractionTutorialDoing == true) {

                // If tutorial is over, don't continue it
                if (GameUtils.ButtonPressed(Buttons.A) && Game1.Instance.bInteractionActive == true) {
                    Game1.Instance.missionHUD.messageTimer = 0.0f;
                    bInteractionTutorialDoing = false;
                    return false;
                }

                // -------------- Mission notes -------------- 
                // Activate Mission Text
                Game1.Instance.missionHUD.messageTextActivate();

                // Update Mission text
                Game1.Instance.missionHUD.missionTextUpdate(Game1.Instance.device,
                    (float)time.ElapsedGameTime.TotalSeconds,
                    @"-> Get close to a person, then press the A Button to read his/her thoughts!");
                // ------------------------------------------

                return true;
            }

            return false;
        }

        public static bool MapTutorial(GameTime time) {

            // Activate the Mission text
            if (bMapTutorialDone == false) {
                Game1.Instance.missionHUD.messageTextActivate();
                bMapTutorialDone = true;
                bMapTutorialDoing = true;
            }

            if (bMapTutorialDoing == true) {

                // If tutorial is over, don't continue it
                if (GameUtils.ButtonPressed(Buttons.Y)) {
                    Game1.Instance.missionHUD.messageTimer = 0.0f;
                    bMapTutorialDoing = false;
                    return false;
                }

                // -------------- Mission notes -------------- 
                // Activate Mission Text
                Game1.Instance.missionHUD.messageTextActivate();

                // Update Mission text
                Game1.Instance.missionHUD.missionTextUpdate(Game1.Instance.device,
                    (float)time.ElapsedGameTime.TotalSeconds,
                    @"-> Press the Y Button to open the City Map and the Mission Notes!");
                // ------------------------------------------

                return true;
            }

            return false;
        }

        public static bool ControlsTutorial(GameTime time) {

            // Activate the Mission text
            if (bControlsTutorialDone == false) {
                Game1.Instance.missionHUD.messageTextActivate();
                bControlsTutorialDone = true;
                bControlsTutorialDoing = true;
            }

            if (bControlsTutorialDoing == true) {

                // If tutorial is over, don't continue it
                if (GameUtils.ButtonPressed(Buttons.Back)) {
                    Game1.Instance.missionHUD.messageTimer = 0.0f;
                    bControlsTutorialDoing = false;
                    return false;
                }

                // -------------- Mission notes -------------- 
                // Activate Mission Text
                Game1.Instance.missionHUD.messageTextActivate();

                // Update Mission text
                Game1.Instance.missionHUD.missionTextUpdate(Game1.Instance.device,
                    (float)time.ElapsedGameTime.TotalSeconds,
                    @"-> Press the BACK Button to open the Controls Page!");
                // ------------------------------------------

                return true;
            }

            return false;
        }

        public static bool PauseTutorial(GameTime time) {

            // Activate the Mission text
            if (bPauseTutorialDone == false) {
                Game1.Instance.missionHUD.messageTextActivate();
                bPauseTutorialDone = true;
                bPauseTutorialDoing = true;
            }

            if (bPauseTutorialDoing == true) {

                // If tutorial is over, don't continue it
                if (GameUtils.ButtonPressed(Buttons.Start)) {
                    Game1.Instance.missionHUD.messageTimer = 0.0f;
                    bPauseTutorialDoing = false;
                    return false;
                }

                // -------------- Mission notes -------------- 
                // Activate Mission Text
                Game1.Instance.missionHUD.messageTextActivate();

                // Update Mission text
                Game1.Instance.missionHUD.missionTextUpdate(Game1.Instance.device,
                    (float)time.ElapsedGameTime.TotalSeconds,
                    @"-> Press the START Button to open the Pause Menu and to Save/Load the Game!");
                // ------------------------------------------

                return true;
            }

            return false;
        }

        public static bool KameTutorial(GameTime time) {

            // Activate the Mission text
            if (bKameTutorialDone == false && Game1.Instance.mission.bFightStarted == true) {
                Game1.Instance.missionHUD.messageTextActivate();
                bKameTutorialDone = true;
                bKameTutorialDoing = true;
            }

            if ( bKameTutorialDoing ) { 
                
                // If tutorial is over, don't continue it
                if (  Game1.Instance.twister.bVisible == true ||
                    Game1.Instance.mission.bFightStarted == false) {
                    Game1.Instance.missionHUD.messageTimer = 0.0f;
                    bKameTutorialDoing = false;
                    return false;
                }

                // -------------- Mission notes -------------- 
                // Activate Mission Text
                Game1.Instance.missionHUD.messageTextActivate();

                // Update Mission text
                Game1.Instance.missionHUD.missionTextUpdate(Game1.Instance.device,
                    (float)time.ElapsedGameTime.TotalSeconds,
                    @"-> Press the A Button to execute an Angelic Energy Wave Shot!");
                // ------------------------------------------

                return true;
            }
            
            return false;
        }

        public static bool TargetTutorial(GameTime time) {

            // Activate the Mission text
            if (bTargetTutorialDone == false && Game1.Instance.mission.bFightStarted == true) {
                Game1.Instance.missionHUD.messageTextActivate();
                bTargetTutorialDone = true;
                bTargetTutorialDoing = true;
            }

            // Just assure that we wont check the button pressed method
            // before the LT button is actually used for something else
            if (bTargetTutorialDoing) {

                // If tutorial is over, don't continue it
                if ( GameUtils.ButtonPressed(Buttons.LeftTrigger) ||
                     Game1.Instance.mission.bFightStarted == false ) {
                    Game1.Instance.missionHUD.messageTimer = 0.0f;
                    bTargetTutorialDoing = false;
                    return false;
                }

                // -------------- Mission notes -------------- 
                // Activate Mission Text
                Game1.Instance.missionHUD.messageTextActivate();

                // Update Mission text
                Game1.Instance.missionHUD.missionTextUpdate(Game1.Instance.device,
                    (float)time.ElapsedGameTime.TotalSeconds,
                    @"-> Keep the Left Trigger pressed to Target the nearest alive Enemy!");
                // ------------------------------------------

                return true;
            }

            return false;
        }

        public static bool HitTutorial(GameTime time) {

            // Activate the Mission text
            if (   bHitTutorialDone == false && 
                    Game1.Instance.GamePlayer.bHit == true && 
                    Game1.Instance.mission.bActive == false) {

                Game1.Instance.missionHUD.messageTextActivate();
                bHitTutorialDone = true;
                bHitTutorialDoing = true;
            }

            if (bHitTutorialDoing == true) {
                
                // Stop once the message has timed out
                if ( Game1.Instance.missionHUD.messageTimer == 0 ) {
                    bHitTutorialDoing = false;
                    return false;
                }

                // -------------- Mission notes -------------- 
                // Update Mission text
                Game1.Instance.missionHUD.missionTextUpdate(Game1.Instance.device,
                    (float)time.ElapsedGameTime.TotalSeconds,
                    @"When you get hurt, the Red Life Bar Decrease. Go To M-Eat Fast Food and eat an Hamburger!");
                // ------------------------------------------

                return true;
            }

            return false;
        }

        public static bool FlyTutorial(GameTime time) {

            // Activate the Mission text
            if (bFlyTutorialDone == false && Game1.Instance.mission.level > 3) {
                Game1.Instance.missionHUD.messageTextActivate();
                bFlyTutorialDone = true;
                bFlyTutorialDoing = true;
            }

            // Just assure that we wont check the button pressed method
            // before the X button is actually used for something else
            if (bFlyTutorialDoing) {

                // If tutorial is over, don't continue it
                if (GameUtils.ButtonPressed(Buttons.X)) {
                    Game1.Instance.missionHUD.messageTimer = 0.0f;
                    bFlyTutorialDoing = false;
                    return false;
                }

                // -------------- Mission notes -------------- 
                // Activate Mission Text
                Game1.Instance.missionHUD.messageTextActivate();

                // Update Mission text
                Game1.Instance.missionHUD.missionTextUpdate(Game1.Instance.device,
                    (float)time.ElapsedGameTime.TotalSeconds,
                    @"-> Press the X Button to Fly!
-> Use Right Trigger To accelerate and the Sticks to Move!");
                // ------------------------------------------

                return true;
            }

            return false;
        }

        public static void update(GameTime time) {

            // If game is running and not the rpgmenu animation
            if ( Game1.Instance.gameStatus != Game1.GameStatus.GAME )
                return;

            // Stays false while any of the first five basic tutorials could still be showing.
            GlobalVariables.bTutorialDone = false;

            // Move Tutorial if necessary
            if ( MoveTutorial(time) == true )
                return;

            // Kick Tutorial if necesary
            if ( KickTutorial(time) == true )
                return;

            // Map Tutorial if necessary
            if (MapTutorial(time) == true)
                return;

            // Pause Tutorial if necessary
            if (PauseTutorial(time) == true)
                return;

            // Controls Tutorial if necessary
            if (ControlsTutorial(time) == true)
                return;

            // Set once Move, Kick, Map, Pause and Controls have all finished; the later hints do
            // not affect it.
            GlobalVariables.bTutorialDone = true;

            // Interaction A Tutorial if necessary
            if (InteractionTutorial(time) == true)
                return;

            // Kame-Hame-Ha Tutorial if necessary
            if (KameTutorial(time) == true)
                return;

            // Target LT Tutorial if necessary
            if (TargetTutorial(time) == true)
                return;

            // Hit Tutorial if necessary
            if (HitTutorial(time) == true)
                return;

            // Fly tutorial if necessary
            FlyTutorial(time);
        }

    }

}
