/*
 * Plays a scripted cutscene. The constructor picks one of ten hard-coded scripts by index, loads
 * that script's texture and dubbing sound, and fills an ordered list of Sequence steps that all
 * share the same texture, SpriteBatch and device. On each frame, update adds the elapsed
 * milliseconds to a clock, starts the dubbing once that clock passes the script's start time, and
 * calls the steps in list order until one reports true. When no step reports true, or A is
 * pressed, exit sets the game back to GAME status and releases the SpriteBatch and the dubbing
 * instance. The dubbing instance lives in static GameSound fields, so building a cutscene replaces
 * whatever instance was stored there.
 */
#region Using Directives

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

using System.Collections.Generic;

#endregion

namespace DraroRia
{
    /// <summary>
    /// One instance plays one script once. exit clears the step list and disposes the SpriteBatch,
    /// so playing a script again needs a new CutScene built with the same index.
    /// </summary>
    public class CutScene
    {

        /// <summary>
        /// Loaded for the chosen script in the constructor and handed to every Sequence of that
        /// script. It is never assigned when the index matches no case.
        /// </summary>
        Texture2D sceneTex;
        /// <summary>
        /// Created in the constructor from the passed device, shared by every Sequence, and
        /// disposed in exit, so its lifetime is this cutscene's.
        /// </summary>
        SpriteBatch spritebatch;
       
        

        /// <summary>
        /// Insertion order is playback order. update walks the list from index 0 and stops at the
        /// first step that returns true. exit empties the list.
        /// </summary>
        public List<Sequence> sequences = new List<Sequence>();

        /// <summary>
        /// Selects the script. Values 1 to 10 match a case; any other value leaves the list empty
        /// and loads no assets.
        /// </summary>
        int index = 0;

        /// <summary>
        /// Script 1 sets this to 27500 and the other scripts set it to 0, so only script 1 delays
        /// its dubbing.
        /// </summary>
        float startAudioTime = 0;   //music start time
        
        //cutscene related
        float cutElapsedTime = 0.0f;
        /// <summary>
        /// Makes the Play call in update happen once. cutElapsedTime accumulates the milliseconds
        /// that are compared with startAudioTime, and exit resets this flag.
        /// </summary>
        bool bAudioStarted = false;
        /// <summary>
        /// Each Sequence receives a start position and scale, an end position and scale, a third
        /// position and scale, a duration in milliseconds and an action. In every script, each step
        /// starts where the previous step finishes. For MOVETO that is the end pair; for CROSSFADE
        /// and FADETOBLACK it is the third pair. MOVETO steps always pass Vector2.Zero and 0 as the
        /// third pair. Changing where one step finishes therefore means changing the next step's
        /// start to match.
        /// </summary>
        public CutScene(GraphicsDevice device, int index)
        {
            this.index = index;
            spritebatch = new SpriteBatch(device);
            int backBufferWidth = device.PresentationParameters.BackBufferWidth;
            int backBufferHeight = device.PresentationParameters.BackBufferHeight;

            // This adjusts GameSound.soundCutSInstance, which is a different instance from the
            // dubbing one created below. It runs for every index, including unmatched ones.
            GameSound.soundCutSInstance.Volume = 0.2f;
            
            // Every case follows the same pattern: load the texture and dubbing sound whose names
            // carry the two-digit index, store a fresh dubbing instance in the static GameSound
            // field, set startAudioTime, then append the steps in playback order.
            switch (this.index)
            {
                #region cutscene01
                // Script 1 is the only one that pans across the texture and changes scale, and the
                // only one with delayed audio. Its 20 duration arguments add to 82000 ms.
                case 1:

                     // The texture must be loaded before any Sequence is built, because each step
                     // captures sceneTex in its constructor.
                     sceneTex = Game1.Instance.gameContent.Load<Texture2D>("cut01ld");
                    GameSound.sound_Dubbing = Game1.Instance.gameContent.Load<SoundEffect>("Sounds\\cutscene01");
                    // The new instance overwrites the static field. Whatever instance was stored
                    // there before is not disposed at this point.
                    GameSound.soundDubbingInstance = GameSound.sound_Dubbing.CreateInstance();
              
                    // update compares this with cutElapsedTime. The dubbing starts on the first
                    // frame whose accumulated time exceeds 27500. At 16.67 ms per frame that is
                    // frame 1650, at 27505.5 ms, because frame 1649 only reaches 27488.83 ms.
                    startAudioTime = 27500f;


                    // init sequence
                    Sequence sequence1 = new Sequence(new Vector2(0, 0), 0.625f, new Vector2(0, 0), 0.625f, Vector2.Zero, 0f, 3000f, Sequence.action.MOVETO, sceneTex, spritebatch, device);
                    sequences.Add(sequence1);
                    // The first panning step: over 15000 ms it moves from (0, 0) to (1600, 0)
                    // while the scale stays at 0.625.
                    Sequence sequence2 = new Sequence(new Vector2(0, 0), 0.625f, new Vector2(1600, 0), 0.625f, Vector2.Zero, 0f, 15000f, Sequence.action.MOVETO, sceneTex, spritebatch, device);
                    sequences.Add(sequence2);
                    // The third pair (1600, 450) at 0.615 is exactly where sequence4 begins, which
                    // keeps the chain continuous across the transition.
                    Sequence sequence3 = new Sequence(new Vector2(1600, 0), 0.625f, new Vector2(1600, 0), 0.625f, new Vector2(1600, 450), 0.615f, 4000f, Sequence.action.CROSSFADE, sceneTex, spritebatch, device);
                    sequences.Add(sequence3);
                    Sequence sequence4 = new Sequence(new Vector2(1600, 450), 0.615f, new Vector2(1600, 450), 0.615f, Vector2.Zero, 0f, 3000f, Sequence.action.MOVETO, sceneTex, spritebatch, device);
                    sequences.Add(sequence4);
                    // Finishes at (1700, 900) with scale 0.23. Sequence6 then moves back to (1600,
                    // 900) and raises the scale to 0.625 over 6000 ms.
                    Sequence sequence5 = new Sequence(new Vector2(1600, 450), 0.615f, new Vector2(1600, 450), 0.615f, new Vector2(1700, 900), 0.23f, 4000f, Sequence.action.FADETOBLACK, sceneTex, spritebatch, device);
                    sequences.Add(sequence5);
                    Sequence sequence6 = new Sequence(new Vector2(1700, 900), 0.23f, new Vector2(1600, 900), 0.625f, Vector2.Zero, 0f, 6000f, Sequence.action.MOVETO, sceneTex, spritebatch, device);
                    sequences.Add(sequence6);
                    Sequence sequence7 = new Sequence(new Vector2(1600, 900), 0.625f, new Vector2(1600, 900), 0.625f, Vector2.Zero, 0f, 3000f, Sequence.action.MOVETO, sceneTex, spritebatch, device);
                    sequences.Add(sequence7);
                    // Transitions into (1700, 1350) at 0.43 over 2000 ms. The next step pans back
                    // to x 1600 and raises the scale to 0.625.
                    Sequence sequence8 = new Sequence(new Vector2(1600, 900), 0.625f, new Vector2(1600, 900), 0.625f, new Vector2(1700, 1350), 0.43f, 2000f, Sequence.action.CROSSFADE, sceneTex, spritebatch, device);
                    sequences.Add(sequence8);
                    Sequence sequence9 = new Sequence(new Vector2(1700, 1350), 0.43f, new Vector2(1600, 1350), 0.625f, Vector2.Zero, 0f, 5000f, Sequence.action.MOVETO, sceneTex, spritebatch, device);
                    sequences.Add(sequence9);
                    Sequence sequence10 = new Sequence(new Vector2(1600, 1350), 0.625f, new Vector2(1600, 1350), 0.625f, Vector2.Zero, 0f, 3000f, Sequence.action.MOVETO, sceneTex, spritebatch, device);
                    sequences.Add(sequence10);
                    // Transitions into (1086, 2037) at scale 1.02, the only scale above 1 in any
                    // script.
                    Sequence sequence11 = new Sequence(new Vector2(1600, 1350), 0.625f, new Vector2(1600, 1350), 0.625f, new Vector2(1086, 2037), 1.02f, 2000f, Sequence.action.FADETOBLACK, sceneTex, spritebatch, device);
                    sequences.Add(sequence11);
                    Sequence sequence12 = new Sequence(new Vector2(1086, 2037), 1.02f, new Vector2(1086, 2037), 1.02f, Vector2.Zero, 0f, 4000f, Sequence.action.MOVETO, sceneTex, spritebatch, device);
                    sequences.Add(sequence12);
                    Sequence sequence13 = new Sequence(new Vector2(1086, 2037), 1.02f, new Vector2(1338, 2179), 0.625f, Vector2.Zero, 0f, 3000f, Sequence.action.MOVETO, sceneTex, spritebatch, device);
                    sequences.Add(sequence13);
                    Sequence sequence14 = new Sequence(new Vector2(1338, 2179), 0.625f, new Vector2(1338, 2179), 0.625f, new Vector2(49, 1690), 0.45f, 2000f, Sequence.action.CROSSFADE, sceneTex, spritebatch, device);
                    sequences.Add(sequence14);
                    Sequence sequence15 = new Sequence(new Vector2(49, 1690), 0.45f, new Vector2(49, 1690), 0.45f, Vector2.Zero, 0f, 4000f, Sequence.action.MOVETO, sceneTex, spritebatch, device);
                    sequences.Add(sequence15);
                    // From here, script 1 pans between x 49 and x 310 while the scale rises from
                    // 0.45 to 0.5 and then to 0.76.
                    Sequence sequence16 = new Sequence(new Vector2(49, 1690), 0.45f, new Vector2(49, 1288), 0.5f, Vector2.Zero, 0f, 4000f, Sequence.action.MOVETO, sceneTex, spritebatch, device);
                    sequences.Add(sequence16);
                    Sequence sequence17 = new Sequence(new Vector2(49, 1288), 0.5f, new Vector2(310, 1260), 0.76f, Vector2.Zero, 0f, 3000f, Sequence.action.MOVETO, sceneTex, spritebatch, device);
                    sequences.Add(sequence17);
                    Sequence sequence18 = new Sequence(new Vector2(310, 1260), 0.76f, new Vector2(310, 1260), 0.76f, Vector2.Zero, 0f, 5000f, Sequence.action.MOVETO, sceneTex, spritebatch, device);
                    sequences.Add(sequence18);
                    // The last transition of script 1. Sequence20 then holds (0, 450) for 5000 ms,
                    // and after that the list runs out.
                    Sequence sequence19 = new Sequence(new Vector2(310, 1260), 0.76f, new Vector2(310, 1260), 0.76f, new Vector2(0, 450), 0.625f, 2000f, Sequence.action.FADETOBLACK, sceneTex, spritebatch, device);
                    sequences.Add(sequence19);
                    Sequence sequence20 = new Sequence(new Vector2(0, 450), 0.625f, new Vector2(0, 450), 0.625f, Vector2.Zero, 0f, 5000f, Sequence.action.MOVETO, sceneTex, spritebatch, device);
                    sequences.Add(sequence20);
                    
                    //////////END////////////
                    break;

                #endregion

                #region cutscene02
                // Scripts 2 to 10 share one shape: holds at x 0 and scale 0.625, joined by 1000 ms
                // transitions that step y by 458 (0, 458, 916, 1374, 1832). Their dubbing starts
                // immediately. This script's durations add to 28000 ms.
                case 2:

                    sceneTex = Game1.Instance.gameContent.Load<Texture2D>("cut02ld");
                   
                    GameSound.sound_Dubbing = Game1.Instance.gameContent.Load<SoundEffect>("Sounds\\cutscene02");
                    GameSound.soundDubbingInstance = GameSound.sound_Dubbing.CreateInstance();
                    // The comparison in update is strict, so with 0 the dubbing starts on the
                    // first update whose ElapsedGameTime is above zero.
                    startAudioTime = 0;

                    Sequence sequence21 = new Sequence(new Vector2(0, 0), 0.625f, new Vector2(0, 0), 0.625f, Vector2.Zero, 0f, 10000f, Sequence.action.MOVETO, sceneTex, spritebatch, device);
                    sequences.Add(sequence21);
                    Sequence sequence22 = new Sequence(new Vector2(0, 0), 0.625f, new Vector2(0, 0), 0.625f, new Vector2(0, 458), 0.625f, 1000f, Sequence.action.CROSSFADE, sceneTex, spritebatch, device);
                    sequences.Add(sequence22);
                    Sequence sequence23 = new Sequence(new Vector2(0, 458), 0.625f, new Vector2(0, 458), 0.625f, Vector2.Zero, 0f, 8000f, Sequence.action.MOVETO, sceneTex, spritebatch, device);
                    sequences.Add(sequence23);
                    Sequence sequence24 = new Sequence(new Vector2(0, 458), 0.625f, new Vector2(0, 458), 0.625f, new Vector2(0, 916), 0.625f, 1000f, Sequence.action.CROSSFADE, sceneTex, spritebatch, device);
                    sequences.Add(sequence24);
                    Sequence sequence25 = new Sequence(new Vector2(0, 916), 0.625f, new Vector2(0, 916), 0.625f, Vector2.Zero, 0f, 8000f, Sequence.action.MOVETO, sceneTex, spritebatch, device);
                    sequences.Add(sequence25);

                   
//////////END////////////
                    break;
                #endregion

                #region cutscene03
                // Three holds and two crossfades, with durations adding to 29000 ms.
                case 3:

                    sceneTex = Game1.Instance.gameContent.Load<Texture2D>("cut03ld");
                   
                    GameSound.sound_Dubbing = Game1.Instance.gameContent.Load<SoundEffect>("Sounds\\cutscene03");
                    GameSound.soundDubbingInstance = GameSound.sound_Dubbing.CreateInstance();
                    startAudioTime = 0;


                    Sequence sequence26 = new Sequence(new Vector2(0, 0), 0.625f, new Vector2(0, 0), 0.625f, Vector2.Zero, 0f, 8000f, Sequence.action.MOVETO, sceneTex, spritebatch, device);
                    sequences.Add(sequence26);
                    Sequence sequence27 = new Sequence(new Vector2(0, 0), 0.625f, new Vector2(0, 0), 0.625f, new Vector2(0, 458), 0.625f, 1000f, Sequence.action.CROSSFADE, sceneTex, spritebatch, device);
                    sequences.Add(sequence27);
                    Sequence sequence28 = new Sequence(new Vector2(0, 458), 0.625f, new Vector2(0, 458), 0.625f, Vector2.Zero, 0f, 8000f, Sequence.action.MOVETO, sceneTex, spritebatch, device);
                    sequences.Add(sequence28);
                    Sequence sequence29 = new Sequence(new Vector2(0, 458), 0.625f, new Vector2(0, 458), 0.625f, new Vector2(0, 916), 0.625f, 1000f, Sequence.action.CROSSFADE, sceneTex, spritebatch, device);
                    sequences.Add(sequence29);
                    Sequence sequence30 = new Sequence(new Vector2(0, 916), 0.625f, new Vector2(0, 916), 0.625f, Vector2.Zero, 0f, 11000f, Sequence.action.MOVETO, sceneTex, spritebatch, device);
                    sequences.Add(sequence30);

//////////END////////////

                    break;
                #endregion

                #region cutscene04
                // Five holds at y 0, 458, 916, 1374 and 1832, joined by four crossfades. Durations
                // add to 40000 ms.
                case 4:

                    sceneTex = Game1.Instance.gameContent.Load<Texture2D>("cut04ld");
                   
                    GameSound.sound_Dubbing = Game1.Instance.gameContent.Load<SoundEffect>("Sounds\\cutscene04");
                    GameSound.soundDubbingInstance = GameSound.sound_Dubbing.CreateInstance();
                    startAudioTime = 0;

                    Sequence sequence31 = new Sequence(new Vector2(0, 0), 0.625f, new Vector2(0, 0), 0.625f, Vector2.Zero, 0f, 8000f, Sequence.action.MOVETO, sceneTex, spritebatch, device);
                    sequences.Add(sequence31);
                    Sequence sequence32 = new Sequence(new Vector2(0, 0), 0.625f, new Vector2(0, 0), 0.625f, new Vector2(0, 458), 0.625f, 1000f, Sequence.action.CROSSFADE, sceneTex, spritebatch, device);
                    sequences.Add(sequence32);
                    Sequence sequence33 = new Sequence(new Vector2(0, 458), 0.625f, new Vector2(0, 458), 0.625f, Vector2.Zero, 0f, 6000f, Sequence.action.MOVETO, sceneTex, spritebatch, device);
                    sequences.Add(sequence33);
                    Sequence sequence34 = new Sequence(new Vector2(0, 458), 0.625f, new Vector2(0, 458), 0.625f, new Vector2(0, 916), 0.625f, 1000f, Sequence.action.CROSSFADE, sceneTex, spritebatch, device);
                    sequences.Add(sequence34);
                    Sequence sequence35 = new Sequence(new Vector2(0, 916), 0.625f, new Vector2(0, 916), 0.625f, Vector2.Zero, 0f, 6000f, Sequence.action.MOVETO, sceneTex, spritebatch, device);
                    sequences.Add(sequence35);
                    Sequence sequence36 = new Sequence(new Vector2(0, 916), 0.625f, new Vector2(0, 916), 0.625f, new Vector2(0, 1374), 0.625f, 1000f, Sequence.action.CROSSFADE, sceneTex, spritebatch, device);
                    sequences.Add(sequence36);
                    Sequence sequence37 = new Sequence(new Vector2(0, 1374), 0.625f, new Vector2(0, 1374), 0.625f, Vector2.Zero, 0f, 8000f, Sequence.action.MOVETO, sceneTex, spritebatch, device);
                    sequences.Add(sequence37);
                    Sequence sequence38 = new Sequence(new Vector2(0, 1374), 0.625f, new Vector2(0, 1374), 0.625f, new Vector2(0, 1832), 0.625f, 1000f, Sequence.action.CROSSFADE, sceneTex, spritebatch, device);
                    sequences.Add(sequence38);
                    Sequence sequence39 = new Sequence(new Vector2(0, 1832), 0.625f, new Vector2(0, 1832), 0.625f, Vector2.Zero, 0f, 8000f, Sequence.action.MOVETO, sceneTex, spritebatch, device);
                    sequences.Add(sequence39);
                    
//////////END////////////
                    break;
                #endregion

                #region cutscene05
                // Same five-frame layout as script 4 but with longer holds. Durations add to 55000
                // ms.
                case 5:

                    sceneTex = Game1.Instance.gameContent.Load<Texture2D>("cut05ld");
                   
                    GameSound.sound_Dubbing = Game1.Instance.gameContent.Load<SoundEffect>("Sounds\\cutscene05");
                    GameSound.soundDubbingInstance = GameSound.sound_Dubbing.CreateInstance();
                    startAudioTime = 0;

                    Sequence sequence40 = new Sequence(new Vector2(0, 0), 0.625f, new Vector2(0, 0), 0.625f, Vector2.Zero, 0f, 10000f, Sequence.action.MOVETO, sceneTex, spritebatch, device);
                    sequences.Add(sequence40);
                    Sequence sequence41 = new Sequence(new Vector2(0, 0), 0.625f, new Vector2(0, 0), 0.625f, new Vector2(0, 458), 0.625f, 1000f, Sequence.action.CROSSFADE, sceneTex, spritebatch, device);
                    sequences.Add(sequence41);
                    Sequence sequence42 = new Sequence(new Vector2(0, 458), 0.625f, new Vector2(0, 458), 0.625f, Vector2.Zero, 0f, 10000f, Sequence.action.MOVETO, sceneTex, spritebatch, device);
                    sequences.Add(sequence42);
                    Sequence sequence43 = new Sequence(new Vector2(0, 458), 0.625f, new Vector2(0, 458), 0.625f, new Vector2(0, 916), 0.625f, 1000f, Sequence.action.CROSSFADE, sceneTex, spritebatch, device);
                    sequences.Add(sequence43);
                    Sequence sequence44 = new Sequence(new Vector2(0, 916), 0.625f, new Vector2(0, 916), 0.625f, Vector2.Zero, 0f, 10000f, Sequence.action.MOVETO, sceneTex, spritebatch, device);
                    sequences.Add(sequence44);
                    Sequence sequence45 = new Sequence(new Vector2(0, 916), 0.625f, new Vector2(0, 916), 0.625f, new Vector2(0, 1374), 0.625f, 1000f, Sequence.action.CROSSFADE, sceneTex, spritebatch, device);
                    sequences.Add(sequence45);
                    Sequence sequence46 = new Sequence(new Vector2(0, 1374), 0.625f, new Vector2(0, 1374), 0.625f, Vector2.Zero, 0f, 9000f, Sequence.action.MOVETO, sceneTex, spritebatch, device);
                    sequences.Add(sequence46);
                    Sequence sequence47 = new Sequence(new Vector2(0, 1374), 0.625f, new Vector2(0, 1374), 0.625f, new Vector2(0, 1832), 0.625f, 1000f, Sequence.action.CROSSFADE, sceneTex, spritebatch, device);
                    sequences.Add(sequence47);
                    Sequence sequence48 = new Sequence(new Vector2(0, 1832), 0.625f, new Vector2(0, 1832), 0.625f, Vector2.Zero, 0f, 12000f, Sequence.action.MOVETO, sceneTex, spritebatch, device);
                    sequences.Add(sequence48);

//////////END////////////
                    break;
                #endregion

                #region cutscene06
                // Three holds with an 11000 ms opening hold. Durations add to 31000 ms.
                case 6:

                    sceneTex = Game1.Instance.gameContent.Load<Texture2D>("cut06ld");
                    
                    GameSound.sound_Dubbing = Game1.Instance.gameContent.Load<SoundEffect>("Sounds\\cutscene06");
                    GameSound.soundDubbingInstance = GameSound.sound_Dubbing.CreateInstance();
                    startAudioTime = 0;

                   
             
                    Sequence sequence49 = new Sequence(new Vector2(0, 0), 0.625f, new Vector2(0, 0), 0.625f, Vector2.Zero, 0f, 11000f, Sequence.action.MOVETO, sceneTex, spritebatch, device);
                    sequences.Add(sequence49);
                    Sequence sequence50 = new Sequence(new Vector2(0, 0), 0.625f, new Vector2(0, 0), 0.625f, new Vector2(0, 458), 0.625f, 1000f, Sequence.action.CROSSFADE, sceneTex, spritebatch, device);
                    sequences.Add(sequence50);
                    Sequence sequence51 = new Sequence(new Vector2(0, 458), 0.625f, new Vector2(0, 458), 0.625f, Vector2.Zero, 0f, 8000f, Sequence.action.MOVETO, sceneTex, spritebatch, device);
                    sequences.Add(sequence51);
                    Sequence sequence52 = new Sequence(new Vector2(0, 458), 0.625f, new Vector2(0, 458), 0.625f, new Vector2(0, 916), 0.625f, 1000f, Sequence.action.CROSSFADE, sceneTex, spritebatch, device);
                    sequences.Add(sequence52);
                    Sequence sequence53 = new Sequence(new Vector2(0, 916), 0.625f, new Vector2(0, 916), 0.625f, Vector2.Zero, 0f, 10000f, Sequence.action.MOVETO, sceneTex, spritebatch, device);
                    sequences.Add(sequence53);

                    ////////////END////////////
                    break;
                #endregion

                #region cutscene07
                // Three holds of 8000, 8000 and 9000 ms plus two crossfades, adding to 27000 ms.
                case 7:

                    sceneTex = Game1.Instance.gameContent.Load<Texture2D>("cut07ld");
                    
                    GameSound.sound_Dubbing = Game1.Instance.gameContent.Load<SoundEffect>("Sounds\\cutscene07");
                    GameSound.soundDubbingInstance = GameSound.sound_Dubbing.CreateInstance();
                    startAudioTime = 0;

                    Sequence sequence54 = new Sequence(new Vector2(0, 0), 0.625f, new Vector2(0, 0), 0.625f, Vector2.Zero, 0f, 8000f, Sequence.action.MOVETO, sceneTex, spritebatch, device);
                    sequences.Add(sequence54);
                    Sequence sequence55 = new Sequence(new Vector2(0, 0), 0.625f, new Vector2(0, 0), 0.625f, new Vector2(0, 458), 0.625f, 1000f, Sequence.action.CROSSFADE, sceneTex, spritebatch, device);
                    sequences.Add(sequence55);
                    Sequence sequence56 = new Sequence(new Vector2(0, 458), 0.625f, new Vector2(0, 458), 0.625f, Vector2.Zero, 0f, 8000f, Sequence.action.MOVETO, sceneTex, spritebatch, device);
                    sequences.Add(sequence56);
                    Sequence sequence57 = new Sequence(new Vector2(0, 458), 0.625f, new Vector2(0, 458), 0.625f, new Vector2(0, 916), 0.625f, 1000f, Sequence.action.CROSSFADE, sceneTex, spritebatch, device);
                    sequences.Add(sequence57);
                    Sequence sequence58 = new Sequence(new Vector2(0, 916), 0.625f, new Vector2(0, 916), 0.625f, Vector2.Zero, 0f, 9000f, Sequence.action.MOVETO, sceneTex, spritebatch, device);
                    sequences.Add(sequence58);

                    ////////////END////////////
                    break;
                #endregion

                #region cutscene08
                // Same layout as script 7, except the second transition uses FADETOBLACK instead
                // of CROSSFADE. Durations add to 28000 ms.
                case 8:

                    sceneTex = Game1.Instance.gameContent.Load<Texture2D>("cut08ld");
                   
                    GameSound.sound_Dubbing = Game1.Instance.gameContent.Load<SoundEffect>("Sounds\\cutscene08");
                    GameSound.soundDubbingInstance = GameSound.sound_Dubbing.CreateInstance();
                    startAudioTime = 0;

                    Sequence sequence59 = new Sequence(new Vector2(0, 0), 0.625f, new Vector2(0, 0), 0.625f, Vector2.Zero, 0f, 8000f, Sequence.action.MOVETO, sceneTex, spritebatch, device);
                    sequences.Add(sequence59);
                    Sequence sequence60 = new Sequence(new Vector2(0, 0), 0.625f, new Vector2(0, 0), 0.625f, new Vector2(0, 458), 0.625f, 1000f, Sequence.action.CROSSFADE, sceneTex, spritebatch, device);
                    sequences.Add(sequence60);
                    Sequence sequence61 = new Sequence(new Vector2(0, 458), 0.625f, new Vector2(0, 458), 0.625f, Vector2.Zero, 0f, 7000f, Sequence.action.MOVETO, sceneTex, spritebatch, device);
                    sequences.Add(sequence61);
                    Sequence sequence62 = new Sequence(new Vector2(0, 458), 0.625f, new Vector2(0, 458), 0.625f, new Vector2(0, 916), 0.625f, 1000f, Sequence.action.FADETOBLACK, sceneTex, spritebatch, device);
                    sequences.Add(sequence62);
                    Sequence sequence63 = new Sequence(new Vector2(0, 916), 0.625f, new Vector2(0, 916), 0.625f, Vector2.Zero, 0f, 11000f, Sequence.action.MOVETO, sceneTex, spritebatch, device);
                    sequences.Add(sequence63);

                    ////////////END////////////
                    break;
                #endregion

                #region cutscene09
                // Three 8000 ms holds and two 1000 ms crossfades, adding to 26000 ms.
                case 9:

                    sceneTex = Game1.Instance.gameContent.Load<Texture2D>("cut09ld");
                    
                    GameSound.sound_Dubbing = Game1.Instance.gameContent.Load<SoundEffect>("Sounds\\cutscene09");
                    GameSound.soundDubbingInstance = GameSound.sound_Dubbing.CreateInstance();
                    startAudioTime = 0;
              
                    Sequence sequence64 = new Sequence(new Vector2(0, 0), 0.625f, new Vector2(0, 0), 0.625f, Vector2.Zero, 0f, 8000f, Sequence.action.MOVETO, sceneTex, spritebatch, device);
                    sequences.Add(sequence64);
                    Sequence sequence65 = new Sequence(new Vector2(0, 0), 0.625f, new Vector2(0, 0), 0.625f, new Vector2(0, 458), 0.625f, 1000f, Sequence.action.CROSSFADE, sceneTex, spritebatch, device);
                    sequences.Add(sequence65);
                    Sequence sequence66 = new Sequence(new Vector2(0, 458), 0.625f, new Vector2(0, 458), 0.625f, Vector2.Zero, 0f, 8000f, Sequence.action.MOVETO, sceneTex, spritebatch, device);
                    sequences.Add(sequence66);
                    Sequence sequence67 = new Sequence(new Vector2(0, 458), 0.625f, new Vector2(0, 458), 0.625f, new Vector2(0, 916), 0.625f, 1000f, Sequence.action.CROSSFADE, sceneTex, spritebatch, device);
                    sequences.Add(sequence67);
                    Sequence sequence68 = new Sequence(new Vector2(0, 916), 0.625f, new Vector2(0, 916), 0.625f, Vector2.Zero, 0f, 8000f, Sequence.action.MOVETO, sceneTex, spritebatch, device);
                    sequences.Add(sequence68);

                    ////////////END////////////
                    break;
                #endregion

                #region cutscene10
                // Four holds. The third transition is FADETOBLACK, and the final hold runs 26000
                // ms, giving 55000 ms in total.
                case 10:

                    sceneTex = Game1.Instance.gameContent.Load<Texture2D>("cut10ld");
                   
                    GameSound.sound_Dubbing = Game1.Instance.gameContent.Load<SoundEffect>("Sounds\\cutscene10");
                    GameSound.soundDubbingInstance = GameSound.sound_Dubbing.CreateInstance();
                    startAudioTime = 0;

                    Sequence sequence69 = new Sequence(new Vector2(0, 0), 0.625f, new Vector2(0, 0), 0.625f, Vector2.Zero, 0f, 8000f, Sequence.action.MOVETO, sceneTex, spritebatch, device);
                    sequences.Add(sequence69);
                    Sequence sequence70 = new Sequence(new Vector2(0, 0), 0.625f, new Vector2(0, 0), 0.625f, new Vector2(0, 458), 0.625f, 1000f, Sequence.action.CROSSFADE, sceneTex, spritebatch, device);
                    sequences.Add(sequence70);
                    Sequence sequence71 = new Sequence(new Vector2(0, 458), 0.625f, new Vector2(0, 458), 0.625f, Vector2.Zero, 0f, 6000f, Sequence.action.MOVETO, sceneTex, spritebatch, device);
                    sequences.Add(sequence71);
                    Sequence sequence72 = new Sequence(new Vector2(0, 458), 0.625f, new Vector2(0, 458), 0.625f, new Vector2(0, 916), 0.625f, 1000f, Sequence.action.CROSSFADE, sceneTex, spritebatch, device);
                    sequences.Add(sequence72);
                    Sequence sequence73 = new Sequence(new Vector2(0, 916), 0.625f, new Vector2(0, 916), 0.625f, Vector2.Zero, 0f, 12000f, Sequence.action.MOVETO, sceneTex, spritebatch, device);
                    sequences.Add(sequence73);
                    Sequence sequence74 = new Sequence(new Vector2(0, 916), 0.625f, new Vector2(0, 916), 0.625f, new Vector2(0, 1374), 0.625f, 1000f, Sequence.action.FADETOBLACK, sceneTex, spritebatch, device);
                    sequences.Add(sequence74);
                    Sequence sequence75 = new Sequence(new Vector2(0, 1374), 0.625f, new Vector2(0, 1374), 0.625f, Vector2.Zero, 0f, 26000f, Sequence.action.MOVETO, sceneTex, spritebatch, device);
                    sequences.Add(sequence75);

                     ////////////END////////////
                    break;
                #endregion

                // Any other index loads no texture or sound and adds no steps, so the list stays
                // empty.
                default:
                    break;
            }

        }

        /// <summary>
        /// Advances the cutscene by one frame. Time is read in milliseconds so it matches the
        /// duration arguments and startAudioTime.
        /// </summary>
        public void update(GameTime gameTime)
        {
            // The skip check comes first, so skipping neither advances the clock nor starts the
            // audio. The early return keeps the code below from calling exit a second time in the
            // same frame.
            if (GameUtils.ButtonPressed(Buttons.A))
            {
                exit();
                return;
            }
            float deltaTime = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            cutElapsedTime += deltaTime;
            // With startAudioTime 0, a frame whose elapsed time is exactly zero does not start
            // playback, because the comparison is strict.
            if (cutElapsedTime > startAudioTime && bAudioStarted == false)
            {
                bAudioStarted = true;
                GameSound.soundDubbingInstance.Play();
            }

            // Steps ahead of the first one returning true are still called every frame with the
            // same delta. Steps after it are not called at all until every earlier step returns
            // false.
            for (int i = 0; i < sequences.Count; i++)
            {

                // A true result ends the frame immediately, so no later step receives this delta.
                if (sequences[i].update(deltaTime)) 
                {   
                    return; 
                }
            }
            
            // Reached only when no step returned true, which includes the empty list from an
            // unmatched index. This is how the cutscene ends on its own.
            exit();
        }
        /// <summary>
        /// The shared end path for the A skip, for the list running out, and for Unload. It also
        /// resets bAudioStarted, though the disposed SpriteBatch still prevents this object from
        /// playing again.
        /// </summary>
        public void exit()
        {
            // Set before any disposal, so the game status changes even when the level check below
            // goes on to load the menu.
            Game1.Instance.gameStatus = Game1.GameStatus.GAME;
            bAudioStarted = false;
            
            if (sequences.Count > 0)
            {
                sequences.Clear();
            }
            // Every Sequence was given this SpriteBatch, so no step can draw with it after this
            // line.
            spritebatch.Dispose();

            // The field is static and is disposed but not set to null, so it keeps referring to
            // the disposed instance until the next constructor replaces it.
            if (GameSound.soundDubbingInstance != null)
                GameSound.soundDubbingInstance.Dispose();

            // At mission level 10, two global flags are set and LoadingScreen is asked to show a
            // BackgroundScreen and a MainMenuScreen. At any other level, control stays with the
            // GAME status set above.
            if (Game1.Instance.mission.level == 10)
            {
                GlobalVariables.bGameDisposed = true;
                GlobalVariables.bEifell = false;
                LoadingScreen.Load(Game1.Instance.screenManager, false, null, new BackgroundScreen(), new MainMenuScreen());
            }
        }

        /// <summary>
        /// Runs the same path as exit, so unloading also sets the GAME status and, at mission level
        /// 10, starts loading the main menu.
        /// </summary>
        public void Unload()
        {
            exit();
        }

    }
}
