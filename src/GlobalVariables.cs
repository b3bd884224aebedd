using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Audio;


namespace DraroRia
{
    /// <summary>
    /// Shared state read and written across the game; every member is static, so the constructor
    /// adds nothing and instances are never needed to reach these values.
    /// </summary>
    public class GlobalVariables
    {
        public GlobalVariables()
        {

        }

        //target look of player in GandmaExodus, used when player is defeated
        public static Vector3 playerTarget = new Vector3(-22f, -40f, -88f);

        //global variables used to store all time sound effects
        public static SoundEffect sound_ImpactWall;

        public static SoundEffectInstance soundEngineInstance;

        /// <summary>
        /// Subtracted from the camera height each frame; while it is non-zero the camera pulls in
        /// toward its minimum distance instead of easing back out.
        /// </summary>
        public static float Vertical_slope = 0f;

        //used to control if heightcollision algroithm is done for npc/cars or not. because of performance problems calculating the hc maps mightick the character, so be carefull.
        public static bool bCalculating = true;

        //used to control if NPC are fighting or not
        public static bool bFighting = false;

        
        //indicating that player is flying
        public static bool bFlying = false;

        //indicating that player is falling from top to low levels.
        public static bool bEifell = false;

        //indicating that player is on car
        public static bool bOnCar = false;

        //indicating that car is available to get on
        public static bool bCarAvailable = false;

        //car index
        public static int CarAvIndex = -1;

        //causes NPCs before or after this distance to the player (will be) culled
        public static float NPC_FarClip = 45f;

        //near clip for NPC to player
        public static float NPC_NearClip = 15f;

        //NPC creation and update strategy will be changed if and only if player goes on Taxi or Porsche
        //causes CARs before or after this distance to the player (will be) culled
        public static float CAR_FarClip = 100f;
        /// <summary>
        /// Paired with CAR_FarClip as the near and far distances from the player used for cars.
        /// </summary>
        public static float CAR_NearClip = 35f;

        //time divider, position levels depends on delta time (atm) with defined values, so the time divider makes the game experience same on all cpu's
        public static float TimeDivider = 800f;

        //indicating that the game is started as new (not loading a game)
        public static bool bNewGame = false;

        /// <summary>
        /// BoomTimer and BoomPos go together with this flag.
        /// </summary>
        public static bool bBoomOn = false;

        public static float BoomTimer = 0f;

        public static Vector3 BoomPos = new Vector3(0f, 0f, 0f);
        
        //indicates that slotmachine part of game is active and player can access it.
        public static bool bSlotmachAvailable = false;

        public static bool bPlayerStopped = false;

        /// <summary>
        /// When set, the camera pins its distance at 0.5 after the normal clamping, overriding the
        /// 0.95 to 3.5 range.
        /// </summary>
        public static bool bFPS = false;

        /// <summary>
        /// Turn and index counters for spawning; they start at zero and are shared by every spawner
        /// that reads them.
        /// </summary>
        public static int currentNPCindex = 0;
        
        public static int currentNPCcreationTurn = 0;
        
        public static int currentCARindex = 0;
        
        public static int currentCARcreationTurn = 0;


        //indicates that alluvion(fog) mode is active
        public static bool bAlluvion = false;

        //indicates that tutorial part is done. game will jump to Sayname part when player starts a New Game. if not done, tutorial will be displayed
        public static bool bTutorialDone = false;

        //indicates that game is finished definetly. set to true when game ends.
        public static bool bGameDisposed = true;

        //calculated by CollisionSystem.UpdateWaypointIndices()
        //represents how many car mesh created during a game round
        public static int CAR_NUM = 18;

        //calculated by CollisionSystem.UpdateWaypointIndices()
        //represents how many npc mesh created during a game round
        public static int NPC_NUM = 18;

        //calculated by CollisionSystem.UpdateWaypointIndices()
        //stores next and previous (in order) waypoint index for a given waypoint. Used for determining a waypoint index for NPC mesh as as waypoint with a existing player.
        public static int[] nearWaypoints = new int[100];

        
        //calculated by CollisionSystem.UpdateWaypointIndices()
        //stores next and previous (in order) waypoint index for a given waypoint. Used for determining a waypoint index for CAR mesh as as waypoint with a existing player.
        public static int[] nearCARWaypoints = new int[18];

        /// <summary>
        /// Inverts the right stick's vertical axis for the camera arc.
        /// </summary>
        public static bool Yaxis = false;

        //music on/off
        public static bool bMusicOn = true;
        
        //music level
        public static int musicVol = 60;

        /// <summary>
        /// Only 0 and 1 are expected.
        /// </summary>
        public static int difficulty = 0; //0 easy 1 hard
    }
}
