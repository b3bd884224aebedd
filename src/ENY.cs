/*
 * Runs one enemy character. LoadENY loads its model, places it at the waypoint nearest the player
 * and builds animation instances. Each frame ENY_update either hands control to ENY_escape, which
 * walks waypoint to waypoint while the mission's following flag is set, or runs a state machine.
 * That state machine picks animation index 3 while hit, 1 while kicking, 2 while following and 0
 * otherwise. It then runs ENY_animUpdate to blend to the chosen animation and ENY_collisionUpdate
 * for floor height, pushes, incoming hits and death. Enemies coordinate through the player's
 * shared bAttacked and bHit flags, so LoadENY must run before any update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using KiloWatt.Animation;
using KiloWatt.Animation.Animation;
using KiloWatt.Animation.Graphics;
using System.IO;
using DraroRia;


namespace DraroRia
{
    public class ENY
    {
        /// <summary>
        /// -1 means nothing is playing yet, so the first ENY_animUpdate always sees a change and
        /// starts a transition.
        /// </summary>
        private int ENY_curAnimationInstance_ = -1;


        public ModelDraw ENY_loadedModel_;

        /// <summary>
        /// Once the enemy is farther than this from the player, ENY_collisionUpdate calls ENY_dead.
        /// </summary>
        private float FarClip = 50f;

        

        BoundingSphere ENY_modelSize_;
        AnimationSet ENY_animations_;
        AnimationInstance[] ENY_instances_;
        IBlendedAnimation[] ENY_blended_;
        AnimationBlender ENY_blender_;


        /// <summary>
        /// Index into Game1.Instance.waypoints.WayPointsList of the point ENY_escape walks toward.
        /// </summary>
        public int ENY_TargetPointIndex = 0;
        public float ENY_WaitTimer = 0;
        /// <summary>
        /// Milliseconds since the last floor-height query; ENY_escape and ENY_collisionUpdate both
        /// use it and reset it after 100 ms.
        /// </summary>
        float tempTimer = 0;
        /// <summary>
        /// Last floor height from the collision query; every movement step overwrites the model's Y
        /// with it.
        /// </summary>
        public float vertPos = 0;
        public bool bAlive = false;
        /// <summary>
        /// Step length per frame along the negative Forward in ENY_escape, which switches it to
        /// about half while any NPC is hit.
        /// </summary>
        public float speed = 0.07692308f;

        /// <summary>
        /// Milliseconds spent more than 1 unit from the player; following starts above 400. A
        /// blocked enemy gets -2000 here, so it stands for 2400 ms before following again.
        /// </summary>
        float idleTimer = 0;
        /// <summary>
        /// Set when a kick starts, and cleared by on_KickEnded, by the player moving beyond 5 units
        /// or by ENY_dead.
        /// </summary>
        bool bAttacking = false;
        /// <summary>
        /// While set, the enemy plays the hit animation and neither follows nor attacks.
        /// </summary>
        bool bHit = false;
        /// <summary>
        /// Milliseconds in the hit state; it is cleared after 3000 ms unless on_HitEnded clears it
        /// first.
        /// </summary>
        float hitTimer = 0;
        /// <summary>
        /// Counts hits taken; the fifth and later hits start deadTimer.
        /// </summary>
        int hitCounter = 0;
        /// <summary>
        /// False means ENY_escape picks the next waypoint on its next step; it is set false once
        /// within 0.8 units of the target.
        /// </summary>
        public bool ENY_onWayPoint = false;

        /// <summary>
        /// Guards a one-time rewind of the hit or kick animation clock at the start of that state.
        /// </summary>
        bool bResetted = false;
        /// <summary>
        /// A non-zero value means a cooldown is running; within 1 unit of the player it counts up
        /// in milliseconds and returns to 0 after 300. Adding 0.01 elsewhere just makes it non-zero
        /// so the cooldown begins.
        /// </summary>
        float reAttackTimer = 0;
        /// <summary>
        /// Set once a kick has damaged the player, so one kick lands at most one hit.
        /// </summary>
        bool bAttackDone = false;

        /// <summary>
        /// Seconds since the last animation switch, with 0 meaning no transition is running; it
        /// resets after 0.4 s, the transition length.
        /// </summary>
        float blendTime = 0;

        /// <summary>
        /// Milliseconds accumulated while blocked by another enemy during following; it is not
        /// cleared when the block ends.
        /// </summary>
        float collisionTimer = 0;

        /// <summary>
        /// Animation index requested this frame; ENY_animUpdate compares it with the current one.
        /// </summary>
        int newENY_curAnimationInstance_ = -1;

        /// <summary>
        /// Milliseconds since the last wall check in ENY_collisionUpdate, which runs every 200 ms.
        /// </summary>
        float tempTimer2 = 0;

        /// <summary>
        /// Once above 0 it counts milliseconds, and ENY_dead runs after 700.
        /// </summary>
        public float deadTimer = 0;

        Random rand = new Random();


        /// <summary>
        /// Order matters: the blender must exist before animations are loaded, and the start
        /// position is taken from the waypoint nearest the player.
        /// </summary>
        public void LoadENY()
        {
            //load model and animations
            string chr_fileName = @"man_BadBoy";
            
            ENY_loadedModel_ = new ModelDraw
                                 (Game1.Instance.gameContent.Load<Model>(chr_fileName),
                                  Path.GetFileName(chr_fileName));
            ENY_loadedModel_.Attach(Game1.Instance);

            // The blender becomes the model's current animation, so its Advance calls drive the
            // drawn pose.
            ENY_blender_ = new AnimationBlender(ENY_loadedModel_.Model, ENY_loadedModel_.Name);
            ENY_loadedModel_.CurrentAnimation = ENY_blender_;
            
            ENY_modelSize_ = ENY_loadedModel_.Bounds;

            ENY_animations_ = null;
            
            //set new location to the waypoint nearest to the player.
            int waypoint = Game1.Instance.waypoints.GetNearestWayPoint(Game1.Instance.GamePlayer.loadedModel_.Transform.Translation);

            // Only X and Z of the waypoint are used. Height starts at 0.239 until the first floor
            // query replaces it with vertPos.
            Vector3 pos = Game1.Instance.waypoints.WayPointsList[waypoint];

            // Escape mode starts from the waypoint after the nearest one and moves one further on
            // its first step, because ENY_onWayPoint starts false.
            ENY_TargetPointIndex = Game1.Instance.waypoints.GetNextWaypoint(waypoint);

            // The translation is multiplied onto the existing transform instead of replacing it.
            ENY_loadedModel_.Transform *= Matrix.CreateTranslation(new Vector3(pos.X, 0.239f, pos.Z));

            
            
            LoadENYAnimations();

        }

        /// <summary>
        /// Reads the AnimationSet stored in the model's Tag dictionary. The model must carry at
        /// least four animations, because indices 0 to 3 are played and 1 and 3 get end handlers.
        /// </summary>
        void LoadENYAnimations()
        {
            ENY_curAnimationInstance_ = -1;

            ENY_instances_ = null;
            ENY_blended_ = null;

            Dictionary<string, object> aniModelTag = ENY_loadedModel_.Model.Tag as Dictionary<string, object>;
            object objAnimationSet = null;
            if (aniModelTag != null)
            {
                aniModelTag.TryGetValue("AnimationSet", out objAnimationSet);
            }
            ENY_animations_ = objAnimationSet as AnimationSet;

            // create instances for each animation
            if (ENY_animations_ != null)
            {
                // The arrays are sized to the full animation count, but only the first four
                // entries are filled; later ones stay null.
                ENY_instances_ = new AnimationInstance[ENY_animations_.NumAnimations];
                ENY_blended_ = new IBlendedAnimation[ENY_instances_.Length];
                int i = 0;

                foreach (Animation a in ENY_animations_.Animations)
                {
                    if (i < 4)
                    {
                        ENY_instances_[i] = new AnimationInstance(a);
                        ENY_blended_[i] = AnimationBlender.CreateBlendedAnimation(ENY_instances_[i]);
                    }
                    ++i;
                }
            }

            // The end of the kick (index 1) and of the hit reaction (index 3) feed back into the
            // attack and hit state.
            ENY_instances_[1].EndReached += new AnimationInstanceNotify(on_KickEnded);
            ENY_instances_[3].EndReached += new AnimationInstanceNotify(on_HitEnded);

        }

        /// <summary>
        /// When the kick finishes, it frees the player's bAttacked so an enemy can start a new
        /// kick. It starts this enemy's cooldown with a small non-zero value and rewinds the
        /// finished instance.
        /// </summary>
        void on_KickEnded(AnimationInstance dfg)
        {
            Game1.Instance.GamePlayer.bAttacked = false;
            bAttacking = false;
            reAttackTimer += 0.01f;
            bAttackDone = false;
            dfg.Time = 0;
        }


        /// <summary>
        /// Ends the hit state when its animation finishes, before the 3000 ms fallback in
        /// ENY_update.
        /// </summary>
        void on_HitEnded(AnimationInstance dfg)
        {
            bHit = false;
            hitTimer = 0;
        }


        /// <summary>
        /// Builds a matrix whose Forward points from the target back to the enemy and whose Right
        /// is Forward crossed with Up. Callers read only Forward and Right and move along the
        /// negative Forward, so they head toward the target.
        /// </summary>
        Matrix ENY_GetNewFaceVector(Vector3 TargetPoint)
        {
            //set target to player. taking another vector, normalize it and use for direction
            Vector3 targetDir = (ENY_loadedModel_.Transform.Translation - TargetPoint);
            // If the target equals the enemy's position, this normalizes a zero vector, so callers
            // need a distinct target.
            targetDir.Normalize();


            //get current matrix of model, then move it behind (opposite to current face direction) with analogous speed value as game loop. 
            //because we measure angle between more negative Forward face direction and player for comparison possibilities [(speed * 0.001f * 15)*2)]
            Matrix newFaceMat = ENY_loadedModel_.Transform;
            newFaceMat.Translation -= newFaceMat.Forward * 0.0014285714f;

            //new forward and right directions of model
            newFaceMat.Forward = targetDir;
            newFaceMat.Right = Vector3.Normalize(Vector3.Cross(newFaceMat.Forward, Vector3.Up));


            return newFaceMat;
        }

        /// <summary>
        /// Escape movement: each frame it turns a quarter of the remaining angle toward the target
        /// waypoint, steps forward, snaps to the NPC floor and is then pushed out of cars and
        /// walls.
        /// </summary>
        private void ENY_escape(GameTime gameTime)
        {

            // Gets the next point index as ENY_TargetPointIndex.
            if (!ENY_onWayPoint)
            {
                int nearest = Game1.Instance.waypoints.GetNextWaypoint(ENY_TargetPointIndex);
                ENY_TargetPointIndex = nearest;
                ENY_onWayPoint = true;
            }

            // ENY_update returns right after this method, so the walk animation is requested and
            // advanced here.
            newENY_curAnimationInstance_ = 2;
            ENY_animUpdate(gameTime);




            Matrix newFaceMat = ENY_GetNewFaceVector(Game1.Instance.waypoints.WayPointsList[ENY_TargetPointIndex]);

            float signedAngle = GameUtils.GetSignedAngleBetween2DVectors(ENY_loadedModel_.Transform.Forward, newFaceMat.Forward, newFaceMat.Right);
            // Turning a quarter of the remaining angle per frame makes the heading converge
            // smoothly, for example 80° off gives a 20° turn, then 15°, then about 11°.
            signedAngle /= 4.0f;

            float time = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            tempTimer += time;
            // The floor height is queried at most every 100 ms against the NPC floor set; between
            // queries vertPos is reused.
            if (tempTimer > 100)
            {
                vertPos = CollisionSystem.chekCollisionNPC(ENY_loadedModel_.Transform.Translation, Game1.Instance.CollisionFloorNPC);
                tempTimer = 0;
            }

            Matrix newCalculatedMat = ENY_loadedModel_.Transform;
            Matrix m = Matrix.CreateRotationY(signedAngle);

            // The step happens before the rotation. Because m multiplies on the left, it rotates
            // in the model's local space and leaves the position where the step put it.
            newCalculatedMat.Translation -= newCalculatedMat.Forward * speed;

            newCalculatedMat = m * newCalculatedMat;
            Vector3 vertPosiVec = new Vector3(newCalculatedMat.Translation.X, vertPos, newCalculatedMat.Translation.Z);
            newCalculatedMat.Translation = vertPosiVec;
            ENY_loadedModel_.Transform = newCalculatedMat;


            float dist2 = 1000;

            Vector3 enyPos = ENY_loadedModel_.Transform.Translation;
            Vector3 wayPos;
            wayPos = Game1.Instance.waypoints.WayPointsList[ENY_TargetPointIndex];
            Vector3.Distance(ref enyPos, ref wayPos, out dist2);
            
            // Close enough to the waypoint; the next call advances ENY_TargetPointIndex.
            if (dist2 < 0.8)
            {
                //set to false to get new target
                ENY_onWayPoint = false;

            }




            Matrix outMat = ENY_loadedModel_.Transform;
            float tempRad = 0.4f;
            bool bContinueM = false;
            for (int i = 0; i < Game1.Instance.newNpcList.Count; i++)
            {
                if (Game1.Instance.newNpcList[i].isHitted)
                {
                    bContinueM = true;

                    // Setting i to Count ends the loop at the first hit NPC.
                    i = Game1.Instance.newNpcList.Count;
                }
            }
            if (bContinueM)
            {
                // The speed is written on the first entry of newEnyList, and it drops to about
                // half while any NPC is hit.
                Game1.Instance.newEnyList[0].speed = 0.039682537f;
            }
            else
            {
                Game1.Instance.newEnyList[0].speed = 0.07692308f;
            }


            tempRad = 0.35f;
            for (int i = 0; i < Game1.Instance.newCarList.Count; i++)
            {
                // outMat carries over from car to car, so the pushes from several cars add up
                // before the result is stored.
                CollisionSystem.bSphereTest(Game1.Instance.newCarList[i].CAR_loadedModel_.Transform, ref outMat, tempRad, 2.0f);
                ENY_loadedModel_.Transform = outMat;
            }

            outMat = ENY_loadedModel_.Transform;
            Vector2 posiOut = new Vector2(outMat.Translation.X, outMat.Translation.Z);
            // chekCollision writes a corrected X/Z into posiOut; a zero result is treated as
            // nothing to apply.
            CollisionSystem.chekCollision(Game1.Instance.CollisionWalls,false, ENY_loadedModel_.Transform, ref posiOut);
            if (posiOut != Vector2.Zero)
            {
                Vector3 pos = new Vector3(posiOut.X, vertPos, posiOut.Y);
                outMat.Translation = pos;
            }

            ENY_loadedModel_.Transform = outMat;

        }

        /// <summary>
        /// Per-frame entry point. It chooses the animation from the hit, attack and distance state,
        /// then advances animation and resolves collisions in that order.
        /// </summary>
        public void ENY_update(GameTime gameTime)
        {

            float deltaTime = (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            newENY_curAnimationInstance_ = -1;


            Matrix enyMat = Game1.Instance.GamePlayer.loadedModel_.Transform;
            double enyToPlayerDist = Vector3.Distance(enyMat.Translation, ENY_loadedModel_.Transform.Translation);
            newENY_curAnimationInstance_ = -1;
            



            // While the mission's following flag is set, escape movement replaces all combat and
            // the collision update below.
            if (Game1.Instance.mission.bFollowing)
            {
                ENY_escape(gameTime);
                return;
            }


            //if ENY hit
            if (bHit)
            {
                // On the first hit frame hitTimer is 0, so bResetted clears. On the second frame
                // the hit clock rewinds to 0, after ENY_animUpdate has copied instance 2's time
                // into it during the switch.
                if (hitTimer == 0)
                {
                    bResetted = false;
                }

                //set first run, for justifying animation before first time
                if (hitTimer != 0 && !bResetted)
                {
                    bResetted = true;

                    ENY_instances_[3].Time = 0;
                }
                hitTimer += deltaTime;

                newENY_curAnimationInstance_ = 3;

                
                if (hitTimer > 3000)
                {
                    bHit = false;
                    hitTimer = 0;
                }
            }
            else
            {
                //if not on attack, continue to idle or follow player
                if (!bAttacking)
                {
                    newENY_curAnimationInstance_ = 0;
                    
                    //if further than 1m, continue to FollowPlayer, else attack
                    if (enyToPlayerDist > 1)                        
                    {
                        idleTimer += deltaTime;  
                        if (idleTimer > 400)
                        {
                            newENY_curAnimationInstance_ = 2;
                            ENY_FollowPlayer();
                        }

                    }
                    //enter attack
                    else
                    {
                        idleTimer = 0;

                        //if player is still on timerMode for attack (after attack done), reset 
                        //or reset attack completely of Player hit this particular ENY
                        if (Game1.Instance.GamePlayer.bAttacked || Game1.Instance.GamePlayer.bHit || reAttackTimer != 0 || blendTime != 0)
                        {
                            reAttackTimer += deltaTime;

                            //finish blending
                            ENY_instances_[1].Time = 0;
                            // The cooldown ends after 300 ms, but the other conditions can still
                            // hold the enemy back.
                            if (reAttackTimer > 300)
                            {
                                reAttackTimer = 0;
                            }
                        }
                        else
                        {
                            newENY_curAnimationInstance_ = 1;
                           
                            // Claiming bAttacked keeps every other enemy running this code from
                            // starting a kick until it is released.
                            Game1.Instance.GamePlayer.bAttacked = true;

                            //set first run, for justifying animation before first time
                            bResetted = false;
                            bAttacking = true;
                        }
                    }
                }
                //attacking mode is on. for the first run on this attackmode (for justifying animation before first time)
                else
                {
                    // On the first attacking frame, the sound plays once and the kick animation
                    // starts from 0.
                    if (!bResetted)
                    {
                        bResetted = true;

                        GameSound.sound_Enemy.Play();
                        
                        ENY_instances_[1].Time = 0;
                    }
                    newENY_curAnimationInstance_ = 1;
                    ENY_attack(deltaTime);
                }


                // Runs on every non-hit frame, so a following enemy turns here as well as in
                // ENY_FollowPlayer.
                ENY_facePlayer();

                
            }



            

            //quit attack mode
            if (enyToPlayerDist > 5)
            {
                //reenter attack mode, or reset attack for this particular ENY if player hit by it
                if (bAttacking)
                    Game1.Instance.GamePlayer.bAttacked = false;
                bAttacking = false;
                reAttackTimer += 0.01f;
                bAttackDone = false;
            }

            // Animation runs before collisions, so hit checks see this frame's animation index and
            // positions.
            ENY_animUpdate(gameTime);


            ENY_collisionUpdate(deltaTime);

        }

        /// <summary>
        /// Damage lands from the kick's halfway point onward, for example from 0.5 s of a 1 s kick.
        /// The player must be within 1.1 units, not already hit and not attacking.
        /// </summary>
        private void ENY_attack(float time)
        {
            //if not finished
            if (!bAttackDone)
            {
                //if in the middle of animation to determine the hit time
                if (ENY_instances_[1].Time >= ENY_instances_[1].Duration / 2)
                {
                    //if player not in attack itself (so two doesn't damage each others), and player already not hitted
                    if (!Game1.Instance.GamePlayer.bHit && !Game1.Instance.GamePlayer.bAttacking && !Game1.Instance.GamePlayer.bAttacking2)
                    {
                        //distance between player and this ENY
                        float rad = 1000f;
                        Matrix wolfMat = Game1.Instance.GamePlayer.loadedModel_.Transform;
                        Vector3 vec1 = wolfMat.Translation;
                        Vector3 vec2 = ENY_loadedModel_.Transform.Translation;
                        Vector3.Distance(ref vec1, ref vec2, out rad);

                        //if player is near enough
                        if (rad < 1.1f)
                        {
                            Game1.Instance.GamePlayer.bHit = true;

                            GameSound.soundPlayerhitInstance.Play();
                            
                            //set hit, so this ENY won't do more damage
                            bAttackDone = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns half the remaining angle toward the player each frame without moving. The model's
        /// Y is set to vertPos first, and the rotation is in local space, so position is unchanged.
        /// </summary>
        private void ENY_facePlayer()
        {
            Matrix faceMat = Game1.Instance.GamePlayer.loadedModel_.Transform;


            //set target to player
            Vector3 targetPoint = faceMat.Translation;

            //higher of npc and player used if on plane
            targetPoint.Y = ENY_loadedModel_.Transform.Translation.Y;


            Matrix newFaceMat = ENY_GetNewFaceVector(targetPoint);

            //make target's current face Vector3 as target, get differences between targets old and new face as angle
            float signedAngle = GameUtils.GetSignedAngleBetween2DVectors(ENY_loadedModel_.Transform.Forward, newFaceMat.Forward, newFaceMat.Right);
            // A player exactly at the origin is treated as having no direction, so no turn
            // happens.
            if (Game1.Instance.GamePlayer.loadedModel_.Transform.Translation.X == 0 &&
                        Game1.Instance.GamePlayer.loadedModel_.Transform.Translation.Y == 0 &&
                        Game1.Instance.GamePlayer.loadedModel_.Transform.Translation.Z == 0)
                    signedAngle = 0;

            signedAngle /= 2.0f;

            //get current matrix, create rotation using computed targetAngle, transform to current matrix 
            Matrix newCalculatedMat = ENY_loadedModel_.Transform;
            Matrix m = Matrix.CreateRotationY(signedAngle); 
                       
            
            Vector3 vertPosiVec = new Vector3(newCalculatedMat.Translation.X, vertPos, newCalculatedMat.Translation.Z);
            newCalculatedMat.Translation = vertPosiVec;
            
            
            newCalculatedMat = m * newCalculatedMat;

            ENY_loadedModel_.Transform = newCalculatedMat;
        }

        /// <summary>
        /// animSpeed is the frame time in seconds times 1.7, capped at 0.1. A 16 ms frame gives
        /// about 0.027; a 100 ms frame gives 0.17, capped to 0.1.
        /// </summary>
        private void ENY_animUpdate(GameTime gameTime)
        {
            float time = (float)gameTime.ElapsedGameTime.TotalSeconds;
            float animSpeed = time;
            animSpeed *= 1.7f;

            if (animSpeed > 0.1f)
            {
                animSpeed = 0.1f;
            }

            // blendTime only counts once a switch has started it; past 0.4 s it returns to 0.
            if (blendTime != 0)
            {
                blendTime += time;
            }
            if (blendTime > 0.4f)
            {
                blendTime = 0;
            }

            //if animation animation changed, set new animation
            if (newENY_curAnimationInstance_ != ENY_curAnimationInstance_)
            {

                ENY_curAnimationInstance_ = newENY_curAnimationInstance_;

                // The new instance takes the clock of the index just below it, so switching to 3
                // starts at instance 2's time; index 0 keeps its own.
                if (ENY_curAnimationInstance_ > 0)
                    ENY_instances_[ENY_curAnimationInstance_].Time = ENY_instances_[ENY_curAnimationInstance_ - 1].Time;



                // If an earlier transition is still inside its 0.4 s window, the blender is reset
                // before the new transition starts.
                if (blendTime == 0)
                {
                    ENY_blender_.TransitionAnimations(GameUtils.GetBlended(ENY_curAnimationInstance_ + 1, ENY_blended_), GameUtils.GetBlended(ENY_curAnimationInstance_, ENY_blended_), 0.4f);
                }
                else
                {
                    ENY_blender_.Reset();
                    ENY_blender_.TransitionAnimations(GameUtils.GetBlended(ENY_curAnimationInstance_ + 1, ENY_blended_),
                       GameUtils.GetBlended(ENY_curAnimationInstance_, ENY_blended_), 0.4f);

                }


                blendTime += time;
            }

            //animate location and run animation
            if (ENY_blender_ != null)
                ENY_blender_.Advance(animSpeed);
        }

        /// <summary>
        /// Snaps to the floor every 100 ms and checks walls every 200 ms. It then pushes against
        /// other enemies, cars and the player, detects the player's two attacks and handles death
        /// and distance culling.
        /// </summary>
        private void ENY_collisionUpdate(float time)
        {
            tempTimer += time;
            if (tempTimer > 100)
            {
                vertPos = CollisionSystem.chekCollisionENY(ENY_loadedModel_.Transform.Translation, Game1.Instance.CollisionFloor);
                tempTimer = 0;
            }

            Matrix outMat = ENY_loadedModel_.Transform;

            //allow wall collision to cause on every other frame
            tempTimer2 += time;
            if (tempTimer2 > 200f)
            {
                outMat = ENY_loadedModel_.Transform;
                Vector2 posiOut = new Vector2(outMat.Translation.X, outMat.Translation.Z);
                CollisionSystem.chekCollision(Game1.Instance.CollisionWalls,false, ENY_loadedModel_.Transform, ref posiOut);

                if (posiOut != Vector2.Zero)
                {
                    Vector3 pos = new Vector3(posiOut.X, vertPos, posiOut.Y);
                    outMat.Translation = pos;

                }
                ENY_loadedModel_.Transform = outMat;

                tempTimer2 = 0;
            }

            Vector3 tempVec = new Vector3(0,0,0);

            //keep distance to the other enemies
            Vector3 ownPos = ENY_loadedModel_.Transform.Translation;
            float collRad = 0.6f;
            // Pushes only against other alive enemies, and only when this enemy is neither idle
            // now nor requesting idle. An identical position is treated as itself.
            for (int i = 0; i < Game1.Instance.newEnyList.Count; i++)
            {
                tempVec = Game1.Instance.newEnyList[i].ENY_loadedModel_.Transform.Translation;
                if (ownPos != tempVec && Game1.Instance.newEnyList[i].bAlive && ENY_curAnimationInstance_ != 0 && newENY_curAnimationInstance_ != 0)
                {
                    bool bCollided = CollisionSystem.bSphereTest(Game1.Instance.newEnyList[i].ENY_loadedModel_.Transform, ref outMat, collRad, collRad);
                    ENY_loadedModel_.Transform = outMat;

                    //if blocked too long while following, wait a while
                    if (ENY_curAnimationInstance_ == 2)
                    {
                        // Blocked without a blend for over 1200 ms of accumulated time, the enemy
                        // stops: idleTimer at -2000 needs 2400 ms to pass 400 again.
                        if (bCollided && blendTime == 0)
                        {
                            collisionTimer += time;
                            if (collisionTimer > 1200f)
                            {
                                collisionTimer = 0;
                                idleTimer = -2000f;
                            }
                        }
                    }
                }
            }

            //stop cars running into this ENY
            for (int i = 0; i < Game1.Instance.newCarList.Count; i++)
            {
                // A car overlapping the enemy is told to stop and the enemy is pushed clear.
                bool bCarCollided = CollisionSystem.bSphereTest(Game1.Instance.newCarList[i].CAR_loadedModel_.Transform, ref outMat, collRad, 2.6f);
                if (bCarCollided)
                {
                    Game1.Instance.newCarList[i].CAR_stop(time);
                    ENY_loadedModel_.Transform = outMat;
                }
            }

            //prevent from colliding the player
            collRad = 0.35f;
            outMat = ENY_loadedModel_.Transform;
            CollisionSystem.bSphereTest(Game1.Instance.GamePlayer.loadedModel_.Transform, ref outMat, collRad, collRad);
            ENY_loadedModel_.Transform = outMat;

            //check hit by player's first attack
            float hitDist = 0;
            // The first attack is measured from twister.newMatrix at the enemy's height. It counts
            // when the player plays animation 3 with attackTimer running, within 1.1 units, and
            // the enemy is not already hit.
            Vector3 attackPos = Game1.Instance.twister.newMatrix.Translation;
            Vector3 enyPos = outMat.Translation;
            attackPos.Y = enyPos.Y;
            Vector3.Distance(ref enyPos, ref attackPos, out hitDist);
            if (Game1.Instance.GamePlayer.curAnimationInstance_ == 3 && Game1.Instance.GamePlayer.attackTimer > 0 && hitDist < 1.1f && !bHit)
            {
                bHit = true;
                GameSound.soundEnemyhitInstance.Play();
                hitCounter++;
                // The fifth and later hits make deadTimer positive, which starts the death
                // countdown below.
                if (hitCounter > 4)
                {
                    deadTimer += time;
                }
            }

            //check hit by player's second attack
            attackPos = Game1.Instance.GamePlayer.loadedModel_.Transform.Translation;
            Vector3.Distance(ref enyPos, ref attackPos, out hitDist);
            // The second attack is measured from the player's own position; it counts only while
            // animation 6 plays and attackTimer2 exceeds 700.
            if (Game1.Instance.GamePlayer.curAnimationInstance_ == 6 && Game1.Instance.GamePlayer.attackTimer2 > 700f && hitDist < 1.1f && !bHit)
            {
                bHit = true;
                GameSound.soundEnemyhitInstance.Play();
                hitCounter++;
                if (hitCounter > 4)
                {
                    deadTimer += time;
                }
            }

            //die after a short delay
            if (deadTimer > 0)
            {
                // The countdown also adds time in the frame it starts, so the enemy dies roughly
                // 700 ms after the fatal hit.
                deadTimer += time;
                if (deadTimer > 700f)
                {
                    deadTimer = 0;
                    ENY_dead();
                }
            }

            //cull if too far from player
            attackPos = Game1.Instance.GamePlayer.loadedModel_.Transform.Translation;
            Vector3.Distance(ref enyPos, ref attackPos, out hitDist);
            if (hitDist > FarClip)
            {
                ENY_dead();
            }

        }



        /// <summary>
        /// Marks the enemy not alive and clears the hit and death counters. It frees the player's
        /// bAttacked only if this enemy held it, and the model is neither moved nor unloaded.
        /// </summary>
        public void ENY_dead()
        {
            bAlive = false;
            hitCounter = 0;
            deadTimer = 0;
            bHit = false;
            hitTimer = 0;

            if (bAttacking)
            {
                Game1.Instance.GamePlayer.bAttacked = false;
                bAttacking = false;
            }
        }

        /// <summary>
        /// Turns half the remaining angle toward the player and steps along the negative Forward,
        /// at half the step while fog mode (bAlluvion) is on. The step happens before the
        /// local-space rotation.
        /// </summary>
        protected void ENY_FollowPlayer()
        {
            Matrix faceMat = Game1.Instance.GamePlayer.loadedModel_.Transform;


            //set target to player
            Vector3 targetPoint = faceMat.Translation;

            Matrix newFaceMat = ENY_GetNewFaceVector(targetPoint);

            //make target's current face Vector3 as target, get differences between targets old and new face as angle
            float signedAngle = GameUtils.GetSignedAngleBetween2DVectors(ENY_loadedModel_.Transform.Forward, newFaceMat.Forward, newFaceMat.Right);
            if (Game1.Instance.GamePlayer.loadedModel_.Transform.Translation.X == 0 &&
                        Game1.Instance.GamePlayer.loadedModel_.Transform.Translation.Y == 0 &&
                        Game1.Instance.GamePlayer.loadedModel_.Transform.Translation.Z == 0)
                signedAngle = 0;

            signedAngle /= 2.0f;

            //get current matrix, create rotation using computed targetAngle, transform to current matrix 
            Matrix newCalculatedMat = ENY_loadedModel_.Transform;
            Vector3 vertPosiVec = new Vector3(newCalculatedMat.Translation.X, vertPos, newCalculatedMat.Translation.Z);
            newCalculatedMat.Translation = vertPosiVec;

            Matrix m = Matrix.CreateRotationY(signedAngle);
            
            if(GlobalVariables.bAlluvion)
                newCalculatedMat.Translation -= newCalculatedMat.Forward * 0.035714287f;
            else
                newCalculatedMat.Translation -= newCalculatedMat.Forward * 0.071428575f;

            newCalculatedMat = m * newCalculatedMat;

            ENY_loadedModel_.Transform = newCalculatedMat;

        }

        


        /// <summary>
        /// Draws the shadow by swapping the transform for a flattened one, drawing, and restoring
        /// it. The shared drawDetails and Game1.Instance.wallPlane are overwritten in the process.
        /// </summary>
        public void ENY_DrawShadowMP(Matrix ViewInv, Matrix View, Matrix Projection)
        {
            DrawDetails drawDetails = Game1.Instance.drawDetails_;

            drawDetails.dev = Game1.Instance.device;
            drawDetails.fogColor = new Vector4(0, 0, 0, 0.5f);
            drawDetails.fogDistance = 0;
            drawDetails.lightAmbient = new Vector4(0, 0, 0, 1.0f);
            drawDetails.lightDiffuse = new Vector4(0, 0, 0, 0);
            drawDetails.lightDir = Game1.Instance.lightDirection;
            drawDetails.viewInv = ViewInv;
            drawDetails.viewProj = View * Projection;
            drawDetails.world = Matrix.Identity;

            // All three points share one Y just above the enemy's feet, so the shadow plane is
            // horizontal at that height.
            Game1.Instance.wallPlane = new Plane(new Vector3(-200, ENY_loadedModel_.Transform.Translation.Y + 0.005f, 0),
                                                             new Vector3(0, ENY_loadedModel_.Transform.Translation.Y + 0.005f, -200),
                              new Vector3(200, ENY_loadedModel_.Transform.Translation.Y + 0.005f, 200));
            Matrix tempM = ENY_loadedModel_.Transform;
            // Matrix.CreateShadow flattens the model onto the plane along the light direction.
            Matrix shadowMatrix = tempM * Matrix.CreateShadow(drawDetails.lightDir, Game1.Instance.wallPlane);
            ENY_loadedModel_.Transform = shadowMatrix;

            ENY_loadedModel_.ScenePrepare(drawDetails);
            if (ENY_loadedModel_.SceneDraw(drawDetails, 0))
            {
                ENY_loadedModel_.SceneDrawTransparent(drawDetails, 0);
            }


            // The original transform must be restored, or the next update would move a flattened
            // model.
            ENY_loadedModel_.Transform = tempM;
        }

    }
}
