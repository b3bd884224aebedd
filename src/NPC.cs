/*
 * Drives one ambient pedestrian: LoadNPC picks a model and role from a global slot counter, builds
 * an animation blender over the model's first three clips (idle 0, walk 1, hit 2) and respawns the
 * NPC at a waypoint. Each frame the game calls UpdateNPCAnimations to advance the blender and
 * NPC_Move, which runs exactly one branch: hit reaction, fight as the mission target, following
 * during a follow mission, or waypoint walking with pushes from other NPCs, the enemy, walls and
 * the player. State is shared through GlobalVariables, Game1.Instance's mission, NPC and enemy
 * lists, and public fields that other NPCs write. NPC_DrawShadowMP draws a flattened copy of the
 * model on the floor.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using KiloWatt.Animation.Animation;
using KiloWatt.Animation.Graphics;
#endregion

namespace DraroRia
{
    public class NPC
    {
        #region Fields

        /// <summary>
        /// Index of the clip the blender is moving toward; -1 means none yet, so the first
        /// NPC_updateAnim call always starts a transition.
        /// </summary>
        public int NPC_curAnimationInstance_ = -1;

        public AnimationBlender NPC_blender_ = null;
        AnimationSet NPC_animations_ = null;
        AnimationInstance[] NPC_instances_ = null; // The clips playing on the above animation
        IBlendedAnimation[] NPC_blended_ = null; // Blended version of the above animation
        public ModelDraw NPC_loadedModel_ = null;
        BoundingSphere NPC_modelSize_;

        private string actorName = "";

        /// <summary>
        /// Set when the player, another NPC or the enemy blocks this NPC; while set, picking the
        /// next waypoint also steps the target back one waypoint at the end of NPC_Move.
        /// </summary>
        public bool bStoppedByPlayer = false;

        private int npcId = -1;

        private float speed = 0.02f;

        /// <summary>
        /// True while the NPC is heading to NPC_TargetPointIndex; cleared on arrival within 0.8
        /// units or when blocked, so the next NPC_Move picks a new waypoint.
        /// </summary>
        public bool NPC_occupied = false;
        /// <summary>
        /// Index into Game1.Instance.waypoints.WayPointsList; other NPCs also rewrite it when they
        /// bump into this one.
        /// </summary>
        private int NPC_TargetPointIndex = 0;

        /// <summary>
        /// Seconds spent waiting; 0 means not waiting. Any nonzero value keeps counting up while
        /// unoccupied and drops back to 0 once it passes 3.
        /// </summary>
        public float NPC_WaitTimer = 0f;

        /// <summary>
        /// Both name arrays hold ten entries, and one index drawn from GirlNames.Length reads
        /// either of them, so they must stay the same length.
        /// </summary>
        public string[] GirlNames = new string[]{ "Juliana", "Samantha", "Sarah", "Sissy", "Kim", "Amanda", "Natalie", "Claudia", "Angelina", "Amber" };
        public string[] ManNames = new string[] { "John", "Nick", "Simon", "Alex", "Frank", "Edward", "Antony", "Nicolas", "Quentin", "Hugo" };

        Random rand = new Random();

        /// <summary>
        /// Milliseconds since the last floor probe; NPC_Move and NPC_collisionFollowUpdate both add
        /// to it and it triggers a probe every 100 ms.
        /// </summary>
        float tempTimer = 0f;
        /// <summary>
        /// Milliseconds since the last wall check in NPC_Move; reset only when a check actually
        /// runs.
        /// </summary>
        float tempTimer2 = 0f;

        /// <summary>
        /// Height written into the Y of the transform after each move.
        /// </summary>
        public float vertPos = 0f;

        private bool bInteractive = false;
        private bool bGirl = false;

        private bool bEvil = false;
        /// <summary>
        /// Chosen in NPC_Respawn and handed to Game1.Instance.actualMissionType when the player can
        /// interact with this NPC.
        /// </summary>
        private int missionType = 0;

        /// <summary>
        /// Slot 0 to 3 taken from the global counter, remapped to 4 or 5 for the evil variants;
        /// selects the model and forces evil in NPC_Respawn.
        /// </summary>
        private int npcIndex = 0;

        #endregion

        #region Initialization

        /// <summary>
        /// npcId is also compared to positions in Game1.Instance.newNpcList to skip this NPC in
        /// collision loops, so it should equal this NPC's list index.
        /// </summary>
        public void LoadNPC(int npcId)
        {
            Random rnd = new Random();
            this.npcId = npcId;
            string girlModel = "girl_elegant1";
            string girlModel2 = "girl_elegant2";
            string girlModel3 = "girl_gnocca1";
            string girlModel4 = "girl_gnocca2";
            string girlModel5 = "girl_sport1";
            string girlModel6 = "girl_sport2";

            string manModel = "man_normal1";
            string manModel2 = "man_normal2"; 
            string manModel3 = "man_gangsta";

            string girlProsModel = "girl_prostitute";

            // The global slot cycles 0 to 3; taking it past 3 starts a new creation turn. Example:
            // the fifth NPC sees index 4, so the turn goes up by one and it gets slot 0.
            if(GlobalVariables.currentNPCindex > 3)
            {
                GlobalVariables.currentNPCcreationTurn++;
                GlobalVariables.currentNPCindex = 0;
            }
            // Read the slot before advancing the counter, so consecutive NPCs get consecutive
            // slots.
            npcIndex = GlobalVariables.currentNPCindex;
            GlobalVariables.currentNPCindex++;

            bEvil = false;
            // Above mission level 4 every NPC has a coin flip for evil, and slots 1 and 3 are
            // always evil and switch to the girlProsModel and manModel3 models (slots 5 and 4).
            if(Game1.Instance.mission != null)
            {
                if(Game1.Instance.mission.level > 4)
                {
                    if (rnd.Next(2) == 1)
                    {
                        bEvil = true;
                    }
                    if (npcIndex == 1)
                    {
                        bEvil = true;
                        npcIndex = 5;
                    }
                    if (npcIndex == 3)
                    {
                        bEvil = true;
                        npcIndex = 4;
                    }
                }
            }
            bStoppedByPlayer = false;

            // Walk step per frame: 1.4 divided by 40 to 69, so between 0.0350 and about 0.0203
            // units.
            speed = 1.4f / (40f + rnd.Next(30));

            // Slots 0 to 2 each own a pair of girl models and slot 3 a pair of man models: turn 0
            // loads the first of the pair, turn 2 the second, every other turn flips a coin. Slots
            // 4 and 5 always load one fixed model with bGirl false.
            switch (npcIndex)
            {
                case 0:
                    bGirl = true;
                    if (GlobalVariables.currentNPCcreationTurn == 0)
                    {
                        NPC_loadedModel_ = new ModelDraw(Game1.Instance.gameContent.Load<Model>(girlModel), Path.GetFileName(girlModel));
                    }
                    else if (GlobalVariables.currentNPCcreationTurn == 2)
                    {
                        NPC_loadedModel_ = new ModelDraw(Game1.Instance.gameContent.Load<Model>(girlModel2), Path.GetFileName(girlModel2));
                    }
                    else
                    {
                        if (rnd.Next(2) == 1)
                        {
                            NPC_loadedModel_ = new ModelDraw(Game1.Instance.gameContent.Load<Model>(girlModel), Path.GetFileName(girlModel));
                        }
                        else
                        {
                            NPC_loadedModel_ = new ModelDraw(Game1.Instance.gameContent.Load<Model>(girlModel2), Path.GetFileName(girlModel2));
                        }
                    }
                  
                    break;
                case 1:
                    bGirl = true;
                    if (GlobalVariables.currentNPCcreationTurn == 0)
                    {
                        NPC_loadedModel_ = new ModelDraw(Game1.Instance.gameContent.Load<Model>(girlModel3), Path.GetFileName(girlModel3));
                    }
                    else if (GlobalVariables.currentNPCcreationTurn == 2)
                    {
                        NPC_loadedModel_ = new ModelDraw(Game1.Instance.gameContent.Load<Model>(girlModel4), Path.GetFileName(girlModel4));
                    }
                    else
                    {
                        if (rnd.Next(2) == 1)
                        {
                            NPC_loadedModel_ = new ModelDraw(Game1.Instance.gameContent.Load<Model>(girlModel3), Path.GetFileName(girlModel3));
                        }
                        else
                        {
                            NPC_loadedModel_ = new ModelDraw(Game1.Instance.gameContent.Load<Model>(girlModel4), Path.GetFileName(girlModel4));
                        }
                    }
                    break;
                case 2:
                    bGirl = true;
                    if (GlobalVariables.currentNPCcreationTurn == 0)
                    {
                        NPC_loadedModel_ = new ModelDraw(Game1.Instance.gameContent.Load<Model>(girlModel5), Path.GetFileName(girlModel5));
                    }
                    else if (GlobalVariables.currentNPCcreationTurn == 2)
                    {
                        NPC_loadedModel_ = new ModelDraw(Game1.Instance.gameContent.Load<Model>(girlModel6), Path.GetFileName(girlModel6));
                    }
                    else
                    {
                        if (rnd.Next(2) == 1)
                        {
                            NPC_loadedModel_ = new ModelDraw(Game1.Instance.gameContent.Load<Model>(girlModel5), Path.GetFileName(girlModel5));
                        }
                        else
                        {
                            NPC_loadedModel_ = new ModelDraw(Game1.Instance.gameContent.Load<Model>(girlModel6), Path.GetFileName(girlModel6));
                        }
                    }
                    break;
                case 3:
                    bGirl = false;

                    if (GlobalVariables.currentNPCcreationTurn == 0)
                    {
                        NPC_loadedModel_ = new ModelDraw(Game1.Instance.gameContent.Load<Model>(manModel), Path.GetFileName(manModel));
                    }
                    else if (GlobalVariables.currentNPCcreationTurn == 2)
                    {
                        NPC_loadedModel_ = new ModelDraw(Game1.Instance.gameContent.Load<Model>(manModel2), Path.GetFileName(manModel2));
                    }
                    else
                    {
                        if (rnd.Next(2) == 1)
                        {
                            NPC_loadedModel_ = new ModelDraw(Game1.Instance.gameContent.Load<Model>(manModel), Path.GetFileName(manModel));
                        }
                        else
                        {
                            NPC_loadedModel_ = new ModelDraw(Game1.Instance.gameContent.Load<Model>(manModel2), Path.GetFileName(manModel2));
                        }
                    }
                    break;
                case 4:
                    bGirl = false;
                    NPC_loadedModel_ = new ModelDraw(Game1.Instance.gameContent.Load<Model>(manModel3), Path.GetFileName(manModel3));
                    break;
                case 5:
                    bGirl = false;
                    NPC_loadedModel_ = new ModelDraw(Game1.Instance.gameContent.Load<Model>(girlProsModel), Path.GetFileName(girlProsModel));
                    break;


            }

                // One random index serves both name arrays, chosen by bGirl.
                int index = rnd.Next(this.GirlNames.Length);
                if (bGirl)
                {
                    actorName = GirlNames[index];
                }
                else
                {
                    actorName = ManNames[index];
                }


                // Order matters: the blender needs the attached model, LoadNPCAnimations reads the
                // model's Tag, and NPC_Respawn calls NPC_updateAnim, which indexes the instance
                // arrays built there.
                NPC_loadedModel_.Attach(Game1.Instance);
                NPC_blender_ = new AnimationBlender(NPC_loadedModel_.Model, NPC_loadedModel_.Name);
                NPC_loadedModel_.CurrentAnimation = NPC_blender_;
                NPC_modelSize_ = NPC_loadedModel_.Bounds;
                NPC_animations_ = null;
                LoadNPCAnimations();
                NPC_Respawn();
        }

        /// <summary>
        /// Reads the AnimationSet stored under "AnimationSet" in the model's Tag dictionary and
        /// wraps only the first three clips in instances and blended animations; slots 3 and up
        /// stay null.
        /// </summary>
        private void LoadNPCAnimations()
        {
            NPC_curAnimationInstance_ = -1;
            NPC_instances_ = null;
            NPC_blended_ = null;
            Dictionary<string, object> tagDict = this.NPC_loadedModel_.Model.Tag as Dictionary<string, object>;
            object animations = null;
            if (tagDict != null)
            {
                tagDict.TryGetValue("AnimationSet", out animations);
            }
            NPC_animations_ = animations as AnimationSet;
            if (NPC_animations_ != null)
            {
                NPC_instances_ = new AnimationInstance[NPC_animations_.NumAnimations];
                NPC_blended_ = new IBlendedAnimation[NPC_instances_.Length];
                int i = 0;
                foreach (KiloWatt.Animation.Animation.Animation a in NPC_animations_.Animations)
                {
                        if (i < 3)
                        {
                            NPC_instances_[i] = new AnimationInstance(a);
                            NPC_blended_[i] = AnimationBlender.CreateBlendedAnimation(NPC_instances_[i]);
                        }
                    i++;
                }
            }

            // The hit clip ending ends the hit reaction. With no AnimationSet or fewer than three
            // clips, NPC_instances_ or its slot 2 is null and this line throws.
            NPC_instances_[2].EndReached += on_HitEnded;
        }

        /// <summary>
        /// Takes milliseconds. The first call sees hitTimer at 0 and clears the rewind flag; the
        /// next call rewinds the hit clip to 0 once. After more than 3000 ms the hit is cleared and
        /// the blender reset. Example: at 16 ms a frame, the clip rewinds on the second call and
        /// the timeout comes after about 188 calls.
        /// </summary>
        private void hitUpdate(float time)
        {
            if (hitTimer == 0)
            {
                bHitResetted = false;
            }
            if(hitTimer != 0 && !bHitResetted)
            {
                bHitResetted = true;
                NPC_instances_[2].Time = 0f;
            }
            hitTimer += time;
            if(hitTimer > 3000)
            {
                bHit = false;
                bHitResetted = false;
                hitTimer = 0;
                NPC_blender_.Reset();
            }
        }

        /// <summary>
        /// Hooked to the hit clip's EndReached: holds the clip on its last frame, clears the hit
        /// state and respawns the NPC, so a hit NPC leaves the scene before the 3000 ms timeout if
        /// the clip is shorter.
        /// </summary>
        private void on_HitEnded(AnimationInstance ai)
        {
            this.bHit = false;
            hitTimer = 0;
            ai.Time = ai.LastFrameTime;
            NPC_Respawn();
        }
        #endregion

        /// <summary>
        /// Game time is sped up by 1.7 and capped at 0.1 s a step. Example: 16.7 ms gives 0.0283 s;
        /// a 100 ms stall gives 0.17, cut to 0.1.
        /// </summary>
        public void UpdateNPCAnimations(GameTime gameTime)
        {
            System.TimeSpan elapsedTime = gameTime.ElapsedGameTime;
            // Advance animations
            float t = (float)elapsedTime.TotalSeconds;
            t = t * 1.7f;
            if (t > 0.1f)
            {
                t = 0.1f;
            }
            if (NPC_blender_ != null)
            {
                NPC_blender_.Advance(t);
            }

        }

        /// <summary>
        /// Hit-reaction state: bHit selects the hit branch of NPC_Move, hitTimer counts
        /// milliseconds in it, bHitResetted makes the clip rewind only once.
        /// </summary>
        public bool bHit = false;
        private bool bHitResetted = false;

        float hitTimer = 0;

        /// <summary>
        /// isHitted is true only right after an enemy collision during a follow mission; isDead is
        /// set when this NPC is the mission kill target and its fight ends.
        /// </summary>
        public bool isHitted = false;
        public bool isDead = false;

        /// <summary>
        /// Milliseconds of standing still during a follow mission; past 2000 the NPC may walk after
        /// the player.
        /// </summary>
        private float searchTimer = 0;

        /// <summary>
        /// Builds a copy of the transform whose Forward points from the target to the NPC. Walking
        /// moves along -Forward, so facing away from the target makes the walk head toward it.
        /// Callers read only Forward and Right of the result, so the small translation shift never
        /// reaches the model.
        /// </summary>
        private Matrix NPC_GetNewFaceVector(Vector3 TargetPoint)
        {
            Vector3 newDir = NPC_loadedModel_.Transform.Translation - TargetPoint;
            newDir.Normalize();

            Matrix newTransform = NPC_loadedModel_.Transform;
            newTransform.Translation -= newTransform.Forward * 0.0014285714f;
            newTransform.Forward = newDir;
            newTransform.Right = Vector3.Normalize(Vector3.Cross(newTransform.Forward, Vector3.Up));

            return newTransform;
        }

        /// <summary>
        /// Runs once per frame and takes the first branch that applies: hit reaction, fight as the
        /// kill target, being the followed NPC, then normal waypoint walking. The first three
        /// return early.
        /// </summary>
        public void NPC_Move(GameTime gameTime)
        {

            if (bHit)
            {
                int newNPC_curAnimationInstance_ = NPC_curAnimationInstance_;

                newNPC_curAnimationInstance_ = 2; // hit animation
                // Elapsed milliseconds, as hitUpdate expects.
                hitUpdate(gameTime.ElapsedGameTime.Milliseconds);

                if(Game1.Instance.mission.bFollowing)
                {
                    Matrix myPlayerMat = Game1.Instance.newEnyList[0].ENY_loadedModel_.Transform;
                    Matrix myNPCMat = NPC_loadedModel_.Transform;

                    // While the enemy follows, keep the hit NPC pushed out of the enemy's sphere.
                    CollisionSystem.bSphereTest(myPlayerMat, ref myNPCMat, 0.2f, 0.48000002f);

                    NPC_loadedModel_.Transform = myNPCMat;
                }
      
                NPC_updateAnim(newNPC_curAnimationInstance_);
                // A kill target that gets hit during the fight dies here and the fight ends.
                if(Game1.Instance.mission.bActive && Game1.Instance.mission.bKiller && (npcId == Game1.Instance.mission.npcToKillId) && Game1.Instance.mission.bFightStarted)
                {
                    isDead = true;
                    Game1.Instance.mission.bFightStarted = false;
                }
                return;
            }

            // The kill target idles facing the player. A visible twister within 2.1 units ends the
            // fight and marks the NPC hit and dead, so the next frame takes the hit branch.
            if(Game1.Instance.mission.bActive && Game1.Instance.mission.bKiller && (npcId == Game1.Instance.mission.npcToKillId) && Game1.Instance.mission.bFightStarted)
            {
                int newNPC_curAnimationInstance_ = 0;
                NPC_facePlayer();

                if(Game1.Instance.twister.bVisible)
                {
                    Vector3 twisterPos = Game1.Instance.twister.newMatrix.Translation;
                    Vector3 NPCPos = NPC_loadedModel_.Transform.Translation;

                    float twisterDist = 1000;
                    Vector3.Distance(ref NPCPos, ref twisterPos, out twisterDist);

                    // Interaction is switched off on every frame the twister is visible, near or
                    // not.
                    Game1.Instance.bInteractionActive = false;

                    if (twisterDist < 2.1f)
                    {
                        Game1.Instance.mission.bFightStarted = false;
                        bHit = true;
                        isDead = true;
                    }
                }

                this.NPC_collisionFollowUpdate(gameTime.ElapsedGameTime.Milliseconds);

                NPC_updateAnim(newNPC_curAnimationInstance_);
                return;
            }

            if(Game1.Instance.mission.bActive)
            {
                if(Game1.Instance.mission.bFollowed && (npcId == Game1.Instance.mission.npcId))
                {
                    NPC_followMission(gameTime);
                    return;
                }
            }

            // bForce remembers that the NPC was blocked when it chose a new waypoint, so the
            // target is stepped back one waypoint at the end of this method.
            bool bForce = false;
            int newNPC_curAnimationInstance_2 = NPC_curAnimationInstance_;
            if (!NPC_occupied)
            {
                // With no wait running, pick the next waypoint and walk. Clearing bCalculating
                // lets one far-away NPC respawn again (see the end of this method).
                if (NPC_WaitTimer == 0)
                {
                    int newPointIndex = Game1.Instance.waypoints.GetNextWaypoint(NPC_TargetPointIndex);
                    NPC_TargetPointIndex = newPointIndex;
                    if (bStoppedByPlayer)
                    {
                        bForce = true;
                    }
                    bStoppedByPlayer = false;
                    GlobalVariables.bCalculating = false;
                    NPC_occupied = true;

                    newNPC_curAnimationInstance_2 = 1;
                }
                else
                {
                    // Waiting: idle and count seconds. Example: NPC_Respawn sets 2, so at 60
                    // frames a second the wait ends after about 60 frames once it passes 3.
                    newNPC_curAnimationInstance_2 = 0;
                    NPC_WaitTimer = NPC_WaitTimer + (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (NPC_WaitTimer > 3)
                    {
                        NPC_WaitTimer = 0;
                    }
                }

            }


            NPC_updateAnim(newNPC_curAnimationInstance_2);

            // Turn toward the target by a thirtieth of the signed angle each frame. Example: a 90
            // degree gap (1.571 rad) turns about 0.052 rad this frame.
            Matrix newFaceVector = NPC_GetNewFaceVector(Game1.Instance.waypoints.WayPointsList[NPC_TargetPointIndex]);
            ////////standardmove

            float myMove = GameUtils.GetSignedAngleBetween2DVectors(NPC_loadedModel_.Transform.Forward, newFaceVector.Forward, newFaceVector.Right);
            myMove = myMove / 30f;

            if (NPC_WaitTimer != 0)
            {
                myMove = 0;
            }


            Matrix lastMatrix = NPC_loadedModel_.Transform;

            float dist = 1000;
            // Every 100 ms, probe the floor: a result of 0 sets the height to 0.239, any other
            // result to 0.
            tempTimer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            if (tempTimer > 100)
            {
                vertPos = CollisionSystem.chekCollisionNPC(NPC_loadedModel_.Transform.Translation, Game1.Instance.CollisionFloor);

                if (vertPos == 0)
                {
                    vertPos = 0.239f;
                }
                else
                {
                    vertPos = 0f;
                }
                tempTimer = 0;
            }

            Matrix newMatrix = NPC_loadedModel_.Transform;
            Matrix rotMatrix = Matrix.CreateRotationY(myMove);

            // Only the walk clip moves the NPC, along -Forward; bAlluvion halves the step.
            if(newNPC_curAnimationInstance_2 == 1)
            {
                if(GlobalVariables.bAlluvion)
                {
                    newMatrix.Translation -= newMatrix.Forward * (speed * 0.5f);
                }
                else
                {
                    newMatrix.Translation -= newMatrix.Forward * speed;
                }
            }

            // Rotation first, then the old transform, so the NPC turns about its own up axis
            // without its position moving.
            newMatrix = rotMatrix * newMatrix;       
            Vector3 pos2 = new Vector3(newMatrix.Translation.X, vertPos, newMatrix.Translation.Z);
            newMatrix.Translation = pos2;

            NPC_loadedModel_.Transform = newMatrix;



            dist = 1000;

            Vector3 myPos = NPC_loadedModel_.Transform.Translation;
            Vector3 wayPointPos = Game1.Instance.waypoints.WayPointsList[NPC_TargetPointIndex];
            Vector3.Distance(ref myPos, ref wayPointPos, out dist);

            // Arrival radius: frees the NPC to choose the next waypoint on the following frame.
            if (dist < 0.8f) //odleglosc od waipointa
            {
                NPC_occupied = false;
            }

            // npc vs npc
            lastMatrix = NPC_loadedModel_.Transform;
            float strength = 0.25f;
            bool bCollided = false;
            // Skips the list entry whose index equals npcId. Each sphere test pushes this NPC out
            // of the other's sphere and writes the result back at once.
            for (int i = 0; i < Game1.Instance.newNpcList.Count; i++)
            {
                if (i != npcId)
                {
                    if (bStoppedByPlayer)
                    {
                        strength = 0.25f;
                    }
                    bool bNpcCollision = CollisionSystem.bSphereTest(Game1.Instance.newNpcList[i].NPC_loadedModel_.Transform, ref lastMatrix, strength, strength);
                    NPC_loadedModel_.Transform = lastMatrix;
                    bCollided |= bNpcCollision;

                    // toOther points from the other NPC to this one, so facing above 0.89 (within
                    // about 27 degrees) means the other stands ahead in the walking direction.
                    Vector3 otherPos = Game1.Instance.newNpcList[i].NPC_loadedModel_.Transform.Translation;
                    Vector3 toOther = lastMatrix.Translation - otherPos;
                    toOther.Normalize();
                    float facing = Vector3.Dot(NPC_loadedModel_.Transform.Forward, toOther);

                    // When this NPC walks into another heading to the same waypoint, the other one
                    // gives way: it is sent back to its previous waypoint, freed and made to wait.
                    if (bNpcCollision && facing > 0.89 && !Game1.Instance.newNpcList[i].bStoppedByPlayer && Game1.Instance.newNpcList[i].NPC_TargetPointIndex == NPC_TargetPointIndex)
                    {
                        Game1.Instance.newNpcList[i].NPC_TargetPointIndex = Game1.Instance.waypoints.GetPrevWaypoint(Game1.Instance.newNpcList[i].NPC_TargetPointIndex);
                        Game1.Instance.newNpcList[i].NPC_occupied = false;
                        Game1.Instance.newNpcList[i].bStoppedByPlayer = true;
                        Game1.Instance.newNpcList[i].NPC_WaitTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    }
                }
            }

            // npc vs enemy
            lastMatrix = NPC_loadedModel_.Transform;
            strength = 0.4f;
            // Enemy contact counts only during a follow mission, with radii 0.2 and 0.48. A touch
            // stops the NPC, starts a wait, plays the hit sound and puts it into the hit branch
            // next frame.
            if (Game1.Instance.mission.bFollowing)
            {
                bool bEnemyCollision = CollisionSystem.bSphereTest(Game1.Instance.newEnyList[0].ENY_loadedModel_.Transform, ref lastMatrix, strength * 0.5f, strength * 1.2f);
                isHitted = false;
                if (bEnemyCollision)
                {
                    bStoppedByPlayer = true;
                    NPC_occupied = false;
                    NPC_WaitTimer = (float)gameTime.ElapsedGameTime.TotalSeconds;
                    isHitted = true;
                    bHit = true;
                    GameSound.soundPlayerhitInstance.Play();
                }
                if (!bCollided)
                {
                    bCollided = bEnemyCollision;
                }
                NPC_loadedModel_.Transform = lastMatrix;
            }

            // npc vs walls
            tempTimer2 += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            // Walls are checked at most every 100 ms and only after a push or a turn over 0.001
            // rad; since tempTimer2 is not reset otherwise, the first qualifying frame after a
            // quiet spell checks at once.
            if (tempTimer2 > 100)
            {
                lastMatrix = NPC_loadedModel_.Transform;
                if (bCollided || Math.Abs(myMove) > 0.001f)
                {
                    Vector2 vec2D = new Vector2(lastMatrix.Translation.X, lastMatrix.Translation.Z);
                    // vec2D returns the corrected X and Z, or zero when the position stays as it
                    // is.
                    CollisionSystem.chekCollision(Game1.Instance.CollisionWalls, false, NPC_loadedModel_.Transform, ref vec2D);

                    if (vec2D != Vector2.Zero)
                    {
                        pos2 = new Vector3(vec2D.X, vertPos, vec2D.Y);
                        lastMatrix.Translation = pos2;
                    }
                    NPC_loadedModel_.Transform = lastMatrix;
                    tempTimer2 = 0;
                }
            }

            // myPos was captured before the collision pushes, so this distance uses the position
            // right after the walk step.
            Vector3 playerPos = Game1.Instance.GamePlayer.loadedModel_.Transform.Translation;
            Vector3.Distance(ref myPos, ref playerPos, out dist);

            // The player coming within 0.8 units blocks the NPC once and starts a wait.
            if (!bStoppedByPlayer && dist < 0.8f)
            {
                bStoppedByPlayer = true;
                NPC_occupied = false;
                NPC_WaitTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
            }

            // A near, idling NPC offers interaction when the tutorial is done, no mission or fight
            // runs and no HUD message shows, or while the interaction tutorial runs. Its name,
            // type and role go to Game1 and the mission.
            if (dist < 0.8f && newNPC_curAnimationInstance_2 == 0)
            {
                if((GlobalVariables.bTutorialDone && !Game1.Instance.mission.bActive  && (Game1.Instance.missionHUD.messageTimer == 0) && !Game1.Instance.mission.bFightStarted) || Tutorials.bInteractionTutorialDoing)
                {
                    Game1.Instance.bInteractionActive = true;
                    Game1.Instance.bGirl = bGirl;
                    Game1.Instance.bEvil = bEvil;
                    Game1.Instance.actualActorName = actorName;
                    Game1.Instance.actualMissionType = missionType;
                    bInteractive = true;
                    Game1.Instance.mission.npcId = npcId;
                }
             
            }
            else if(dist >= 0.8f && bInteractive || Game1.Instance.mission.bActive || Game1.Instance.mission.bFightStarted)
            {
                bInteractive = false;
                Game1.Instance.bInteractionActive = false;
            }

            if (bForce)
            {
                NPC_TargetPointIndex = Game1.Instance.waypoints.GetPrevWaypoint(NPC_TargetPointIndex);
            }

            Vector3 difInPos = (Game1.Instance.GamePlayer.loadedModel_.Transform.Translation - NPC_loadedModel_.Transform.Translation);
            difInPos.Normalize();
            float turnAngle = Vector3.Dot(Game1.Instance.GamePlayer.loadedModel_.Transform.Backward, difInPos);

            // Respawn NPCs beyond the far clip. bCalculating lets only one respawn through until
            // some NPC next picks a waypoint.
            if (dist > GlobalVariables.NPC_FarClip && !GlobalVariables.bCalculating)
            {
                NPC_Respawn();
                GlobalVariables.bCalculating = true;
            }
        }

        /// <summary>
        /// Places the NPC at a waypoint chosen for its npcId, facing the next waypoint, rerolls
        /// name, role and mission type, and leaves it idle with a wait of 2 s so walking starts
        /// about a second later.
        /// </summary>
        public void NPC_Respawn()
        {
            NPC_occupied = false;

            NPC_TargetPointIndex = Game1.Instance.waypoints.GetRandomBestNearPoint(npcId);

            // A result of 0 is treated as no choice, and the waypoint nearest the player is used
            // instead.
            if (NPC_TargetPointIndex == 0)
            {
                NPC_TargetPointIndex = Game1.Instance.waypoints.GetNearestWayPoint(Game1.Instance.GamePlayer.loadedModel_.Transform.Translation);
            }

            // Starts from a fresh translation, so any earlier rotation is dropped and the NPC
            // stands at height 0.239.
            NPC_loadedModel_.Transform = Matrix.CreateTranslation(new Vector3(Game1.Instance.waypoints.WayPointsList[NPC_TargetPointIndex].X, 0.239f, Game1.Instance.waypoints.WayPointsList[NPC_TargetPointIndex].Z));

            int newPointIndex = Game1.Instance.waypoints.GetNextWaypoint(NPC_TargetPointIndex);

            Matrix newFaceVector = NPC_GetNewFaceVector(Game1.Instance.waypoints.WayPointsList[newPointIndex]);

            ////////standardmove

            float myMove = GameUtils.GetSignedAngleBetween2DVectors(NPC_loadedModel_.Transform.Forward, newFaceVector.Forward, newFaceVector.Right);

            Matrix newMatrix = NPC_loadedModel_.Transform;
            Matrix rotMatrix = Matrix.CreateRotationY(myMove);

            // Unlike walking, the full angle is applied at once, so the NPC faces the next
            // waypoint on its first frame.
            newMatrix = rotMatrix * newMatrix;
            NPC_loadedModel_.Transform = newMatrix;

            int i = rand.Next(GirlNames.Length);
            if (bGirl)
            {
                actorName = GirlNames[i];
            }
            else
            {
                actorName = ManNames[i];
            }

            rand = new Random();
            bEvil = false;
            if(Game1.Instance.mission != null)
            {
                // Below level 8: coin flip for evil, slots 4 and 5 always evil, mission type 0 to
                // level. From level 8: type 2 to 7, always evil. Without a mission: type 0 or 1.
                if(Game1.Instance.mission.level < 8)
                {
                    if (rand.Next(2) == 1)
                    {
                        bEvil = true;
                    }
                    if (npcIndex == 4 || npcIndex == 5)
                    {
                        bEvil = true;
                    }
                    missionType = rand.Next(Game1.Instance.mission.level + 1);
                }
                else
                {
                    missionType = 2 + rand.Next(6);
                    bEvil = true;
                }

            }
            else
            {
                missionType = rand.Next(2);
            }

            // Resetting the blender and setting a nonzero wait makes NPC_Move idle before choosing
            // the next waypoint; bStoppedByPlayer also makes that first choice step back one
            // waypoint.
            NPC_blender_.Reset();

            bStoppedByPlayer = true;
            NPC_occupied = false;
            NPC_WaitTimer = 2;

            NPC_updateAnim(0);
		}

        /// <summary>
        /// Acts only when the clip index changes, so calling it each frame with the same index does
        /// nothing.
        /// </summary>
        public void NPC_updateAnim(int newNPC_curAnimationInstance_)
        {
            if (newNPC_curAnimationInstance_ != NPC_curAnimationInstance_)
            {
                NPC_curAnimationInstance_ = newNPC_curAnimationInstance_;

                if (NPC_curAnimationInstance_ > 0)
                {
                    // The new clip takes the time of the clip below it (walk from idle, hit from
                    // walk) so the switch keeps its phase.
                    NPC_instances_[NPC_curAnimationInstance_].Time = NPC_instances_[NPC_curAnimationInstance_ - 1].Time;
                }


                // The hit clip gets a blend time of 0.3 against 1 for the others, so the hit shows
                // up faster.
                if(NPC_curAnimationInstance_ == 2)
                {
                    NPC_blender_.TransitionAnimations(GameUtils.GetBlended(NPC_curAnimationInstance_ + 1, NPC_blended_), GameUtils.GetBlended(NPC_curAnimationInstance_, NPC_blended_), 0.3f);
                }
                else
                {
                    NPC_blender_.TransitionAnimations(GameUtils.GetBlended(NPC_curAnimationInstance_ + 1, NPC_blended_), GameUtils.GetBlended(NPC_curAnimationInstance_, NPC_blended_), 1f);
                }
            }
        }

        /// <summary>
        /// Walks after the player only when more than 1 unit away and after more than 2000 ms of
        /// standing. When close, the timer restarts from 0, so each time the NPC reaches the player
        /// it stands at least 2 s before following again.
        /// </summary>
        private void NPC_followMission(GameTime gameTime)
        {
            System.TimeSpan elapsedTime = gameTime.ElapsedGameTime;
            float time = (float)elapsedTime.TotalMilliseconds;

            Matrix myPlayerMat = Game1.Instance.GamePlayer.loadedModel_.Transform;
            double playerTargetDist = Vector3.Distance(myPlayerMat.Translation, NPC_loadedModel_.Transform.Translation);

            int newNPC_curAnimationInstance_ = -1;
            if (playerTargetDist > 1 && searchTimer > 2000)
            {
                newNPC_curAnimationInstance_ = 1; //walk animation
                NPC_FollowPlayer();
            }
            else
            {
                if(searchTimer > 2000)
                {
                    searchTimer = 0;
                }
                searchTimer += gameTime.ElapsedGameTime.Milliseconds;
                newNPC_curAnimationInstance_ = 0; 
                NPC_facePlayer();
            }

            NPC_collisionFollowUpdate(time);
       
            NPC_updateAnim(newNPC_curAnimationInstance_);
        }

        /// <summary>
        /// Turns toward the player's X and Z by half the remaining angle per call, so a 90 degree
        /// gap shrinks to 45 then 22.5. A player exactly at the origin is ignored.
        /// </summary>
        private void NPC_facePlayer()
        {
            Vector3 newTargetPoint = Game1.Instance.GamePlayer.loadedModel_.Transform.Translation;
            newTargetPoint.Y = NPC_loadedModel_.Transform.Translation.Y;

            Matrix newFaceVector = NPC_GetNewFaceVector(newTargetPoint);

            ////////standardmove

            float myMove = GameUtils.GetSignedAngleBetween2DVectors(NPC_loadedModel_.Transform.Forward, newFaceVector.Forward, newFaceVector.Right);

            if (Game1.Instance.GamePlayer.loadedModel_.Transform.Translation.X == 0.0f && Game1.Instance.GamePlayer.loadedModel_.Transform.Translation.Y == 0.0f && Game1.Instance.GamePlayer.loadedModel_.Transform.Translation.Z == 0.0f)
            {
                myMove = 0f;
            }

            myMove = myMove / 2;

            Matrix matrix = NPC_loadedModel_.Transform;
            Matrix rotMatrix = Matrix.CreateRotationY(myMove);

            
            Vector3 pos2 = new Vector3(matrix.Translation.X, vertPos, matrix.Translation.Z);

            matrix.Translation = pos2;

            matrix = rotMatrix * matrix;
            NPC_loadedModel_.Transform = matrix;
        }

        /// <summary>
        /// Floor probe shares tempTimer with NPC_Move and stores the probe result directly. Other
        /// NPCs are skipped by equal position rather than by index; the player pushes with radius
        /// 0.35, and walls are checked on every call.
        /// </summary>
        private void NPC_collisionFollowUpdate(float time)
        {
            tempTimer += time;

            if (tempTimer > 100)
            {
                vertPos = CollisionSystem.chekCollisionENY(NPC_loadedModel_.Transform.Translation, Game1.Instance.CollisionFloor);
                tempTimer = 0;
            }

            Vector3 myPlayerNPC = Vector3.Zero;
            Vector3 myPos = NPC_loadedModel_.Transform.Translation;
            Matrix myNPCMat = NPC_loadedModel_.Transform;

            float strength = 0.25f;
            for (int i = 0; i < Game1.Instance.newNpcList.Count; i++)
            {
                myPlayerNPC = Game1.Instance.newNpcList[i].NPC_loadedModel_.Transform.Translation;
                if (myPos != myPlayerNPC)
                {
                    CollisionSystem.bSphereTest(Game1.Instance.newNpcList[i].NPC_loadedModel_.Transform, ref myNPCMat, strength, strength);
                    NPC_loadedModel_.Transform = myNPCMat;
                }
            }

            strength = 0.35f;
            
            myNPCMat = NPC_loadedModel_.Transform;
            CollisionSystem.bSphereTest(Game1.Instance.GamePlayer.loadedModel_.Transform, ref myNPCMat, strength, strength);
            NPC_loadedModel_.Transform = myNPCMat;

            Vector2 vec2D = new Vector2(myNPCMat.Translation.X, myNPCMat.Translation.Z);
            CollisionSystem.chekCollision(Game1.Instance.CollisionWalls, false, NPC_loadedModel_.Transform, ref vec2D);

            if(vec2D != Vector2.Zero)
            {
                Vector3 pos2 = new Vector3(vec2D.X, vertPos, vec2D.Y);
                myNPCMat.Translation = pos2;
            }
            

            NPC_loadedModel_.Transform = myNPCMat;
        }

        /// <summary>
        /// Steps 2.8/104, about 0.0269 units, along the old -Forward, then turns by half the angle
        /// to the player, keeping Y at vertPos.
        /// </summary>
        protected void NPC_FollowPlayer()
        {
            Vector3 newTargetPoint = Game1.Instance.GamePlayer.loadedModel_.Transform.Translation;
            newTargetPoint.Y = NPC_loadedModel_.Transform.Translation.Y;

            Matrix newFaceVector = NPC_GetNewFaceVector(newTargetPoint);

            ////////standardmove

            float myMove = GameUtils.GetSignedAngleBetween2DVectors(NPC_loadedModel_.Transform.Forward, newFaceVector.Forward, newFaceVector.Right);

            if (Game1.Instance.GamePlayer.loadedModel_.Transform.Translation.X == 0.0f && Game1.Instance.GamePlayer.loadedModel_.Transform.Translation.Y == 0.0f && Game1.Instance.GamePlayer.loadedModel_.Transform.Translation.Z == 0.0f)
            {
                myMove = 0f;
            }

            float divide = 2;
            myMove = myMove / divide;

            Matrix newMatrix = NPC_loadedModel_.Transform;

            Vector3 pos2 = new Vector3(newMatrix.Translation.X, vertPos, newMatrix.Translation.Z);
            newMatrix.Translation = pos2;

            Matrix rotMatrix = Matrix.CreateRotationY(myMove);

            float div = 2.8f / 104.0f;

            newMatrix.Translation -= newMatrix.Forward * div;

            newMatrix = rotMatrix * newMatrix;
            NPC_loadedModel_.Transform = newMatrix;
        }

        /// <summary>
        /// Fills the shared drawDetails_ with black fog and light for a shadow pass. It also
        /// overwrites Game1.Instance.wallPlane with a horizontal plane 0.005 above the NPC's feet.
        /// </summary>
        public void NPC_DrawShadowMP(Matrix ViewInv, Matrix View, Matrix Projection)
        {
            DrawDetails dd = Game1.Instance.drawDetails_;
            dd.dev = Game1.Instance.device;
            dd.fogColor = new Vector4(0f, 0f, 0f, 0.5f);
            dd.fogDistance = 0f;
            dd.lightAmbient = new Vector4(0f, 0f, 0f, 1f);
            dd.lightDiffuse = new Vector4(0f, 0f, 0f, 0f);
            dd.lightDir = Game1.Instance.lightDirection;
            dd.viewInv = ViewInv;
            dd.viewProj = View * Projection;
            dd.world = Matrix.Identity; 

            Game1.Instance.wallPlane = new Plane(new Vector3(-200f, NPC_loadedModel_.Transform.Translation.Y + 0.005f, 0f), new Vector3(0f, NPC_loadedModel_.Transform.Translation.Y + 0.005f, -200f), new Vector3(200f, NPC_loadedModel_.Transform.Translation.Y + 0.005f, 200f));
            Matrix matrix = NPC_loadedModel_.Transform;
            // The model is drawn with its transform flattened onto that plane along the light
            // direction; the real transform is restored afterwards, so movement code never sees
            // the shadow matrix.
            Matrix forward = matrix * Matrix.CreateShadow(dd.lightDir, Game1.Instance.wallPlane);
            NPC_loadedModel_.Transform = forward;
            NPC_loadedModel_.ScenePrepare(dd);
            // The transparent pass runs only when SceneDraw returns true.
            if (NPC_loadedModel_.SceneDraw(dd, 0))
            {
                NPC_loadedModel_.SceneDrawTransparent(dd, 0);
            }
            NPC_loadedModel_.Transform = matrix; 
        }
    }
}
