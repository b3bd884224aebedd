using Microsoft.Xna.Framework;

namespace DraroRia
{
    /// <summary>
    /// Describe Save game data specifications.
    /// </summary>
    public struct SaveGameData
    {
        /// <summary>
        /// Gamer name.
        /// </summary>
        public string PlayerName;

        /// <summary>
        /// Represents player position in Game.
        /// </summary>
        public Matrix AvatarPosition;

        /// <summary>
        /// Level progress in Game.
        /// </summary>
        public int Level;

        /// <summary>
        /// Health is an actor's remaining "well-being". When it reaches 0, the actor dies.
        /// </summary>
        public int Health;

        /// <summary>
        /// Obtained player score.
        /// </summary>
        public int Score;

        /// <summary>
        /// Angel Points are used as collected score in level progress.
        /// </summary>
        public float AngelPoints;

        /// <summary>
        /// Record Movement tutorial status.
        /// </summary>
        public bool bMoveTutorialDone;

        /// <summary>
        /// Record Kick tutorial status.
        /// </summary>
        public bool bKickTutorialDone;

        /// <summary>
        /// Record Interaction tutorial status.
        /// </summary>
        public bool bInteractionTutorialDone;

        /// <summary>
        /// Record Map tutorial status.
        /// </summary>
        public bool bMapTutorialDone;

        /// <summary>
        /// Record Controls tutorial status.
        /// </summary>
        public bool bControlsTutorialDone;

        /// <summary>
        /// Record Pause tutorial status.
        /// </summary>
        public bool bPauseTutorialDone;

        /// <summary>
        /// Record Kame tutorial status.
        /// </summary>
        public bool bKameTutorialDone;

        /// <summary>
        /// Record Target tutorial status.
        /// </summary>
        public bool bTargetTutorialDone;

        /// <summary>
        /// Record Hit tutorial status.
        /// </summary>
        public bool bHitTutorialDone;

        /// <summary>
        /// Record Fly tutorial status.
        /// </summary>
        public bool bFlyTutorialDone;

        /// <summary>
        /// Describe prologue, whether won or lost.
        /// </summary>
        public bool bEifell;
        
        /// <summary>
        /// Determines the daytime or nighttime.
        /// </summary>
        public bool sunRise;

        /// <summary>
        /// Represents the light direction in Game.
        /// </summary>
        public Vector3 lightDirection;

        /// <summary>
        /// Represents the color and intensity of the ambient light in Game.
        /// </summary>
        public Vector3 AmbientLight;

        /// <summary>
        /// Y axis setting.
        /// </summary>
        public bool Yaxis;

        /// <summary>
        /// Record background music status.
        /// </summary>
        public bool bMusicOn;

        /// <summary>
        /// This property describe the playe background music Volume.
        /// </summary>
        public int musicVol;

        /// <summary>
        /// Define the game challange level for user in Game.
        /// </summary>
        public int difficulty;
    }

    /// <summary>
    /// This type define the screen state.
    /// </summary>
    public enum ScreenState
    {
        /// <summary>
        /// Transition screen On.
        /// </summary>
        TransitionOn,

        /// <summary>
        /// Screen active.
        /// </summary>
        Active,

        /// <summary>
        /// Transition screen Off.
        /// </summary>
        TransitionOff,

        /// <summary>
        /// Screen hidden.
        /// </summary>
        Hidden,
    }
}
