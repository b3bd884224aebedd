/*
 * Drives one traffic car along a loop of shared waypoints, animates and draws it, and handles its
 * encounters with other cars, NPCs and the player. CAR_load picks a model, builds the animation
 * blender and places the car with CAR_respawn. After that, CAR_update runs once per frame: it
 * picks a target, turns and moves the car, checks it against other cars, NPCs and the player, and
 * may respawn it. CAR_updateAnim advances the blender and CAR_DrawShadowMP draws a projected
 * shadow. Most state is shared through Game1.Instance and GlobalVariables: the car and NPC lists,
 * the waypoints, the horn sound and the flags for riding a car.
 */
#region usings
using System;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using KiloWatt.Animation;
using KiloWatt.Animation.Animation;
using KiloWatt.Animation.Graphics;
using System.Collections.Generic;
#endregion

namespace DraroRia
{
    // Represents a traffic car
    public class CAR
    {
        /// <summary>
        /// Public because other cars read its Transform.Translation in their collision pass, and
        /// because the shadow pass swaps its Transform for a while.
        /// </summary>
        public ModelDraw CAR_loadedModel_;
        // Animation data
        BoundingSphere CAR_modelSize_;
        AnimationSet CAR_animations_;
        /// <summary>
        /// Only the first two slots are filled by CAR_loadAnims. Index 0 is the idle animation and
        /// index 1 is the driving one; any other slots stay null.
        /// </summary>
        AnimationInstance[] CAR_instances_;
        IBlendedAnimation[] CAR_blended_;
        AnimationBlender CAR_blender_;

        // logic/state variables
        int CAR_curAnimationInstance_ = -1;
        /// <summary>
        /// The animation wanted for this frame. CAR_update resets it to the current one, the
        /// waypoint and idle steps may change it, and CAR_changeAnim applies it. CAR_updatePosition
        /// also reads it: the car moves only while it is 1.
        /// </summary>
        int newCAR_curAnimationInstance_ = -1;
        /// <summary>
        /// True while the car is heading for CAR_TargetPointIndex. CAR_isWaypointReached clears it
        /// near the target, so the next update picks the following waypoint.
        /// </summary>
        bool CAR_occupied;
        public int CAR_TargetPointIndex;
        /// <summary>
        /// Zero means the car may pick a new waypoint. Any other value means it is paused:
        /// CAR_updateIdle counts it up until it passes 4.5 and then resets it to zero.
        /// </summary>
        float CAR_WaitTimer;
        /// <summary>
        /// Builds up in milliseconds times three while the car is pushed apart from other cars, and
        /// is only reset by CAR_respawn. Once it passes 2500, CAR_updateRespawn sets off an
        /// explosion and respawns the car.
        /// </summary>
        float CAR_ExplosionTimer;
        /// <summary>
        /// Starts true and is cleared by the first CAR_respawn, which CAR_load calls. The car and
        /// NPC collision passes are skipped while it is set.
        /// </summary>
        bool bJustSpawned = true;
        float CarHeight;
        /// <summary>
        /// Set by CAR_stop and by the NPC collision pass. It blocks new player hits, makes the car
        /// open to riding in CAR_updateSurf, and shields it from being pushed by other cars.
        /// </summary>
        bool bStoppedByPlayer = false;
        public int CarIndex;
        System.Random rand;
        float CAR_Rot;
        Matrix NextRotation = new Matrix();
        Matrix TranslationMatrix = new Matrix();
        Matrix RotationMatrix = new Matrix();

        /// <summary>
        /// The horn pitch used when this car honks. CAR_load sets it from the model variant.
        /// </summary>
        float carPitch = 1f;

        // Initialize the car object
        public void CAR_load(int i)
        {
             string filename1 = "car01";
             string filename2 = "car02";
             string filename3 = "car03";
             string filename4 = "car04";
             string filename5 = "car05";
            
            this.CarIndex = i;
            int variant = 0;
            this.rand = new System.Random();
            // The variant comes from a global counter shared by all cars, so successive loads
            // cycle through the models 0, 1, 2, 3, 4, 0 and so on. Each wrap from 4 back to 0
            // counts one more creation turn.
            variant = GlobalVariables.currentCARindex;
            GlobalVariables.currentCARindex++;
            if(GlobalVariables.currentCARindex>4)
            {
                GlobalVariables.currentCARcreationTurn++;
                GlobalVariables.currentCARindex = 0;
            }

            bStoppedByPlayer = false;
            switch (variant)
            {
                case 0:
                    CAR_loadedModel_ = new ModelDraw(Game1.Instance.gameContent.Load<Model>(filename1), Path.GetFileName(filename1));
                    break;
                case 1:
                    CAR_loadedModel_ = new ModelDraw(Game1.Instance.gameContent.Load<Model>(filename2), Path.GetFileName(filename2));
                    break;
                case 2:
                    CAR_loadedModel_ = new ModelDraw(Game1.Instance.gameContent.Load<Model>(filename3), Path.GetFileName(filename3));
                    break;
                case 3:
                    CAR_loadedModel_ = new ModelDraw(Game1.Instance.gameContent.Load<Model>(filename4), Path.GetFileName(filename4));
                    break;
                case 4:
                    CAR_loadedModel_ = new ModelDraw(Game1.Instance.gameContent.Load<Model>(filename5), Path.GetFileName(filename5));
                    break;
                // Any counter value outside 0 to 4 falls back to the car04 model.
                default:
                    CAR_loadedModel_ = new ModelDraw(Game1.Instance.gameContent.Load<Model>(filename4), Path.GetFileName(filename4));
                    break;
            }
            // The horn pitch drops with the variant: variant 0 gives 1, variant 1 gives 0.5 and
            // variant 4 gives 0.2.
            carPitch = 1f/(variant+1);
            CAR_loadedModel_.Attach(Game1.Instance);
            CAR_blender_ = new AnimationBlender(CAR_loadedModel_.Model, CAR_loadedModel_.Name);
            CAR_loadedModel_.CurrentAnimation = CAR_blender_;
            CAR_modelSize_ = CAR_loadedModel_.Bounds;
            CAR_animations_ = null;
            // Puts the model far off at first. CAR_respawn, called at the end of this method,
            // replaces the whole Transform with a waypoint position.
            CAR_loadedModel_.Transform = CAR_loadedModel_.Transform * Matrix.CreateTranslation(new Vector3(15000.0f,CarHeight, 15000.0f));
            CAR_loadAnims();
            // Must come after CAR_loadAnims and the model setup, because respawning reads and
            // writes CAR_loadedModel_.Transform and clears bJustSpawned.
            CAR_respawn(Game1.Instance.GamePlayer.loadedModel_.Transform.Translation);
        }

        // Load the animations for this car
        private void CAR_loadAnims()
        {
            CAR_curAnimationInstance_ = -1;
            CAR_instances_ = null;
            CAR_blended_ = null;
            // The animation set, if any, is stored in the model's Tag dictionary under
            // "AnimationSet". If the tag or the key is missing, the instance arrays stay null.
            Dictionary<string, object> tag = CAR_loadedModel_.Model.Tag as Dictionary<string, object>;
            object value = null;
            if (tag != null)
            {
                tag.TryGetValue("AnimationSet", out value);
            }
            CAR_animations_ = value as AnimationSet;

            if (CAR_animations_ != null)
            {
                // Create an array of instances and blended animations
                // sized for the number of loaded animations
                CAR_instances_ = new AnimationInstance[CAR_animations_.NumAnimations];
                CAR_blended_ = new IBlendedAnimation[CAR_instances_.Length];

                // The instance objects can be created from the animation objects
                int i = 0;
                foreach (Animation a in CAR_animations_.Animations)
                {
                    // Only the first two animations get instances and blended wrappers. Later
                    // slots stay null, so only the indices 0 and 1 may be requested.
                    if (i < 2)
                    {
                        CAR_instances_[i] = new AnimationInstance(a);

                        // blended animation can be created from the animation instances
                        CAR_blended_[i] = AnimationBlender.CreateBlendedAnimation(CAR_instances_[i]);
                    }
                    i++;
                }
            }
        }

        // update the animation state of this car
        public void CAR_updateAnim(GameTime gameTime)
        {
            // protect the animations from lag spikes
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Caps a frame's step at 0.1 s, so a long stall advances the animation by at most 0.1
            // s.
            if (elapsed > 0.1f)
            {
                elapsed = 0.1f;
            }

            // advance the animation blender if we have one
            if (CAR_blender_ != null)
            {
                CAR_blender_.Advance(elapsed);
            }
        }

        // get the car's transform turned to face the target point
        private Matrix CAR_getNewFaceVector(Vector3 TargetPoint)
        {
            // The vector points from the target back to the car, so after it is assigned, Forward
            // faces away from the target. CAR_updatePosition moves the car by subtracting Forward,
            // which carries it toward the target.
            Vector3 vectorToFace = CAR_loadedModel_.Transform.Translation - TargetPoint;
            vectorToFace.Normalize();


            Matrix localWorld = CAR_loadedModel_.Transform;
            // Nudges a copy of the position a little along Forward. Callers in this class read
            // only Forward and Right of the result.
            localWorld.Translation -= localWorld.Forward * 0.0014285714285714284f;
            localWorld.Forward = vectorToFace;
            // Right is rebuilt from the new Forward and world up. Up is left as it was in the
            // copied transform.
            localWorld.Right = (Vector3.Normalize(Vector3.Cross(localWorld.Forward, Vector3.Up)));

            return localWorld;
        }
        // Updates the state of the car
        public void CAR_update(GameTime gameTime)
        {
            //new animation to be used is assumed to be the same as currently being used
            //this will be updated below if we are in a new state...
            float distanceToNext;
            // Defaults to no change of animation. The waypoint and idle steps below overwrite it
            // when the car's state changes.
            newCAR_curAnimationInstance_ = CAR_curAnimationInstance_;
            bool bTargetIndexAdded = false;

            // A car still heading to its target skips this block. A free car either takes the next
            // waypoint, if its wait timer is zero, or keeps idling.
            if (!CAR_occupied)
            {
                if (CAR_WaitTimer == 0)
                    CAR_setNextWaypoint(ref bTargetIndexAdded);
                else CAR_updateIdle((float)gameTime.ElapsedGameTime.TotalSeconds);
            }
            
            CAR_changeAnim();
            distanceToNext = CAR_updateRotation();
            CAR_updatePosition(distanceToNext);
            // Uses the target index as it stands after any advance above. The result stays true
            // unless the car is within 1.8 of the target.
            CAR_occupied = CAR_isWaypointReached(CAR_TargetPointIndex);

            // The car pass gets milliseconds and the NPC pass gets seconds. The explosion
            // threshold of 2500 depends on the car pass getting milliseconds.
            CAR_updateCarsCollisions((float)gameTime.ElapsedGameTime.TotalMilliseconds);
            CAR_updateNpcCollisions((float)gameTime.ElapsedGameTime.TotalSeconds);
            distanceToNext = CAR_updatePlayerCollision(gameTime.ElapsedGameTime.TotalSeconds);
            CAR_updateSurf(distanceToNext);

            //in case this car started going forward toward a target that was added
            //want to check it again since it's time to update (and distance to nextWayPoint can change a lot)
            if (bTargetIndexAdded) //in case player had stopped it
                CAR_TargetPointIndex = Game1.Instance.car_waypoints.GetPrevWaypoint(CAR_TargetPointIndex);

            // The distance passed in is the distance to the player, returned by
            // CAR_updatePlayerCollision, not to the waypoint.
            CAR_updateRespawn(distanceToNext);
        }

        // If we need a new animation update the blender.
        protected void CAR_changeAnim()
        {
            if (newCAR_curAnimationInstance_ != CAR_curAnimationInstance_)
            {
                CAR_curAnimationInstance_ = newCAR_curAnimationInstance_;

                // The initial time for this animation is mapped to 
                // the current effective time for the previous animation.
                if (CAR_curAnimationInstance_ > 0)
                {
                    // Starts the new animation at the time of the one below it, so switching from
                    // idle (0) to driving (1) carries the clip time over. No copy happens when
                    // switching down to 0.
                    CAR_instances_[CAR_curAnimationInstance_].Time = 
                        CAR_instances_[CAR_curAnimationInstance_ - 1].Time;
                }

                // Blends over 0.30 s. GameUtils.GetBlended is given the index above the current
                // one and the current index.
                CAR_blender_.TransitionAnimations(
                    GameUtils.GetBlended(CAR_curAnimationInstance_ + 1, CAR_blended_),
                    GameUtils.GetBlended(CAR_curAnimationInstance_, CAR_blended_), 0.30f);
            }
        }

        /// <summary>
        /// The given time is the starting value of the wait timer, which CAR_updateIdle counts up
        /// to 4.5. For example, CAR_stop(2.7) pauses for about 1.8 s, and a frame time of about
        /// 0.017 pauses for about 4.5 s. A time of exactly 0 leaves the timer at zero, so the car
        /// picks its next waypoint on the next update.
        /// </summary>
        public void CAR_stop(double time)
        {
            bStoppedByPlayer = true;
            CAR_occupied = false;
            CAR_WaitTimer = (float)time;
        }

        // initialize a car
        protected void CAR_respawn(Vector3 nextCARPos)
        {
            // The first respawn, from CAR_load, turns on the collision passes for this car.
            if (bJustSpawned)
                bJustSpawned = false;
            CAR_occupied = false;

            // The start waypoint is a precomputed entry looked up by CarIndex, not a point near
            // nextCARPos. The car is placed at its X and Z at height CarHeight.
            CAR_TargetPointIndex = Game1.Instance.car_waypoints.GetRandomBestNearPoint(CarIndex);
            CAR_loadedModel_.Transform = Matrix.CreateTranslation(new Vector3(Game1.Instance.car_waypoints.WayPointsList[CAR_TargetPointIndex].X, CarHeight, Game1.Instance.car_waypoints.WayPointsList[CAR_TargetPointIndex].Z));
            int CAR_NextPointIndex = Game1.Instance.car_waypoints.GetNextWaypoint(CAR_TargetPointIndex);
            NextRotation = CAR_getNewFaceVector(Game1.Instance.car_waypoints.WayPointsList[CAR_NextPointIndex]);
            // The new Transform is a pure translation, so this is the whole turn needed to face
            // the next waypoint. It is applied at once here, not spread over frames.
            CAR_Rot = GameUtils.GetSignedAngleBetween2DVectors(this.CAR_loadedModel_.Transform.Forward, NextRotation.Forward, NextRotation.Right);
            TranslationMatrix = CAR_loadedModel_.Transform;
            RotationMatrix = Matrix.CreateRotationY(CAR_Rot);

            // With the rotation on the left, the car turns about its own origin before it is
            // placed at the waypoint.
            CAR_loadedModel_.Transform = RotationMatrix * TranslationMatrix;


            // reset explosion timer
            CAR_ExplosionTimer = 0;
        }

        /// <summary>
        /// Draws a flattened copy of the car as its shadow. The model's Transform is swapped for a
        /// shadow projection onto a flat plane at the car's base, the scene is drawn with black
        /// lights and half-alpha black fog, and the original Transform is put back. It overwrites
        /// the shared drawDetails_ and Game1.Instance.wallPlane.
        /// </summary>
        public void CAR_DrawShadowMP(Matrix ViewInv, Matrix View, Matrix Projection)
        {
            DrawDetails dd = Game1.Instance.drawDetails_;

            dd.dev = Game1.Instance.device;
            dd.fogColor = new Vector4(0.0f, 0.0f, 0.0f, 0.5f);
            dd.fogDistance = 0;
            dd.lightAmbient = new Vector4(0, 0, 0, 1);
            dd.lightDiffuse = new Vector4(0, 0, 0, 0);
            dd.lightDir = Game1.Instance.lightDirection;
            dd.viewInv = ViewInv;
            dd.viewProj = View * Projection;
            dd.world = Matrix.Identity;

            // All three points share one height, 0.005 above the car's base (Y minus CarHeight),
            // so the plane is level and the shadow sits just above the ground.
            Game1.Instance.wallPlane = new Plane(new Vector3(-200, CAR_loadedModel_.Transform.Translation.Y - this.CarHeight + 0.005f, 0),
                new Vector3(0, CAR_loadedModel_.Transform.Translation.Y - this.CarHeight + 0.005f, -200), new Vector3(200, CAR_loadedModel_.Transform.Translation.Y - this.CarHeight + 0.005f, 200));

            Matrix oldtransform = CAR_loadedModel_.Transform;
            // Projects every vertex along lightDir onto that plane after the car's own transform.
            Matrix newTransform = oldtransform *
                Matrix.CreateShadow(dd.lightDir, Game1.Instance.wallPlane);
            CAR_loadedModel_.Transform = newTransform;

            // Prepare the model's scenes for drawing and draw end
            CAR_loadedModel_.ScenePrepare(dd);
            // The transparent pass runs only when SceneDraw returns true.
            if (CAR_loadedModel_.SceneDraw(dd, 0))
            {
                CAR_loadedModel_.SceneDrawTransparent(dd, 0);
            }

            // Resume the original world transform
            CAR_loadedModel_.Transform = oldtransform;
        }

        /// <summary>
        /// Advances the target with wrap-around, marks the car as occupied and asks for the driving
        /// animation (1).
        /// </summary>
        private void CAR_setNextWaypoint(ref bool bTargetIndexAdded)
        {
            int index = Game1.Instance.car_waypoints.GetNextWaypoint(CAR_TargetPointIndex);
            CAR_TargetPointIndex = index;
            // Only an advance that ends a player stop is flagged. CAR_update then steps that
            // advance back at the end of the frame.
            if (this.bStoppedByPlayer)
                bTargetIndexAdded = true;
            bStoppedByPlayer = false;
            CAR_occupied = true;
                // This request is applied by CAR_changeAnim in the same update and also lets
                // CAR_updatePosition move the car this frame.
                newCAR_curAnimationInstance_ = 1;
        }

        /// <summary>
        /// Keeps the idle animation (0) while the wait timer counts up in seconds.
        /// </summary>
        private void CAR_updateIdle(float time)
        {
            newCAR_curAnimationInstance_ = 0;
            CAR_WaitTimer += time;
            // Past 4.5 the timer returns to zero, and the next update picks a waypoint.
            if (CAR_WaitTimer> 4.5f)
            {
                CAR_WaitTimer=0;
            }
        }

        private float CAR_updateRotation()
        {
            float distanceToNext = 1000;
            Vector3 pos;

            pos = CAR_loadedModel_.Transform.Translation;
            Vector3 target = Game1.Instance.car_waypoints.WayPointsList[CAR_TargetPointIndex];
            Vector3.Distance(ref pos, ref target, out distanceToNext);

            NextRotation = CAR_getNewFaceVector(Game1.Instance.car_waypoints.WayPointsList[CAR_TargetPointIndex]);
            CAR_Rot = GameUtils.GetSignedAngleBetween2DVectors(this.CAR_loadedModel_.Transform.Forward, NextRotation.Forward, NextRotation.Right);
            // Turns only a fifteenth of the remaining angle per frame, so heading changes ease in
            // over many frames. For example, a 30-degree gap gives a 2-degree turn this frame.
            CAR_Rot /= 15.0f;
            // A paused car does not turn.
            if (CAR_WaitTimer!=0)
                CAR_Rot = 0;
            return distanceToNext;
        }

        private void CAR_updatePosition(float distanceToNext)
        {
            TranslationMatrix = CAR_loadedModel_.Transform;
            RotationMatrix = Matrix.CreateRotationY(CAR_Rot);
            // The car moves only when driving is requested this frame. The step is per update
            // call, not per second.
            if (this.newCAR_curAnimationInstance_ == 1)
            {
                float transVal = 0;
                // Within 6.8 of the target the step is 0.06285714, otherwise 0.14666668. When
                // GlobalVariables.bAlluvion is set, both are halved, for example to 0.07333334 far
                // away.
                if (distanceToNext < 6.8)
                {
                    transVal = 0.06285714f;
                }
                else
                {
                    transVal = 0.14666668f;
                }
                if (GlobalVariables.bAlluvion)
                    transVal *= 0.5f;
                TranslationMatrix.Translation -= TranslationMatrix.Forward * transVal;
            }


            // Applies this frame's yaw in the car's own space, so it turns around its own origin.
            TranslationMatrix = RotationMatrix * TranslationMatrix;
            CAR_loadedModel_.Transform = TranslationMatrix;
        }

        private bool CAR_isWaypointReached(int CAR_TargetPointIndex)
        {
            float distanceToNext = 1000;
            Vector3 pos;
            // Starts from the current occupied flag, so this method can only clear it, never set
            // it.
            bool bWaypointReached = CAR_occupied;

            pos = CAR_loadedModel_.Transform.Translation;
            Vector3 target = Game1.Instance.car_waypoints.WayPointsList[CAR_TargetPointIndex];
            Vector3.Distance(ref pos, ref target, out distanceToNext);

            // Within 1.8 of the target counts as reached, and the car becomes free to pick its
            // next waypoint.
            if (distanceToNext < 1.8f)
            {
                bWaypointReached = false;
            }
            return bWaypointReached;
        }

        private void CAR_updateCarsCollisions(float time)
        {
            float distanceToNext = 1000;
            Vector3 pos, pos1 = Vector3.Zero;
            pos = CAR_loadedModel_.Transform.Translation;

            // The list holds every car. This car is skipped by the pos != pos1 check, as is any
            // car at exactly the same position.
            if (!bJustSpawned)
            {
                //for all cars
                for (int i = 0; i < Game1.Instance.newCarList.Count; i++)
                {
                    pos1 = Game1.Instance.newCarList[i].CAR_loadedModel_.Transform.Translation;

                    Vector3.Distance(ref pos, ref pos1, out distanceToNext);

                    // forceDir points from the other car to this one. A dot of 0.8 or more with
                    // Forward means the other car lies roughly along -Forward, the way this car
                    // drives, so it is ahead.
                    if (pos != pos1)
                    {
                        Vector3 forceDir = Vector3.Subtract(pos, pos1);
                        forceDir.Normalize();
                        float dot = Vector3.Dot(CAR_loadedModel_.Transform.Forward, forceDir);
                        
                        float offset = 1.7f;
                        // A car ahead is checked within 5.6 (2 × 2.8). Any other car is checked
                        // within 3.4 (2 × 1.7).
                        if (dot >= 0.8)
                        {
                            offset = 2.8f;
                        }

                        if (distanceToNext < offset * 2)
                        {
                            if (dot >= 0.8)
                            {
                                // If the car ahead is bound for the same waypoint or the next
                                // index, this car waits about 1.8 s and is not pushed.
                                if (Game1.Instance.newCarList[i].CAR_TargetPointIndex == this.CAR_TargetPointIndex ||
                                Game1.Instance.newCarList[i].CAR_TargetPointIndex == this.CAR_TargetPointIndex + 1)
                                {
                                    // The timer starts at 2.7 and reaches 4.5 after about 1.8 s of
                                    // idling.
                                    this.CAR_stop(2.7f);
                                    continue;
                                }
                            }

                            // Only this car moves, and only when the other car is not held by a
                            // player stop.
                            if (Game1.Instance.newCarList[i].bStoppedByPlayer == false)
                            {
                                Vector2 dir = new Vector2(CAR_loadedModel_.Transform.Translation.X - Game1.Instance.newCarList[i].CAR_loadedModel_.Transform.Translation.X,
                                                                CAR_loadedModel_.Transform.Translation.Z - Game1.Instance.newCarList[i].CAR_loadedModel_.Transform.Translation.Z);


                                // The push is skipped if the two cars line up exactly on the X or
                                // Z axis.
                                if (dir.X != 0 && dir.Y != 0)
                                {
                                    float len = dir.Length();
                                    // Scales dir to the overlap length, 2·offset minus the
                                    // distance. The next step halves it, and the line after adds
                                    // 6.2857 percent. For example, offset 1.7 at a distance of 3
                                    // gives an overlap of 0.4, a half of 0.2 and a push of about
                                    // 0.2126.
                                    len = ((offset + offset) - len) / len;
                                    dir = Vector2.Multiply(dir, len);

                                    len = offset / (offset + offset);

                                    dir = Vector2.Multiply(dir, len);
                                    Vector3 trans = new Vector3(dir.X, 0, dir.Y);

                                    trans += trans * 0.06285714f;

                                    CAR_loadedModel_.Transform *= Matrix.CreateTranslation(trans);
                                    // At about 16.7 ms per frame this adds about 50, so about 50
                                    // frames of overlap push the timer past 2500.
                                    CAR_ExplosionTimer += time * 3;
                                }
                            }
                        }
                    }
                }
            }
        }

        private void CAR_updateNpcCollisions(float time)
        {
            float distanceToNext = 1000;
            Vector3 pos, pos1 = Vector3.Zero;
            pos = CAR_loadedModel_.Transform.Translation;
            // Only NPCs with vertPos 0 are checked, within 2.8 and not at exactly the car's
            // position.
            if (!bJustSpawned)
            {
                for (int i = 0; i < Game1.Instance.newNpcList.Count; i++)
                {
                    if (Game1.Instance.newNpcList[i].vertPos == 0)
                    {
                        pos1 = Game1.Instance.newNpcList[i].NPC_loadedModel_.Transform.Translation;
                        Vector3.Distance(ref pos, ref pos1, out distanceToNext);

                        if (distanceToNext < 2.8f && pos != pos1)
                        {
                            Vector3 forceDir = pos - pos1;
                            forceDir.Normalize();
                            float dot = Vector3.Dot(CAR_loadedModel_.Transform.Forward, forceDir);
                            // An NPC that is not ahead of the car (dot below 0.8) is made to wait,
                            // with its timer set to this frame's seconds.
                            if (dot < 0.8)
                            {
                                Game1.Instance.newNpcList[i].NPC_occupied = false;
                                Game1.Instance.newNpcList[i].bStoppedByPlayer = true;
                                Game1.Instance.newNpcList[i].NPC_WaitTimer = time;
                            }
                            else 
                            if (dot > 0)
                            {
                                // An NPC ahead stops the car as CAR_stop would, with a wait of
                                // about 4.5 s.
                                CAR_occupied = false;
                                this.bStoppedByPlayer = true;
                                this.CAR_WaitTimer = time;

                                forceDir = pos1 - pos;
                                Vector3 force = new Vector3(forceDir.X, 0, forceDir.Z);
                                force.Normalize();

                                // Pushes the NPC away from the car in X and Z by dot/30 per frame,
                                // which is between about 0.027 and 0.033.
                                dot /= 30;
                                force = new Vector3(force.X * dot, 0, force.Z * dot);
                                Game1.Instance.newNpcList[i].NPC_loadedModel_.Transform *= Matrix.CreateTranslation(force);


                                pos1 = Game1.Instance.GamePlayer.loadedModel_.Transform.Translation;
                                Vector3.Distance(ref pos, ref pos1, out distanceToNext);

                                GameSound.soundClacsonInstance.Pitch = this.carPitch;
                                // Horn is louder the nearer the player: at 5 units the volume is
                                // 0.2 + 0.2 = 0.4, and it is at most 1.
                                GameSound.soundClacsonInstance.Volume = Math.Min(1f, 0.2f + 1 / distanceToNext);
                                GameSound.soundClacsonInstance.Play();
                            }
                        }
                    }
                }
            }
        }

        private float CAR_updatePlayerCollision(double time)
        {
            float distanceToNext = 1000;
            Vector3 pos, pos1;
            pos = CAR_loadedModel_.Transform.Translation;
            pos1 = Game1.Instance.GamePlayer.loadedModel_.Transform.Translation;
            Vector3.Distance(ref pos, ref pos1, out distanceToNext);
            // A car already stopped by the player, or a player riding a car, gets no new hit. The
            // hit check needs the player within 2.8.
            if (!bStoppedByPlayer && distanceToNext < 2.8f && GlobalVariables.bOnCar == false)
            {
                // The hit, with a full-volume horn and the player's hit flag, happens only when
                // GameUtils.isBehindVal returns more than 0.8. Otherwise, within 2.0, the car just
                // stops without hitting.
                if (GameUtils.isBehindVal(Game1.Instance.GamePlayer.loadedModel_.Transform.Translation, this.CAR_loadedModel_.Transform) > 0.8f)
                {
                    GameSound.soundClacsonInstance.Pitch = this.carPitch;
                    GameSound.soundClacsonInstance.Volume = 1;
                    GameSound.soundClacsonInstance.Play();

                    Game1.Instance.GamePlayer.bHit = true;
                    GameSound.soundPlayerhitInstance.Play();
                    // Passes the frame's seconds, so the car waits about 4.5 s.
                    this.CAR_stop(time);
                }
                else if (!GlobalVariables.bOnCar && distanceToNext < 2.0f)
                    this.CAR_stop(time);
            }
            // Returned in every case. CAR_updateSurf and CAR_updateRespawn use it as the distance
            // to the player.
            return distanceToNext;

        }

        private void CAR_updateSurf(float distanceToNext)
        {
            // Inside 2.8, the car becomes the one the player may ride only if it is stopped by the
            // player, the player is not already on a car, the mission level is above 1 and the
            // player's blendTime is zero. If these fail, the flags are left as they are.
            if (distanceToNext < 2.8f)
            {
                if (!GlobalVariables.bOnCar && this.bStoppedByPlayer && Game1.Instance.mission.level > 1 && Game1.Instance.GamePlayer.blendTime == 0)
                {
                    GlobalVariables.bCarAvailable = true;
                    GlobalVariables.CarAvIndex = CarIndex;
                }
            }
            else if (GlobalVariables.CarAvIndex == this.CarIndex)
            {
                // Leaving range clears the availability only if this car is the one recorded, so
                // it does not undo another car's claim.
                GlobalVariables.bCarAvailable = false;
                GlobalVariables.CarAvIndex = -1;
            }
        }

        private void CAR_updateRespawn(float distanceToNext)
        {
            //in case the car is too far from the player or jammed for too long, we respawn it
            if (distanceToNext > GlobalVariables.CAR_FarClip || CAR_ExplosionTimer > 2500)
            {
                // The boom position is read before CAR_respawn moves the car.
                if (CAR_ExplosionTimer > 2500)
                {
                    GlobalVariables.bBoomOn = true;
                    GlobalVariables.BoomPos = this.CAR_loadedModel_.Transform.Translation;
                }
                CAR_respawn(Game1.Instance.GamePlayer.loadedModel_.Transform.Translation);
            }
        }
        #region properties
        #endregion properties
    }
}
