using System.Linq;
using Microsoft.Xna.Framework;
using DraroRia;


namespace DraroRia
{
    /// <summary>
    /// Third-person orbit camera. Position is stored negated, and arc and rotation are in degrees,
    /// driven by the right stick at 0.25 per millisecond of deflection.
    /// </summary>
    public class Camera
    {
        public float cameraDistance = 3f; //default distance, bigger gets further

        public Vector3 camPos = Vector3.Zero; //camera's own position. Camera's target is always located according to player

        public float camAngle = 1.2f; //camera's upside down angle
        public float cameraArc = 0; //rotation along X
        public float cameraRotation = 0; //rotation along Y


        //positions for pre-aerial movies, used while falling down from levels.
        float yPos = -35f;
        /// <summary>
        /// Fixed camera heights for each boss level, used while falling between levels.
        /// </summary>
        float lowLevel  = -25.333f;
        float midLevel  = -56f;
        float topLevel = -137.333f;

        //camera udpdate for other than flying and falling parts
        public void CameraUpdate(GameTime gameTime)
        {
            //set camera's target to be player's own coordinates (but camera is on the opposite of each coordinates to focus on player)
            camPos = new Vector3(-Game1.Instance.GamePlayer.loadedModel_.Transform.Translation.X
                                    , -1.5f - GlobalVariables.Vertical_slope, //this part is important to avoid the players mesh to go under the ground. fix to a different value to get better results if the height level diffences are too much.
                                   -Game1.Instance.GamePlayer.loadedModel_.Transform.Translation.Z);

            //camera vertical angle
            camAngle = 1.2f;

            //calibrate deltatime
            float deltaTime = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            //if player is falling from top to low level, use different update function
            if (GlobalVariables.bEifell)
            {
                EifellUpdate(deltaTime);
                return;
            }

            //id player is flying, usee different update
            if (GlobalVariables.bFlying)
            {
                FlyUpdate(deltaTime);
                return;
            }
            

            // The upper arc limit shrinks as the distance grows; for example, at distance 3 it is
            // 15 and at 0.95 it is about 47.4. The lower limit stays at -90.
            float limit = 90.0f / (2 * cameraDistance); //to avoid infinite movement of camera along Y axis (right stick's up/down)

            //set camera's rotations using right stick
            if (GlobalVariables.Yaxis)
            {
                cameraArc -= GameUtils.StickRightMoved().Y * deltaTime * 0.25f; //right stick's delta
            }
            else
                cameraArc += GameUtils.StickRightMoved().Y * deltaTime * 0.25f; //right stick's delta

            //capping up/down rotation to avoid infinite rotation along X axis
            if (cameraArc > limit)
                cameraArc = limit;
            else if (cameraArc < -90)
                cameraArc = -90;

            //set Y axis rotation
            cameraRotation += GameUtils.StickRightMoved().X * deltaTime * 0.25f; 


            if (GlobalVariables.Vertical_slope != 0)
            {
                // Eases in at 0.01 per ms while the ground slope is non-zero and out otherwise,
                // always kept between 0.95 and 3.5.
                cameraDistance -= 1f * deltaTime * 0.01f; //iterate camera distance if there is big levels differences.
            }
            else
                cameraDistance += 1f * deltaTime * 0.01f; //or iterate camera distance if there is not big levels differences.


            //cap maximum distance
            if (cameraDistance > 3.5)
                cameraDistance = 3.5f;
            //cap minimum distance
            else if (cameraDistance < 0.95f)
                cameraDistance = 0.95f;

            if (GlobalVariables.bFPS)
            {
                cameraDistance = 0.5f;
            }



        }

        //not actually functions in character if player flying, but time calculation has tobe calibrated, so seperated.
        public void FlyUpdate(float time)
        {

            // Flying keeps the same arc limits, but without the inversion option and with a
            // steeper 1.8 view angle; the distance is left unchanged.
            float limit = 90.0f / (2 * cameraDistance);
            cameraArc += GameUtils.StickRightMoved().Y * time * 0.25f;
            camAngle = 1.8f;

            if (cameraArc > limit)
                cameraArc = limit;
            else if (cameraArc < -90)
                cameraArc = -90;

            cameraRotation += GameUtils.StickRightMoved().X * time * 0.25f;
        }

        //not actually functions in character if player is falling, but time calculation has tobe calibrated, so seperated.
        public void EifellUpdate(float time)
        {
            // The level decides distance and height; any other level value keeps the last
            // settings.
            switch (Game1.Instance.Boss.actualBossLevel)
            {
                case 0: //low level
                    cameraDistance = 34;
                    yPos = lowLevel;
                    cameraArc = -10;
                    break;
                case 1: //mid level
                    cameraDistance = 25;
                    yPos = midLevel;
                    cameraArc = -10;
                    break;
                case 2: //top level
                    cameraDistance = 20;
                    yPos = topLevel;
                    cameraArc = -10;
                    break;
            }
            camPos = new Vector3(-457.867f, yPos, -248.782f); //block the camera on a fixed point.

            cameraRotation += GameUtils.StickRightMoved().X * time * 0.25f; //player can rotate by X axis
            // Full left trigger lowers the angle from 2.5 to 1.3.
            camAngle = 2.5f - GameUtils.LeftTriggerLen() * 1.2f; //camera angle follows the left trigger. used when player go from top to lowest level



        }



    }
}
