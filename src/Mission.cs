/*
 * Runs the player's missions and the events around them. generate picks one of eight mission
 * kinds, sets objective flags (collect, chase, escort, fight, return, kill) and fills the paired
 * missionPoints/missionPointsDone lists. missionUpdate then runs every frame: it handles random
 * street fights and food, raises the level when experience passes a threshold that grows with the
 * square of the level, shows the end-of-mission message, and calls one update per set flag. A
 * mission ends through end() on the frame when every flag equals the result of its update, and
 * end() turns bWinning into an experience reward or penalty. Much state lives on Game1.Instance:
 * the player transform, the enemy and NPC lists, the HUD message timer and the waypoints.
 */
using System;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace DraroRia
{
	/// <summary>
	/// One instance holds the current mission together with the level, life, angel and experience
	/// values that carry over from one mission to the next.
	/// </summary>
	public class Mission
	{
        /// <summary>
        /// Shop kind chosen by setRandomShopCategoryAndString; setTargetShop reads it to decide
        /// which position array to search.
        /// </summary>
        private enum shopCategory { BREAD, BOOK, DRESS, FOOD, JEWEL };
        private shopCategory actualCategory = shopCategory.BOOK;

        /// <summary>
        /// Fixed world positions for each shop kind, all at the same ground height. setTargetShop
        /// picks one entry per mission, and updateFoodFeed heals the player at the food entries.
        /// </summary>
        public Vector3[] posBreadShops = new Vector3[]{ new Vector3(200.117f,0.239f,86.577f), 
            new Vector3(-22.952f,0.239f,-44.961f) };

        public Vector3[] posBookShops = new Vector3[]{new Vector3(-162.69f,0.239f,193.000f), 
            new Vector3(3.327f,0.239f,-20.531f), new Vector3(151.726f,0.239f,-141.007f)};

        public Vector3[] posDressShops = new Vector3[]{new Vector3(-10.613f,0.239f,-64.987f), 
            new Vector3(-70.385f,0.239f,-35.087f), new Vector3(-157.374f,0.239f,38.000f)};

        public Vector3[] posFoodShops = new Vector3[]{new Vector3(-151.364f,0.239f,297.558f), 
            new Vector3(-59.833f,0.239f,-2.719f), new Vector3(-1.851f,0.239f,-36.728f)};

        public Vector3[] posJewelShops = new Vector3[]{new Vector3(-11.351f,0.239f,-4.432f), 
            new Vector3(57.821f,0.239f,-249.363f), new Vector3(-35.010f,0.239f,-122.010f)};

        public Vector3[] posEnemyDistricts = new Vector3[] 
            {new Vector3(-265.542f,0.239f,404.833f),
            new Vector3(71.627f,0.239f,233.485f),
            new Vector3(-161.694f,0.239f,20.108f),
            new Vector3(286.390f,0.239f,9.220f),
            new Vector3(156.249f,0.239f,-187.594f),
            new Vector3(-153.215f,0.239f,-174.333f)};

		/// <summary>
		/// Outcome of the current mission, written by the update methods and read by end() to
		/// reward or penalize; cancel and end both clear it.
		/// </summary>
		public bool bWinning;
		public bool bActive;
        /// <summary>
        /// True while the mission still has points to reach in missionPoints; fightingUpdate and
        /// followedUpdate can clear it to end that part early.
        /// </summary>
        private bool bCollecting;
        /// <summary>
        /// Chase, escort and fight objectives, handled by followingUpdate, followedUpdate and
        /// fightingUpdate.
        /// </summary>
        public bool bFollowing;
        public bool bFollowed;
        public bool bFighting;
        /// <summary>
        /// Set once enemies or the kill target have been placed, so placement happens only on the
        /// first frame after arrival.
        /// </summary>
        public bool bFightStarted;
        public bool bGoBackToStart;
        /// <summary>
        /// Kill objective; npcToKillId is an index into Game1.Instance.newNpcList, checked by
        /// updateKiller.
        /// </summary>
        public bool bKiller;
        public int npcToKillId;
        private bool bGirl;//to check if the player is a male or female
        public int npcId = -1;//to set the npc player talk

        /// <summary>
        /// Experience at mission start; missionUpdate shows experiencePoint minus this value as the
        /// gain and then brings it up to date.
        /// </summary>
        public int old_experiencePoint;
		public int experiencePoint;//for the mission

        /// <summary>
        /// Candidate objective spots, taken from the centers of the glow model's meshes named
        /// Arrows. Random picks use rand.Next(50), so this list needs at least 50 entries.
        /// </summary>
        public List<Vector3> TargetPoints = new List<Vector3>();
        public List<Vector3> OjectPoints = new List<Vector3>();
        public List<Vector3> DialoguePoints = new List<Vector3>();

        /// <summary>
        /// Paired lists: missionPointsDone[i] marks whether missionPoints[i] was reached. Every add
        /// to one list is matched by an add to the other, and clearTargetPointList empties both.
        /// </summary>
        public List<Vector3> missionPoints = new List<Vector3>();
        public List<bool> missionPointsDone = new List<bool>();
        /// <summary>
        /// Where the mission began, used by beBackUpdate as the return spot; the timed bomb mission
        /// overwrites it with each bomb's location.
        /// </summary>
        public Vector3 missionStartPoint = new Vector3(0, 0, 0);

        public int level = 1;
        public String MissionString = "";

        /// <summary>
        /// Capped at 100 when food heals it; GoToNextLevel restores it to 100.
        /// </summary>
        public int lifePoint = 100;
        public float angelPoint = 100;
        private int typeM;

        private bool bGet = false;
        /// <summary>
        /// Milliseconds since food was eaten; updateFoodFeed blocks more eating until this passes
        /// 60000, which is one minute.
        /// </summary>
        private float foodTimer;
        public bool bFoodEaten = false;
 
        Random rand = new Random();

        /// <summary>
        /// Milliseconds of play without a fight. A random street fight starts once this exceeds
        /// fightPossibilityMax seconds: 40 at first, then a new value drawn by each fight.
        /// </summary>
        private float fightPossibility = 0f;
        private int fightPossibilityMax = 40;
        private bool bNoMissionFight = false;
        /// <summary>
        /// Set by end() so that missionUpdate keeps showing the result message until the HUD timer
        /// runs out.
        /// </summary>
        private bool bMissionEnded = false;

        /// <summary>
        /// Frames since the chase began. The player is held still for the first 201 frames and can
        /// make a capture only after frame 100.
        /// </summary>
        private int escapeStartUp = 0;
        private bool bCaptured = false;
        private bool bEscaped = false;
        private bool bEscapeStarted = false;

        /// <summary>
        /// Bomb timer in seconds and the time already spent on it; a countDown of zero means no
        /// timer is running.
        /// </summary>
        private float countDown = 0;
        private float elapsedCountDown = 0;
        /// <summary>
        /// Bombs still to reach in the timed mission; zero means beBackUpdate only waits for the
        /// player to return to the start point.
        /// </summary>
        private int totalCheckPoints = 0;

        /// <summary>
        /// Experience scale for level-ups; missionUpdate recomputes it from the difficulty every
        /// frame, so this starting value is replaced.
        /// </summary>
        public int changeLevelMultiplier = 200;

		public Mission()
		{
            // Reads the glow model at construction, so Game1.Instance.GlowList must be loaded
            // before a Mission is built.
            fillTargetList();
		}

        /// <summary>
        /// Adds the bounding-sphere center of every mesh named Arrows, in mesh order, so a given
        /// index into TargetPoints always names the same spot.
        /// </summary>
        void fillTargetList()
        {
            foreach (ModelMesh mesh in Game1.Instance.GlowList.Meshes)
            {
                if (mesh.Name == "Arrows")
                    TargetPoints.Add(mesh.BoundingSphere.Center);                
            }
        }
        /// <summary>
        /// Revives every NPC, so a new kill target starts alive, then drops all mission points and
        /// their done flags.
        /// </summary>
        void clearTargetPointList()
        {
            for (int i = 0; i < Game1.Instance.newNpcList.Count; i++)
            {
                Game1.Instance.newNpcList[i].isDead = false;
            }
            missionPoints.Clear();
            missionPointsDone.Clear();
        }

        /// <summary>
        /// Picks one random TargetPoints spot for the gang-fight and kill missions; fightingUpdate
        /// and updateKiller use this first point as their position.
        /// </summary>
        void setTargetPlace()
        {
            clearTargetPointList();
            int tmp = rand.Next(50);
            missionPoints.Add(TargetPoints[tmp]);
            missionPointsDone.Add(false);
        }

        /// <summary>
        /// Returns the index of the position closest to the player that is more than 5 units away,
        /// ignoring entries 1000 units or more away. If no entry qualifies, the index stays 0.
        /// Example: distances 3, 40 and 25 give index 2, because 3 falls under the 5-unit floor.
        /// </summary>
        int getNearest(Vector3[] list)
        {
            float distance = 1000.0f;
            float mini = 1000.0f;
            Vector3 position1 = Game1.Instance.GamePlayer.loadedModel_.Transform.Translation;
            Vector3 position2 = new Vector3(0, 0, 0);
            int index = 0;
            for (int i = 0; i < list.Count(); i++)
            {
                position2 = list[i];
                Vector3.Distance(ref position1, ref position2, out distance);
                if (distance < mini && distance > 5.0f)
                {
                    mini = distance;
                    index = i;
                }
            }
            return index;
        }

        /// <summary>
        /// Needs actualCategory to be set first by setRandomShopCategoryAndString. Adds the nearest
        /// shop of that kind as the only mission point.
        /// </summary>
        void setTargetShop()
        {
            clearTargetPointList();
            switch (actualCategory)
            { 
                case shopCategory.BOOK :
                    missionPoints.Add(posBookShops[getNearest(posBookShops)]);
                    break;
                case shopCategory.BREAD :
                    missionPoints.Add(posBreadShops[getNearest(posBreadShops)]);
                    break;
                case shopCategory.DRESS :
                    missionPoints.Add(posDressShops[getNearest(posDressShops)]);
                    break;
                case shopCategory.FOOD :
                    missionPoints.Add(posFoodShops[getNearest(posFoodShops)]);
                    break;
                case shopCategory.JEWEL :
                    missionPoints.Add(posJewelShops[getNearest(posJewelShops)]);
                    break;
                default:break;
            }
            missionPointsDone.Add(false);
        }

        /// <summary>
        /// Adds num random TargetPoints entries. A draw equal to the previous one is not added and
        /// i steps back, so the loop runs until num points are in. Only back-to-back repeats are
        /// rejected, so the same spot can still appear twice if other draws fall between.
        /// </summary>
        void createTargetPointList(int num)
        {
            int tmp_old = -1;
            int tmp = 0;
            clearTargetPointList();
            for(int i =0; i < num; i++)
            {
                tmp = rand.Next(50);
                if (tmp_old != tmp)
                {
                    missionPoints.Add(TargetPoints[tmp]);
                    missionPointsDone.Add(false);
                    tmp_old = tmp;
                }
                else
                    i--;
            }
        }
        /// <summary>
        /// Does nothing while a mission is active. Otherwise it resets every objective flag and
        /// counter, stores the experience baseline for the gain message, removes all enemies and
        /// records the player's spot as the start. Only then does the init method for typeM set its
        /// flags and points. A typeM outside 0 to 7 leaves every objective flag false.
        /// </summary>
        public void generate(bool bGirl, bool bEvil, string actorName, int typeM)
		{
			if (bActive) return;
            this.bGirl = bGirl;
            clearTargetPointList();
            bFollowed = false;
			bCollecting = false;
            bKiller = false;
            bFightStarted = false;
            bGoBackToStart = false;
            bFollowing = false;
            bFighting = false;
            countDown = 0;
            elapsedCountDown = 0;
            totalCheckPoints = 0;
            this.typeM = typeM;
            old_experiencePoint = experiencePoint;

            // Clears any leftover enemies, including those of a random street fight.
            for (int i = 0; i < Game1.Instance.newEnyList.Count; i++)
                Game1.Instance.newEnyList[i].bAlive = false;

            missionStartPoint = Game1.Instance.GamePlayer.loadedModel_.Transform.Translation;

			switch(typeM)
			{
                case 0:
                    init_takeObjectInShopByFoot(actorName, bEvil);
                    break;
                case 1:
                    init_takeToShopByFoot(actorName, bEvil);
                    break;
                case 2:
                    init_followEnemyByFoot(actorName, bEvil);
                    break;
                case 3:
                    init_reachPlaceInTime(actorName, bEvil);
                    break;
                case 4:
                    init_killEnemy(actorName, bEvil);
                    break;
                case 5:
                    init_KillPerson(actorName, bEvil);
                    break;
                case 6:
                    init_FightGang(actorName, bEvil);
                    break;
                case 7:
                    init_FindObjectByFoot(actorName, bEvil);
                    break;
				default: break;
			}
		}

        /// <summary>
        /// Marks each unreached point done once the player is within 1 unit, and returns true only
        /// when every point is done; an empty list also gives true. Reaching a point sets bGet,
        /// which keeps the HUD text refreshing until messageTimer reaches zero.
        /// </summary>
        private bool updateMissionPoints(GameTime time)
        {
            double dist = 1000.0;
            bool b_result = true;
            // count_done counts only points done before this frame, so the HUD shows the old count
            // on the frame a point is reached. With 3 points and the second just reached, it shows
            // 1/3, then 2/3 on the next frame while bGet still holds.
            int count_done = 0;
            for (int i = 0; i < missionPoints.Count; i++)
            {
                if (!missionPointsDone[i])
                {
                    dist = Vector3.Distance(Game1.Instance.GamePlayer.loadedModel_.Transform.Translation, missionPoints[i]);
                    if (dist < 1.0)
                    {
                            missionPointsDone[i] = true;
                            Game1.Instance.missionHUD.messageTextActivate();
                            bGet = true;
                            GameSound.soundCollectInstance.Play();
                    }
                    else
                        b_result = false;
                }
                else count_done++;
            }
            
            // The message depends on the other flags: plain collection (closing valves when the
            // flood is on), or arrival for a fight, escort or kill mission.
            if (bGet)
            {
                if (bCollecting && !bFighting && !bFollowed && !bKiller
                    && !Game1.Instance.GamePlayer.bTutorial)
                {
                    if (GlobalVariables.bAlluvion)
                        //obj to close       
                        Game1.Instance.missionHUD.missionTextUpdate(Game1.Instance.device, (float)time.ElapsedGameTime.TotalSeconds, "Bibcock " + count_done + "/" + missionPoints.Count + " closed!");
                    else
                        //obj to collect
                        Game1.Instance.missionHUD.missionTextUpdate(Game1.Instance.device, (float)time.ElapsedGameTime.TotalSeconds, "Object " + count_done + "/" + missionPoints.Count + " collected!");
                }
                else if (bCollecting && bFighting)
                    Game1.Instance.missionHUD.missionTextUpdate(Game1.Instance.device, (float)time.ElapsedGameTime.TotalSeconds, "You got there!\nNow beat the Enemies!"); 
                else if (bCollecting && bFollowed)
                    Game1.Instance.missionHUD.missionTextUpdate(Game1.Instance.device, (float)time.ElapsedGameTime.TotalSeconds, "You got there!\nMission Accomplished!");
                else if (bCollecting && bKiller)
                    Game1.Instance.missionHUD.missionTextUpdate(Game1.Instance.device, (float)time.ElapsedGameTime.TotalSeconds, "You got there!\nNow Kill that person");


                      
            }
            if (Game1.Instance.missionHUD.messageTimer == 0) bGet = false;

            bWinning = b_result;
            return b_result;
        }

        /// <summary>
        /// Abandons the mission without changing experience. It clears the objective flags, timers,
        /// target list and flood state, and lets the player move again. Unlike end(), it does not
        /// set bMissionEnded, so no result message appears.
        /// </summary>
        public void cancel()
        {
            bWinning = false;
            bCollecting = false;
            bFollowing = false;
            bFollowed = false;
            bGoBackToStart = false;
            bKiller = false;
            bCaptured = false;
            bEscaped = false;
            // A chase that is called off takes its thief away and lets the player move again.
            if (bEscapeStarted)
                Game1.Instance.newEnyList[0].bAlive = false;
            bEscapeStarted = false;
            npcId = -1;
            bActive = false;
            GlobalVariables.bPlayerStopped = false;
            countDown = 0;
            elapsedCountDown = 0;
            totalCheckPoints = 0;
            // Restores the normal water in case the flood version of the find mission was running.
            Game1.Instance.water.SetRiver();
            GlobalVariables.bAlluvion = false;
            clearTargetPointList();
        }
		/// <summary>
		/// Closes the mission and turns bWinning into experience. A win gives 50*level/2 on an evil
		/// run or 30*level/2 otherwise, truncated: at level 3 that is 75 or 45, and typeM 7 adds
		/// another 75. A loss takes away 10*level on an evil run or 15*level otherwise, never going
		/// below 0.
		/// </summary>
		public void end()
		{
			bCollecting = false;
            bFollowing = false;
            bFollowed = false;
            bGoBackToStart = false;
            bKiller = false;
            bCaptured = false;
            bEscaped = false;
            bEscapeStarted = false;
            npcId = -1;
            bActive = false;
            GlobalVariables.bPlayerStopped = false;

            Game1.Instance.newNpcList[0].isDead = false;
            clearTargetPointList();

			if (bWinning)
			{
                GameSound.soundCorrectInstance.Play();
                // good
                if (Game1.Instance.bEvil)//Evil mission is more important
                    experiencePoint += (int)(50.0f * ((float)level / 2.0f));
                else
                    experiencePoint += (int)(30.0f * ((float)level / 2.0f));
                if (typeM == 7) //find objects in Alluvion
                    experiencePoint += (int)(50.0f * ((float)level / 2.0f));
			}
			else
			{
                GameSound.soundIncorrectInstance.Play();
                // bad
                if (Game1.Instance.bEvil)//Evil mission is more important
                    experiencePoint -= 10 * level;
                else
                    experiencePoint -= 15 * level;
                if (experiencePoint < 0) experiencePoint = 0;
			}
			bWinning = false;
            
            // missionUpdate reads this flag to show the gain until the HUD timer runs out.
            if (!bMissionEnded) bMissionEnded = true;
            Game1.Instance.water.SetRiver();
            GlobalVariables.bAlluvion = false;
            Game1.Instance.missionHUD.messageTextActivate();
		}

        /// <summary>
        /// time is in milliseconds. While no mission is active and no food has been eaten, standing
        /// within 1 unit of any food shop heals 30 life, capped at 100. It then starts a 60000 ms
        /// wait before food works again.
        /// </summary>
        private void updateFoodFeed(float time)
        {
            if (bFoodEaten)
            {
                foodTimer += time;
                if (foodTimer > 60000)
                {
                    foodTimer = 0;
                    bFoodEaten = false;
                }
            }
            else
            {
                Vector3 pos = Vector3.Zero;
                Vector3 playerpos = Game1.Instance.GamePlayer.loadedModel_.Transform.Translation;
                float distance = 1000;
                if (!Game1.Instance.mission.bActive && !Game1.Instance.mission.bFoodEaten)
                {
                    for (int i = 0; i < posFoodShops.Length; i++)
                    {
                        pos = posFoodShops[i];
                        Vector3.Distance(ref pos, ref playerpos, out distance);
                        if (distance < 1)
                        {
                            foodTimer += time;
                            bFoodEaten = true;
                            GameSound.soundFoodInstance.Play();
                            lifePoint += 30;
                            if (lifePoint > 100)
                                lifePoint = 100;
                            break;
                        }
                    }
                }
                
            }
        }
        
        /// <summary>
        /// Counts milliseconds only after the tutorial is done. Once fightPossibilityMax seconds
        /// pass with no mission, a fight spawns at the waypoint nearest the player, and
        /// bNoMissionFight marks it as outside any mission. When all its enemies are dead, it gives
        /// 5*level experience and restarts the count.
        /// </summary>
        private void updateRandomFight(float time)
        {
            if (GlobalVariables.bTutorialDone)
                fightPossibility += time;
            if (fightPossibility > fightPossibilityMax * 1000 && !bActive)
            {
                bFighting = true;
                // Passing true as bCollected makes fightingUpdate spawn the enemies at once; it
                // also draws a new fightPossibilityMax.
                fightingUpdate(true, Game1.Instance.waypoints.WayPointsList[Game1.Instance.waypoints.GetNearestWayPoint(Game1.Instance.GamePlayer.loadedModel_.Transform.Translation)]);
                bNoMissionFight = true;
                fightPossibility = 0;
            }
            // The end of this fight is checked here rather than by fightingUpdate, because
            // missionUpdate calls fightingUpdate only while a mission is active.
            bool b = true;
            if (bFighting && !bActive && bNoMissionFight)
            {
                for (int i = 0; i < Game1.Instance.newEnyList.Count; i++)
                {
                    if (Game1.Instance.newEnyList[i].bAlive)
                        b = false;
                }
                if (b)
                {
                    experiencePoint += 5 * level;
                    bFighting = false;
                    bFightStarted = false;
                    bNoMissionFight = false;
                    fightPossibility = 0;
                }
            }
        }

        /// <summary>
        /// Called after level has already been raised; starts the cut scene for the new level and
        /// stops any fight. Reaching level 9 sets up the boss, with experience at 100 and full
        /// stats. Lower levels reset experience and its baseline to 0, refill life and angel
        /// points, and reload the NPCs.
        /// </summary>
        public void GoToNextLevel()
        {
            Game1.Instance.cutScene = new CutScene(Game1.Instance.GraphicsDevice, level);
            Game1.Instance.gameStatus = Game1.GameStatus.CUTSCENE;
            Game1.Instance.mission.bFighting = false;
            Game1.Instance.mission.bFightStarted = false;

            if (level == 9)
            {
                experiencePoint = 100;
                angelPoint = 100;
                lifePoint = 100;

                GlobalVariables.bEifell = true;
                //setup boss
                Game1.Instance.Boss.hitCounter = 0;
                Game1.Instance.Boss.actualBossLevel = 0;
                Game1.Instance.Boss.bAlive = true;
                Game1.Instance.missionHUD.messageTimer = 0.1f;
            }
            else
            {
                GlobalVariables.bEifell = false;

                angelPoint = 100;
                lifePoint = 100;

                // The baseline also goes to 0, so the next gain message is not measured against
                // the previous level's total.
                old_experiencePoint = experiencePoint = 0;
                
                GameUtils.initNPCs();
                GameUtils.loadNPCs();
                Game1.Instance.GamePlayer.managePlayerTexture();
            }
        }

		/// <summary>
		/// Runs once per frame: background fight and food first, then the level check, the
		/// ended-mission message, and finally the active mission's updates in a fixed order.
		/// </summary>
		public void missionUpdate(GameTime time)
		{
            updateRandomFight((float)time.ElapsedGameTime.TotalMilliseconds);
            updateFoodFeed((float)time.ElapsedGameTime.TotalMilliseconds);

            // Difficulty 0 gives 133, difficulty 1 gives 166 and difficulty 2 gives 199.
            changeLevelMultiplier = 100 + 33 * (GlobalVariables.difficulty+1);

            // Above level 7, angel points are pinned to 100 every frame.
            if (level > 7)
                angelPoint = 100;

            // next level
            if (experiencePoint > (int)changeLevelMultiplier * level * level && level < 9)
            {
                // The level-up threshold grows with the square of the level: at difficulty 0,
                // level 1 needs more than 133 and level 2 more than 532. The level stops rising at
                // 9.
                level++;
                GoToNextLevel();
                Game1.Instance.missionHUD.messageTimer = 0;
            }

            // mission ended
            if (bMissionEnded)
            {
                // The gain is measured from old_experiencePoint, which generate set, and a
                // positive gain refills angel points. The message stays until the HUD timer
                // reaches zero; then the baseline catches up.
                Game1.Instance.missionHUD.missionTextUpdate(Game1.Instance.device, (float)time.ElapsedGameTime.TotalSeconds, "MISSION ENDED!\nExperience Points : " + (experiencePoint - old_experiencePoint));
                if (experiencePoint - old_experiencePoint > 0)
                    angelPoint = 100;
                if (Game1.Instance.missionHUD.messageTimer == 0)
                {
                    bMissionEnded = false;
                    old_experiencePoint = experiencePoint;
                }
            }

            // active mission
			if (bActive)
			{
                // Each local stays false unless its flag is set and its update ran. collecting is
                // passed to followedUpdate, fightingUpdate and updateKiller so they know whether
                // the player has arrived.
                bool collecting = false;
                bool following = false;
                bool followed = false;
                bool fighting = false;
                bool goBackToStart = false;
                bool killer = false;

                // Any active mission resets the random-fight count, so street fights only build up
                // between missions.
                fightPossibility = 0;
				if (bCollecting) collecting = updateMissionPoints(time);
                if (bFollowing) following = followingUpdate(time);
                if (bFollowed) followed = followedUpdate(time, collecting);
                // missionPoints[0] is the arrival spot; fight and kill missions always add one
                // through setTargetShop or setTargetPlace.
                if (bFighting) fighting = fightingUpdate(collecting, missionPoints[0]);
                if (bGoBackToStart) goBackToStart = beBackUpdate(time);
                // The mission ends when every flag equals its update's result. An unset flag
                // matches its false local, so only the set objectives must report true. An update
                // that clears its own flags, as fightingUpdate does with bFighting and
                // bCollecting, mismatches on that frame and matches on the next, when both sides
                // are false.
                if (bKiller) killer = updateKiller(collecting, missionPoints[0]);

                //if all done
                if (bCollecting == collecting &&
                    bFollowing == following &&
                    bFollowed == followed &&
                    bFighting == fighting &&
                    bGoBackToStart == goBackToStart &&
                    bKiller == killer)
                        end();

			}
		}

        /// <summary>
        /// Once bCollected is true, it spawns 5+level enemies the first time, then reports true
        /// only when no enemy in newEnyList is alive. On that result it clears bFighting and
        /// bCollecting. It always copies the result into bWinning.
        /// </summary>
        public bool fightingUpdate(bool bCollected, Vector3 position)
        {
            bool b_result = true;
            
            
            if (bCollected && !bFightStarted)
            {
                bFightStarted = true;
                // Draws the delay before the next random fight: 25 plus 0 to 179, minus 2*level
                // seconds, so at level 3 it lies between 19 and 198.
                fightPossibilityMax = 25 + rand.Next(180) - level * 2;
                for (int i = 0; i < 5 + level; i++)
                {
                    // The offsets add up, so enemy i stands i*(i+1)/20 past the start on x and z:
                    // 0, 0.1, 0.3 and 0.6 for the first four. newEnyList needs at least 5+level
                    // entries.
                    position = Vector3.Add(position, new Vector3((float)i / 10.0f, 0.0f, (float)i / 10.0f));
                    // Each enemy is reset through ENY_dead before being marked alive and placed.
                    Game1.Instance.newEnyList[i].ENY_dead();
                    Game1.Instance.newEnyList[i].bAlive = true;
                    Game1.Instance.newEnyList[i].ENY_loadedModel_.Transform = Matrix.Identity * Matrix.CreateTranslation(position);
                }
            }

            for (int i = 0; i < Game1.Instance.newEnyList.Count; i++)
            {
                if (Game1.Instance.newEnyList[i].bAlive)
                    b_result = false;
            }

            if (bCollected && b_result)
            {
                bFighting = false;
                bFightStarted = false;
                bCollecting = false;
                fightPossibility = 0;
            }

            bWinning = b_result;
            return b_result;
        }
        
        /// <summary>
        /// On arrival, it moves the target NPC onto the mission point once, then returns true on
        /// every frame the NPC is dead. It does not touch bWinning, so the outcome comes from the
        /// collection step.
        /// </summary>
        public bool updateKiller(bool bCollected, Vector3 position)
        {
            bool b_result = false;

            if (bCollected && !bFightStarted)
            {
                bFightStarted = true;
                position = Vector3.Add(position, Vector3.Zero);
                Game1.Instance.newNpcList[npcToKillId].NPC_loadedModel_.Transform = Matrix.Identity * Matrix.CreateTranslation(position);
                b_result = false;
            }

            if (Game1.Instance.newNpcList[npcToKillId].isDead)
            {
                b_result = true;
                bFightStarted = false;
            }

            return b_result;
        }

        /// <summary>
        /// On the first call, it removes every enemy and revives only the first, placed at the
        /// player and aimed at the nearest waypoint. The player is held still while escapeStartUp
        /// climbs to 201, giving the thief a lead. Coming within 2 units after frame 100 is a
        /// capture and a win; falling more than 80 units behind is an escape and a loss. Either
        /// case shows a message and returns true once the HUD timer reaches zero.
        /// </summary>
        public bool followingUpdate(GameTime time)
        {
            bool b_result = false;

            if (bFollowing)
            {
                if (!bEscapeStarted)
                {
                    bEscapeStarted = true;
                    escapeStartUp = 0;

                    for (int i = 0; i < Game1.Instance.newEnyList.Count; i++)
                    {
                        Game1.Instance.newEnyList[i].bAlive = false;
                    }

                    Game1.Instance.newEnyList[0].ENY_onWayPoint = false;
                    Game1.Instance.newEnyList[0].bAlive = true;

                    int point = Game1.Instance.waypoints.GetNearestWayPoint(Game1.Instance.GamePlayer.loadedModel_.Transform.Translation);
                    Game1.Instance.newEnyList[0].ENY_TargetPointIndex = point;
                    Vector3 position = Game1.Instance.GamePlayer.loadedModel_.Transform.Translation;
                    Game1.Instance.newEnyList[0].ENY_loadedModel_.Transform = Matrix.Identity * Matrix.CreateTranslation(position);
                }
                
                if (escapeStartUp <= 200)
                {
                    GlobalVariables.bPlayerStopped = true;
                    escapeStartUp++;
                }
                else
                    GlobalVariables.bPlayerStopped = false;

                double distance = Vector3.Distance(Game1.Instance.GamePlayer.loadedModel_.Transform.Translation, Game1.Instance.newEnyList[0].ENY_loadedModel_.Transform.Translation);

                // Because the thief starts at the player's position, the 100-frame floor prevents
                // an instant capture.
                if (distance < 2.0 && !bCaptured && escapeStartUp > 100)
                {
                    bCaptured = true;
                    bWinning = true;
                    Game1.Instance.newEnyList[0].bAlive = false;
                    Game1.Instance.missionHUD.messageTextActivate();
                }

                if (bCaptured)
                {
                    Game1.Instance.missionHUD.missionTextUpdate(Game1.Instance.device, (float)time.ElapsedGameTime.TotalSeconds, "CONGRATULATIONS!\nYou reached the bad guy!");
                    if (Game1.Instance.missionHUD.messageTimer == 0)
                    {
                        escapeStartUp = 0;
                        bCaptured = false;
                        b_result = true;
                    }
                    // Returning here skips the escape check while the capture message is showing.
                    return b_result;
                }

                if (distance > 80.0 && !bEscaped)
                {
                    bEscaped = true;
                    bWinning = false;
                    Game1.Instance.newEnyList[0].bAlive = false;
                    Game1.Instance.missionHUD.messageTextActivate();
                }

                if (bEscaped)
                {
                    Game1.Instance.missionHUD.missionTextUpdate(Game1.Instance.device, (float)time.ElapsedGameTime.TotalSeconds, "SO BAD!\nThe bad guy ran away!");
                    if (Game1.Instance.missionHUD.messageTimer == 0)
                    {
                        escapeStartUp = 0;
                        bEscaped = false;
                        b_result = true;
                    }
                }
                
                
                
            }
            return b_result;
        }

        /// <summary>
        /// Escort check against the NPC at npcId, which is set outside this class; while npcId is
        /// -1, this returns false unless a loss message is showing. Within 10 units it reports
        /// success every frame, so missionUpdate waits until collecting is also true, meaning the
        /// shop has been reached. Beyond 10 units it marks the escort as lost and clears
        /// bCollecting; after the message it returns true with bWinning false.
        /// </summary>
        public bool followedUpdate(GameTime time, bool bArrived)
        {
            bool b_result = false;

            if (npcId != -1)
            {
                //check the distance
                double distance = Vector3.Distance(Game1.Instance.GamePlayer.loadedModel_.Transform.Translation, Game1.Instance.newNpcList[npcId].NPC_loadedModel_.Transform.Translation);

                //if player reach shop
                if (distance < 10.0f && !bEscaped)
                {
                    // The escorted NPC is respawned once the shop has been reached.
                    if (bArrived)
                        Game1.Instance.newNpcList[npcId].NPC_Respawn();
                   
                    bWinning = true;
                    b_result = true;
                }
                if (distance > 10.0f && !bEscaped)
                {
                    bEscaped = true;
                    bCollecting = false;
                    Game1.Instance.missionHUD.messageTextActivate();
                }
            }
            if (bEscaped)
            {
                Game1.Instance.missionHUD.missionTextUpdate(Game1.Instance.device, (float)time.ElapsedGameTime.TotalSeconds, "SO BAD!\nThe person who was following you... got lost...");
                if (Game1.Instance.missionHUD.messageTimer == 0)
                {
                    bEscaped = false;
                    b_result = true;
                    bWinning = false;
                }
            }

            return b_result;
        }

        /// <summary>
        /// With no bombs left, it returns true once the player is within 2 units of
        /// missionStartPoint. In the bomb mission, each arrival within 2 units defuses one bomb. If
        /// more remain, a new random TargetPoints spot becomes missionStartPoint with a fresh
        /// timer.
        /// </summary>
        public bool beBackUpdate(GameTime gameTime)
        {
            bool b_result = false;
            double distance = Vector3.Distance(Game1.Instance.GamePlayer.loadedModel_.Transform.Translation, missionStartPoint);
            if (totalCheckPoints == 0)
            {
                if (distance < 2.0)
                {
                    b_result = true;
                    bWinning = true;
                }

            }
            else
            {
                if (distance < 2.0)
                {
                    totalCheckPoints--;
                    if (totalCheckPoints == 0)
                    {
                        b_result = true;
                        bWinning = true;
                    }
                    else
                    {

                        int tmp = rand.Next(50);
                        missionStartPoint = TargetPoints[tmp];
                        Vector3 position1 = Game1.Instance.GamePlayer.loadedModel_.Transform.Translation;
                        float distance1 = 0.0f;
                        Vector3.Distance(ref missionStartPoint, ref position1, out distance1);
                        elapsedCountDown = 0;
                        // The timer is the distance divided by 3.4, in seconds: a bomb 68 units
                        // away gives 20 seconds.
                        countDown = distance1 / 3.4f;

                    }
                }
            }

            // A running timer is shown as whole seconds left. When it runs out, the bomb goes off
            // at its spot and the mission is lost.
            if (countDown != 0)
            {
                Game1.Instance.missionHUD.messageTextActivate();
                Game1.Instance.missionHUD.missionTextUpdate(Game1.Instance.device, 0.0f, "" + (int)(countDown - elapsedCountDown));

                elapsedCountDown += (float)gameTime.ElapsedGameTime.TotalSeconds;

                if (elapsedCountDown > countDown)
                {
                    GlobalVariables.bBoomOn = true;
                    GlobalVariables.BoomPos = missionStartPoint;
                    GameSound.sound_Boom.Play();
                    bWinning = false;
                    b_result = true;
                    countDown = 0;
                    elapsedCountDown = 0;

                }
            }
            
            return b_result;
        }

        private void SetCarMode()
        {

        }

        /// <summary>
        /// Draws 0 to 4, each with its own case, and sets actualCategory to match the display name
        /// it returns; setTargetShop must run after it.
        /// </summary>
        private string setRandomShopCategoryAndString()
        {
            int tmp = rand.Next(5);
            string temp="";
            switch (tmp)
            {
                case 0:
                    temp = "BOOK BUSTER book shop";
                    actualCategory = shopCategory.BOOK;
                    break;
                case 1:
                    temp = "BREAD PIT bread shop";
                    actualCategory = shopCategory.BREAD;
                    break;
                case 2:
                    temp = "WEAR-IS dress shop";
                    actualCategory = shopCategory.DRESS;
                    break;
                case 3:
                    temp = "M-EAT fast food";
                    actualCategory = shopCategory.FOOD;
                    break;
                case 4:
                    temp = "JEW-L jewel shop";
                    actualCategory = shopCategory.JEWEL;
                    break;
                default: break;
            }
            return temp;
        }


        /// <summary>
        /// The object count is rand.Next(level*5), with 0 raised to 1, so level 2 gives 1 to 9.
        /// Both versions also require a return to the start point.
        /// </summary>
        private void init_FindObjectByFoot(string actorName, bool bEvil)
        {
            int tmp = rand.Next(level * 5);
            if (tmp == 0) tmp = 1;
            bCollecting = true;
            bFollowing = false;
            bFollowed = false;
            bFighting = false;
            bGoBackToStart = true;
            bKiller = false;

            if (bEvil)
            {
                MissionString = "The opposing gang is trying to evacuate the city! They opened " + tmp + " general bibcocks. Find them and close all the valves!";
                // Marks the run as evil, which end() reads to choose the larger reward. The water
                // is switched to its alluvion setting and GlobalVariables.bAlluvion changes the
                // HUD text to valve counts; cancel and end switch back to the river.
                Game1.Instance.bEvil = true;
                Game1.Instance.water.SetAlluvion();
                GlobalVariables.bAlluvion = true;
            }
            else 
                MissionString = "Help " + actorName + " collect " + tmp + " lost objects, then bring these objects back here! A benefit is waiting for you!";
            createTargetPointList(tmp);
        }

        /// <summary>
        /// Fetch mission: reach the nearest shop of a random kind, then come back to the start
        /// point.
        /// </summary>
        private void init_takeObjectInShopByFoot(string actorName, bool bEvil)
        {
            bCollecting = true;
            bFollowing = false;
            bFollowed = false;
            bFighting = false;
            bGoBackToStart = true;
            bKiller = false;

            string set = setRandomShopCategoryAndString();

            if (bEvil)
                MissionString = "Go to the next " + set + " and steal that good. "+
                    "Bring it back to " + actorName +" to get your reward...";
            else
                MissionString = "Go to the next " + set + " and buy that good. Then bring it back to " + actorName + ". He/She needs it as "+
                    "present for his/her son!";
            
            setTargetShop();
        }
        /// <summary>
        /// Escort mission: the NPC at npcId must stay within 10 units until the nearest shop of a
        /// random kind is reached.
        /// </summary>
        private void init_takeToShopByFoot(string actorName, bool bEvil)
        {
            bCollecting = true;
            bFollowing = false;
            bFollowed = true;
            bFighting = false;
            bGoBackToStart = false;
            bKiller = false;

            string set = setRandomShopCategoryAndString();

            if (bEvil)
                MissionString = "Take " + actorName + " to the next " + set + ". " +
                    "A client is waiting for " + actorName + " to bring him/her dope! Move slowly or " +
                    actorName + " will lose you!";
            else
                MissionString = "Help " + actorName + " reach " + set + ". " +
                    actorName + " will not follow you, if you get farther then 30 feet.";

            setTargetShop();
        }
        /// <summary>
        /// Timed bomb mission with no collection: 5 + rand.Next(2*level) bombs, so 5 or 6 at level
        /// 1. missionStartPoint is reused as the first bomb spot, so beBackUpdate drives the chain
        /// and the countDown set here starts running.
        /// </summary>
        private void init_reachPlaceInTime(string actorName, bool bEvil)
        {
            bCollecting = false;
            bFollowing = false;
            bFollowed = false;
            bFighting = false;
            bGoBackToStart = true;
            bKiller = false;



            int tmp = rand.Next(50);
            totalCheckPoints = 5 + rand.Next(2 * level);
            if (bEvil)
                MissionString = "An opposing gang has placed a series of " + totalCheckPoints +
                    " bombs. Reach them all in time and defuse them!";
            else
                MissionString = actorName + " asks you to defuse a series of " + totalCheckPoints +
                    " bombs! Reach them all in time and defuse them!";
            missionStartPoint = TargetPoints[tmp];
            Vector3 position1 = Game1.Instance.GamePlayer.loadedModel_.Transform.Translation;
            float distance = 0.0f;
            Vector3.Distance(ref missionStartPoint, ref position1, out distance);
            countDown = distance / 3.4f;
        }

        /// <summary>
        /// Chase mission with no mission points; followingUpdate handles all of it.
        /// </summary>
        private void init_followEnemyByFoot(string actorName, bool bEvil)
        {
            bCollecting = false;
            bFollowing = true;
            bFollowed = false;
            bFighting = false;
            bGoBackToStart = false;
            bKiller = false;

            if (bEvil)
                MissionString = "One of the guys of an opposing gang is running away with your credits. " +
                    "Catch him! But let's give him a bit of advantage!";
            else
                MissionString = "A thief stole " + actorName + "'s wallet... Catch him before he is gone! " +
                    "Let's give him a little advantage!";
        }

        /// <summary>
        /// Fight at the nearest shop of a random kind; fightingUpdate spawns the enemies once the
        /// shop is reached.
        /// </summary>
        private void init_killEnemy(string actorName, bool bEvil)
        {
            bCollecting = true;
            bFollowing = false;
            bFollowed = false;
            bFighting = true;
            bGoBackToStart = false;
            bKiller = false;

            string set = setRandomShopCategoryAndString();

            if (bEvil)
                MissionString = "An opposing gang is trying to steal one of your activities. Go to " + set + " and kick them away!";
            else
                MissionString = actorName + " received a phonecall from that " + set + ". The shop owner needs with some thieves!";

            setTargetShop();
        }

        /// <summary>
        /// Fight at a random TargetPoints spot instead of a shop.
        /// </summary>
        private void init_FightGang(string actorName, bool bEvil)
        {
            bCollecting = true;
            bFollowing = false;
            bFollowed = false;
            bFighting = true;
            bGoBackToStart = false;
            bKiller = false;

            if (bEvil)
                MissionString = actorName + " says that an opposing Gang is trying to take control of the territory! Go there and keep the city under your control!";
            else
                MissionString = actorName + " says there's a bunch thieves closeto his/her building! Go there and beat them all!";

            setTargetPlace();
        }

        /// <summary>
        /// Kill mission: a random NPC index becomes the target. setTargetPlace then revives every
        /// NPC and gives the spot where updateKiller moves the target.
        /// </summary>
        private void init_KillPerson(string actorName, bool bEvil)
        {
            bCollecting = true;
            bFollowing = false;
            bFollowed = false;
            bFighting = false;
            bGoBackToStart = false;
            bKiller = true;

            if (bEvil)
                MissionString = actorName + " wants you to kill a person! Go there and and take his/her life...";
            else
                MissionString = actorName + " has been threaten by a stalker! Find the stalker and kill him/her...";

            npcToKillId = rand.Next(Game1.Instance.newNpcList.Count);

            setTargetPlace();
        }
	}
}
