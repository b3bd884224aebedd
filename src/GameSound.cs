/*
 * Loads every sound effect once into static SoundEffect/SoundEffectInstance pairs, then picks each
 * frame which looping music and ambience should be heard. SoundLoad must run before any other
 * member, because every other method uses the static instances without a null check.
 * SoundPlayLoops is the per-frame selector. It reads GlobalVariables.bMusicOn, the screen
 * manager's screen count, Game1's bloom, the mission's fight flag and the cut scene's remaining
 * sequences. It stops each loop that does not belong to the chosen state and starts or resumes the
 * one that does through SoundMusicPlay. SoundAmbientPlay layers the city ambience and, under
 * GlobalVariables.bAlluvion, water; other classes such as SlotMachine and Twister play the shared
 * static instances directly.
 */
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using System.Linq;

namespace DraroRia
{
    public class GameSound
    {
        /// <summary>
        /// Each SoundEffect is paired with one instance created from it in SoundLoad. Being static,
        /// the instances are shared by all callers, so a Stop or volume change from any class
        /// affects every other user of that instance.
        /// </summary>
        public static SoundEffect sound_Dubbing;
        public static SoundEffectInstance soundDubbingInstance;
        public static SoundEffect sound_Music1;
        public static SoundEffectInstance soundMusicInstance1;
        public static SoundEffect sound_Music2;
        public static SoundEffectInstance soundMusicInstance2;
        public static SoundEffect sound_Music3;
        public static SoundEffectInstance soundMusicInstance3;
        public static SoundEffect sound_Fight;
        public static SoundEffectInstance soundFightInstance;
        public static SoundEffect sound_Menu;
        public static SoundEffectInstance soundMenuInstance;
        public static SoundEffect sound_CutS;
        public static SoundEffectInstance soundCutSInstance;
        public static SoundEffect sound_Ambient;
        public static SoundEffectInstance soundAmbientInstance;
        public static SoundEffect sound_Water; //acqua
        public static SoundEffectInstance soundWaterInstance;
        public static SoundEffect sound_Step;  //passi
        public static SoundEffectInstance soundStepInstance;
        public static SoundEffect sound_Food; //cibo
        public static SoundEffectInstance soundFoodInstance;
        public static SoundEffect sound_Boom;  //boom
        public static SoundEffectInstance soundBoomInstance;
        public static SoundEffect sound_Clacson;  //claxon
        public static SoundEffectInstance soundClacsonInstance;
        public static SoundEffect sound_Enemy;  //enemy
        public static SoundEffectInstance soundEnemyInstance;
        public static SoundEffect sound_Enemyhit;  //enemyhit
        public static SoundEffectInstance soundEnemyhitInstance;
        public static SoundEffect sound_Kamehameha;  //Kamehameha
        public static SoundEffectInstance soundKamehamehaInstance;
        public static SoundEffect sound_Playerhit;  //Playerhit
        public static SoundEffectInstance soundPlayerhitInstance;
        public static SoundEffect sound_Correct;  //Correct
        public static SoundEffectInstance soundCorrectInstance;
        public static SoundEffect sound_Incorrect;  //Incorrect
        public static SoundEffectInstance soundIncorrectInstance;
        public static SoundEffect sound_Collect;  //Collect
        public static SoundEffectInstance soundCollectInstance;
        public static SoundEffect sound_MenuMove;  //MenuMove
        public static SoundEffectInstance soundMenuMoveInstance;
        public static SoundEffect sound_MenuSelect;  //MenuSelect
        public static SoundEffectInstance soundMenuSelectInstance;
         
        /// <summary>
        /// Index 0–2 of the free-play track. It is drawn again each time free play finds all three
        /// tracks stopped.
        /// </summary>
        private int song;
        /// <summary>
        /// Used only to draw the free-play song index in SoundPlayLoops.
        /// </summary>
        private System.Random rand = new System.Random();


        /// <summary>
        /// Loads each asset through Game1.Instance.gameContent and creates its single instance, so
        /// Game1.Instance and its content manager must exist first. Calling it again replaces every
        /// static reference with a fresh instance. Apart from the two set below, instances keep the
        /// default volume of 1 until a play method sets one.
        /// </summary>
        public void SoundLoad()
        {
            GameSound.sound_Music1 = Game1.Instance.gameContent.Load<SoundEffect>("Sounds\\music1");
            GameSound.soundMusicInstance1 = GameSound.sound_Music1.CreateInstance();
            GameSound.sound_Music2 = Game1.Instance.gameContent.Load<SoundEffect>("Sounds\\music2");
            GameSound.soundMusicInstance2 = GameSound.sound_Music2.CreateInstance();
            GameSound.sound_Music3 = Game1.Instance.gameContent.Load<SoundEffect>("Sounds\\music3");
            GameSound.soundMusicInstance3 = GameSound.sound_Music3.CreateInstance();
            GameSound.sound_Fight = Game1.Instance.gameContent.Load<SoundEffect>("Sounds\\fight");
            GameSound.soundFightInstance = GameSound.sound_Fight.CreateInstance();
            GameSound.sound_Menu = Game1.Instance.gameContent.Load<SoundEffect>("Sounds\\menu_mine");
            GameSound.soundMenuInstance = GameSound.sound_Menu.CreateInstance();
            GameSound.sound_CutS = Game1.Instance.gameContent.Load<SoundEffect>("Sounds\\cut_scene");
            GameSound.soundCutSInstance = GameSound.sound_CutS.CreateInstance();
            // This 0.2 lasts only until SoundPlayLoops first starts the cut-scene track from a
            // stopped state, where SoundMusicPlay sets it to 0.1.
            GameSound.soundCutSInstance.Volume = 0.2f;
            GameSound.sound_Ambient = Game1.Instance.gameContent.Load<SoundEffect>("Sounds\\ambient_city");
            GameSound.soundAmbientInstance = GameSound.sound_Ambient.CreateInstance();
            GameSound.sound_Water = Game1.Instance.gameContent.Load<SoundEffect>("Sounds\\water");
            GameSound.soundWaterInstance = GameSound.sound_Water.CreateInstance();
            GameSound.sound_Step = Game1.Instance.gameContent.Load<SoundEffect>("Sounds\\Passi");
            GameSound.soundStepInstance = GameSound.sound_Step.CreateInstance();
            // A start through SoundPlayLoop forces volume back to 1, so this 0.3 holds only for
            // plays that bypass that method.
            GameSound.soundStepInstance.Volume = 0.3f;
            GameSound.sound_Food = Game1.Instance.gameContent.Load<SoundEffect>("Sounds\\Cibo");
            GameSound.soundFoodInstance = GameSound.sound_Food.CreateInstance();
            GameSound.sound_Boom = Game1.Instance.gameContent.Load<SoundEffect>("Sounds\\boom");
            GameSound.soundBoomInstance = GameSound.sound_Boom.CreateInstance();
            GameSound.sound_Clacson = Game1.Instance.gameContent.Load<SoundEffect>("Sounds\\Clackson");
            GameSound.soundClacsonInstance = GameSound.sound_Clacson.CreateInstance();
            GameSound.sound_Enemy = Game1.Instance.gameContent.Load<SoundEffect>("Sounds\\enemy");
            GameSound.soundEnemyInstance = GameSound.sound_Enemy.CreateInstance();
            GameSound.sound_Enemyhit = Game1.Instance.gameContent.Load<SoundEffect>("Sounds\\enemy_hit");
            GameSound.soundEnemyhitInstance = GameSound.sound_Enemyhit.CreateInstance();
            GameSound.sound_Kamehameha = Game1.Instance.gameContent.Load<SoundEffect>("Sounds\\kamehameha");
            GameSound.soundKamehamehaInstance = GameSound.sound_Kamehameha.CreateInstance();
            GameSound.sound_Playerhit = Game1.Instance.gameContent.Load<SoundEffect>("Sounds\\player_hit");
            GameSound.soundPlayerhitInstance = GameSound.sound_Playerhit.CreateInstance();
            GameSound.sound_Correct = Game1.Instance.gameContent.Load<SoundEffect>("Sounds\\correct");
            GameSound.soundCorrectInstance = GameSound.sound_Correct.CreateInstance();
            GameSound.sound_Incorrect = Game1.Instance.gameContent.Load<SoundEffect>("Sounds\\incorrect");
            GameSound.soundIncorrectInstance = GameSound.sound_Incorrect.CreateInstance();
            GameSound.sound_Collect = Game1.Instance.gameContent.Load<SoundEffect>("Sounds\\collect");
            GameSound.soundCollectInstance = GameSound.sound_Collect.CreateInstance();
            GameSound.sound_MenuMove = Game1.Instance.gameContent.Load<SoundEffect>("Sounds\\menu_over");
            GameSound.soundMenuMoveInstance = GameSound.sound_MenuMove.CreateInstance();
            GameSound.sound_MenuSelect = Game1.Instance.gameContent.Load<SoundEffect>("Sounds\\menu_select");
            GameSound.soundMenuSelectInstance = GameSound.sound_MenuSelect.CreateInstance();
        }


        /// <summary>
        /// Stopping first makes the effect start again from its beginning even when it is mid-play,
        /// so rapid repeats cut the previous play short instead of being ignored. Volume and pitch
        /// are left as they are.
        /// </summary>
        public static void quickPlay(SoundEffectInstance sfx)
        {
            sfx.Stop();
            sfx.Play();
        }


        /// <summary>
        /// Volume is applied only on a fresh start. A paused or playing instance keeps its old
        /// volume, so a change to musicVol is heard only after the track stops and starts again.
        /// </summary>
        public void SoundMusicPlay(SoundEffectInstance music, float volume)
        {
            if (music.State == SoundState.Stopped)
            {
                music.Volume = volume;
                music.Play();
            }
            else
                music.Resume();
        }


        /// <summary>
        /// Pitch is applied on every call, so a new pitch is heard at once, while volume is reset
        /// to 1 only on a fresh start. Calling this every frame keeps a sound going: Resume leaves
        /// a playing instance playing, and a non-looped effect that has finished is Stopped and so
        /// starts over on the next call.
        /// </summary>
        public void SoundPlayLoop(SoundEffectInstance soundInstance,float pitch)
        {
            soundInstance.Pitch = pitch;

            if (soundInstance.State == SoundState.Stopped)
            {
                soundInstance.Volume = 1f;
                soundInstance.Play();
            }
            else
                soundInstance.Resume();
        }


        /// <summary>
        /// Water is started or resumed only while GlobalVariables.bAlluvion is true; nothing in
        /// this method stops it when the flag clears. The city ambience always runs at full volume.
        /// </summary>
        public void SoundAmbientPlay()
        {
            if (GlobalVariables.bAlluvion == true)
            {
                if (GameSound.soundWaterInstance.State == SoundState.Stopped)
                {
                    GameSound.soundWaterInstance.Volume = 0.4f;
                    GameSound.soundWaterInstance.Play();
                }
                else
                    GameSound.soundWaterInstance.Resume();
            }
            if (GameSound.soundAmbientInstance.State == SoundState.Stopped)
            {
                GameSound.soundAmbientInstance.Volume = 1f;
                GameSound.soundAmbientInstance.Play();
            }
            else
                GameSound.soundAmbientInstance.Resume();
        }


        /// <summary>
        /// Called per frame; the first matching state wins. Music off gives ambience only; more
        /// than one screen gives the menu track; otherwise, once bloom exists, fight beats cut
        /// scene, which beats free play. With one screen and bloom still null, every loop is left
        /// exactly as it was.
        /// </summary>
        public void SoundPlayLoops()
        {
            if (GlobalVariables.bMusicOn == false)
            {
                GameSound.soundCutSInstance.Stop();
               
                GameSound.soundFightInstance.Stop();

                GameSound.soundMusicInstance1.Stop();
                GameSound.soundMusicInstance2.Stop();
                GameSound.soundMusicInstance3.Stop();

                GameSound.soundMenuInstance.Stop();

                // With music off, ambience still plays unless a cut scene has sequences left, in
                // which case it is silenced too.
                if (Game1.Instance.cutScene == null || Game1.Instance.cutScene.sequences.Count == 0)
                {
                    SoundAmbientPlay();
                }
                else
                    GameSound.soundAmbientInstance.Stop();
            }
            else if (Game1.Instance.screenManager.GetScreens().Count() > 1)
            {
                // Reached with music on and more than one screen stacked. Ambience goes silent and
                // the menu track gets musicVol as a fraction, e.g. musicVol 75 gives volume 0.75,
                // so musicVol is expected in 0–100.
                GameSound.soundAmbientInstance.Stop();

                GameSound.soundCutSInstance.Stop();
             
                GameSound.soundFightInstance.Stop();

                GameSound.soundMusicInstance1.Stop();
                GameSound.soundMusicInstance2.Stop();
                GameSound.soundMusicInstance3.Stop();

                SoundMusicPlay(GameSound.soundMenuInstance, (GlobalVariables.musicVol / 100f));
            }
            else
            {
                

                // Nothing below runs until Game1.Instance.bloom has been created.
                if (Game1.Instance.bloom != null)
                {
                    // A started fight overrides any cut scene. The fight track plays at full
                    // volume regardless of musicVol, and ambience keeps running underneath it.
                    if (Game1.Instance.mission.bFightStarted == true)
                    {
                        GameSound.soundCutSInstance.Stop();

                        GameSound.soundMenuInstance.Stop();

                        GameSound.soundMusicInstance1.Stop();
                        GameSound.soundMusicInstance2.Stop();
                        GameSound.soundMusicInstance3.Stop();

                        SoundMusicPlay(GameSound.soundFightInstance, 1.0f);

                        SoundAmbientPlay();
                    }
                    else if (Game1.Instance.cutScene != null && Game1.Instance.cutScene.sequences.Count != 0)
                    {
                        // During a cut scene every other loop, ambience included, is stopped, and
                        // the cut-scene track starts at 0.1.
                        GameSound.soundAmbientInstance.Stop();

                        GameSound.soundMenuInstance.Stop();

                        GameSound.soundFightInstance.Stop();

                        GameSound.soundMusicInstance1.Stop();
                        GameSound.soundMusicInstance2.Stop();
                        GameSound.soundMusicInstance3.Stop();

                        SoundMusicPlay(GameSound.soundCutSInstance, 0.1f);
                    }
                    else
                    {
                        GameSound.soundCutSInstance.Stop();

                        GameSound.soundMenuInstance.Stop();

                        GameSound.soundFightInstance.Stop();

                        // Only the selected free-play track runs; the other two are stopped so a
                        // change of song never overlaps tracks. The new song is picked while no
                        // free-play track plays, so the picked track is the one that starts.
                        if (GameSound.soundMusicInstance1.State == SoundState.Stopped && GameSound.soundMusicInstance2.State == SoundState.Stopped && GameSound.soundMusicInstance3.State == SoundState.Stopped)
                            this.song = rand.Next(3);
                        // Example: all three tracks are stopped and rand.Next(3) returns 1. The
                        // second track starts at musicVol/100, and tracks one and three get Stop
                        // calls, which do nothing when already stopped. On later frames track two
                        // is playing, so song stays 1 and the track is only resumed.
                        if (this.song == 0)
                        {
                            SoundMusicPlay(GameSound.soundMusicInstance1, (GlobalVariables.musicVol / 100f));

                            GameSound.soundMusicInstance2.Stop();
                            GameSound.soundMusicInstance3.Stop();
                        }
                        else if (this.song == 1)
                        {
                            SoundMusicPlay(GameSound.soundMusicInstance2, (GlobalVariables.musicVol / 100f));

                            GameSound.soundMusicInstance1.Stop();
                            GameSound.soundMusicInstance3.Stop();
                        }
                        else if (this.song == 2)
                        {
                            SoundMusicPlay(GameSound.soundMusicInstance3, (GlobalVariables.musicVol / 100f));

                            GameSound.soundMusicInstance1.Stop();
                            GameSound.soundMusicInstance2.Stop();
                        }

                        // Ambience runs alongside free-play music, with water added under
                        // bAlluvion.
                        SoundAmbientPlay();
                    }
                }
            }
        }


        /// <summary>
        /// Only the three free-play tracks and the city ambience are stopped; the menu, fight,
        /// cut-scene and water instances keep their state. A later SoundPlayLoops call starts
        /// whatever its state selects again.
        /// </summary>
        public void SoundStopLoops()
        {
            GameSound.soundMusicInstance1.Stop();
            GameSound.soundMusicInstance2.Stop();
            GameSound.soundMusicInstance3.Stop();
            GameSound.soundAmbientInstance.Stop();
        }
    }
}
