/*
 * Static helpers for the game loop: a signed angle between vectors, timed rebuilding of the lists
 * of waypoint indices near the player for pedestrians and cars, creation and loading of the NPC
 * list, and per-frame gamepad handling. The gamepad handling changes Game1's status and sets
 * attack, flight and car flags on the player and in GlobalVariables. The waypoint updates write
 * their results into GlobalVariables arrays. initNPCs must run before loadNPCs, because loadNPCs
 * walks the list that initNPCs fills. All input queries go through one shared InputState and the
 * same controlling player.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Linq;
using KiloWatt.Animation;
using KiloWatt.Animation.Animation;
using System.Xml.Serialization;
using DraroRia;

namespace DraroRia
{
    class GameUtils
    {
        /// <summary>
        /// The timers start just above their thresholds (1501 &gt; 1500, 1401 &gt; 1400), so the
        /// first call of each update rebuilds its list at once.
        /// </summary>
        static float checkListTimer = 1501f;
        static float checkListTimer2 = 1401f;

        /// <summary>
        /// Acos of the dot product gives the unsigned angle in radians (0..π), and the sign comes
        /// from which side of DestVectorsRight FromVector lies, so the result is in -π..π. Example:
        /// From (1,0,0), Dest (0,0,-1), Right (1,0,0) gives a dot of 0 and π/2, kept positive. From
        /// (-1,0,0) gives the same π/2 but dotRight is -1, so the result is -π/2. The vectors are
        /// structs passed by value, so normalizing does not change the caller's values.
        /// </summary>
        public static float GetSignedAngleBetween2DVectors(Vector3 FromVector, Vector3 DestVector, Vector3 DestVectorsRight)
        {
            FromVector.Normalize();
            DestVector.Normalize();
            DestVectorsRight.Normalize();

            float dotDest = Vector3.Dot(FromVector, DestVector);
            float dotRight = Vector3.Dot(FromVector, DestVectorsRight);
            // Rounding can push a dot of unit vectors slightly past ±1, where Acos returns NaN.
            dotDest = MathHelper.Clamp(dotDest, -1.0f, 1.0f);
            double result = Math.Acos(dotDest);
            if (dotRight < 0.0f)
            {
                result *= -1;
            }
            return (float)result;
        }

        /// <summary>
        /// Fills nearWaypoints in two passes. The forward pass takes up to NPC_NUM/2 qualifying
        /// indices from the start of the list. The backward pass fills the rest, up to NPC_NUM,
        /// from the end. With NPC_NUM 7, integer division gives 3 forward slots and up to 4
        /// backward. Both passes test every index, so one waypoint can be stored twice when few
        /// qualify. Slots past the final count keep values from earlier calls.
        /// </summary>
        public static void updateWayPointsList(float gameTime)
        {
            checkListTimer += gameTime;
            // The accumulated time must exceed 1500 before a rebuild. It then restarts from 0, in
            // whatever units the caller passes.
            if (checkListTimer <= 1500f)
            {
                return;
            }
            checkListTimer = 0;
            int numWP = 0;
            float dist = 1000;
            Vector3 wppos = new Vector3();
            Vector3 playerpos = Game1.Instance.GamePlayer.loadedModel_.Transform.Translation;
            for (int z = 0; z < Game1.Instance.waypoints.WayPointsList.Count; z++)
            {
                wppos = Game1.Instance.waypoints.WayPointsList[z];
                Vector3.Distance(ref playerpos, ref wppos, out dist);
                // Only waypoints strictly inside the ring between the near and far clip distances
                // qualify.
                if (dist < GlobalVariables.NPC_FarClip && dist > GlobalVariables.NPC_NearClip && numWP < GlobalVariables.NPC_NUM / 2)
                {
                    GlobalVariables.nearWaypoints[numWP] = z;
                    numWP++;
                    if (numWP >= GlobalVariables.NPC_NUM / 2)
                    {
                        // Setting z to Count ends the loop after its increment.
                        z = Game1.Instance.waypoints.WayPointsList.Count;//stop the loop
                    }
                }
            }
            // This pass continues at slot numWP, so it only adds to what the forward pass stored.
            for (int z = Game1.Instance.waypoints.WayPointsList.Count - 1; z > -1; z--)
            {
                wppos = Game1.Instance.waypoints.WayPointsList[z];
                Vector3.Distance(ref playerpos, ref wppos, out dist);
                if (dist < GlobalVariables.NPC_FarClip && dist > GlobalVariables.NPC_NearClip && numWP < GlobalVariables.NPC_NUM)
                {
                    GlobalVariables.nearWaypoints[numWP] = z;
                    numWP++;
                    if (numWP >= GlobalVariables.NPC_NUM)
                    {
                        z = -1;//stop the loop
                    }
                }
            }
        }
        /// <summary>
        /// Same two-pass scheme as updateWayPointsList. It uses the car waypoint list, the CAR_
        /// clip distances and count, nearCARWaypoints and a 1400 threshold with its own timer.
        /// </summary>
        public static void updateCARWayPointsList(float gameTime)
        {
            checkListTimer2+= gameTime;
            if (checkListTimer2 <= 1400f)
            {
                return;
            }
            checkListTimer2 = 0;
            int numWP = 0;
            float dist = 1000;
            Vector3 wppos = new Vector3();
            Vector3 playerpos = Game1.Instance.GamePlayer.loadedModel_.Transform.Translation;
            for (int z = 0; z < Game1.Instance.car_waypoints.WayPointsList.Count; z++)
            {
                wppos = Game1.Instance.car_waypoints.WayPointsList[z];
                Vector3.Distance(ref playerpos, ref wppos, out dist);
                if (dist < GlobalVariables.CAR_FarClip && dist > GlobalVariables.CAR_NearClip && numWP < GlobalVariables.CAR_NUM / 2)
                {
                    GlobalVariables.nearCARWaypoints[numWP] = z;
                    numWP++;
                    if (numWP >= GlobalVariables.CAR_NUM / 2)
                    {
                        z = Game1.Instance.car_waypoints.WayPointsList.Count;//stop the loop
                    }
                }
            }
            for (int z = Game1.Instance.car_waypoints.WayPointsList.Count - 1; z > -1; z--)
            {
                wppos = Game1.Instance.car_waypoints.WayPointsList[z];
                Vector3.Distance(ref playerpos, ref wppos, out dist);
                if (dist < GlobalVariables.CAR_FarClip && dist > GlobalVariables.CAR_NearClip && numWP < GlobalVariables.CAR_NUM)
                {
                    GlobalVariables.nearCARWaypoints[numWP] = z;
                    numWP++;
                    if (numWP >= GlobalVariables.CAR_NUM)
                    {
                        z = -1;//stop the loop
                    }
                }
            }
        }


        /// <summary>
        /// Inverting the view matrix gives the camera's world transform. pos points from the object
        /// to the camera, so a positive dot with the camera's forward means the object lies
        /// opposite the view direction. A dot of exactly 0, beside the camera, returns false.
        /// </summary>
        public static bool isBehind(Vector3 ObjPosition)
        {
            Matrix cameraWorldT = Matrix.Invert( Game1.Instance.view);
            Vector3 cameraWorldPosition = cameraWorldT.Translation;
            Vector3 pos = cameraWorldPosition - ObjPosition;
            pos.Normalize();
            float isbehind = Vector3.Dot(cameraWorldT.Forward, pos);
            if (isbehind > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns the raw cosine in -1..1: positive when ObjPosition is behind refObject, negative
        /// in front, near 0 at its side.
        /// </summary>
        public static float isBehindVal(Vector3 ObjPosition, Matrix refObject)
        {
            Vector3 vehiclePosition = (refObject.Translation);
            Vector3 pos = vehiclePosition - ObjPosition;
            pos.Normalize();
            float isbehind = Vector3.Dot(refObject.Forward, pos);
            return isbehind;
        }
        /// <summary>
        /// Replaces the list with NPC_NUM new NPC objects and restarts the creation turn and index
        /// counters for both NPCs and cars.
        /// </summary>
        public static void initNPCs()
        {
            Game1.Instance.newNpcList.Clear();
            for (int z = 0; z < GlobalVariables.NPC_NUM; z++)
            {
                NPC mnpc = new NPC();
                Game1.Instance.newNpcList.Add(mnpc);
            }
            GlobalVariables.currentNPCcreationTurn = 0;
            GlobalVariables.currentNPCindex = 0;
            GlobalVariables.currentCARcreationTurn = 0;
            GlobalVariables.currentCARindex = 0;
        }

        public static void loadNPCs()
        {
            for (int z = 0; z < Game1.Instance.newNpcList.Count; z++)
            {
                // Each NPC is told its own list index.
                Game1.Instance.newNpcList[z].LoadNPC(z);
            }
        }

        /// <summary>
        /// Keeps the out-of-power message running across frames until the HUD's message timer
        /// reaches 0.
        /// </summary>
        static bool bAngelEnded = false;
        /// <summary>
        /// Button checks ask InputState for new presses, so a held button acts once. Back and Y set
        /// the status before the GAME/MINIGAME test. Pressing either one therefore skips the A and
        /// B handling in that frame, and if both are pressed, Y wins.
        /// </summary>
        public static void updateGameInput()
        {
           
            if (GameUtils.ButtonPressed(Buttons.Back))
            {
                Game1.Instance.gameStatus = Game1.GameStatus.TUTORIAL;
            }
            if (GameUtils.ButtonPressed(Buttons.Y))
            {
                Game1.Instance.gameStatus = Game1.GameStatus.MAP;
            }
            if (Game1.Instance.gameStatus == Game1.GameStatus.GAME || Game1.Instance.gameStatus == Game1.GameStatus.MINIGAME)
            {
                // A and B are handled only while at most one screen is on the screen manager.
                if (Game1.Instance.screenManager.GetScreens().Count() <= 1)
                {
                    if (GameUtils.ButtonPressed(Buttons.A))
                    {
                        // Switching to MINIGAME does not end this press, so the mission and attack
                        // branches below still run for the same A press.
                        if (GlobalVariables.bSlotmachAvailable && !Game1.Instance.mission.bActive)
                        {
                            //show slotmachine
                            Game1.Instance.slotMachine.reinit();
                            Game1.Instance.gameStatus = Game1.GameStatus.MINIGAME;
                        }
                        if (!Game1.Instance.mission.bFightStarted)
                        {
                            if (Game1.Instance.bInteractionActive && !Game1.Instance.missionHUD.bVisible)
                            {
                                Game1.Instance.mission.generate(Game1.Instance.bGirl, Game1.Instance.bEvil, Game1.Instance.actualActorName, Game1.Instance.actualMissionType);
                                Game1.Instance.gameStatus = Game1.GameStatus.MESSAGE;
                                Game1.Instance.missionHUD.bVisible = true;
                            }
                        }
                        else
                        {
                            // An energy shot starts only when the player is not attacking, not hit
                            // and not blending animations.
                            if (!Game1.Instance.GamePlayer.bAttacking && !Game1.Instance.GamePlayer.bAttacking2 && !Game1.Instance.GamePlayer.bHit && Game1.Instance.GamePlayer.blendTime == 0.0f)
                            {
                                // The cost drops as the level rises: level 4 costs 11 points,
                                // level 10 costs 5. When the bar empties, it is clamped to 0 and
                                // the message starts in place of the attack.
                                Game1.Instance.mission.angelPoint -= (15 - Game1.Instance.mission.level );
                                if (Game1.Instance.mission.angelPoint <= 0)
                                {
                                    bAngelEnded = true;
                                    Game1.Instance.mission.angelPoint = 0;
                                    Game1.Instance.missionHUD.messageTextActivate();
                                }
                                else
                                {
                                    Game1.Instance.GamePlayer.bAttacking = true;
                                }
                            }
                        }
                    }
                    if (bAngelEnded)
                    {
                        // This runs every frame while the flag is set, whether or not A is
                        // pressed.
                        Game1.Instance.missionHUD.missionTextUpdate(Game1.Instance.GraphicsDevice, 0.1f, "Refill your Angel Power Bar by completing a mission, to execute your Energy Shot again!");
                        if (Game1.Instance.missionHUD.messageTimer == 0)
                        {
                            bAngelEnded = false;
                        }
                    }

                    // The second attack needs the same idle conditions as the energy shot, and the
                    // mission HUD must be hidden.
                    if (GameUtils.ButtonPressed(Buttons.B))
                    {

                        if (!Game1.Instance.missionHUD.bVisible)
                        {
                            if (!Game1.Instance.GamePlayer.bAttacking && !Game1.Instance.GamePlayer.bAttacking2 && !Game1.Instance.GamePlayer.bHit && Game1.Instance.GamePlayer.blendTime == 0.0f)
                            {
                                Game1.Instance.GamePlayer.bAttacking2 = true;
                            }
                        }
                    }
                }
            }

            // X is handled in every status. From level 4 on, with angel points left, it takes the
            // player off the car and starts flight. With none left, it shows the message and sets
            // bTutorial.
            if (GameUtils.ButtonPressed(Buttons.X))
            {
                if (Game1.Instance.mission.level > 3)
                {
                    if (!Game1.Instance.GamePlayer.bHit)
                    {
                        if (Game1.Instance.mission.angelPoint > 0)
                        {
                            if (GlobalVariables.bOnCar)
                            {
                                GlobalVariables.bOnCar = false;
                            }
                            GlobalVariables.bFlying = true;
                        }
                        else
                        {
                            Game1.Instance.missionHUD.messageTextActivate();
                            Game1.Instance.GamePlayer.bTutorial = true;
                        }
                    }
                }
            }

            if (GameUtils.ButtonPressed(Buttons.DPadUp))
            {
                // Resetting the blender when toggling the car keeps the previous mode's animation
                // blend from carrying over.
                if (!GlobalVariables.bFlying && GlobalVariables.bCarAvailable)
                {
                    GlobalVariables.bOnCar = !GlobalVariables.bOnCar;
                    Game1.Instance.GamePlayer.blender_.Reset();
                }
            }
            if (GameUtils.ButtonPressed(Buttons.RightShoulder))
            {
                GlobalVariables.bFPS = !GlobalVariables.bFPS;
            }
        }

        /// <summary>
        /// Returns null for any index outside the array, negative ones included.
        /// </summary>
        public static IBlendedAnimation GetBlended(int ix, IBlendedAnimation[] blendedL_)
        {
            if (ix >= 0 && ix < blendedL_.Length)
            {
                return blendedL_[ix];
            }
            else
            {
                return null;
            }
        }
        static Random rand = new Random();

        public static InputState inputG = new InputState();
        public static PlayerIndex? controllingPlayer;
        /// <summary>
        /// Overwritten by every input wrapper call with the index InputState reports, so it holds
        /// the result of the latest query.
        /// </summary>
        public static PlayerIndex playerIndex;
        public static PlayerIndex? ControllingPlayer
        {
            get { return controllingPlayer; }
            internal set { controllingPlayer = value; }
        }
        public static bool ButtonPressed(Buttons b)
        {
            return inputG.IsNewButtonPress(b, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// The stick and trigger wrappers return InputState's values for the controlling player,
        /// and each one overwrites playerIndex.
        /// </summary>
        public static Vector2 StickLeftMoved()
        {
            return inputG.IsStickLeftMoved(controllingPlayer, out playerIndex);
        }
        public static Vector2 StickRightMoved()
        {
            return inputG.IsStickRightMoved(controllingPlayer, out playerIndex);
        }
        public static float LeftTriggerLen()
        {
            return inputG.IsLeftTrigger(controllingPlayer, out playerIndex);
        }
        public static float RightTriggerLen()
        {
            return inputG.IsRightTrigger(controllingPlayer, out playerIndex);
        }
    }
}
