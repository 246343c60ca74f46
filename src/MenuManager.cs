/*
 * Runs a gamepad-driven start and pause menu plus a save/load file list. LateUpdate notices the
 * pause button during play, starts a screen capture through SaveFileLoader and raises MenuActive.
 * Update then stops time, redraws the highlighted item, and turns input into actions by comparing
 * each button and axis with its value from the previous frame. Opening the save or load list fills
 * SavedGames from SaveFileLoader and builds one row per entry under FileListDisplay; saving mode
 * adds a leading new-save row, which shifts every saved entry down one index. Choosing a row hands
 * a path to SaveFileLoader, then ResumeGame restores time and runtime references.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BrireLor
{
    public class MenuManager : MonoBehaviour
    {
        /// <summary>
        /// Starts true so the start menu shows on the first frame; LateUpdate raises it on pause,
        /// while ResumeGame and StartNewGame lower it.
        /// </summary>
        public bool MenuActive = true;
        public SaveFileLoader SaveFileLoader;
        public GameObject SavedGameListRowPrefab;

        public GameObject MenuContainer;
        public GameObject PauseMenuOptions;
        public GameObject StartMenuOptions;
        public GameObject SettingsSubMenuOptions;
        public GameObject FileMenu;
        public GameObject FileListDisplay;
        public Text FileMetaDataDisplay;
        public Image FilePreviewImageDisplay;

        /// <summary>
        /// Refilled from the .sngm files each time a save or load list opens and after every save;
        /// row r of the list maps to SavedGames[r] in load mode and to SavedGames[r - 1] in saving
        /// mode.
        /// </summary>
        public MetaData[] SavedGames;
        /// <summary>
        /// Shown when a save has no PNG beside it, and the one preview sprite the details panel
        /// never destroys when the selected row changes.
        /// </summary>
        public Sprite DefaultImagePreview;

        /// <summary>
        /// Button and axis names that GetButton and GetAxis look up in Unity's Input Manager.
        /// </summary>
        private string pauseGamepadInput = "Start";
        private string menuVerticalGamepadInput = "D-Pad Vertical";
        private string menuHorizontalGamepadInput = "D-Pad Horizontal";
        private string menuConfirmGamepadInput = "A";
        private string menuRejectGamepadInput = "B";

        /// <summary>
        /// Whether a submenu was open at the start of the previous frame; confirm acts on a list
        /// row only once this is true.
        /// </summary>
        private bool oldSubmenuOpenState = false;

        /// <summary>
        /// Previous frame's button values, so each press acts once, on the frame it goes from up to
        /// down, however long it is held.
        /// </summary>
        private bool oldConfirmState, oldRejectState;
        /// <summary>
        /// Previous frame's axis values; a move counts only when the axis was exactly 0 last frame,
        /// so the D-pad must return to rest between steps.
        /// </summary>
        private float oldVerticalState, oldHorizontalState;
        /// <summary>
        /// selectedIndex is the highlighted entry of the showing main menu; subMenuSelectedIndex is
        /// the row in the save/load list, counting the new-save row in saving mode.
        /// </summary>
        private int selectedIndex, subMenuSelectedIndex;
        private int activeFontSize;
        private int inactiveFontSize;
        private Color activeColor = Color.white;
        private Color inactiveColor = Color.grey;
        private bool saveLoadSubmenuOpen, settingsSubmenuOpen;
        /// <summary>
        /// True while the list is open for saving, which adds the new-save row at index 0.
        /// </summary>
        private bool saveLoadSubmenuInSavingMode;

        private bool saveLoadHasDelayed = false;

        /// <summary>
        /// Picks StartMenuOptions over PauseMenuOptions; StartNewGame, ResumeGame and ExitGame
        /// clear it, and nothing here sets it back.
        /// </summary>
        private bool startMenu = true;

        // Start is called before the first frame update
        void Start()
        {
        }

        /// <summary>
        /// Runs after every Update, so a pause pressed here shows the menu from the next frame's
        /// Update on. The capture leaves a temporary image that a later save moves beside its
        /// files.
        /// </summary>
        void LateUpdate()
        {
            if (MenuActive == false)
            {
                if (Input.GetButton(pauseGamepadInput))
                {
                    // Capture the player camera view as a render texture in RGB
                    StartCoroutine(SaveFileLoader.TakeTemporaryScreenCapture());

                    MenuActive = true;
                }
            }
        }

        // Update is called once per frame
        void Update()
        {
            // Update active visibility
            MenuContainer.SetActive(MenuActive);
            // Set before input is handled, so a submenu opened in this frame appears on the next
            // one.
            FileMenu.SetActive(saveLoadSubmenuOpen);

            bool confirmState = Input.GetButton(menuConfirmGamepadInput);
            bool rejectState = Input.GetButton(menuRejectGamepadInput);
            float verticalState = Input.GetAxis(menuVerticalGamepadInput);
            float horizontalState = Input.GetAxis(menuHorizontalGamepadInput);

            // Taken before any action below can change the flags, so it records the state at the
            // start of this frame.
            bool submenuOpenState = saveLoadSubmenuOpen || settingsSubmenuOpen;

            // Main menu action
            if (MenuActive == true)
            {
                // Turn off time
                Time.timeScale = 0.0f;
                // Repeats on every frame the menu is up; ResumeGame calls PopulateReferences to
                // undo it.
                SaveFileLoader.RuntimeManager.DePopulateReferences();

                GameObject menuObject = (startMenu ? StartMenuOptions : PauseMenuOptions);
                StartMenuOptions.SetActive(startMenu);
                PauseMenuOptions.SetActive(!startMenu);

                // Redraws every entry of the showing menu each frame: a child named Load at the
                // selected index reads "- Load -" in activeColor, and the others show their plain
                // name in grey.
                for (int childIndex = 0; childIndex < menuObject.transform.childCount; childIndex++)
                {
                    Transform menuItem = menuObject.transform.GetChild(childIndex);
                    menuItem.GetComponent<Text>().text = (selectedIndex == childIndex ? "- " + menuItem.name + " -" : menuItem.name);
                    menuItem.GetComponent<Text>().color = (selectedIndex == childIndex ? activeColor : inactiveColor);
                    menuItem.GetComponent<Text>().fontSize = (selectedIndex == childIndex ? activeFontSize : inactiveFontSize);
                }

                // Scroll down
                if (oldVerticalState == 0.0f && verticalState < 0.0f)
                {
                    // Down wraps around the list. There are SavedGames.Length rows, plus one in
                    // saving mode; with three saves in saving mode there are four rows, so down
                    // from row 3 returns to row 0. saveLoadSubmenuOpen is already true here, so
                    // the limit is always that last row.
                    if (saveLoadSubmenuOpen == true)
                    {
                        // With no rows, as in load mode with no saves, scrolling is ignored so the
                        // redraw calls never index an empty SavedGames.
                        if (SavedGames.Length + (saveLoadSubmenuInSavingMode == true ? 1 : 0) > 0)
                        {
                            if (subMenuSelectedIndex == (saveLoadSubmenuOpen == true ? SavedGames.Length - 1 + (saveLoadSubmenuInSavingMode == true ? 1 : 0) : SettingsSubMenuOptions.transform.childCount - 1))
                                subMenuSelectedIndex = 0;
                            else
                                subMenuSelectedIndex++;
                            UpdateSaveLoadMetaDataTextDisplay();
                            UpdateSaveLoadSubmenu();
                        }
                    }
                    else
                    {
                        // Main-menu down wraps over the children of whichever menu object is
                        // showing.
                        if (selectedIndex == menuObject.transform.childCount - 1)
                            selectedIndex = 0;
                        else
                            selectedIndex++;
                    }
                }
                // Scroll up
                if (oldVerticalState == 0.0f && verticalState > 0.0f)
                {
                    if (saveLoadSubmenuOpen == true)
                    {
                        if (SavedGames.Length + (saveLoadSubmenuInSavingMode == true ? 1 : 0) > 0)
                        {
                            // Up from row 0 jumps to the last row, using the same row count as
                            // scrolling down.
                            if (subMenuSelectedIndex == 0)
                                subMenuSelectedIndex = (saveLoadSubmenuOpen == true ? SavedGames.Length - 1 + (saveLoadSubmenuInSavingMode == true ? 1 : 0) : SettingsSubMenuOptions.transform.childCount - 1);
                            else
                                subMenuSelectedIndex--;
                            UpdateSaveLoadMetaDataTextDisplay();
                            UpdateSaveLoadSubmenu();
                        }
                    }
                    else
                    {
                        if (selectedIndex == 0)
                            selectedIndex = menuObject.transform.childCount - 1;
                        else
                            selectedIndex--;
                    }
                }

                // A fresh press of confirm, or pushing the horizontal axis right from rest, both
                // count as choosing.
                if ((!oldConfirmState && confirmState) || (oldHorizontalState == 0.0f && horizontalState > 0.0f))
                {
                    if (saveLoadSubmenuOpen == false && settingsSubmenuOpen == false)
                    {
                        if (startMenu == true)
                        {
                            // Start menu entries: 0 new game, 1 load, 3 settings, 4 exit; any
                            // other index does nothing.
                            switch (selectedIndex)
                            {
                                case 0:
                                    StartNewGame();
                                    break;
                                case 1:
                                    OpenLoadingSubmenu();
                                    break;
                                case 3:
                                    OpenSettingsSubmenu();
                                    break;
                                case 4:
                                    ExitGame();
                                    break;
                            }
                        }
                        else
                        {
                            // Pause menu entries: 0 resume, 1 save, 2 load, 3 settings, 4 exit.
                            switch (selectedIndex)
                            {
                                case 0:
                                    ResumeGame();
                                    break;
                                case 1:
                                    OpenSavingSubmenu();
                                    break;
                                case 2:
                                    OpenLoadingSubmenu();
                                    break;
                                case 3:
                                    OpenSettingsSubmenu();
                                    break;
                                case 4:
                                    ExitGame();
                                    break;
                            }
                        }
                    }
                    else if (saveLoadSubmenuOpen == true)
                    {
                        // The list must have been open since the previous frame before a row can
                        // be chosen.
                        if (oldSubmenuOpenState == true)
                        {
                            // Saving mode always has at least the new-save row; load mode needs
                            // one saved game, since LoadGame indexes SavedGames directly.
                            if (saveLoadSubmenuInSavingMode == true)
                                SaveGame();
                            else if (SavedGames.Length > 0)
                                LoadGame();
                        }
                    }
                }

                // B with no submenu resumes the game, even from the start menu; with a submenu
                // open it closes that submenu.
                if (rejectState == true && oldRejectState == false)
                {
                    // The save/load flag is checked before the settings flag, so if both are set
                    // only the file list closes.
                    if (saveLoadSubmenuOpen == false && settingsSubmenuOpen == false)
                        ResumeGame();
                    else if (saveLoadSubmenuOpen == true)
                        saveLoadSubmenuOpen = false;
                    else
                        settingsSubmenuOpen = false;
                }
            }
            else
            {
                // Sometimes StartMenu persits oddly on load, thus shutting things off if the pause menu is ever open
                StartMenuOptions.SetActive(false);
                PauseMenuOptions.SetActive(false);
            }

            // Stored last so the next frame's edge tests compare against this frame's raw input.
            oldSubmenuOpenState = submenuOpenState;
            oldConfirmState = confirmState;
            oldRejectState = rejectState;
            oldHorizontalState = horizontalState;
            oldVerticalState = verticalState;
        }

        #region Save and Load
        /// <summary>
        /// Builds the save's base path with no extension: the data folder with forward slashes
        /// turned into backslashes, then the player name with underscores for spaces, an underscore
        /// and the suffix, e.g. Player_Character_00002 inside SaveGameData. LoadGameFile appends
        /// .ssng. The row is used as the index directly because load mode has no extra row.
        /// </summary>
        private void LoadGame()
        {
            // Change the save file location and load that locatio
            SaveFileLoader.ActiveSaveFileLocation = Application.persistentDataPath.Replace(@"/", @"\") + @"\" + SaveFileLoader.DirectoryName + @"\" + SavedGames[subMenuSelectedIndex].PlayerFullName.Replace(" ", "_") + @"_" + SavedGames[subMenuSelectedIndex].FileNameSuffix;
            SaveFileLoader.LoadGameFile();
            ResumeGame();

            // LoadGameFile has set PlayerActorInstance to the loaded player, so the notice goes to
            // that player's HUD.
            SaveFileLoader.RuntimeManager.PlayerActorInstance.GetComponentInChildren<NotificationManager>().Notify("Game Loaded!");
        }

        /// <summary>
        /// Row 0 writes a new file with the next free suffix; row r overwrites SavedGames[r - 1],
        /// so row 2 overwrites the second saved game.
        /// </summary>
        private void SaveGame()
        {
            // Save a game to a new file
            if (subMenuSelectedIndex == 0)
                SaveFileLoader.SaveGameFile();
            // Save a game to an existing file
            else
            {
                // The chosen save's own metadata keeps its suffix and title
                SaveFileLoader.ActiveSaveFileMeta = SavedGames[subMenuSelectedIndex - 1];
                // The base path has no extension; SaveGameFile adds .png, .ssng and .sngm to it.
                SaveFileLoader.SaveGameFile(Application.persistentDataPath.Replace(@"/", @"\") + @"\" + SaveFileLoader.DirectoryName + @"\" + SavedGames[subMenuSelectedIndex - 1].PlayerFullName.Replace(" ", "_") + @"_" + SavedGames[subMenuSelectedIndex - 1].FileNameSuffix);
            }
            ResumeGame();

            SaveFileLoader.RuntimeManager.PlayerActorInstance.GetComponentInChildren<NotificationManager>().Notify("Game Saved!");

            // Rereads the metadata so the new or rewritten save is listed the next time the list
            // opens; ResumeGame has already closed the list by now.
            InitializeSaveLoadSubmenu();
        }

        /// <summary>
        /// Fills the details panel for the selected row. The new-save row in saving mode uses a
        /// fresh MetaData with its default values; any other row reads SavedGames at the row minus
        /// the saving-mode offset. In load mode the row's base path also becomes
        /// ActiveSaveFileLocation.
        /// </summary>
        private void UpdateSaveLoadMetaDataTextDisplay()
        {
            // Update the meta data files
            MetaData metaData = (saveLoadSubmenuInSavingMode == true && subMenuSelectedIndex == 0 ? new MetaData() : SavedGames[subMenuSelectedIndex - (saveLoadSubmenuInSavingMode == true ? 1 : 0)]);

            // Update the pre-loaded save file
            string saveLocation = Application.persistentDataPath.Replace(@"/", @"\") + @"\" + SaveFileLoader.DirectoryName + @"\" + metaData.PlayerFullName.Replace(" ", "_") + @"_" + metaData.FileNameSuffix;
            if (saveLoadSubmenuInSavingMode == false)
                SaveFileLoader.ActiveSaveFileLocation = saveLocation;

            // Five lines: player name, level, active quest, in-game date and real time last
            // played.
            FileMetaDataDisplay.text = string.Format("{0}\n{1}\n{2}\n{3}\n{4}", metaData.PlayerFullName, metaData.PlayerLevel, metaData.PlayerActiveQuestFriendlyName, metaData.InGameDate, metaData.LastPlayedOn);

            // The preview made for the row shown before is destroyed with its texture
            if (FilePreviewImageDisplay.sprite && FilePreviewImageDisplay.sprite != DefaultImagePreview)
            {
                // The texture is taken from the sprite before the sprite itself is destroyed,
                // because both were made together when that preview was loaded.
                Destroy(FilePreviewImageDisplay.sprite.texture);
                Destroy(FilePreviewImageDisplay.sprite);
            }

            if (System.IO.File.Exists(saveLocation + ".png"))
            {
                byte[] fileData = System.IO.File.ReadAllBytes(saveLocation + ".png");
                // The texture starts at the stored screen size, and Unity's LoadImage then resizes
                // it to the PNG's own size. The sprite rect uses the stored size again, so it
                // matches when the capture was taken at that size. The pivot sits at bottom
                // centre, with one pixel per unit.
                Texture2D tex = new Texture2D(metaData.ScreenWidth, metaData.ScreenHeight);
                tex.filterMode = FilterMode.Trilinear;
                tex.LoadImage(fileData);
                Sprite newImage = Sprite.Create(tex, new Rect(0.0f, 0.0f, metaData.ScreenWidth, metaData.ScreenHeight), new Vector2(0.5f, 0.0f), 1.0f);
                FilePreviewImageDisplay.sprite = newImage;
            }
            else
            {
                FilePreviewImageDisplay.sprite = DefaultImagePreview;
            }
        }

        /// <summary>
        /// Clears the menu flags and restores time before RunNewGameSetup builds the player.
        /// </summary>
        private void StartNewGame()
        {
            // Start fresh
            startMenu = false;
            MenuActive = false;
            saveLoadSubmenuOpen = false;
            settingsSubmenuOpen = false;
            Time.timeScale = 1.0f;

            // Start a new game
            SaveFileLoader.RunNewGameSetup();
        }

        /// <summary>
        /// Undoes the menu's per-frame DePopulateReferences, returns to play, and resets both
        /// selections so the next menu opens at its first entry; the start menu is not shown again.
        /// </summary>
        private void ResumeGame()
        {
            // Load
            SaveFileLoader.RuntimeManager.PopulateReferences();

            startMenu = false;
            MenuActive = false;
            saveLoadSubmenuOpen = false;
            saveLoadSubmenuInSavingMode = false;
            selectedIndex = 0;
            subMenuSelectedIndex = 0;
            Time.timeScale = 1.0f;
        }

        /// <summary>
        /// SavedGames must be refilled before the rows are built, since the row count comes from
        /// its length.
        /// </summary>
        private void InitializeSaveLoadSubmenu()
        {
            SavedGames = SaveFileLoader.GetSaveFilesMetaData();
            UpdateSaveLoadSubmenu();
        }

        /// <summary>
        /// Rebuilds the list from scratch. Unity's Destroy takes effect at the end of the frame, so
        /// childCount stays the same through the loop and every active row is removed; inactive
        /// children stay in place.
        /// </summary>
        private void UpdateSaveLoadSubmenu()
        {
            // Detroy all previous text children
            for (int textChildIndex = 0; textChildIndex < FileListDisplay.transform.childCount; textChildIndex++)
            {
                if (FileListDisplay.transform.GetChild(textChildIndex).gameObject.activeSelf)
                {
                    GameObject.Destroy(FileListDisplay.transform.GetChild(textChildIndex).gameObject);
                }
                else
                    FileListDisplay.transform.GetChild(textChildIndex).gameObject.SetActive(false);
            }

            // Loader menu options are built dynamically based off available save file names
            for (int loaderOptionLabelIndex = 0; loaderOptionLabelIndex < SavedGames.Length + (saveLoadSubmenuInSavingMode == true ? 1 : 0); loaderOptionLabelIndex++)
            {
                // Each row is a new, activated instance of the row prefab.
                float rowPadding = 4.0f;
                GameObject newSavedGameRow = GameObject.Instantiate(SavedGameListRowPrefab);
                Text newSavedGameText = newSavedGameRow.GetComponent<Text>();
                RectTransform newSavedGameRowRectTransform = newSavedGameRow.GetComponent<RectTransform>();

                newSavedGameRow.SetActive(true);

                // If the list is in saving mode and its the first item, which should be a new save option
                if (saveLoadSubmenuInSavingMode == true && loaderOptionLabelIndex == 0)
                {
                    // In saving mode row 0 is the new-save entry, wrapped in tildes when selected.
                    if (subMenuSelectedIndex == 0)
                    {
                        newSavedGameText.text = "~ New Saved Game ~";
                        newSavedGameText.color = activeColor;
                    }
                    else
                    {
                        newSavedGameText.text = "New Saved Game";
                        newSavedGameText.color = inactiveColor;
                    }
                }
                else
                {
                    // Subtracting the offset maps row 1 to SavedGames[0] in saving mode; in load
                    // mode rows and entries match one to one.
                    MetaData currentSavedGame = SavedGames[loaderOptionLabelIndex - (saveLoadSubmenuInSavingMode == true ? 1 : 0)];

                    // The same offset is added on both sides, so this holds just when the row
                    // equals the selected index.
                    if (loaderOptionLabelIndex + (saveLoadSubmenuInSavingMode == true ? 1 : 0) == subMenuSelectedIndex + (saveLoadSubmenuInSavingMode == true ? 1 : 0))
                    {
                        newSavedGameText.text = "~ " + currentSavedGame.Title.Replace("_", " ") + " ~";
                        newSavedGameText.color = activeColor;
                    }
                    else
                    {
                        newSavedGameText.text = currentSavedGame.Title.Replace("_", " ") ?? "";
                        newSavedGameText.color = inactiveColor;
                    }
                }

                // After reparenting, the scale is reset to one so the row keeps its size inside
                // the list.
                newSavedGameText.transform.parent = FileListDisplay.transform;
                newSavedGameText.transform.localScale = Vector3.one;
                // Align the transform towards the top of the canvas with paddings for each row
                newSavedGameRowRectTransform.position = new Vector2(-300, (newSavedGameText.fontSize + rowPadding) * -(loaderOptionLabelIndex + 1 + (saveLoadSubmenuInSavingMode == true ? 1 : 0)));
                newSavedGameRowRectTransform.offsetMin = new Vector2(-300, (newSavedGameText.fontSize + rowPadding) * -(loaderOptionLabelIndex + 1 + (saveLoadSubmenuInSavingMode == true ? 1 : 0)));
                newSavedGameRowRectTransform.offsetMax = new Vector2(0, (newSavedGameText.fontSize + rowPadding) * -(loaderOptionLabelIndex + (saveLoadSubmenuInSavingMode == true ? 1 : 0)));
                newSavedGameRowRectTransform.sizeDelta = new Vector2(250, newSavedGameText.fontSize + rowPadding);
            }

            // Refreshes the details panel as well, unless the list is empty in load mode.
            if (SavedGames.Length + (saveLoadSubmenuInSavingMode == true ? 1 : 0) > 0)
                UpdateSaveLoadMetaDataTextDisplay();
        }

        /// <summary>
        /// Selection and mode are set first because building the list reads both.
        /// </summary>
        private void OpenLoadingSubmenu()
        {
            subMenuSelectedIndex = 0;
            saveLoadSubmenuOpen = true;
            saveLoadSubmenuInSavingMode = false;

            InitializeSaveLoadSubmenu();
        }

        /// <summary>
        /// Same as the load list, but saving mode adds the new-save row at index 0.
        /// </summary>
        private void OpenSavingSubmenu()
        {
            subMenuSelectedIndex = 0;
            saveLoadSubmenuOpen = true;
            saveLoadSubmenuInSavingMode = true;

            InitializeSaveLoadSubmenu();
        }

        /// <summary>
        /// Only raises the flag; while it is set, confirm does nothing and B clears it.
        /// </summary>
        private void OpenSettingsSubmenu()
        {
            subMenuSelectedIndex = 0;
            settingsSubmenuOpen = true;
        }

        /// <summary>
        /// From the start menu this only switches to the pause menu entries; from the pause menu it
        /// quits the application, which Unity ignores in the editor.
        /// </summary>
        private void ExitGame()
        {
            if (startMenu == true)
                startMenu = false;
            else
                Application.Quit();
        }
        #endregion
    }
}
