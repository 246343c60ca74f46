/*
 * Saves and loads games in a DirectoryName folder under the persistent data path. A new save
 * writes three files that share one base name, player name plus a five-digit suffix: .ssng holds
 * SaveFile JSON, .sngm holds MetaData JSON that GetSaveFilesMetaData reads back for the menu, and
 * .png is a preview. TakeTemporaryScreenCapture writes _Temp.png, which SaveGameFile moves into
 * place through OutputScreenCapture, so the capture must come first. LoadGameFile and
 * RunNewGameSetup both rebuild the player and end by populating RuntimeManager references and
 * setting the calendar.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BrireLor
{
    public class SaveFileLoader : MonoBehaviour
    {
        #region Properties
        // Starting Values
        private float StartingPositionX = 106.97924f;
        private float StartingPositionY = 60.59519f;
        private float StartingPositionZ = 292.30295f;
        private float StartingRotationX = 7.244431f;
        private float StartingRotationY = 291.97443f;
        private float StartingRotationZ = 2.71987f;
        /// <summary>
        /// Parallel arrays: the ID and quantity at the same index form one starting stack, so both
        /// arrays need the same length.
        /// </summary>
        private int[] StartingPlayerInventoryItemIDs = new int[] { 3 };
        private int[] StartingPlayerInventoryItemQuantities = new int[] { 1 };
        /// <summary>
        /// IDs that RunNewGameSetup tries to equip and that become the apparel manager's active
        /// IDs.
        /// </summary>
        private int[] StartingPlayerActiveInventoryItemIDs = new int[] { 3 };
        /// <summary>
        /// Start time for a new game, passed to SetDateTime as minute, hour, day and year.
        /// </summary>
        private int StartingMinute = 30;
        private int StartingHour = 9;
        private int StartingDay = 1;
        private int StartingYear = 1136;

        /// <summary>
        /// One cached instance that every capture coroutine reuses instead of allocating its own.
        /// </summary>
        private WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();

        // Parent Objects
        public GameObject PlayerTracker;

        // Managers
        public InstanceManager InstanceManager;
        public RuntimeManager RuntimeManager;

        // DB Values
        private string defaultPlayerSpeciesKey = "_Human";

        // File Instance Data
        public string DirectoryName = "SaveGameData";
        /// <summary>
        /// Shared between saving and loading: SaveGameFile fills both objects in place, and
        /// LoadGameFile replaces ActiveSaveFile from disk.
        /// </summary>
        public SaveFile ActiveSaveFile;
        public MetaData ActiveSaveFileMeta;
        /// <summary>
        /// Base path of the current save with no extension; the menu sets it before LoadGameFile,
        /// and a new save sets it to the files just written.
        /// </summary>
        public string ActiveSaveFileLocation;
        #endregion

        /// <summary>
        /// Creates the save folder if needed, then parses each .sngm file into MetaData and skips
        /// every other file; an empty folder yields an empty array. The order comes from
        /// Directory.GetFiles, which promises none, and it becomes the menu's row order.
        /// </summary>
        public MetaData[] GetSaveFilesMetaData()
        {
            // Ensure the correct folder exists
            if (System.IO.Directory.Exists(Application.persistentDataPath.Replace(@"/", @"\") + @"\" + DirectoryName + @"\") == false)
                System.IO.Directory.CreateDirectory(Application.persistentDataPath.Replace(@"/", @"\") + @"\" + DirectoryName + @"\");

            // Store a list of load files
            List<MetaData> saveFiles = new List<MetaData>();

            // Get and loop each file
            string[] loadFilePaths = System.IO.Directory.GetFiles(Application.persistentDataPath.Replace(@"/", @"\") + @"\" + DirectoryName + @"\");
            for (int loadFilePathIndex = 0; loadFilePathIndex < loadFilePaths.Length; loadFilePathIndex++)
            {
                // Each file path
                string loadFilePath = loadFilePaths[loadFilePathIndex];
                // If this file is a save file
                if (loadFilePath.EndsWith(".sngm"))
                {
                    // Grab the data within
                    string rawFileData = System.IO.File.ReadAllText(loadFilePath);
                    MetaData objectifiedFileData = JsonUtility.FromJson<MetaData>(rawFileData);

                    // Store the save file
                    saveFiles.Add(objectifiedFileData);
                }
            }

            // Return all loadable meta files
            return saveFiles.ToArray();
        }

        /// <summary>
        /// Copies the live scene into ActiveSaveFile and ActiveSaveFileMeta, then writes the
        /// preview, data and metadata. A blank path makes a new save with the next free suffix; any
        /// other path is a base path without extension to overwrite.
        /// </summary>
        public void SaveGameFile(string overwrittenFilePath = "")
        {
            // Ensure the correct folder exists
            if (System.IO.Directory.Exists(Application.persistentDataPath.Replace(@"/", @"\") + @"\" + DirectoryName + @"\") == false)
                System.IO.Directory.CreateDirectory(Application.persistentDataPath.Replace(@"/", @"\") + @"\" + DirectoryName + @"\");

            // Create new meta data if we need to
            if (ActiveSaveFileMeta == null)
                ActiveSaveFileMeta = new MetaData();

            // Create new save data if we need to
            if (ActiveSaveFile == null)
                ActiveSaveFile = new SaveFile();

            #region Meta Data

            // Stays empty if no actor matches the current player ID, and then the new save's title
            // starts with " - ".
            string playerActorName = "";

            #endregion

            #region Save Data

            // Loop each Actor Instance
            List<Statistics> activeActors = new List<Statistics>();
            // ActorInstances and ActorInstanceIDs are read as parallel lists; only the actor whose
            // ID matches the current player is kept, and it also supplies the metadata.
            for (int actorInstanceIndex = 0; actorInstanceIndex < InstanceManager.ActorInstances.Count; actorInstanceIndex++)
            {
                GameObject actorInstance = InstanceManager.ActorInstances[actorInstanceIndex];
                string actorInstanceID = InstanceManager.ActorInstanceIDs[actorInstanceIndex];

                // If this actor is the player character
                if (actorInstanceID == InstanceManager.CurrentPlayerActorInstanceID)
                {
                    StatisticsManager playerStatsManager = actorInstance.GetComponent<StatisticsManager>();

                    activeActors.Add(playerStatsManager.Stats);

                    // Update save file information
                    playerActorName = playerStatsManager.Stats.FirstName + " " + playerStatsManager.Stats.LastName;
                    ActiveSaveFileMeta.PlayerFullName = playerActorName;
                    ActiveSaveFileMeta.PlayerLevel = playerStatsManager.Stats.Level;
                    ActiveSaveFileMeta.PlayerActiveQuestFriendlyName = "None";
                }
            }
            ActiveSaveFile.Actors = activeActors;

            // Loop each world object
            List<WorldObject> activeWorldObjects = new List<WorldObject>();
            // Each world object is saved from its Selectable component plus its world position and
            // Euler rotation, in the order InstanceManager holds them.
            foreach (GameObject worldObjectInstance in InstanceManager.WorldObjectInstances)
            {
                WorldObject newWorldObject = new WorldObject();
                newWorldObject.WorldObjectInstanceID = worldObjectInstance.GetComponent<Selectable>().InstanceID;
                newWorldObject.FriendlyName = worldObjectInstance.GetComponent<Selectable>().Name;
                newWorldObject.PositionX = worldObjectInstance.transform.position.x;
                newWorldObject.PositionY = worldObjectInstance.transform.position.y;
                newWorldObject.PositionZ = worldObjectInstance.transform.position.z;
                newWorldObject.RotationX = worldObjectInstance.transform.eulerAngles.x;
                newWorldObject.RotationY = worldObjectInstance.transform.eulerAngles.y;
                newWorldObject.RotationZ = worldObjectInstance.transform.eulerAngles.z;
                newWorldObject.DroppableKey = worldObjectInstance.GetComponent<Selectable>().DroppableKey;
                newWorldObject.StationKey = worldObjectInstance.GetComponent<Selectable>().StationKey;
                newWorldObject.ArchitectureKey = worldObjectInstance.GetComponent<Selectable>().ArchitectureKey;
                activeWorldObjects.Add(newWorldObject);
            }
            ActiveSaveFile.WorldObjects = activeWorldObjects;

            #endregion

            #region Post-Tasks

            // Get post-data for save file
            ActiveSaveFileMeta.ScreenWidth = Screen.width;
            ActiveSaveFileMeta.ScreenHeight = Screen.height;
            // Local real-world time of the save, shown in the metadata's last-played text.
            DateTime now = DateTime.Now;
            // 12-hour clock text. For hour 13 this gives "01:05PM"; noon shows "12:..PM" and
            // midnight "12:..AM".
            ActiveSaveFileMeta.LastPlayedOn = string.Format("{0} {1}/{2}/{3}", (now.Hour >= 12 ? (now.Hour - (now.Hour == 12 ? 0 : 12)).ToString("D2") + ":" + now.Minute.ToString("D2") + (now.Hour >= 12 ? "PM" : "AM") : (now.Hour == 0 ? 12 : now.Hour).ToString("D2") + ":" + now.Minute.ToString("D2") + (now.Hour > 12 ? "PM" : "AM")), now.Day.ToString("D2"), now.Month.ToString("D2"), now.Year);
            // The same 12-hour text built from the game calendar, with the day unpadded: hour 0,
            // minute 5, day 3, month 7, year 1136 gives "12:05AM 3/07/1136".
            ActiveSaveFileMeta.InGameDate = string.Format("{0} {1}/{2}/{3}", (RuntimeManager.Calendar.Hour >= 12 ? (RuntimeManager.Calendar.Hour - (RuntimeManager.Calendar.Hour == 12 ? 0 : 12)).ToString("D2") + ":" + RuntimeManager.Calendar.Minute.ToString("D2") + (RuntimeManager.Calendar.Hour >= 12 ? "PM" : "AM") : (RuntimeManager.Calendar.Hour == 0 ? 12 : RuntimeManager.Calendar.Hour).ToString("D2") + ":" + RuntimeManager.Calendar.Minute.ToString("D2") + (RuntimeManager.Calendar.Hour > 12 ? "PM" : "AM")), RuntimeManager.Calendar.Day, RuntimeManager.Calendar.Month.ToString("D2"), RuntimeManager.Calendar.Year);
            // LoadGameFile passes these fields back to Calendar.SetDateTime.
            ActiveSaveFile.Year = RuntimeManager.Calendar.Year;
            ActiveSaveFile.Day = RuntimeManager.Calendar.Day;
            ActiveSaveFile.Minute = RuntimeManager.Calendar.Minute;
            ActiveSaveFile.Hour = RuntimeManager.Calendar.Hour;

            #endregion

            // Save this information to a save file
            // If the overwrittenFile is blank its a new save
            if (string.IsNullOrWhiteSpace(overwrittenFilePath) == false)
            {
                // The image moves into place first, then both JSON files are written over the old
                // ones at the same base path.
                OutputScreenCapture(overwrittenFilePath.Replace(@"/", @"\") + ".png");
                System.IO.File.WriteAllText(overwrittenFilePath.Replace(@"/", @"\") + ".ssng", JsonUtility.ToJson(ActiveSaveFile));
                System.IO.File.WriteAllText(overwrittenFilePath.Replace(@"/", @"\") + ".sngm", JsonUtility.ToJson(ActiveSaveFileMeta));
            }
            else
            {
                ActiveSaveFileLocation = Application.persistentDataPath + "/" + DirectoryName + "/" + ActiveSaveFileMeta.PlayerFullName.Replace(" ", "_");
                // Counts up from 00001 until no .sngm file uses the suffix; if
                // Player_Character_00001 and Player_Character_00002 exist, the new save takes
                // 00003 and its title ends with "Save Game 3", built from the unpadded counter.
                string suffixingCounter = "00001";
                int suffixingCounterInt = 1;
                while (System.IO.File.Exists(Application.persistentDataPath.Replace(@"/", @"\") + @"\" + DirectoryName + @"\" + ActiveSaveFileMeta.PlayerFullName.Replace(" ", "_") + "_" + suffixingCounter + ".sngm") == true)
                {
                    suffixingCounterInt++;
                    suffixingCounter = suffixingCounterInt.ToString("D5");
                }
                ActiveSaveFileMeta.FileNameSuffix = suffixingCounter;
                ActiveSaveFileLocation = Application.persistentDataPath + "/" + DirectoryName + "/" + ActiveSaveFileMeta.PlayerFullName.Replace(" ", "_") + "_" + suffixingCounter;
                // ActiveSaveFileLocation keeps forward slashes; each file call turns them into
                // backslashes.
                OutputScreenCapture(ActiveSaveFileLocation.Replace(@"/", @"\") + ".png");

                ActiveSaveFileMeta.Title = string.Format("{0} - Save Game {1}", playerActorName, suffixingCounterInt);
                System.IO.File.WriteAllText(ActiveSaveFileLocation.Replace(@"/", @"\") + ".ssng", JsonUtility.ToJson(ActiveSaveFile));
                System.IO.File.WriteAllText(ActiveSaveFileLocation.Replace(@"/", @"\") + ".sngm", JsonUtility.ToJson(ActiveSaveFileMeta));
            }
        }

        /// <summary>
        /// Order matters: references are dropped and the level is cleared before the .ssng at
        /// ActiveSaveFileLocation is read. Then actors and world objects are rebuilt, and the
        /// calendar is set before references are filled again. The actor whose stats have IsPlayer
        /// gets the tracker and becomes the current player.
        /// </summary>
        public void LoadGameFile()
        {
            // De-populate references
            RuntimeManager.DePopulateReferences();

            // Clear all of the editable areas of this level
            InstanceManager.ClearAndUnload();

            // Read the game data
            ActiveSaveFile = JsonUtility.FromJson<SaveFile>(System.IO.File.ReadAllText(ActiveSaveFileLocation.Replace(@"/", @"\") + ".ssng"));

            // Load actors
            foreach (Statistics actor in ActiveSaveFile.Actors)
            {
                // Create the actor as a new actor in the game
                KeyValuePair<string, GameObject> newActorInstanceKey = InstanceManager.InstantiateActor(actor);

                // If the new actor is the player
                if (actor.IsPlayer == true)
                {
                    // Have the playerview track them again
                    PlayerTracker.transform.parent = newActorInstanceKey.Value.transform;

                    // Update Harvestable References
                    RuntimeManager.PlayerActorInstance = newActorInstanceKey.Value;

                    // Set the current player actor ID
                    InstanceManager.CurrentPlayerActorInstanceID = newActorInstanceKey.Key;
                }
            }

            // Load world objects
            foreach (WorldObject worldObject in ActiveSaveFile.WorldObjects)
            {
                // Create the world object as a new instance in the game
                InstanceManager.InstantiateWorldObject(worldObject);
            }

            // Update Calendar
            RuntimeManager.Calendar.SetDateTime(ActiveSaveFile.Minute, ActiveSaveFile.Hour, ActiveSaveFile.Day, ActiveSaveFile.Year);

            // Populate references
            RuntimeManager.PopulateReferences();
        }

        // Specifically used when starting a new game
        public void RunNewGameSetup()
        {
            // Replaces ActiveSaveFile with an empty one, then builds the player from the species
            // template.
            ActiveSaveFile = new SaveFile();

            #region Player Configuration
            // Get the default species
            GameObject defaultSpecies = null;
            // Each container child named defaultPlayerSpeciesKey is instantiated, and
            // defaultSpecies keeps the last copy made.
            for (int activeSpeciesIndex = 0; activeSpeciesIndex < InstanceManager.SpeciesDefinitionsContainer.transform.childCount; activeSpeciesIndex++)
            {
                Transform activeSpecies = InstanceManager.SpeciesDefinitionsContainer.transform.GetChild(activeSpeciesIndex);

                if (activeSpecies.gameObject.name == defaultPlayerSpeciesKey)
                    defaultSpecies = Instantiate(activeSpecies).gameObject;
            }

            // Set the player stats
            StatisticsManager playerCharacterStatsManager = defaultSpecies.GetComponent<StatisticsManager>();
            // LoadGameFile checks IsPlayer to find the player again after a load.
            playerCharacterStatsManager.Stats = new Statistics();
            playerCharacterStatsManager.Stats.IsPlayer = true;

            #region Player Geometry Policy
            // Only the child named PlayerAgentKey is changed: it is activated, PlayerTracker
            // becomes a child of the species copy, and the copy moves to the starting position.
            for (int agentChildIndex = 0; agentChildIndex < defaultSpecies.transform.childCount; agentChildIndex++)
            {
                // Remove all geometry with the exception of the player agent rigtype
                Transform geometryType = defaultSpecies.transform.GetChild(agentChildIndex);
                if (geometryType.gameObject.name == InstanceManager.PlayerAgentKey)
                {
                    geometryType.gameObject.SetActive(true);
                    PlayerTracker.transform.parent = defaultSpecies.transform;
                    defaultSpecies.transform.position = new Vector3(StartingPositionX, StartingPositionY, StartingPositionZ);
                }
            }
            #endregion

            #region Player Starting Item Policy
            // AddItem works on the inventory's selected ID and amount, so each stack is selected,
            // added, and the selection set back to zero.
            for (int startingItemIDIndex = 0; startingItemIDIndex < StartingPlayerInventoryItemIDs.Length; startingItemIDIndex++)
            {
                playerCharacterStatsManager.Inventory.SelectedItemID = StartingPlayerInventoryItemIDs[startingItemIDIndex];
                playerCharacterStatsManager.Inventory.SelectedAmount = StartingPlayerInventoryItemQuantities[startingItemIDIndex];
                playerCharacterStatsManager.Inventory.AddItem();
                playerCharacterStatsManager.Inventory.SelectedItemID = 0;
                playerCharacterStatsManager.Inventory.SelectedAmount = 0;
                playerCharacterStatsManager.Inventory.SelectedItemIndex = 0;
            }

            foreach (int startingActiveItemID in StartingPlayerActiveInventoryItemIDs)
            {
                // Only starting items with an Equipable component go to the equipment slots.
                if (playerCharacterStatsManager.Inventory.GetItemByID(startingActiveItemID).GetComponent<Equipable>() != null)
                    playerCharacterStatsManager.Inventory.EquipmentManager.AddEquipmentToSlots(playerCharacterStatsManager.Inventory.GetItemByID(startingActiveItemID));
            }

            // The starting array itself is assigned, not a copy, and UpdateApparrel then applies
            // it.
            playerCharacterStatsManager.Inventory.ApparrelManager.CurrentlyActiveIDs = StartingPlayerActiveInventoryItemIDs;
            playerCharacterStatsManager.Inventory.ApparrelManager.UpdateApparrel();
            #endregion

            #endregion

            // Create an actor instance ID for the player
            playerCharacterStatsManager.Stats.ActorInstanceID = InstanceManager.GenerateActorInstanceID();

            // Rename the object instance
            defaultSpecies.gameObject.name = playerCharacterStatsManager.Stats.FirstName + " " + playerCharacterStatsManager.Stats.LastName;

            // Store the list items, for completion sake, so the new game instance is no different then a loaded game
            InstanceManager.ActorInstances.Add(defaultSpecies);
            // Added at the same index as the instance so the two lists stay parallel.
            InstanceManager.ActorInstanceIDs.Add(playerCharacterStatsManager.Stats.ActorInstanceID);
            InstanceManager.CurrentPlayerActorInstanceID = playerCharacterStatsManager.Stats.ActorInstanceID;

            // Structure the content hierarchy
            RuntimeManager.PlayerActorInstance = defaultSpecies;
            // The player goes under the actor container and is activated before
            // PopulateReferences, which runs after PlayerActorInstance is set.
            defaultSpecies.transform.parent = InstanceManager.ActorInstanceContainer.transform;
            defaultSpecies.gameObject.SetActive(true);

            // Populate references
            RuntimeManager.PopulateReferences();

            // Update Calendar
            RuntimeManager.Calendar.SetDateTime(StartingMinute, StartingHour, StartingDay, StartingYear);
        }

        /// <summary>
        /// Moves _Temp.png to the given path, first deleting any file already there because
        /// File.Move does not overwrite. After a move the final delete finds nothing, and
        /// File.Delete ignores a missing file; with a blank path the capture is simply discarded.
        /// </summary>
        public void OutputScreenCapture(string savedCaptureOutputFilePath = "")
        {
            // Save the image to a file in the user data directory
            if(string.IsNullOrWhiteSpace(savedCaptureOutputFilePath) == false)
            {
                if (System.IO.File.Exists(savedCaptureOutputFilePath.Replace(@"/", @"\") ?? "") == true)
                    System.IO.File.Delete(savedCaptureOutputFilePath.Replace(@"/", @"\") ?? "");
                System.IO.File.Move(Application.persistentDataPath.Replace(@"/", @"\") + @"\" + DirectoryName + @"\" + "_Temp.png", savedCaptureOutputFilePath.Replace(@"/", @"\") ?? "");
            }

            // Always delete the temporary screenshot
            System.IO.File.Delete(Application.persistentDataPath.Replace(@"/", @"\") + @"\" + DirectoryName + @"\" + "_Temp.png");
        }

        /// <summary>
        /// Coroutine that renders the player's active camera into a screen-sized RenderTexture with
        /// the HUD hidden, then copies it into a Texture2D after the frame ends. It writes the
        /// result as PNG to _Temp.png for OutputScreenCapture to move later, and puts back the
        /// camera's own target texture once the pixels are read.
        /// </summary>
        public IEnumerator TakeTemporaryScreenCapture()
        {
            // Capture the player's camera
            Camera camera = RuntimeManager.PlayerActorInstance.GetComponentInChildren<CameraManager>().ActiveCamera.GetComponentInChildren<Camera>();
            // 16 is the bit depth of the depth buffer.
            RenderTexture screenTexture = new RenderTexture(Screen.width, Screen.height, 16);
            RenderTexture oldTargetTexture = camera.targetTexture;

            // Disable UI
            RuntimeManager.PlayerActorInstance.GetComponentInChildren<HUDManager>().UIWrapper.SetActive(false);

            // Render Image
            camera.targetTexture = screenTexture;
            camera.Render();
            Texture2D renderedTexture = new Texture2D(Screen.width, Screen.height);
            // ReadPixels reads the active render target, so it waits for end of frame, then makes
            // the camera's texture the active target for the read.
            yield return waitForEndOfFrame;
            RenderTexture.active = screenTexture;
            renderedTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            RenderTexture.active = null;
            camera.targetTexture = oldTargetTexture;

            // Convert the image to RGB using compression
            byte[] byteArray = renderedTexture.EncodeToPNG();
            // Both textures are freed once the picture is encoded
            Destroy(screenTexture);
            Destroy(renderedTexture);

            // Enable UI
            RuntimeManager.PlayerActorInstance.GetComponentInChildren<HUDManager>().UIWrapper.SetActive(true);

            // Save to the set location, making the folder as the other writers do
            System.IO.Directory.CreateDirectory(Application.persistentDataPath.Replace(@"/", @"\") + @"\" + DirectoryName + @"\");
            // Each capture overwrites the previous _Temp.png.
            System.IO.File.WriteAllBytes(Application.persistentDataPath.Replace(@"/", @"\") + @"\" + DirectoryName + @"\" + "_Temp.png", byteArray);
        }

        // Start is called before the first frame update
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }
    }
}
