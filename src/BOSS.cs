/*
 * Drives a boss enemy: it loads an animated model and walks it around one of three four-point
 * waypoint loops, chosen by actualBossLevel. At each waypoint it reaches, it stops to make a melee
 * attack on the player and launch a bomb. ENY_update is the per-frame entry point: it picks hit,
 * walk or attack behaviour, then runs the collision check, the animation blender and the bomb
 * flight, in that order. Animation instances 1, 2 and 3 are used for attacking, walking and being
 * hit; the end events of instances 1 and 3 clear the same attack and hit flags that ENY_update
 * also clears by timer. Hits counted in hitUpdate raise the level at 4 and 8, and past 16 they
 * start a short timer that ends the fight through ENY_dead. LoadENY must run before any update.
 */
#region usings

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using KiloWatt.Animation.Animation;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

#endregion

namespace DraroRia
{
    public class BOSS
    {
        #region Enemy Declarations

        /// <summary>
        ///     The Enemy model with its animations
        /// </summary>
        public ModelDraw ENY_loadedModel_;

        /// <summary>
        /// Distance moved along the facing axis on each ENY_escape call. It is not scaled by frame
        /// time, and ENY_escape restores it to 1/13 at its end. Example: the first leg of the low
        /// loop is about 24.5 units long and takes about 319 calls.
        /// </summary>
        public float speed = 1f/13f;
        /// <summary>
        /// Each loop holds four points at a single height. BossRespawn places the boss on point 0,
        /// and GetNextWaypoint then cycles the target through 1, 2, 3, 0.
        /// </summary>
        public List<Vector3> Boss_WayPointsList_Low = new List<Vector3>();
        public List<Vector3> Boss_WayPointsList_Mid = new List<Vector3>();
        public List<Vector3> Boss_WayPointsList_High = new List<Vector3>();

        /// <summary>
        /// Index of the animation instance last handed to the blender. It is -1 until the first
        /// change, so the first request always triggers a transition.
        /// </summary>
        private int ENY_curAnimationInstance_ = -1;
        /// <summary>
        /// Set afresh by ENY_update on every frame; ENY_animUpdate compares it with the current
        /// index to detect a change.
        /// </summary>
        private int newENY_curAnimationInstance_ = -1;
        /// <summary>
        /// 5000 marks a bomb about to launch. bombFly counts the value down by elapsed milliseconds
        /// and scales each step of travel by speedBomb/5000.
        /// </summary>
        private float speedBomb = 5000f;
        private Vector3 startPos = Vector3.Zero;
        private Vector3 direction = Vector3.Zero;


        /// <summary>
        ///     Bounding box-like entity that outlines the loaded model
        /// </summary>
        private BoundingSphere ENY_modelSize_;

        /// <summary>
        ///     Set of animations for the loaded model
        /// </summary>
        private AnimationSet ENY_animations_;

        /// <summary>
        ///     Note: only the first four animations get instances
        /// </summary>
        private AnimationInstance[] ENY_instances_;

        private IBlendedAnimation[] ENY_blended_;
        private AnimationBlender ENY_blender_;

        public int ENY_TargetPointIndex;

        public float ENY_WaitTimer;
        private float tempTimer;

        /// <summary>
        /// Height of the current target waypoint. ENY_escape and ENY_facePlayer force the boss's Y
        /// to it, so the boss stays at its loop's height.
        /// </summary>
        public float vertPos;
        public bool bAlive = true;
        /// <summary>
        /// Selects the low (0), mid (1) or high (2) loop. In ENY_escape any other value falls back
        /// to the low loop.
        /// </summary>
        public int actualBossLevel = 0;

        private bool bAttacking = false;
        public bool bBomb = false;
        /// <summary>
        /// The hit state lasts until instance 3 reaches its end or hitTimer passes 3000 ms,
        /// whichever comes first.
        /// </summary>
        private bool bHit = false;
        private float hitTimer;

        public int hitCounter = 0;
        /// <summary>
        /// True while the boss is heading for ENY_TargetPointIndex. ENY_escape clears it on
        /// arrival; ENY_update then starts an attack, and the next walk picks the following point.
        /// </summary>
        public bool ENY_onWayPoint;
        /// <summary>
        /// Shared by the hit and attack branches so that the matching animation is rewound only
        /// once per episode.
        /// </summary>
        private bool bResetted = false;
        private float attackTimer = 0;
        private float reAttackTimer = 0;
        /// <summary>
        /// Limits each attack to dealing damage once.
        /// </summary>
        private bool bAttackDone = false;
        /// <summary>
        /// Seconds since the last animation transition began; 0 when no transition window is open.
        /// </summary>
        private float blendTime;
        /// <summary>
        /// Stays 0 until the boss has been hit more than 16 times. After that it counts
        /// milliseconds, and ENY_dead runs once it passes 700.
        /// </summary>
        public float deadTimer = 0;
        private float xBomb;

        #endregion

        #region Load Enemy from file

        /// <summary>
        ///     Load the enemy
        /// </summary>
        public void LoadENY()
        {
            String modelName = "man_boss"; //name of the model to load (man1, woman1...)

            //load the enemy model

            ENY_loadedModel_ = new ModelDraw(Game1.Instance.gameContent.Load<Model>(modelName), Path.GetFileName(modelName));
            ENY_loadedModel_.Attach(Game1.Instance);

            // The blender becomes the model's current animation, so every pose the boss takes
            // comes from the transitions set up in ENY_animUpdate.
            ENY_blender_ = new AnimationBlender(ENY_loadedModel_.Model, ENY_loadedModel_.Name);


            ENY_loadedModel_.CurrentAnimation = ENY_blender_;

            //get model size
            ENY_modelSize_ = ENY_loadedModel_.Bounds;


            ENY_animations_ = null;


            Boss_WayPointsList_Low.Add(new Vector3(470.886f, 28.057f, 262.892f));
            Boss_WayPointsList_Low.Add(new Vector3(446.35f, 28.057f, 262.892f));
            Boss_WayPointsList_Low.Add(new Vector3(446.35f, 28.057f, 258.892f));
            Boss_WayPointsList_Low.Add(new Vector3(470.886f, 28.057f, 258.892f));


            Boss_WayPointsList_Mid.Add(new Vector3(449.618f, 56f, 257.178f));
            Boss_WayPointsList_Mid.Add(new Vector3(466.62f, 56f, 257.178f));
            Boss_WayPointsList_Mid.Add(new Vector3(466.62f, 56f, 240.267f));
            Boss_WayPointsList_Mid.Add(new Vector3(449.798f, 56f, 240.267f));


            Boss_WayPointsList_High.Add(new Vector3(455.094f, 135.563f, 245.708f));
            Boss_WayPointsList_High.Add(new Vector3(461.145f, 135.563f, 245.708f));
            Boss_WayPointsList_High.Add(new Vector3(461.145f, 135.563f, 251.716f));
            Boss_WayPointsList_High.Add(new Vector3(455.214f, 135.563f, 251.716f));

            // BossRespawn reads point 0 of the lists, so it has to run after they are filled.
            // LoadENYAnimations reads Model.Tag, so it has to run after the model is loaded.
            BossRespawn();

            LoadENYAnimations();
        }

        /// <summary>
        ///     Load Enemy animations
        /// </summary>
        private void LoadENYAnimations()
        {
            ENY_curAnimationInstance_ = -1;

            ENY_instances_ = null;
            ENY_blended_ = null;

            // The animation set is looked up under the "AnimationSet" key of the model's Tag
            // dictionary; a missing tag or key leaves it null.
            Dictionary<string, object> tag = ENY_loadedModel_.Model.Tag as Dictionary<string, object>; //get ENY_loadedModel_ tag

            object animationSetObject = null;

            if (tag != null)
                tag.TryGetValue("AnimationSet", out animationSetObject);


            ENY_animations_ = animationSetObject as AnimationSet;

            if (ENY_animations_ != null)
            {
                ENY_instances_ = new AnimationInstance[ENY_animations_.NumAnimations];
                ENY_blended_ = new IBlendedAnimation[ENY_instances_.Length];

                int animationInstanceIndex = 0;

                foreach (Animation animation in ENY_animations_.Animations)
                {
                    // Instances and blended wrappers are created only for the first four
                    // animations; any further array slots stay null.
                    if (animationInstanceIndex < 4)
                    {
                        ENY_instances_[animationInstanceIndex] = new AnimationInstance(animation);
                        ENY_blended_[animationInstanceIndex] =
                            AnimationBlender.CreateBlendedAnimation(ENY_instances_[animationInstanceIndex]);
                    }
                    animationInstanceIndex++;
                }
            }
            // Indexes 1 and 3 are read without a check, so the model needs an animation set with
            // at least four animations.
            ENY_instances_[1].EndReached += new AnimationInstanceNotify(on_KickEnded);
            ENY_instances_[3].EndReached += new AnimationInstanceNotify(on_HitEnded);
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Runs when the attack animation ends. It ends the attack early and releases the player's
        /// bAttacked flag, the same way ENY_update does at 3000 ms.
        /// </summary>
        private void on_KickEnded(AnimationInstance sender)
        {
            Game1.Instance.GamePlayer.bAttacked = false;
            bAttacking = false;
            reAttackTimer += 0.01f;
            bAttackDone = false;
            // Rewinds the animation so the next attack plays from its start.
            sender.Time = 0;
        }

        private void on_HitEnded(AnimationInstance sender)
        {
            bHit = false;
            hitTimer = 0;
        }

        #endregion

        #region Update logic

        /// <summary>
        /// Builds a matrix whose Forward points from the target toward the boss, because movement
        /// subtracts Forward. Callers read only its Forward and Right, to measure how far to turn.
        /// The boss's position must differ from the target, or the vector cannot be normalized.
        /// </summary>
        private Matrix ENY_GetNewFaceVector(Vector3 TargetPoint)
        {
            Vector3 TargetVector = ENY_loadedModel_.Transform.Translation - TargetPoint;

            //rotate towards target
            TargetVector.Normalize();

            Matrix ENY_newModelAngle_Z = ENY_loadedModel_.Transform;

            ENY_newModelAngle_Z.Translation -= ENY_newModelAngle_Z.Forward*0.0014285714f;
            ENY_newModelAngle_Z.Forward = TargetVector;
            ENY_newModelAngle_Z.Right = Vector3.Normalize(Vector3.Cross(ENY_newModelAngle_Z.Forward, Vector3.Up));

            return ENY_newModelAngle_Z;
        }

        /// <summary>
        /// Returns the index after TargetPointIndex, wrapping to 0 at the list's end. Example: with
        /// four points, 3 becomes 4, which is not below Count, so the result is 0. The caller's
        /// variable is not changed, so the caller must assign the result.
        /// </summary>
        public int GetNextWaypoint(List<Vector3> list, int TargetPointIndex)
        {
            TargetPointIndex++;

            int buffer = TargetPointIndex;

            if (TargetPointIndex >= list.Count)
            {
                buffer = 0;
                TargetPointIndex = 0;
            }

            return buffer;
        }

        /// <summary>
        /// One walking step along the loop of the current level: choose the target, turn a fraction
        /// of the way toward it, step, snap to the loop's height, and flag arrival.
        /// </summary>
        private void ENY_escape(GameTime gameTime)
        {
            List<Vector3> correctList = Boss_WayPointsList_Low;

            if (actualBossLevel == 1)
            {
                correctList = Boss_WayPointsList_Mid;
            }
            if (actualBossLevel == 2)
            {
                correctList = Boss_WayPointsList_High;
            }


            // Advances the target only after the previous one was reached; the frame on which it
            // is reached is spent attacking.
            if (!ENY_onWayPoint)
            {
                ENY_TargetPointIndex = GetNextWaypoint(correctList, ENY_TargetPointIndex);
                ENY_onWayPoint = true;
            }

            newENY_curAnimationInstance_ = 2;

            Matrix ENY_newFaceVector = ENY_GetNewFaceVector(correctList[ENY_TargetPointIndex]);

            float ENY_angle = GameUtils.GetSignedAngleBetween2DVectors(ENY_loadedModel_.Transform.Forward,
                                                                       ENY_newFaceVector.Forward,
                                                                       ENY_newFaceVector.Right);
            // Turning a quarter of the remaining angle per frame makes the turn ease in rather
            // than snap.
            ENY_angle = ENY_angle/4; //nice rotation

            float gameTimeMilliseconds = (float) gameTime.ElapsedGameTime.TotalMilliseconds;

            tempTimer += gameTimeMilliseconds;

            vertPos = correctList[ENY_TargetPointIndex].Y;

            Matrix transform = ENY_loadedModel_.Transform;
            Matrix turn = Matrix.CreateRotationY(ENY_angle);

            // Moving backward along Forward moves toward the target. Applying turn first rotates
            // the boss about its own Y axis and leaves its position unchanged.
            transform.Translation -= transform.Forward*speed;
            transform = turn * transform;

            Vector3 pos = new Vector3(transform.Translation.X, vertPos, transform.Translation.Z);
            transform.Translation = pos;
            ENY_loadedModel_.Transform = transform;

            float distanceToTarget = 1000f;
            Vector3 bossPos = ENY_loadedModel_.Transform.Translation;
            Vector3 targetPos = correctList[ENY_TargetPointIndex];
            Vector3.Distance(ref bossPos, ref targetPos, out distanceToTarget);

            // 0.8 units counts as arrival; a step of about 0.077 cannot jump over a window that
            // wide.
            if (distanceToTarget < 0.8f)
            {
                ENY_onWayPoint = false;
            }


            speed = 1f / 13f;
        }

        /// <summary>
        /// Per-frame entry point. time comes from ElapsedGameTime.Milliseconds, the milliseconds
        /// component, which equals the frame length for frames shorter than a second.
        /// </summary>
        public void ENY_update(GameTime gameTime)
        {
            float time = gameTime.ElapsedGameTime.Milliseconds;

            newENY_curAnimationInstance_ = -1;

            if (Game1.Instance.missionHUD.messageTimer != 0)
            {
                Game1.Instance.missionHUD.missionTextUpdate(Game1.Instance.device,
                                                            (float) gameTime.ElapsedGameTime.TotalSeconds/3,
                                                            " left trigger : zoom\n A Button : shot\n right stick : move");
            }


            // A hit takes priority over walking and attacking. On the first hit frame hitTimer is
            // 0, so the flag is cleared; instance 3 is rewound on the second frame.
            if (bHit)
            {
                if (hitTimer == 0)
                {
                    bResetted = false;
                }
                if (hitTimer != 0 && bResetted == false)
                {
                    bResetted = true;
                    this.ENY_instances_[3].Time = 0;
                }
                hitTimer = hitTimer + time;
                newENY_curAnimationInstance_ = 3;
                if (hitTimer > 3000)
                {
                    bHit = false;
                    hitTimer = 0;
                }
            }
            else
            {
                if (!bAttacking)
                {
                    attackTimer = 0f;
                    newENY_curAnimationInstance_ = 2;
                    ENY_escape(gameTime);
                    // Reaching a waypoint starts an attack: it locks the player's bAttacked flag,
                    // and speedBomb set to 5000 makes bombFly launch a bomb from the boss's
                    // position.
                    if (!ENY_onWayPoint)
                    {
                        newENY_curAnimationInstance_ = 1;

                        Game1.Instance.GamePlayer.bAttacked = true;
                        bResetted = false;
                        bAttacking = true;
                        bBomb = true;
                        speedBomb = 5000f;

                        attackTimer = 0.1f;
                    }
                }
                else
                {
                    // First attack frame only: plays the attack sound and rewinds instance 1.
                    if (bResetted == false)
                    {
                        bResetted = true;
                        GameSound.sound_Enemy.Play();
                        this.ENY_instances_[1].Time = 0;
                    }
                    newENY_curAnimationInstance_ = 1;
                    ENY_attack(time);
                    attackTimer = attackTimer + time;
                    ENY_facePlayer();
                }
                // An attack ends after 3000 ms unless on_KickEnded has ended it first. The
                // following walk frame sets attackTimer back to 0.
                if (attackTimer > 3000)
                {
                    Game1.Instance.GamePlayer.bAttacked = false;
                    bAttacking = false;
                    reAttackTimer = 0.01f;
                    bAttackDone = false;

                    if (attackTimer > 6000)
                        attackTimer = 0;

                }
            }

            // Collision runs after the behaviour choice, so a hit registers on the next frame.
            // Bomb updates still apply the returned matrix on the frame in which bombFly sets
            // bBomb to false.
            ENY_collisionUpdate(time);
            ENY_animUpdate(gameTime);

            if (bBomb)
            {
                updateBomb(this.bombFly(time));
            }
        }

        private void ENY_attack(float time)
        {
            // Damage is possible once the attack animation is at least halfway through, provided
            // the player is neither already hit nor attacking.
            if (bAttackDone == false && this.ENY_instances_[1].Time >= this.ENY_instances_[1].Duration/2 &&
                Game1.Instance.GamePlayer.bHit == false && Game1.Instance.GamePlayer.bAttacking == false &&
                Game1.Instance.GamePlayer.bAttacking2 == false)
            {
                float distance = 1000f;
                Vector3 playerPos = Game1.Instance.GamePlayer.loadedModel_.Transform.Translation;
                Vector3 bossPos = this.ENY_loadedModel_.Transform.Translation;
                Vector3.Distance(ref playerPos, ref bossPos, out distance);

                // The player is hit within 1.1 units; bAttackDone then blocks further damage from
                // this attack.
                if (distance < 1.1f)
                {
                    Game1.Instance.GamePlayer.bHit = true;
                    GameSound.soundPlayerhitInstance.Play();
                    bAttackDone = true;
                }
            }
        }

        /// <summary>
        /// Turns the boss toward the player during an attack, halving the remaining angle each
        /// frame. The target's height is levelled to the boss's own, so only the horizontal angle
        /// counts.
        /// </summary>
        private void ENY_facePlayer()
        {
            Vector3 TargetPoint = Game1.Instance.GamePlayer.loadedModel_.Transform.Translation;
            TargetPoint.Y = this.ENY_loadedModel_.Transform.Translation.Y;

            Matrix ENY_newFaceVector = ENY_GetNewFaceVector(TargetPoint);

            float ENY_angle = GameUtils.GetSignedAngleBetween2DVectors(ENY_loadedModel_.Transform.Forward,
                                                                       ENY_newFaceVector.Forward,
                                                                       ENY_newFaceVector.Right);

            // A player exactly at the origin yields no turn.
            if (Game1.Instance.GamePlayer.loadedModel_.Transform.Translation.X == 0 &&
                Game1.Instance.GamePlayer.loadedModel_.Transform.Translation.Y == 0 &&
                Game1.Instance.GamePlayer.loadedModel_.Transform.Translation.Z == 0)
            {
                ENY_angle = 0f;
            }

            ENY_angle = ENY_angle/2; //nice rotation
            Matrix transform = ENY_loadedModel_.Transform;
            Matrix turn = Matrix.CreateRotationY(ENY_angle);
        
            Vector3 pos = new Vector3(transform.Translation.X, vertPos, transform.Translation.Z);
            transform.Translation = pos;

            // Rotating in local space after the height snap keeps the position unchanged.
            transform = turn * transform;
            ENY_loadedModel_.Transform = transform;
        }

        /// <summary>
        /// Advances the blender by 1.7 times real time, capped at 0.1 s per frame. Example: a 1/60
        /// s frame advances 0.0283 s, and a 0.1 s frame would give 0.17, which is clamped to 0.1.
        /// </summary>
        private void ENY_animUpdate(GameTime gameTime)
        {
            float fElapsedGameTime = (float) gameTime.ElapsedGameTime.TotalSeconds;

            float fAdvanceTime = fElapsedGameTime;

            fAdvanceTime *= 1.7f;

            if (fAdvanceTime > 0.1f) fAdvanceTime = 0.1f;

            if (blendTime != 0) blendTime += fElapsedGameTime;

            // The window closes after 0.4 s, matching the transition length.
            if (blendTime > 0.4) blendTime = 0f;

            if (newENY_curAnimationInstance_ != this.ENY_curAnimationInstance_)
            {
                this.ENY_curAnimationInstance_ = newENY_curAnimationInstance_;

                if (this.ENY_curAnimationInstance_ > 0)
                {
                    // The new instance starts at the time of the instance one index below it,
                    // which keeps the two poses in step for the blend.
                    this.ENY_instances_[ENY_curAnimationInstance_].Time =
                        this.ENY_instances_[ENY_curAnimationInstance_ - 1].Time;
                }
                // If a transition is still within its 0.4 s window, the blender is reset before
                // the new one starts.
                if (blendTime == 0f)
                {
                    ENY_blender_.TransitionAnimations(
                        GameUtils.GetBlended(ENY_curAnimationInstance_ + 1, this.ENY_blended_),
                        GameUtils.GetBlended(ENY_curAnimationInstance_, this.ENY_blended_), 0.4f);
                }
                else
                {
                    this.ENY_blender_.Reset();

                    ENY_blender_.TransitionAnimations(
                        GameUtils.GetBlended(ENY_curAnimationInstance_ + 1, this.ENY_blended_),
                        GameUtils.GetBlended(ENY_curAnimationInstance_, this.ENY_blended_), 0.4f);
                }

                // Adding the elapsed time makes blendTime nonzero, which opens the window tracked
                // above.
                blendTime += fElapsedGameTime;
            }

            if (this.ENY_blender_ != null)
            {
                this.ENY_blender_.Advance(fAdvanceTime);
            }
        }

        /// <summary>
        /// Despite the names, playerMatrix holds the boss's transform and playerPos holds the
        /// translation of Game1.Instance.twister.newMatrix.
        /// </summary>
        private void ENY_collisionUpdate(float time)
        {
            Matrix playerMatrix = ENY_loadedModel_.Transform;

            float distance = 0;
            Vector3 playerPos = Game1.Instance.twister.newMatrix.Translation;
            float yPos = playerMatrix.Translation.Y;
            // The twister position is levelled to the boss's height, so the distance is horizontal
            // only.
            playerPos.Y = yPos;
            Vector3 ennemyPos = playerMatrix.Translation;
            Vector3.Distance(ref ennemyPos, ref playerPos, out distance);

            // Triggers at most one hit per hit state, because bHit stays true until the hit
            // animation ends or 3000 ms pass.
            if (Game1.Instance.twister.bVisible && distance < 1.1f && bHit == false)
            {
                hitUpdate(time);
            }

            if (deadTimer > 0)
            {
                deadTimer = deadTimer + time;
                if (deadTimer > 700)
                {
                    deadTimer = 0;
                    ENY_dead();
                }
            }
        }

        /// <summary>
        /// Counts one hit. At hit 4 and hit 8, while the level is below 2, it raises
        /// Game1.Instance.Boss.actualBossLevel and respawns on the next loop. BossRespawn reads
        /// this object's own level field.
        /// </summary>
        private void hitUpdate(float time)
        {
            bHit = true;
            GameSound.soundEnemyhitInstance.Play();
            hitCounter = hitCounter + 1;

            if (hitCounter == 4 && Game1.Instance.Boss.actualBossLevel < 2)
            {
                Game1.Instance.Boss.actualBossLevel += 1;
                BossRespawn();
            }
            if (hitCounter == 8 && Game1.Instance.Boss.actualBossLevel < 2)
            {
                Game1.Instance.Boss.actualBossLevel += 1;
                BossRespawn();
            }
            // From the 17th hit on, each hit adds the frame time to deadTimer; once nonzero,
            // ENY_collisionUpdate keeps it counting toward 700 ms.
            if (hitCounter > 16)
            {
                deadTimer = deadTimer + time;
            }
        }

        /// <summary>
        /// Places the boss on point 0 of its level's loop with a target index of 1. A level outside
        /// 0 to 2 leaves it at the origin and keeps the old target.
        /// </summary>
        private void BossRespawn()
        {
            Vector3 top = Vector3.Zero;

            if (actualBossLevel == 0)
            {
                top = Boss_WayPointsList_Low[0];
                ENY_TargetPointIndex = GetNextWaypoint(Boss_WayPointsList_Low, 0);
            }
            else if (actualBossLevel == 1)
            {
                top = Boss_WayPointsList_Mid[0];
                ENY_TargetPointIndex = GetNextWaypoint(Boss_WayPointsList_Mid, 0);
            }
            else if (actualBossLevel == 2)
            {
                top = Boss_WayPointsList_High[0];
                ENY_TargetPointIndex = GetNextWaypoint(Boss_WayPointsList_High, 0);
            }

            // Placing the boss resets rotation to identity as well as position. The new target
            // counts as taken, so the boss heads for point 1 and not beyond it.
            ENY_onWayPoint = true;
            ENY_loadedModel_.Transform = Matrix.Identity*Matrix.CreateTranslation(top);
        }

        /// <summary>
        /// Ends the fight: it clears the hit state, releases the player if an attack is under way,
        /// and moves the mission to its next level.
        /// </summary>
        public void ENY_dead()
        {
            bAlive = false;

            hitCounter = 0;
            deadTimer = 0;
            bHit = false;
            hitTimer = 0;

            if (bAttacking == true)
            {
                Game1.Instance.GamePlayer.bAttacked = false;
                bAttacking = false;
            }

            GlobalVariables.bEifell = false;
            Game1.Instance.mission.bFightStarted = false;
            Game1.Instance.mission.level++;
            Game1.Instance.mission.GoToNextLevel();
        }

        /// <summary>
        /// Draws the bomb only while it is in flight. The transparent pass runs only when SceneDraw
        /// returns true.
        /// </summary>
        public void drawBomb()
        {
            if (bBomb)
            {
                Game1.Instance.bombModel.ScenePrepare(Game1.Instance.drawDetails_);

                if (Game1.Instance.bombModel.SceneDraw(Game1.Instance.drawDetails_, 0))
                {
                    Game1.Instance.bombModel.SceneDrawTransparent(Game1.Instance.drawDetails_, 0);
                }
            }
        }

        /// <summary>
        /// Computes the bomb's transform for this frame. Each frame's offset is added to the
        /// previous position, so the path is the sum of steps that shrink along a fixed direction.
        /// </summary>
        private Matrix bombFly(float time)
        {
            // Launch frame: the bomb starts at the boss, heading opposite the camera's look
            // direction as taken from the inverted view matrix.
            if (speedBomb == 5000f)
            {
                xBomb = 1;
                startPos = this.ENY_loadedModel_.Transform.Translation;
                direction = -Matrix.Invert(Game1.Instance.view).Forward;
            }
            else
            {
                startPos = Game1.Instance.bombModel.Transform.Translation;

                double distance = Vector3.Distance(ENY_loadedModel_.Transform.Translation,
                                                   Game1.Instance.bombModel.Transform.Translation);
                // The bomb explodes once it is more than 15 units from the boss. speedBomb becomes
                // 0.001 so the 5000 launch mark cannot match again.
                if (distance > 15)
                {
                    bBomb = false;
                    speedBomb = 0.001f;
                    GlobalVariables.BoomPos = Game1.Instance.bombModel.Transform.Translation;
                    GlobalVariables.bBoomOn = true;
                    GlobalVariables.BoomTimer = 0f;
                    GameSound.sound_Boom.Play();
                    double distanceHero = Vector3.Distance(Game1.Instance.GamePlayer.loadedModel_.Transform.Translation,
                                                           Game1.Instance.bombModel.Transform.Translation);
                    // A player within 5 units loses 5 life points. Dropping below 0 restores 100
                    // life and returns the boss to level 0 with no hits.
                    if (distanceHero < 5)
                    {
                        Game1.Instance.mission.lifePoint = Game1.Instance.mission.lifePoint - 5;
                        GameSound.soundPlayerhitInstance.Play();

                        if (Game1.Instance.mission.lifePoint < 0)
                        {
                            Game1.Instance.mission.lifePoint = 100;
                            Game1.Instance.Boss.hitCounter = 0;
                            Game1.Instance.Boss.actualBossLevel = 0;
                            Game1.Instance.Boss.bAlive = true;
                            BossRespawn();
                        }
                    }
                }
            }
            if (speedBomb > 0)
            {
                speedBomb = speedBomb - time;
            }
            // Example: with a 16 ms first frame, speedBomb drops to 4984, xBomb is 0.9968, and the
            // step is about 0.166 times the direction vector.
            xBomb = speedBomb/5000;
            Vector3 newVect = Vector3.Multiply(direction, xBomb/6);
            Matrix modelMatrix = Matrix.Identity*Matrix.CreateTranslation(startPos);
            modelMatrix = modelMatrix*Matrix.CreateTranslation(newVect);

            return modelMatrix;
        }

        /// <summary>
        /// Applies a matrix produced by bombFly to the shared bomb model, which drawBomb then
        /// renders.
        /// </summary>
        public void updateBomb(Matrix pos)
        {
            Game1.Instance.bombModel.Transform = pos;
        }

        #endregion
    }
}
