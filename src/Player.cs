/*
 * Drives the player character each frame. PlayerUpdate reads the left stick and the triggers,
 * records the wanted animation index in new_curAnimationInstance_, moves the model transform and
 * pushes it out of walls, NPCs and cars. PlayerUpdateAnimations then turns that index into a blend
 * transition and advances the blender. Riding a car, the boss fight and flying each take over
 * PlayerUpdate and return early. Much of the state is shared through Game1.Instance and
 * GlobalVariables. PlayerLoad must run first, because it builds the model, the blender and the
 * animation instances at indices 0 to 6 that the rest of the code relies on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using KiloWatt.Animation.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System.IO;
using KiloWatt.Animation;
using KiloWatt.Animation.Animation;
using Microsoft.Xna.Framework.Graphics;

namespace DraroRia
{
    public class Player
    {
        /// <summary>
        /// Per-frame movement factor. It is divided by 13 when applied to the position and is
        /// capped at 0.38 for walking, 1.0 for running on foot and 3 for running in flight.
        /// </summary>
        public float PlayerSpeed;          //Player movement speed
        /// <summary>
        /// Yaw in radians, applied with Matrix.CreateRotationY whenever the transform is rebuilt.
        /// </summary>
        private float PlayerRotation;
        /// <summary>
        /// Milliseconds gathered since the last floor raycast, which runs once this passes 100.
        /// </summary>
        private float tempTimer;
        public ModelDraw loadedModel_;
        /// <summary>
        /// Copy of the model bounds, taken in PlayerModelData.
        /// </summary>
        private BoundingSphere modelSize_;

        private AnimationSet animations_;    //md file
        /// <summary>
        /// instances_ and blended_ are parallel arrays indexed by animation number. In this file 1
        /// is run, 2 walk, 3 the uppercut attack, 4 hit and 6 the kick attack.
        /// </summary>
        private AnimationInstance[] instances_;
        private IBlendedAnimation[] blended_;
        public AnimationBlender blender_;
        /// <summary>
        /// Set by the update logic and compared with curAnimationInstance_ in
        /// PlayerUpdateAnimations. Both start at -1, so no transition starts until an update picks
        /// an index.
        /// </summary>
        private int new_curAnimationInstance_ = -1;    //it is used to know num animation instance
        public int curAnimationInstance_;

        private Random rand = new Random();
        /// <summary>
        /// Vertical speed while flying, moved in steps of 0.01 to 0.24 and divided by 13 when
        /// applied.
        /// </summary>
        private float height = 1f;
        /// <summary>
        /// Stick angle and camera yaw from Atan2; their difference makes stick input relative to
        /// the camera.
        /// </summary>
        private float pitch;
        private float pitchCam;
        /// <summary>
        /// Last yaw chosen from the stick. It is restored when the stick is released, so the player
        /// keeps facing the same way.
        /// </summary>
        private float old_PlayerRotation;

        public bool bAttacked;
        public bool bAttacking;
        public bool bAttackReset;
        /// <summary>
        /// Milliseconds since the current attack began. Zero means the first frame of the attack
        /// has not run yet.
        /// </summary>
        public float attackTimer;

        public bool bTutorial;

        public bool bAttacking2;
        public bool bAttackReset2;
        /// <summary>
        /// The same timer for the second attack, read by the NPC hit test in Attack2 once it passes
        /// 700.
        /// </summary>
        public float attackTimer2;

        //tell if player is hit by enemy
        public bool bHit;
        private bool bHitResetted;
        /// <summary>
        /// Milliseconds since the current hit began. hitUpdate applies damage only while this is
        /// zero.
        /// </summary>
        private float hitTimer;

        private bool bTargeting;
        /// <summary>
        /// Index into Game1.Instance.newEnyList of the locked enemy, or -1 when no lock is held.
        /// </summary>
        public int currentTargetIndex;
        /// <summary>
        /// Seconds since the last animation transition. Zero means none is running, and it falls
        /// back to zero after 0.5 s.
        /// </summary>
        public float blendTime;

        /// <summary>
        /// Latch set once flight rises past 39.8, so the player keeps descending until back at or
        /// below 39.1.
        /// </summary>
        bool bDown = false;
        public bool bBackDown = false;
        /// <summary>
        /// Result of the floor check under the flying player. A nonzero value allows landing with
        /// the X button.
        /// </summary>
        public float vertPos;

        //Attack
        public bool Attack(float time)
        {
            // Attack bookkeeping: the first call plays the sound, and the second call, once the
            // timer is nonzero, rewinds animation 3 exactly once. PlayerUpdate ends the attack
            // after 2000 ms.
            if (this.bAttacking)
            {
                if (attackTimer == 0)
                {
                    bAttackReset = false;
                    GameSound.sound_Kamehameha.Play();
                }

                if (attackTimer != 0 && !bAttackReset)
                {
                    bAttackReset = true;
                    this.instances_[3].Time = 0;
                }

                this.attackTimer += time;
            }

            return this.bAttacking;
        }

        //Attack Boss
        public bool Attack2(float time)
        {
            // Same two-step start as Attack, but for animation 6, with an added hit test on NPCs.
            if (this.bAttacking2)
            {
                if (attackTimer2 == 0)
                {
                    bAttackReset2 = false;
                    GameSound.sound_Kamehameha.Play();
                }

                if (attackTimer2 != 0 && !bAttackReset2)
                {
                    bAttackReset2 = true;
                    this.instances_[6].Time = 0;
                }

                // Outside a fight, or when bKiller is set, the second attack can hit NPCs once 700
                // ms have passed. Until PlayerUpdate stops it at 2000 ms, any NPC that comes
                // within reach during that window is hit, and bHit keeps each NPC from being hit
                // twice.
                if (!Game1.Instance.mission.bFightStarted || Game1.Instance.mission.bKiller)
                {
                    if (this.attackTimer2 > 700)
                    {
                        for (int i = 0; i < Game1.Instance.newNpcList.Count; i++)
                        {
                            if (!Game1.Instance.newNpcList[i].bHit)
                            {
                                Vector3 playerPos = Game1.Instance.GamePlayer.loadedModel_.Transform.Translation;
                                Vector3 npcPos = Game1.Instance.newNpcList[i].NPC_loadedModel_.Transform.Translation;
                                // Heights are levelled so only the horizontal distance counts
                                // against the 1.1 reach.
                                playerPos.Y = npcPos.Y;
                                float distance = 100.0f;
                                Vector3.Distance(ref npcPos, ref playerPos, out distance);
                                if (distance < 1.1f)
                                {
                                    Game1.Instance.newNpcList[i].bHit = true;
                                    GameSound.soundPlayerhitInstance.Play();
                                }
                            }
                        }
                    }
                }

                this.attackTimer2 += time;
            }

            return this.bAttacking2;
        }

        private void GameOver()
        {
            // A rotation by zero is the identity, so the model is reset to the world origin with
            // no rotation.
            Matrix tempTrans = Matrix.Identity;
            Matrix rotMatrix = Matrix.CreateRotationY(0f);
            tempTrans = rotMatrix * tempTrans;

            loadedModel_.Transform = tempTrans;
        }

        //hit
        private void hitUpdate(float time)
        {
            // Damage is applied only on the first call of a hit. For example, lifePoint 3 becomes
            // -2 and ends the mission, lifePoint 5 becomes 0 and does not, and life is refilled to
            // 100 after a loss.
            if (this.hitTimer == 0)
            {
                bHitResetted = false;
                Game1.Instance.mission.lifePoint -= 5;

                if (Game1.Instance.mission.lifePoint < 0)
                {
                    Game1.Instance.mission.lifePoint = 100;

                    Game1.Instance.mission.bWinning = false;
                    Game1.Instance.mission.end();

                    GameOver();
                }
            }

            // The second call rewinds the hit animation once, the same pattern as the attack
            // methods.
            if (this.hitTimer != 0 && !bHitResetted)
            {
                bHitResetted = true;
                this.instances_[4].Time = 0;
            }

            // Fallback end of the hit after 2500 ms, in case the end event of animation 4 has not
            // already cleared bHit through on_HitEnded.
            if (this.hitTimer > 2500)
            {
                bHitResetted = true;
                this.bHit = false;
                this.hitTimer = 0;

                //reset current animation for transition
                this.blender_.Reset();
                this.instances_[4].Time = 0;
            }

            this.hitTimer += time;
        }

        //Movement, Actions and Collisions
        public void PlayerUpdate(GameTime gameTime)
        {
            // Milliseconds, the unit every timer in this class uses.
            float timeDelta = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            // While on a car, the player is pinned 1.8 units above the car's transform and skips
            // input and collision. Vertical_slope is set to match, so the height stays right once
            // normal movement resumes.
            if(GlobalVariables.bOnCar)
            {
                Matrix tempMatrix = Game1.Instance.newCarList[GlobalVariables.CarAvIndex].CAR_loadedModel_.Transform;
                tempMatrix.Translation = Game1.Instance.newCarList[GlobalVariables.CarAvIndex].CAR_loadedModel_.Transform.Translation + Vector3.Up * 1.8f;
                loadedModel_.Transform = tempMatrix;
                new_curAnimationInstance_ = 5;
                GlobalVariables.Vertical_slope = 1.8f;
                return;
            }

            // During the boss fight the transform follows the camera (see BoosFight), and only hit
            // handling still runs.
            if (GlobalVariables.bEifell)
            {
                BoosFight(timeDelta);
                if (bHit)
                {
                    hitUpdate(timeDelta);
                }
                return;
            }

            if (GlobalVariables.bFlying)
            {
                Fly(timeDelta);
                return;
            }

            //Controls
            //gets information about the stick
            Vector2 vLeftThumb = GameUtils.StickLeftMoved();
            // Stick magnitude. Values up to 0.094 are treated as a dead zone.
            float range1 = vLeftThumb.Length();

            // Priority order is hit, then first attack, then second attack, then movement, then
            // idle. While bPlayerStopped is set, speed and animation keep their last values, but
            // targeting and transform updates below still run.
            if (GlobalVariables.bPlayerStopped == false)
            {
                if (bHit) //if hit
                {
                    range1 = 0;
                    PlayerSpeed = 0;
                    new_curAnimationInstance_ = 4;
                    hitUpdate(timeDelta);
                }
                else if (bAttacking) //attacking
                {
                    range1 = 0;
                    PlayerSpeed = 0;
                    new_curAnimationInstance_ = 3;
                    // The attack plays faster at higher levels. For example, level 4 gives 1 +
                    // 4/20 = 1.2.
                    instances_[3].Speed = 1f + (float)Game1.Instance.mission.level / 20f;
                    this.Attack(timeDelta);

                    if (this.attackTimer > 2000)
                    {
                        this.bAttacking = false;
                        this.attackTimer = 0;
                        blender_.Reset();
                        instances_[3].Time = 0;
                    }
                }
                else if (bAttacking2) //attacking (2)
                {
                    range1 = 0;
                    PlayerSpeed = 0;
                    new_curAnimationInstance_ = 6;
                    instances_[6].Speed = 1.05f;
                    this.Attack2(timeDelta);

                    if (this.attackTimer2 > 2000)
                    {
                        this.bAttacking2 = false;
                        this.attackTimer2 = 0;
                        blender_.Reset();
                        instances_[6].Time = 0;
                    }
                }
                else if (range1 > 0.094f && !bTargeting) //for live movement 
                {
                    // Speed grows with stick travel and frame time. A full stick at 16.7 ms gives
                    // about 1.09, which the cap below lowers to 0.38, or 1.0 while running.
                    PlayerSpeed = range1 * timeDelta * 0.065f;
                    vLeftThumb.Normalize();
                    pitchCam = (float)Math.Atan2(Game1.Instance.view.Right.X, Game1.Instance.view.Right.Z);
                    pitch = (float)Math.Atan2(-vLeftThumb.Y, -vLeftThumb.X);

                    new_curAnimationInstance_ = 2; //walk

                    //avoid to have "angle animation" with player when bored and left thumb in middle pos
                    PlayerRotation = pitch - pitchCam;
                    old_PlayerRotation = PlayerRotation;
                }
                else
                {
                    //Slow down smoothly
                    PlayerRotation = old_PlayerRotation;
                    // Dividing by 8 each frame decays quickly, 0.38 then 0.0475 then about 0.006,
                    // but never reaches exactly zero.
                    if (PlayerSpeed > 0)
                        PlayerSpeed /= 8;

                    // Index 5 is the idle pose during a fight and index 0 the idle pose outside
                    // one.
                    if (Game1.Instance.mission.bFightStarted)
                        new_curAnimationInstance_ = 5;
                    else
                        new_curAnimationInstance_ = 0; //stand blue room
                }
            }

            Matrix updateTransform = Matrix.Identity;

            // Holding the left trigger during a fight locks onto the nearest enemy. The lock picks
            // a new target when the current one dies and turns the player part of the way toward
            // it every frame.
            if (GameUtils.LeftTriggerLen() > 0 && Game1.Instance.mission.bFightStarted == true) //lock target
            {
                if (bTargeting == false)
                {
                    bTargeting = true;
                    currentTargetIndex = this.GetNearestEnemy();
                }

                if (bTargeting == true && Game1.Instance.newEnyList[currentTargetIndex].bAlive == false)
                {
                    currentTargetIndex = this.GetNearestEnemy();
                }

                this.Player_faceENY(currentTargetIndex);
            }
            else
            {
                // When the lock is released, the facing it left behind becomes PlayerRotation,
                // using a value close to π, so free movement carries on from that direction
                // without snapping.
                if (bTargeting == true) //OPTIMAL MODEL ROTATION
                {
                    PlayerRotation = 3.141539f - GetAngleAfterTarget();
                    old_PlayerRotation = PlayerRotation;
                }
                currentTargetIndex = -1;
                bTargeting = false;
            }

            // The cap applies only without a lock. Running needs both the speed to be above the
            // walking cap and the right trigger to be held.
            if (PlayerSpeed > 0.38 && bTargeting == false) // speed max player
            {
                PlayerSpeed = 0.38f;
                if (bAttacking == false && bAttacking2 == false)
                    new_curAnimationInstance_ = 2;

                if (GameUtils.RightTriggerLen() > 0) // run
                {
                    PlayerSpeed = 1.0f;
                    if (!bAttacking && !bHit && !bAttacking2)
                        new_curAnimationInstance_ = 1;
                }
            }

            {
                Matrix playerWorld = loadedModel_.Transform;
                Vector3 vPosition = playerWorld.Translation;
                Matrix v = loadedModel_.Transform;

                //FPS : turn player according to camera when attacking
                if (bAttacking || bAttacking2)
                {
                    if (GlobalVariables.bFPS)
                    {
                        old_PlayerRotation = PlayerRotation = -(3.141539f - GetAngleCamera());
                    }
                }

                //Æ rotate and fwd+bckwd animation when moving if not targeting
                if (!bTargeting)
                {
                    v = Matrix.Identity * Matrix.CreateTranslation(vPosition);
                    Matrix rotMatrix = Matrix.CreateRotationY(PlayerRotation);

                    //«Blue Place» alluvions : move player at half speed
                    if (GlobalVariables.bAlluvion)
                        v.Translation -= rotMatrix.Forward * ((PlayerSpeed * 0.5f) / 13f);
                    else
                        v.Translation -= rotMatrix.Forward * (PlayerSpeed / 13f);

                    v = rotMatrix * v;
                }

                // Candidate position before wall and floor correction.
                GlobalVariables.playerTarget = v.Translation;

                //raycasting + vectoring
                {
                    // Wall test on the XZ plane. A zero result means no adjusted position, and the
                    // candidate X and Z are kept. The test is given the transform from the
                    // previous frame, not the candidate.
                    Vector2 playerPos = new Vector2(v.Translation.X, v.Translation.Z);

                    //for wall
                    CollisionSystem.chekCollision(Game1.Instance.CollisionWalls, false, loadedModel_.Transform, ref playerPos);

                    //rebuild vector3
                    GlobalVariables.playerTarget.Y = 0f;

                    if (playerPos != Vector2.Zero)
                    {
                        GlobalVariables.playerTarget.X = playerPos.X;
                        GlobalVariables.playerTarget.Z = playerPos.Y;
                    }

                    //slope + collision
                    tempTimer += timeDelta;

                    // Floor raycast at most every 100 ms. Its vector result is not read here; the
                    // height used below is GlobalVariables.Vertical_slope.
                    if (tempTimer > 100) // every 100 milisec
                    {
                        Vector2 v22 = Vector2.Zero;

                        //RAYCASTING
                        CollisionSystem.chekCollision(Game1.Instance.CollisionFloor, true, loadedModel_.Transform, ref v22);

                        tempTimer = 0;
                    }

                    //vector3
                    {
                        v.Translation = GlobalVariables.playerTarget;
                        Vector3 vUp = new Vector3(v.Translation.X, GlobalVariables.Vertical_slope, v.Translation.Z);
                        v.Translation = vUp;
                    }
                }

                //affectation de la translation de la matrice finale
                loadedModel_.Transform = v;

                // Each NPC sphere test may push tmp out of that NPC. The result is written back
                // each time, so later tests start from the corrected position.
                Matrix tmp = loadedModel_.Transform;

                //collisions with enemies
                for (int i = 0; i < Game1.Instance.newNpcList.Count; i++)
                {
                    CollisionSystem.bSphereTest(Game1.Instance.newNpcList[i].NPC_loadedModel_.Transform, ref tmp, 0.35f, 0.35f);
                    loadedModel_.Transform = tmp;
                }

                //for car(cars added with "throwCar()' in NpcEntity => 'NpcEntity.CAR_loadedModel_' has same value as 'Game1.Instance.newCarList'
                {
                    tmp = loadedModel_.Transform; //matrice pour les voitures

                    for (int i = 0; i < Game1.Instance.newCarList.Count; i++)
                    {
                        Matrix rangeMatrix = Game1.Instance.newCarList[i].CAR_loadedModel_.Transform;
                        Vector3 deltaPos = Vector3.Subtract(rangeMatrix.Translation, tmp.Translation);
                        deltaPos.Normalize();

                        // The car's collision radius depends on where the player stands relative
                        // to it. In front or behind (dot 1) the radius is 2.6, at dot 0.6 it is
                        // 1.56, and beside the car the dot is raised to 0.5, giving 1.3. This
                        // roughly fits a longer shape.
                        float dotForward = Math.Abs(Vector3.Dot(Game1.Instance.newCarList[i].CAR_loadedModel_.Transform.Forward, deltaPos));
                        if (dotForward < 0.6)
                            dotForward = 0.5f;

                        CollisionSystem.bSphereTest(Game1.Instance.newCarList[i].CAR_loadedModel_.Transform, ref tmp, 0.5f, 2.6f * dotForward);
                        loadedModel_.Transform = tmp;
                    }
                }
            }
        }

        //Animations updating
        public void PlayerUpdateAnimations(GameTime gameTime)
        {
            // Far clip defaults used on foot. BoosFight and Fly write other values.
            GlobalVariables.CAR_FarClip = 100;
            GlobalVariables.NPC_FarClip = 45f;

            var seconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            var updateTime = seconds;
            // Animations run 1.7 times faster than real time, capped at 0.1 s per step. At 60 fps
            // that is about 0.028 s per step, and the cap is reached on frames longer than about
            // 59 ms.
            updateTime *= 1.7f;
            if (updateTime > 0.1f) updateTime = 0.1f;

            //advance blend time, only when last updated blend anim
            if (blendTime != 0)
                this.blendTime += seconds;

            if (blendTime > 0.5)
                this.blendTime = 0;

            //step sounds
            if (GlobalVariables.bFlying == false)
            {
                // A looping step sound plays for run and walk, with different second arguments,
                // and stops for every other animation and while flying.
                if (new_curAnimationInstance_ == 1)
                    Game1.Instance.gSound.SoundPlayLoop(GameSound.soundStepInstance, 0.5f);
                else if (new_curAnimationInstance_ == 2)
                    Game1.Instance.gSound.SoundPlayLoop(GameSound.soundStepInstance, -0.5f);
                else
                    GameSound.soundStepInstance.Stop();
            }
            else
            {
                GameSound.soundStepInstance.Stop();
            }

            if (this.new_curAnimationInstance_ != this.curAnimationInstance_)
            {
                this.curAnimationInstance_ = this.new_curAnimationInstance_;

                // The new animation starts from the time of the instance one index below it, not
                // from the one being left. Index 0 keeps its own time.
                if (this.curAnimationInstance_ > 0)
                    this.instances_[this.curAnimationInstance_].Time =
                        this.instances_[this.curAnimationInstance_ - 1].Time;

                // If the previous transition's 0.5 s window is still running, the blender is reset
                // first, and the new transition then starts the same way.
                if (this.blendTime == 0)
                    this.blender_.TransitionAnimations(
                            GameUtils.GetBlended(this.curAnimationInstance_ + 1, this.blended_),
                            GameUtils.GetBlended(this.curAnimationInstance_, this.blended_), 0.5f
                        );
                else
                {
                    this.blender_.Reset();

                    this.blender_.TransitionAnimations(
                            GameUtils.GetBlended(this.curAnimationInstance_ + 1, this.blended_),
                            GameUtils.GetBlended(this.curAnimationInstance_, this.blended_), 0.5f
                        );
                }
                // This makes blendTime nonzero so the advance above takes over on later frames. A
                // zero-length frame leaves it at zero.
                this.blendTime += seconds;
            }

            if (this.blender_ != null) this.blender_.Advance(updateTime);
        }

        //Boss Battle
        public void BoosFight(float time)
        {
            // Starts the fight and places the player at the camera's pose, turned 1.57 radians
            // about Y. Vertical_slope keeps the current height for when ground movement resumes.
            GlobalVariables.CAR_FarClip = 3000f;
            Game1.Instance.mission.bFightStarted = true;

            Matrix tempTrans = Matrix.Identity;
            GlobalVariables.Vertical_slope = loadedModel_.Transform.Translation.Y;

            Matrix viewInverted = Matrix.Invert(Game1.Instance.view);
            tempTrans = Matrix.CreateRotationY(1.57f);
            viewInverted = tempTrans * viewInverted;

            loadedModel_.Transform = viewInverted;
        }

        //flight movement
        public void Fly(float time)
        {
            // Flight uses a closer camera and longer draw distances than the ground.
            Game1.Instance.GameCamera.cameraDistance = 0.6f;
            GlobalVariables.CAR_FarClip = 250f;
            GlobalVariables.NPC_FarClip = 90f;

            //Controls
            //gets information about the stick
            Vector2 vLeftThumb = GameUtils.StickLeftMoved();
            float range1 = vLeftThumb.Length();

            // Flight drains angelPoint by time/500, so 1000 ms costs 2 points, with a floor of
            // zero.
            Game1.Instance.mission.angelPoint -= time / 500f; //consumption over flight time
            if (Game1.Instance.mission.angelPoint < 0)
            {
                Game1.Instance.mission.angelPoint = 0;
            }

            //live movement
            if (range1 > 0.094f) //0.094f;
            {
                PlayerSpeed = range1 * time * 0.065f;
                vLeftThumb.Normalize();
                pitchCam = (float)Math.Atan2(Game1.Instance.view.Right.X, Game1.Instance.view.Right.Z);
                pitch = (float)Math.Atan2(-vLeftThumb.Y, -vLeftThumb.X);

                PlayerRotation = pitch - pitchCam;
                old_PlayerRotation = PlayerRotation;
            }
            else
            {
                PlayerRotation = old_PlayerRotation;
                if (PlayerSpeed > 0)
                    PlayerSpeed /= 8f;

                new_curAnimationInstance_ = 0; //stand blue room
            }

            Matrix updateTransform = Matrix.Identity;
            currentTargetIndex = -1;
            bTargeting = false;

            // speed max player
            if (PlayerSpeed > 0.38)
            {
                PlayerSpeed = 0.38f;
                new_curAnimationInstance_ = 2;

                if (GameUtils.RightTriggerLen() > 0) // run
                {
                    PlayerSpeed = 3f;
                }
            }

            //Override wall & altitude limits when flying
            if (loadedModel_.Transform.Translation.Y > 39.1f)
            {
                if (!bDown && loadedModel_.Transform.Translation.Y < 39.8f)
                {
                    if (height < 1)
                        height += 0.02f;
                }
                else if (!bDown && (loadedModel_.Transform.Translation.Y >= 39.8f) || bDown)
                {
                    if (height > -1)
                        height -= 0.02f;

                    bDown = true;
                }
            }
            else
            {
                if (height < 1)
                    height += 0.01f;

                //surface montagne
                if (loadedModel_.Transform.Translation.Y > 37.5f)
                    height += 0.12f;

                bDown = false;
            }
            
            //atterrisage si geyser
            vertPos = CollisionSystem.chekCollisionNPC(loadedModel_.Transform.Translation, Game1.Instance.CollisionFloor);
            // Landing can only be requested with X while the floor check returns a value.
            if (vertPos != 0)
            {
                if (GameUtils.ButtonPressed(Buttons.X))
                    bBackDown = true;
            }
            else
            {
                // Without such a floor, landing is cancelled, and a descent below 3 has its sign
                // flipped into a climb.
                bBackDown = false;
                if (loadedModel_.Transform.Translation.Y < 3.0f && height < 0)
                    height = -height;
            }

            //atterrissage
            if (this.bBackDown)
            {
                // Landing drops height by 0.24 per frame. Once below 2, flight ends, height is
                // cleared and PlayerUpdate goes back to ground movement.
                if (height > -1f)
                    height -= 0.24f;

                if (loadedModel_.Transform.Translation.Y < 2f)
                {
                    bBackDown = false;
                    GlobalVariables.bFlying = false;
                    height = 0f;
                }
            }

            // Ground movement takes its height from this value after landing.
            GlobalVariables.Vertical_slope = loadedModel_.Transform.Translation.Y;

            {
                Matrix playerWorld = loadedModel_.Transform;
                Vector3 vPosition = playerWorld.Translation;
                Matrix v = loadedModel_.Transform;

                v = Matrix.Identity * Matrix.CreateTranslation(vPosition);
                Matrix rotMatrix = Matrix.CreateRotationY(PlayerRotation);
                // Vertical movement is height/13, about 0.077 per frame at height 1. CameraPos
                // moves by the same amount, so the camera follows the climb.
                v.Translation += rotMatrix.Up * (height / 13f);
                Game1.Instance.CameraPos.Translation += rotMatrix.Up * (height / 13f);
                //mvt avant/arriere
                v.Translation -= rotMatrix.Forward * (PlayerSpeed / 13f);
                v = rotMatrix * v;

                //affectation finale a la loadedModel
                loadedModel_.Transform = v;
                GlobalVariables.playerTarget = v.Translation;

                //raycasting + vectoring
                //for wall
                Vector2 v2 = new Vector2(v.Translation.X, v.Translation.Z);
                // Same wall test as on the ground, but the flight height is kept instead of the
                // floor height.
                CollisionSystem.chekCollision(Game1.Instance.CollisionWalls, false, loadedModel_.Transform, ref v2);

                //rebuild vector3
                GlobalVariables.playerTarget.Y = loadedModel_.Transform.Translation.Y;
                if (v2 != Vector2.Zero)
                {
                    GlobalVariables.playerTarget.X = v2.X;
                    GlobalVariables.playerTarget.Z = v2.Y;
                }

                //vector3
                v.Translation = GlobalVariables.playerTarget;

                //affectation de la translation de la matrice finale
                loadedModel_.Transform = v;
            }
        }

        //Shadow
        public void DrawShadowMP(Matrix ViewInv, Matrix View, Matrix Projection)
        {
            // Configures drawData to draw the model as a dark, flat silhouette, with black ambient
            // light, no diffuse light and half-alpha black fog.
            DrawDetails drawData = Game1.Instance.drawDetails_;

            drawData.dev = Game1.Instance.device;
            drawData.fogColor = new Vector4(0f, 0f, 0f, 0.5f);
            drawData.fogDistance = 0f;
            drawData.lightAmbient = new Vector4(0, 0, 0, 1);
            drawData.lightDiffuse = new Vector4(0, 0, 0, 0f);
            drawData.lightDir = Game1.Instance.lightDirection;
            drawData.viewInv = ViewInv;
            drawData.viewProj = View * Projection;
            drawData.world = Matrix.Identity;

            // Horizontal plane through three points, 0.005 above the model's Y.
            // Matrix.CreateShadow flattens the model onto it along the light direction.
            Game1.Instance.wallPlane = new Plane(new Vector3(-200, loadedModel_.Transform.Translation.Y + 0.005f, 0),
                                                 new Vector3(0, loadedModel_.Transform.Translation.Y + 0.005f, -200),
                                                 new Vector3(200, loadedModel_.Transform.Translation.Y + 0.005f, 200));

            // The real transform is saved and restored after drawing, so update code never sees
            // the shadow projection.
            Matrix savedTransform = loadedModel_.Transform;

            Matrix shadowWorld = savedTransform * Matrix.CreateShadow(drawData.lightDir, Game1.Instance.wallPlane);

            loadedModel_.Transform = shadowWorld;

            loadedModel_.ScenePrepare(drawData);
            // The transparent pass runs only when the main draw returns true.
            if (loadedModel_.SceneDraw(drawData, 0))
            {
                loadedModel_.SceneDrawTransparent(drawData, 0);
            }

            //Remise a la normal loadedModel pour ne pas être impacté par l'ombre
            loadedModel_.Transform = savedTransform;
        }

        private void PlayerLoadAnimations()
        {
            curAnimationInstance_ = -1;
            instances_ = null;
            blended_ = null;
            // The AnimationSet comes from the model's Tag dictionary under the "AnimationSet" key.
            Dictionary<string, object> tag = loadedModel_.Model.Tag as Dictionary<string, object>;
            object objAnimSet = null;
            if (tag != null)
                tag.TryGetValue("AnimationSet", out objAnimSet);

            this.animations_ = objAnimSet as AnimationSet;

            if (this.animations_ != null)
            {
                //Create logic
                instances_ = new AnimationInstance[this.animations_.NumAnimations];
                // The arrays are sized to every animation, but only the first seven are filled.
                // The rest of the class uses indices 0 to 6, so the set needs at least seven.
                blended_ = new IBlendedAnimation[instances_.Length];
                int animationIndex = 0;
                foreach (Animation animation in this.animations_.Animations)
                {
                    if (animationIndex < 7)
                    {
                        this.instances_[animationIndex] = new AnimationInstance(animation);
                        this.blended_[animationIndex] =
                            AnimationBlender.CreateBlendedAnimation(this.instances_[animationIndex]);
                    }

                    ++animationIndex;
                }
            }

            // The end events of the uppercut (3), hit (4) and kick (6) animations reset their own
            // state before the timer limits in PlayerUpdate are reached.
            instances_[3].EndReached += new AnimationInstanceNotify(this.on_UppercutEnded);
            instances_[4].EndReached += new AnimationInstanceNotify(this.on_HitEnded);
            instances_[6].EndReached += new AnimationInstanceNotify(this.on_KickEnded);
        }

        //when an hit animation ends, reposition player with first frame of his initial animation (stands or walks) and switch bHit boolean
        private void on_HitEnded(AnimationInstance sender)
        {
            // A hit that ends also cancels both attacks and rewinds all three animations. It
            // requests index 5, so the next animation update blends back to the fight idle pose.
            bHit = false;
            hitTimer = 0;
            sender.Time = sender.LastFrameTime;
            blender_.Reset();
            new_curAnimationInstance_ = 5;
            bAttacked = false;
            this.instances_[4].Time = 0; //hit
            this.attackTimer = 0; //Attack
            this.bAttacking = false;
            this.instances_[3].Time = 0;
            this.attackTimer2 = 0; //Attack(2)
            this.bAttacking2 = false;
            this.instances_[6].Time = 0;
        }

        //when an uppercut animation ends, reset attack state
        private void on_UppercutEnded(AnimationInstance sender)
        {
            //reset attack var
            this.attackTimer = 0; //Attack
            this.bAttacking = false;
            this.instances_[3].Time = 0;
        }

        //when a kick animation ends, reset attack state
        private void on_KickEnded(AnimationInstance sender)
        {
            //reset attack var
            this.attackTimer2 = 0; //Attack(2)
            this.bAttacking2 = false;
            this.instances_[6].Time = 0;
        }

        //returns index of the nearert enemy to lock on it
        private int GetNearestEnemy()
        {
            // Linear scan for the closest living enemy within 1000 units. If none qualifies, it
            // returns 0.
            int index = 0;
            float minRange = 1000;
            float range = 1000;

            for (int i = 0; i < Game1.Instance.newEnyList.Count; i++)
            {
                Vector3 posPlayer = (this.loadedModel_.Transform).Translation;
                Vector3 posEny = (Game1.Instance.newEnyList[i].ENY_loadedModel_.Transform).Translation;
                Vector3.Distance(ref posPlayer, ref posEny, out range);

                if (range < minRange && Game1.Instance.newEnyList[i].bAlive)
                {
                    minRange = range;
                    index = i;
                }
            }

            return index;
        }

        //returns neew matrix facing eny from player
        private Matrix GetNewFaceVector(Vector3 TargetPoint)
        {
            // Forward is set to point from the target toward the player, and Right is rebuilt from
            // it while Up is left unchanged. Player_faceENY reads only these two axes.
            Vector3 vA = this.loadedModel_.Transform.Translation - TargetPoint;
            vA.Normalize();

            Matrix worldMatrix = this.loadedModel_.Transform;

            worldMatrix.Translation -= worldMatrix.Forward * 0.0014285714f;
            worldMatrix.Forward = vA;
            worldMatrix.Right = Vector3.Normalize(Vector3.Cross(worldMatrix.Forward, Vector3.Up));

            return worldMatrix;
        }

        private void Player_faceENY(int index)
        {
            Vector3 enyPos = Game1.Instance.newEnyList[index].ENY_loadedModel_.Transform.Translation;
            // The enemy's height is levelled to the player's, so the turn stays about Y.
            enyPos.Y = this.loadedModel_.Transform.Translation.Y;

            Matrix worldMatrix = this.GetNewFaceVector(enyPos);

            float angle = GameUtils.GetSignedAngleBetween2DVectors(
                this.loadedModel_.Transform.Forward,
                worldMatrix.Forward,
                worldMatrix.Right
            );

            // An enemy exactly at the world origin gives a turn of zero.
            if (Game1.Instance.newEnyList[index].ENY_loadedModel_.Transform.Translation.X == 0 &&
                Game1.Instance.newEnyList[index].ENY_loadedModel_.Transform.Translation.Y == 0 &&
                Game1.Instance.newEnyList[index].ENY_loadedModel_.Transform.Translation.Z == 0)
            {
                angle = 0;
            }

            // Only half the remaining angle is turned each frame, so the player eases toward the
            // target. For example, 90° becomes 45° and then 22.5°.
            angle /= 2;

            worldMatrix = this.loadedModel_.Transform;
            Matrix rotationMatrix = Matrix.CreateRotationY(angle);
            // Pre-multiplying rotates about the model's own Y axis and keeps its position.
            worldMatrix = rotationMatrix * worldMatrix;

            this.loadedModel_.Transform = worldMatrix;
        }

        //Returns angle resulting of lock target
        private float GetAngleAfterTarget()
        {
            // Signed angle between the model's Backward vector and world Forward. The caller
            // subtracts it from a value close to π to get a yaw.
            Matrix ident = Matrix.Identity;
            Matrix modelWorld = this.loadedModel_.Transform;

            float result = GameUtils.GetSignedAngleBetween2DVectors(
                modelWorld.Backward,
                ident.Forward,
                ident.Right
            );

            return result;
        }

        //returns angle between camera matrix and identity matrix
        private float GetAngleCamera()
        {
            // Signed angle between the camera's Forward and world Forward, used to line up attacks
            // in first-person view.
            Matrix ident = Matrix.Identity;
            Matrix camera = Game1.Instance.view;

            float result = GameUtils.GetSignedAngleBetween2DVectors(
                camera.Forward,
                ident.Forward,
                ident.Right
            );

            return result;
        }

        public void PlayerModelData()
        {
            //Save bounding sphere to easily check for collision
            modelSize_ = loadedModel_.Bounds;

            // Cleared here and filled again by PlayerLoadAnimations, which PlayerLoad calls
            // afterwards.
            animations_ = null;
        }

        //update des textures du joueur
        public void managePlayerTexture()
        {
            // Levels 1 to 7 each select their own texture, any level of 8 or more uses the eighth,
            // and levels 0 and below change nothing.
            if(Game1.Instance.mission.level == 1)
                changeTexture("man_player1");
            else if (Game1.Instance.mission.level == 2)
                changeTexture("man_player2");
            else if (Game1.Instance.mission.level == 3)
                changeTexture("man_player3");
            else if (Game1.Instance.mission.level == 4)
                changeTexture("man_player4");
            else if (Game1.Instance.mission.level == 5)
                changeTexture("man_player5");
            else if (Game1.Instance.mission.level == 6)
                changeTexture("man_player6");
            else if (Game1.Instance.mission.level == 7)
                changeTexture("man_player7");
            else if (Game1.Instance.mission.level >= 8)
                changeTexture("man_player8");
        }

        //changes texture of the mesh name
        public void changeTexture(string textName)
        {
            Texture2D tex;
            // The texture is loaded through the content manager and assigned to the DiffuseTexture
            // parameter of every effect on every mesh, so each effect must have that parameter.
            tex = Game1.Instance.gameContent.Load<Texture2D>(textName);
            foreach (ModelMesh mesh in loadedModel_.Model.Meshes)
            {
                foreach (Effect currentEffect in mesh.Effects)
                    currentEffect.Parameters["DiffuseTexture"].SetValue(tex);
            }
        }

        public void PlayerLoad()
        {
            //Player load 1st position
            string playerName = "man_player";

            // Order matters here. The model must exist before the blender is built from it and
            // made its current animation, and the start position (-16, 0, -50) and the animations
            // both read the model.
            loadedModel_ =
                new ModelDraw(
                    Game1.Instance.gameContent.Load<Model>(playerName),
                    Path.GetFileName(playerName)
                    );
            loadedModel_.Attach(Game1.Instance);

            blender_ = new AnimationBlender(loadedModel_.Model, loadedModel_.Name);
            loadedModel_.CurrentAnimation = blender_;

            PlayerModelData();

            loadedModel_.Transform = loadedModel_.Transform *
                Matrix.CreateTranslation(
                new Vector3(-16, 0, -50.0f)

                );

            PlayerLoadAnimations();
            bAttacked = false;
        }
    }
}
