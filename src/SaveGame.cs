/*
 * Saves and restores the player's progress, tutorial flags, lighting and settings as an XML file
 * in a console storage container. A small state machine does the work, and update advances it once
 * per frame. saveIT and loadIT only pick the file and the direction, then point the machine at
 * opening a container. Later update calls walk it through device selection, container opening and
 * the read or write, and then leave it at NotSaving. When no storage device is known,
 * getDeviceSelected opens the system selector asynchronously, and bOpeningDevice pauses the
 * machine until the GetDevice callback stores the chosen device. CheckFileExistence is a separate,
 * blocking check that the load menu uses to list filled slots.
 */
using System;
using System.IO;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;

using DraroRia.Screens;

namespace DraroRia
{
    public class SaveGame
    {
        /// <summary>
        /// Slot file for the next save or load; saveIT and loadIT replace it, so this default
        /// applies only if neither has been called.
        /// </summary>
        private string filename = "savegame01.sav";
        /// <summary>
        /// Chosen storage device, also read and tested by the load menu; null or disconnected means
        /// the selector must be shown before any container can be opened.
        /// </summary>
        public StorageDevice storageDevice;
        /// <summary>
        /// Reused for every save; Save overwrites every member set here except PlayerName, so every
        /// written save carries this player name.
        /// </summary>
        SaveGameData saveGameData = new SaveGameData
        {
            PlayerName = "Grunt",
            AvatarPosition = Matrix.Identity,
            Health = 100,
            Level = 1,
            Score = 0,
            AngelPoints = 0
        };
        /// <summary>
        /// Steps of a save or load in the order UpdateSaving moves through them; each Begin/End
        /// pair of an asynchronous storage call is split across two states so no frame waits on it.
        /// </summary>
        enum SavingState
        {
            NotSaving,
            ReadyToSelectStorageDevice,
            SelectingStorageDevice,
            ReadyToOpenStorageContainer,
            OpeningStorageContainer,
            ReadyToSave
        }

        /// <summary>
        /// Starts as NotSaving, the first and therefore default enum value, so update does nothing
        /// until saveIT or loadIT sets another state.
        /// </summary>
        SavingState savingState;
        /// <summary>
        /// Pending selector or container-open request, polled by the SelectingStorageDevice and
        /// OpeningStorageContainer steps.
        /// </summary>
        IAsyncResult asyncResult;
        PlayerIndex playerIndex;
        StorageContainer storageContainer;

        /// <summary>
        /// Chooses the ReadyToSave action: true writes the file, false reads it.
        /// </summary>
        bool bSave;
        /// <summary>
        /// True while a selector started through getDeviceSelected is open; update skips the state
        /// machine until GetDevice clears it.
        /// </summary>
        public bool bOpeningDevice;
        
        object stateobj;
 
        public void create()
        {
            // Guide and storage calls need the gamer services component registered with the game,
            // so this has to run before the first save, load or slot check.
            Game1.Instance.Components.Add(new GamerServicesComponent(Game1.Instance)); 
        }

        public void update(GameTime gameTime)
        {
                // The state machine is frozen, not reset, while a device is being chosen, so it
                // continues from the same step afterwards.
                if (!bOpeningDevice)
                {
                    UpdateSaving();
                }
        }

        /// <summary>
        /// Only queues the save; the write happens in later update calls once a container is open.
        /// </summary>
        public void saveIT(string fileStr)
        {
            filename = fileStr;
            savingState = SavingState.ReadyToOpenStorageContainer;
            bSave = true;
        }

        /// <summary>
        /// Queues a load the same way saveIT queues a save. When the gameplay screen has been
        /// disposed, a loading screen with a new GameplayScreen is also pushed; the saved values
        /// are still read later by update.
        /// </summary>
        public void loadIT(string fileStr)
        {
            playerIndex = GameUtils.ControllingPlayer.Value;
            filename = fileStr;
            savingState = SavingState.ReadyToOpenStorageContainer;
            if (GlobalVariables.bGameDisposed)
            {
                LoadingScreen.Load(Game1.Instance.screenManager, true, playerIndex, new GameplayScreen());
            }
            bSave = false;
        }
        
        /// <summary>
        /// A left stick click starts a save and a right stick click a load of the current filename,
        /// each only while no save or load is running.
        /// </summary>
        private void UpdateInteraction()
        {
            // Trigger interaction.
            if (GameUtils.ButtonPressed(Buttons.LeftStick) && savingState == SavingState.NotSaving)
            {
                savingState = SavingState.ReadyToOpenStorageContainer;
                bSave = true;
            }

            if (GameUtils.ButtonPressed(Buttons.RightStick) && savingState == SavingState.NotSaving)
            {
                savingState = SavingState.ReadyToOpenStorageContainer;
                bSave = false;
            }
        }

        /// <summary>
        /// Advances a save or load by at most one step per call. With no device known, the path
        /// runs ReadyToOpenStorageContainer, ReadyToSelectStorageDevice, SelectingStorageDevice,
        /// back to ReadyToOpenStorageContainer, then OpeningStorageContainer and ReadyToSave, and
        /// ends at NotSaving once the file has been written or read.
        /// </summary>
        private void UpdateSaving()
        {
            try
            {
                playerIndex = GameUtils.ControllingPlayer.Value;

                switch (savingState)
                {
                    case SavingState.ReadyToSelectStorageDevice:
                        // Only show the storage device selection screen if the Guide is
                        // not already visible.
                        if (!Guide.IsVisible)
                        {
                                asyncResult = StorageDevice.BeginShowSelector(playerIndex, null, null);
                                savingState = SavingState.SelectingStorageDevice;
                        }
                        break;
                    case SavingState.SelectingStorageDevice:
                        // Polled instead of waited on, so the game keeps running while the
                        // selector is up.
                        if (asyncResult.IsCompleted)
                        {
                            storageDevice = StorageDevice.EndShowSelector(asyncResult);
                            // A cancelled selector gives no device and ends the save or load.
                            savingState = storageDevice == null ? SavingState.NotSaving : SavingState.ReadyToOpenStorageContainer;
                        }
                        break;
                    case SavingState.ReadyToOpenStorageContainer:
                        // A missing or unplugged device sends the machine back to device selection
                        // instead of opening a container.
                        if (storageDevice == null || !storageDevice.IsConnected)
                        {
                            savingState = SavingState.ReadyToSelectStorageDevice;
                        }
                        else
                        {
                            // Slot checks in CheckFileExistence open the same container name, so
                            // the load menu sees the files written here.
                            asyncResult = storageDevice.BeginOpenContainer("FallenAngelStorage", null, null);
                            savingState = SavingState.OpeningStorageContainer;
                        }
                        break;
                    case SavingState.OpeningStorageContainer:
                        if (asyncResult.IsCompleted)
                        {
                            storageContainer = storageDevice.EndOpenContainer(asyncResult);
                            savingState = SavingState.ReadyToSave;
                        }
                        break;
                    case SavingState.ReadyToSave:
                        // Without a container the open is simply tried again on the next call.
                        if (storageContainer == null)
                        {
                            savingState = SavingState.ReadyToOpenStorageContainer;
                        }
                        else
                        {
                            try
                            {
                                if (bSave)
                                {
                                   // Any older file with the same name is removed first, so the
                                   // new file takes its place.
                                   DeleteExisting();

                                   Save();
                                }
                                else
                                {
                                   Load();
                                }
                            }
                            catch (IOException)
                            {
                            }
                            finally
                            {
                                // Runs after success and after failure alike. An IOException is
                                // dropped here, so a failed save or load is not retried, the
                                // container is released and the machine goes idle. Other
                                // exceptions still pass on to the outer catch.
                                storageContainer.Dispose();
                                storageContainer = null;

                                savingState = SavingState.NotSaving;
                            }
                        }
                        break;
                }
            }
            catch
            {
                // Only show the storage device selection screen if the Guide is
                // not already visible.
                if (!Guide.IsVisible)
                {
                    // Any other failure reopens the selector only when the device is missing or
                    // disconnected; savingState is left unchanged, so the failed step runs again
                    // once GetDevice clears bOpeningDevice. With the device still there the save
                    // or load ends, as after an IOException.
                    if (storageDevice == null || !storageDevice.IsConnected)
                    {
                        bOpeningDevice = true;
                        getDeviceSelected();
                    }
                    else
                        savingState = SavingState.NotSaving;
                }
            }
        }

        /// <summary>
        /// Called only before a save; if no file with that name exists, nothing happens.
        /// </summary>
        void DeleteExisting()
        {
            if (storageContainer.FileExists(filename))
            {
                storageContainer.DeleteFile(filename);
            }
        }

        /// <summary>
        /// Copies the live player transform, mission values, tutorial flags, lighting and settings
        /// into saveGameData, then writes it as XML to a new file. The container must already be
        /// open, which the ReadyToSave step ensures.
        /// </summary>
        void Save()
        {
            saveGameData.AvatarPosition = Game1.Instance.GamePlayer.loadedModel_.Transform;
            saveGameData.Health = Game1.Instance.mission.lifePoint;
            saveGameData.AngelPoints = Game1.Instance.mission.angelPoint;
            saveGameData.Score = Game1.Instance.mission.experiencePoint;
            saveGameData.Level = Game1.Instance.mission.level;
            saveGameData.bControlsTutorialDone = Tutorials.bControlsTutorialDone;
            saveGameData.bFlyTutorialDone = Tutorials.bFlyTutorialDone;
            saveGameData.bHitTutorialDone = Tutorials.bHitTutorialDone;
            saveGameData.bInteractionTutorialDone = Tutorials.bInteractionTutorialDone;
            saveGameData.bKameTutorialDone = Tutorials.bKameTutorialDone;
            saveGameData.bKickTutorialDone = Tutorials.bKickTutorialDone;
            saveGameData.bMapTutorialDone = Tutorials.bMapTutorialDone;
            saveGameData.bMoveTutorialDone = Tutorials.bMoveTutorialDone;
            saveGameData.bPauseTutorialDone = Tutorials.bPauseTutorialDone;
            saveGameData.bTargetTutorialDone = Tutorials.bTargetTutorialDone;
            saveGameData.bEifell = GlobalVariables.bEifell;
            saveGameData.sunRise = Game1.Instance.sunRise;
            saveGameData.lightDirection = Game1.Instance.lightDirection;
            saveGameData.AmbientLight = Game1.Instance.AmbientLight;
            saveGameData.Yaxis = GlobalVariables.Yaxis;
            saveGameData.bMusicOn = GlobalVariables.bMusicOn;
            saveGameData.musicVol = GlobalVariables.musicVol;
            saveGameData.difficulty = GlobalVariables.difficulty;

            using (Stream stream = storageContainer.CreateFile(filename))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(SaveGameData));
                serializer.Serialize(stream, saveGameData);
            }
        }

        /// <summary>
        /// Reads the slot file from the open container and pushes its values back into the game. An
        /// IOException from opening or reading reaches UpdateSaving, which drops it.
        /// </summary>
        void Load()
        {
            SaveGameData loadedData;

            using (Stream stream = storageContainer.OpenFile(filename, FileMode.Open))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(SaveGameData));
                loadedData = (SaveGameData)serializer.Deserialize(stream);
            }
                // Values are applied only after the whole file has been deserialized, so a read or
                // parse failure leaves the game state untouched.
                Game1.Instance.GamePlayer.loadedModel_.Transform = loadedData.AvatarPosition;
                Game1.Instance.mission.lifePoint = loadedData.Health;
                Game1.Instance.mission.angelPoint = loadedData.AngelPoints;
                Game1.Instance.mission.experiencePoint = loadedData.Score;
                Game1.Instance.mission.level = loadedData.Level;
                Tutorials.bControlsTutorialDone = loadedData.bControlsTutorialDone;
                // A finished tutorial also has its in-progress flag cleared, so a loaded save does
                // not resume a tutorial it already completed; unfinished tutorials keep their
                // current Doing flag.
                if (Tutorials.bControlsTutorialDone)
                {
                    Tutorials.bControlsTutorialDoing = false;
                }
                Tutorials.bFlyTutorialDone = loadedData.bFlyTutorialDone;
                if (Tutorials.bFlyTutorialDone)
                {
                    Tutorials.bFlyTutorialDoing = false;
                }
                Tutorials.bHitTutorialDone = loadedData.bHitTutorialDone;
                if (Tutorials.bHitTutorialDone)
                {
                    Tutorials.bHitTutorialDoing = false;
                }
                Tutorials.bInteractionTutorialDone = loadedData.bInteractionTutorialDone;
                if (Tutorials.bInteractionTutorialDone)
                {
                    Tutorials.bInteractionTutorialDoing = false;
                }
                Tutorials.bKameTutorialDone = loadedData.bKameTutorialDone;
                if (Tutorials.bKameTutorialDone)
                {
                    Tutorials.bKameTutorialDoing = false;
                }
                Tutorials.bKickTutorialDone = loadedData.bKickTutorialDone;
                if (Tutorials.bKickTutorialDone)
                {
                    Tutorials.bKickTutorialDoing = false;
                }
                Tutorials.bMapTutorialDone = loadedData.bMapTutorialDone;
                if (Tutorials.bMapTutorialDone)
                {
                    Tutorials.bMapTutorialDoing = false;
                }
                Tutorials.bMoveTutorialDone = loadedData.bMoveTutorialDone;
                if (Tutorials.bMoveTutorialDone)
                {
                    Tutorials.bMoveTutorialDoing = false;
                }
                Tutorials.bPauseTutorialDone = loadedData.bPauseTutorialDone;
                if (Tutorials.bPauseTutorialDone)
                {
                    Tutorials.bPauseTutorialDoing = false;
                }
                Tutorials.bTargetTutorialDone = loadedData.bTargetTutorialDone;
                if (Tutorials.bTargetTutorialDone)
                {
                    Tutorials.bTargetTutorialDoing = false;
                }
                GlobalVariables.bEifell = loadedData.bEifell;
                Game1.Instance.sunRise = loadedData.sunRise;
                Game1.Instance.lightDirection = loadedData.lightDirection;
                Game1.Instance.AmbientLight = loadedData.AmbientLight;
                GlobalVariables.Yaxis = loadedData.Yaxis;
                GlobalVariables.bMusicOn = loadedData.bMusicOn;
                GlobalVariables.musicVol = loadedData.musicVol;
                GlobalVariables.difficulty = loadedData.difficulty;
                // Waypoint lists and NPCs are rebuilt and any running mission is cancelled after
                // the player transform and level are restored; StartDefaultGame passes the same
                // 2000.0f argument.
                GameUtils.updateWayPointsList(2000.0f);
                GameUtils.updateCARWayPointsList(2000.0f);
                Game1.Instance.mission.cancel();
                Game1.Instance.missionHUD.messageTimer = 0.0f;
                // On level 9 the current fight flags are kept and the message timer becomes 0.1
                // instead of 0; on every other level the player starts out of combat.
                if (Game1.Instance.mission.level != 9)
                {
                    GlobalVariables.bFighting = false;
                    Game1.Instance.mission.bFighting = false;
                    Game1.Instance.mission.bFightStarted = false;
                }
                else
                {
                    Game1.Instance.missionHUD.messageTimer = 0.1f;
                }

                GameUtils.initNPCs();
                GameUtils.loadNPCs();

                Game1.Instance.GamePlayer.managePlayerTexture();

                // Play resumes straight away, whereas StartDefaultGame starts in CUTSCENE.
                Game1.Instance.gameStatus = Game1.GameStatus.GAME;
        }

        /// <summary>
        /// Resets progress, tutorials and lighting for a new game without touching storage.
        /// bEifell, Yaxis, music and difficulty keep their current values, and angelPoint starts at
        /// 100 here while a fresh saveGameData holds 0.
        /// </summary>
        public void StartDefaultGame()
        {
            Game1.Instance.GamePlayer.loadedModel_.Transform = Matrix.Identity;
            Game1.Instance.mission.lifePoint = 100;
            Game1.Instance.mission.angelPoint = 100.0f;
            Game1.Instance.mission.experiencePoint = 0;
            Game1.Instance.mission.level = 1;
            Tutorials.bControlsTutorialDone = false;
            Tutorials.bFlyTutorialDone = false;
            Tutorials.bHitTutorialDone = false;
            Tutorials.bInteractionTutorialDone = false;
            Tutorials.bKameTutorialDone = false;
            Tutorials.bKickTutorialDone = false;
            Tutorials.bMapTutorialDone = false;
            Tutorials.bMoveTutorialDone = false;
            Tutorials.bPauseTutorialDone = false;
            Tutorials.bTargetTutorialDone = false;
            Game1.Instance.sunRise = true;
            // Normalizing (0, -1, 0) leaves it unchanged, so the light points straight down.
            Game1.Instance.lightDirection = Vector3.Normalize(new Vector3(0.0f, -1f, 0.0f));
            Game1.Instance.AmbientLight = new Vector3(1.0f, 1.0f, 1.0f);
            GameUtils.updateWayPointsList(2000.0f);
            GameUtils.updateCARWayPointsList(2000.0f);
            Game1.Instance.mission.cancel();
            Game1.Instance.missionHUD.messageTimer = 0.0f;
            Game1.Instance.gameStatus = Game1.GameStatus.CUTSCENE;
        }

        /// <summary>
        /// Opens the asynchronous selector when no connected device is stored and the Guide is
        /// hidden, then reports whether a device is already stored. Because the selector finishes
        /// later in GetDevice, a call that has just opened it returns false. Callers set
        /// bOpeningDevice beforehand.
        /// </summary>
        public bool getDeviceSelected()
        {
            // Only show the storage device selection screen if the Guide is
            // not already visible.
            if (storageDevice == null || !storageDevice.IsConnected)
            {
                if (!Guide.IsVisible)
                {
                        stateobj = "GetDevice for Player";
                        StorageDevice.BeginShowSelector(Game1.Instance.screenManager.input.actualPlayerIndex, new AsyncCallback(GetDevice), stateobj);
                }
            }
            if (storageDevice != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Selector callback: stores the chosen device and clears bOpeningDevice on
        /// Game1.Instance.saveGame so that update resumes the state machine.
        /// </summary>
        private void GetDevice(IAsyncResult result)
        {
            storageDevice = StorageDevice.EndShowSelector(result);
            Game1.Instance.saveGame.bOpeningDevice = false;
        }

        /// <summary>
        /// Opens the selector again when the Guide is hidden and the stored device is missing or
        /// unplugged.
        /// </summary>
        private void StorageDevice_DeviceChanged(object sender, EventArgs e)
        {
            // Only show the storage device selection screen if the Guide is
            // not already visible.
            if (!Guide.IsVisible)
            {
                if (storageDevice == null || !storageDevice.IsConnected)
                {
                    bOpeningDevice = true;
                    getDeviceSelected();
                }
            }
        }

        /// <summary>
        /// Returns 1 if FileName exists in the game's container and 0 if it does not. It returns -1
        /// after starting the device selector when no connected device is stored. Unlike
        /// UpdateSaving it blocks while the container opens, and it disposes the container before
        /// returning in both found and not-found cases.
        /// </summary>
        public int CheckFileExistence(string FileName)
        {
            if (storageDevice == null || !storageDevice.IsConnected)
            {
                if (!Guide.IsVisible)
                {
                    bOpeningDevice = true;
                    getDeviceSelected();
                }
                return -1;
            }

            IAsyncResult asyncContainerResult = storageDevice.BeginOpenContainer("FallenAngelStorage", null, null);
            // The calling frame stalls here until the container is open.
            asyncContainerResult.AsyncWaitHandle.WaitOne();
            StorageContainer li = storageDevice.EndOpenContainer(asyncContainerResult);
            // Make sure to dispose this handle after your done with it.
            asyncContainerResult.AsyncWaitHandle.Close();
            if (li.FileExists(FileName))
            {
                li.Dispose();
                return 1;
            }
            li.Dispose();
            return 0;
        }
    }
}
