/*
 * Runs the player's inventory screen and the screen for moving items between the player and an
 * opened container. The *InputNewState flags are set from outside. While either screen is open,
 * Update compares each flag with a private copy from the previous frame. Arrow presses move
 * SelectedItemIndex with wraparound, and activate and drop act when the key is released. Each
 * action first turns the index into SelectedItemID through the listed Container's
 * GetIDByOwnedIndex. AddItem, RemoveItem, DropItem or ActivateItem then changes a Container and
 * redraws whichever screen is open. Item data comes from ItemDictionary by ID.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

namespace BrireLor
{
    public class InventoryManager : MonoBehaviour
    {
        public InstanceManager InstanceManager;
        public EquipmentManager EquipmentManager;
        /// <summary>
        /// Its CurrentlyActiveIDs decide whether the icon column shows on the player's rows, and
        /// ActivateItem passes it to every item it activates.
        /// </summary>
        public ApparrelManager ApparrelManager;

        /// <summary>
        /// Each sound array is indexed with Random.Range(0, Length), whose int form excludes the
        /// upper bound; each array must hold at least one clip, since an empty one gives index 0
        /// and the lookup throws.
        /// </summary>
        public AudioClip[] OpenMenuSounds;
        public AudioClip[] MenuClickSounds;
        public AudioClip[] MenuActivateSounds;
        /// <summary>
        /// MenuWrapper and WorldHudWrapper are always switched opposite to each other: the menu
        /// shows while the world HUD hides, and the reverse on close.
        /// </summary>
        public GameObject MenuWrapper;
        public GameObject WorldHudWrapper;
        /// <summary>
        /// Together with TransferScreenOpen this gates all menu input in Update; when both are
        /// false, Update does nothing.
        /// </summary>
        public bool InventoryScreenOpen;
        public GameObject CameraObject;

        // Self Transfer Screen
        public GameObject TransferScreen;
        public GameObject InventoryScreen;
        /// <summary>
        /// DescriptionLabel and EffectsLabel only change for the row at SelectedItemIndex during
        /// UpdateInventoryScreen.
        /// </summary>
        public Text DescriptionLabel;
        public Text EffectsLabel;
        /// <summary>
        /// These stat labels and sliders are refreshed from Actor.Stats on every
        /// UpdateInventoryScreen.
        /// </summary>
        public Text CurrentHealthLabel;
        public Text MaxHealthLabel;
        public Slider HealthSlider;
        public Text CurrentStaminaLabel;
        public Text MaxStaminaLabel;
        public Slider StaminaSlider;
        public Text CurrentMagicLabel;
        public Text MaxMagicLabel;
        public Slider MagicSlider;
        public Text CurrentCarryWeightLabel;
        public Text MaxCarryWeightLabel;
        public Text CurrentGoldLabel;

        /// <summary>
        /// Supplies the stats, the first name on the transfer screen and the AudioSource that plays
        /// every menu sound.
        /// </summary>
        public StatisticsManager Actor;
        /// <summary>
        /// The player's own container; Start gives it a reference back to this manager.
        /// </summary>
        public Container Inventory;

        //Transfer Items Screen
        public bool TransferScreenOpen;
        /// <summary>
        /// Chooses which side the transfer screen lists: true lists Inventory, false lists
        /// TransferOther. The drop key flips it on that screen. It also picks whose apparel IDs
        /// light the icon column on the inventory screen.
        /// </summary>
        public bool TransferTargetSelf;
        public Text TransferSelfLabel;
        public Text TransferOtherLabel;
        public GameObject TransferOtherPointer;
        public GameObject TransferSelfPointer;
        /// <summary>
        /// The container opened by OpenTransferMenu; closing the transfer screen leaves it set.
        /// </summary>
        public Container TransferOther;
        public GameObject TransferRowArea;
        public GameObject TransferRowPrefab;
        /// <summary>
        /// Parent object whose children each carry an InventoryItem; GetItemByID scans them in
        /// order.
        /// </summary>
        public GameObject ItemDictionary;
        /// <summary>
        /// ID of the item the next action applies to; the transfer and drop paths treat 0 as
        /// nothing selected.
        /// </summary>
        public int SelectedItemID;
        /// <summary>
        /// How many units each use, drop or transfer moves; set to 1 on start, and by a pickup to
        /// its amount for its add only.
        /// </summary>
        public int SelectedAmount;

        //Inventory Screen
        public GameObject InventoryRowArea;
        public GameObject InventoryRowPrefab;

        //Internal State
        
        public bool OpenInputNewState;
        /// <summary>
        /// These four flags hold whether each key is down this frame; Update turns them into
        /// once-per-press actions by comparing them with the private old-state fields.
        /// </summary>
        public bool UpArrowInputNewState;
        public bool DownArrowInputNewState;
        public bool ActivateInputNewState;
        public bool DropInputNewState;
        /// <summary>
        /// A position in the listed container's owned order, not an item ID; the row whose loop
        /// index equals it is highlighted.
        /// </summary>
        public int SelectedItemIndex;
        /// <summary>
        /// Its world position and Euler angles are copied into every dropped WorldObject.
        /// </summary>
        public Transform DroppedItemStartPosition;

        /// <summary>
        /// Each old-state latch stays true from the frame its key is seen down until the frame it
        /// is seen up.
        /// </summary>
        bool downArrowInputOldState;
        bool upArrowInputOldState;
        bool openInputOldState;
        bool activateInputOldState;
        // Set while the activate press that opened a container is still held; it arms nothing.
        bool activateHeldSinceOpen;
        bool dropInputOldState;

        Color enabledTextColor;
        Color disabledTextColor;
        /// <summary>
        /// Row i spans from -height*i to -height*(i+1). With 24, row 2 gets offsetMax y -48 and
        /// offsetMin y -72.
        /// </summary>
        float transferRowHeight = 24f;
        float inventoryRowHeight = 24.0f;
        float inputAxisThreshhold = 0.1f;
        float rowsXOffset = 0.0f;
        float rowsYOffset = 0.0f;
        /// <summary>
        /// Every UpdateTransferScreen replaces this list with a new one.
        /// </summary>
        List<GameObject> TransferRows;
        /// <summary>
        /// Every cached inventory row. Each redraw hides them all and then shows again those whose
        /// item is still owned.
        /// </summary>
        List<GameObject> InventoryRows;
        /// <summary>
        /// Maps an item ID to its cached row, so a redraw reuses the row instead of instantiating a
        /// new one.
        /// </summary>
        Dictionary<int, GameObject> rows;

        /// <summary>
        /// Must run before UpdateInventoryScreen, which calls rows.ContainsKey without a null
        /// check.
        /// </summary>
        void Start()
        {
            rows = new Dictionary<int, GameObject>();
            InventoryRows = new List<GameObject>();
            Inventory.InventoryManager = this;
            SelectedAmount = 1;
        }

        /// <summary>
        /// Only logs the name of the object hit by the pointer's current raycast.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            Debug.Log("Clicked: " + eventData.pointerCurrentRaycast.gameObject.name);
        }

        void Update()
        {
            // Recreates the row list if it is null, so the foreach in UpdateInventoryScreen does
            // not throw.
            if (InventoryRows == null) { InventoryRows = new List<GameObject>(); }
            if (TransferScreenOpen || InventoryScreenOpen)
            {
                // Acts once per press, because the old state stays true while the key is held.
                if(!upArrowInputOldState && UpArrowInputNewState)
                {
                    int clickRandomIndex = UnityEngine.Random.Range(0, MenuClickSounds.Length);
                    Actor.AudioSource.clip = MenuClickSounds[clickRandomIndex];
                    Actor.AudioSource.Play();

                    if (SelectedItemIndex > 0)
                    {
                        SelectedItemIndex--;
                    }
                    else
                    {
                        // Wraps to the last index of the listed container. With 5 items, index 0
                        // becomes 4; an empty container gives -1.
                        SelectedItemIndex = TransferScreenOpen && !TransferTargetSelf ? TransferOther.Contents.Count - 1 : Inventory.Contents.Count - 1;
                    }
                    if (InventoryScreenOpen) { UpdateInventoryScreen(); }
                    if (TransferScreenOpen) { UpdateTransferScreen(); }
                }

                if (!downArrowInputOldState && DownArrowInputNewState)
                {
                    int clickRandomIndex = UnityEngine.Random.Range(0, MenuClickSounds.Length);
                    Actor.AudioSource.clip = MenuClickSounds[clickRandomIndex];
                    Actor.AudioSource.Play();

                    // The upper bound comes from whichever side is listed. With 5 items, index 4
                    // wraps to 0 below.
                    if (SelectedItemIndex < (TransferScreenOpen && !TransferTargetSelf ? TransferOther.Contents.Count - 1 : Inventory.Contents.Count - 1))
                    {
                        SelectedItemIndex++;
                    }
                    else
                    {
                        SelectedItemIndex = 0;
                    }
                    if (InventoryScreenOpen) { UpdateInventoryScreen(); }
                    if (TransferScreenOpen) { UpdateTransferScreen(); }
                }

                if (UpArrowInputNewState) { upArrowInputOldState = true; }
                if (DownArrowInputNewState) { downArrowInputOldState = true; }
                // Both arrow latches clear only when both arrows are up. A second press of one
                // arrow while the other is held does not register again until both are released.
                if (!DownArrowInputNewState && !UpArrowInputNewState)
                {
                    upArrowInputOldState = false;
                    downArrowInputOldState = false;
                }

                // While the open key is held, activate neither latches nor fires. Drop does not
                // latch either, but a drop already latched can still fire below.
                if (!OpenInputNewState)
                {
                    if (ActivateInputNewState || DropInputNewState)
                    {
                        // SelectedItemID is resolved again on every frame the key is held, so the
                        // action uses the row under the cursor at release.
                        if (InventoryScreenOpen || (TransferScreenOpen && TransferTargetSelf)) { SelectedItemID = Inventory.GetIDByOwnedIndex(SelectedItemIndex); }
                        if (TransferScreenOpen && !TransferTargetSelf) { SelectedItemID = TransferOther.GetIDByOwnedIndex(SelectedItemIndex); }

                        if (DropInputNewState) { dropInputOldState = true; }
                        if (ActivateInputNewState && !activateHeldSinceOpen) { activateInputOldState = true; }
                    }

                    // Activate acts on release: the latch is set and the key is up this frame.
                    if (activateInputOldState && !ActivateInputNewState)
                    {
                        if (TransferScreenOpen)
                        {
                            // ID 0 means no item to move, so nothing is played or transferred.
                            if (SelectedItemID != 0)
                            {
                                int clickRandomIndex = UnityEngine.Random.Range(0, MenuActivateSounds.Length);
                                Actor.AudioSource.clip = MenuActivateSounds[clickRandomIndex];
                                Actor.AudioSource.Play();

                                // While listing the player's side, SelectedAmount goes into the
                                // other container first and is then taken from Inventory through
                                // RemoveItem.
                                if (TransferTargetSelf)
                                {
                                    TransferOther.AddItem(SelectedItemID, SelectedAmount);
                                    RemoveItem();
                                    if (InventoryScreenOpen) { UpdateInventoryScreen(); }
                                    if (TransferScreenOpen) { UpdateTransferScreen(); }
                                }
                                else
                                {
                                    // While listing the other side, the amount leaves
                                    // TransferOther, passing null as the third argument, and
                                    // AddItem puts it into Inventory.
                                    TransferOther.RemoveItem(SelectedItemID, SelectedAmount, null);
                                    AddItem();
                                    if (InventoryScreenOpen) { UpdateInventoryScreen(); }
                                    if (TransferScreenOpen) { UpdateTransferScreen(); }
                                }
                            }
                        }
                        else if (InventoryScreenOpen)
                        {
                            // On the inventory screen, activate plays a sound and uses the
                            // selected item SelectedAmount times through ActivateItem.
                            int clickRandomIndex = UnityEngine.Random.Range(0, MenuActivateSounds.Length);
                            Actor.AudioSource.clip = MenuActivateSounds[clickRandomIndex];
                            Actor.AudioSource.Play();
                            ActivateItem();
                            if (InventoryScreenOpen) { UpdateInventoryScreen(); }
                            if (TransferScreenOpen) { UpdateTransferScreen(); }
                        }
                    }
                }

                // On the transfer screen the drop key switches sides and resets the cursor instead
                // of dropping; with nothing selected it drops nothing.
                if (dropInputOldState && !DropInputNewState)
                {
                    if (TransferScreenOpen)
                    {
                        // The cursor restarts at 0 because the other side's list can be shorter
                        // than the current index.
                        SelectedItemIndex = 0;
                        TransferTargetSelf = !TransferTargetSelf;
                        UpdateTransferScreen();
                    }
                    else if (InventoryScreenOpen && SelectedItemID != 0)
                    {
                        DropItem();
                        if (InventoryScreenOpen) { UpdateInventoryScreen(); }
                        if (TransferScreenOpen) { UpdateTransferScreen(); }
                    }
                }
                // These latches clear after the release checks above have run in this frame, so
                // each press acts exactly once.
                if (!ActivateInputNewState)
                {
                    activateInputOldState = false;
                    activateHeldSinceOpen = false;
                }
                if (!DropInputNewState)
                {
                    dropInputOldState = false;
                }
            }
        }

        /// <summary>
        /// Like the arrow handling, wraps past the last row back to 0.
        /// </summary>
        public void NextIndex()
        {
            // The bounds come from Inventory.Contents whichever side the transfer screen lists; 4
            // of 5 wraps to 0.
            if (SelectedItemIndex < Inventory.Contents.Count - 1)
            {
                SelectedItemIndex++;
            }
            else
            {
                SelectedItemIndex = 0;
            }

            if (InventoryScreenOpen) { UpdateInventoryScreen(); }
            if (TransferScreenOpen) { UpdateTransferScreen(); }
        }

        /// <summary>
        /// The mirror of NextIndex: index 0 wraps to Inventory.Contents.Count - 1, which is -1 when
        /// the inventory is empty.
        /// </summary>
        public void PreviousIndex()
        {
            if (SelectedItemIndex > 0)
            {
                SelectedItemIndex--;
            }
            else
            {
                SelectedItemIndex = Inventory.Contents.Count - 1;
            }

            if (InventoryScreenOpen) { UpdateInventoryScreen(); }
            if (TransferScreenOpen) { UpdateTransferScreen(); }
        }

        /// <summary>
        /// Rebuilds the transfer list from nothing. It destroys the rows kept from last time and
        /// every child of TransferRowArea, then instantiates one row per owned index of the listed
        /// side. Destroy takes effect at the end of the frame, so SetActive(false) hides the old
        /// rows right away.
        /// </summary>
        public void UpdateTransferScreen()
        {
            TransferSelfLabel.color = TransferTargetSelf ? enabledTextColor : disabledTextColor;
            TransferSelfLabel.text = Actor.Stats.FirstName;
            TransferOtherLabel.color = TransferTargetSelf ? disabledTextColor : enabledTextColor;
            TransferOtherLabel.text = TransferOther.Name;
            TransferOtherPointer.SetActive(TransferTargetSelf);
            TransferSelfPointer.SetActive(!TransferTargetSelf);

            if (TransferRows != null)
            {
                foreach (GameObject row in TransferRows)
                {
                    row.SetActive(false);
                    GameObject.Destroy(row);
                }
            }

            // Destroy is deferred, so childCount does not shrink while this loop runs and every
            // child is visited.
            for (int i = 0; i < TransferRowArea.transform.childCount; i++)
            {
                Transform child = TransferRowArea.transform.GetChild(i);
                child.gameObject.SetActive(false);
                GameObject.Destroy(child.gameObject);
            }

            TransferRows = new List<GameObject>();
            // Lists Inventory when the player's side is selected or no container is set; otherwise
            // it lists TransferOther, or 0 rows if its Contents is null.
            int itemCount = TransferTargetSelf || TransferOther == null ? Inventory.Contents.Count : TransferOther.Contents?.Count ?? 0;
            for (int i = 0; i < itemCount; i++)
            {
                GameObject rowInstance = GameObject.Instantiate(TransferRowPrefab);
                InventoryRow rowScript = rowInstance.GetComponent<InventoryRow>();
                rowScript.InventoryManager = this;
                int itemID = TransferTargetSelf ? Inventory.GetIDByOwnedIndex(i) : TransferOther.GetIDByOwnedIndex(i);
                GameObject itemPrefab = GetItemByID(itemID);

                // Items with no entry in ItemDictionary get no row, yet keep their index, leaving
                // a gap of one row height; the row made for them is destroyed.
                if (itemPrefab != null && itemPrefab.GetComponent<InventoryItem>() != null)
                {
                    rowScript.ItemID = itemPrefab.GetComponent<InventoryItem>().ID;
                    RectTransform rectTransform = rowInstance.GetComponent<RectTransform>();
                    // Setting parent this way keeps the world transform, so the scale is reset to
                    // 1 afterwards to match the row area.
                    rowInstance.transform.parent = TransferRowArea.transform;
                    rowInstance.transform.localScale = Vector3.one;
                    // Slot layout uses the same formula as the inventory rows. With height 24, row
                    // 0 spans y -24 to 0.
                    rectTransform.position = new Vector2(0, transferRowHeight * -(i + 1));
                    rectTransform.offsetMin = new Vector2(0, transferRowHeight * -(i + 1));
                    rectTransform.offsetMax = new Vector2(0, transferRowHeight * -i);
                    rectTransform.sizeDelta = new Vector2(0, transferRowHeight);
                    // Prefab columns are matched by child name: icon, highlight, name, weight and
                    // value.
                    foreach (Transform column in rowInstance.transform)
                    {
                        GameObject c = column.gameObject;
                        if (c.name == "icon")
                        {
                            // The icon shows when the item's ID is among the listed side's active
                            // apparel IDs. For the other side, the ApparrelManager is looked up in
                            // the container's children; if there is none, the icon keeps its
                            // prefab state.
                            if (TransferTargetSelf)
                            {
                               List<int> ids = new List<int>(ApparrelManager.CurrentlyActiveIDs);
                               c.GetComponent<Image>().enabled = ids.Contains(Inventory.GetIDByOwnedIndex(i));
                            }
                            else if (TransferOther.gameObject.GetComponentInChildren<ApparrelManager>() != null)
                            {
                                List<int> ids = new List<int>(TransferOther.gameObject.GetComponentInChildren<ApparrelManager>().CurrentlyActiveIDs);
                                c.GetComponent<Image>().enabled = ids.Contains(TransferOther.GetIDByOwnedIndex(i));
                            }
                        }
                        if (c.name == "highlight") { c.SetActive(SelectedItemIndex == i); }
                        // Each text column looks the item up again through GetItemByID, which
                        // scans ItemDictionary every time.
                        if (c.name == "name") { c.GetComponent<Text>().text = GetItemByID(TransferTargetSelf ? Inventory.GetIDByOwnedIndex(i) : TransferOther.GetIDByOwnedIndex(i)).GetComponent<InventoryItem>().FriendlyName; }
                        if (c.name == "weight") { c.GetComponent<Text>().text = GetItemByID(TransferTargetSelf ? Inventory.GetIDByOwnedIndex(i) : TransferOther.GetIDByOwnedIndex(i)).GetComponent<InventoryItem>().PhysicalWeight.ToString(); }
                        if (c.name == "value") { c.GetComponent<Text>().text = GetItemByID(TransferTargetSelf ? Inventory.GetIDByOwnedIndex(i) : TransferOther.GetIDByOwnedIndex(i)).GetComponent<InventoryItem>().MonetaryValue.ToString(); }
                    }
                    TransferRows.Add(rowInstance);
                }
                else
                {
                    GameObject.Destroy(rowInstance);
                }
            }
        }

        /// <summary>
        /// Sets TransferTargetSelf so the icon column uses the player's apparel. SelectedItemIndex
        /// keeps its last value.
        /// </summary>
        public void OpenInventoryScreen()
        {
            int clickRandomIndex = UnityEngine.Random.Range(0, OpenMenuSounds.Length);
            Actor.AudioSource.clip = OpenMenuSounds[clickRandomIndex];
            Actor.AudioSource.Play();
            WorldHudWrapper.SetActive(false);
            MenuWrapper.SetActive(true);
            InventoryScreenOpen = true;
            InventoryScreen.SetActive(true);
            TransferTargetSelf = true;
            UpdateInventoryScreen();
        }

        /// <summary>
        /// Clears the activate latch and marks a held activate key, so the press that opened the
        /// container is not replayed as a take on release.
        /// </summary>
        public void OpenTransferMenu(Container transferOther)
        {
            // The screen starts on the other container's side with the cursor at 0.
            int clickRandomIndex = UnityEngine.Random.Range(0, OpenMenuSounds.Length);
            Actor.AudioSource.clip = OpenMenuSounds[clickRandomIndex];
            Actor.AudioSource.Play();
            WorldHudWrapper.SetActive(false);
            MenuWrapper.SetActive(true);
            SelectedItemIndex = 0;
            TransferOther = transferOther;
            TransferScreenOpen = true;
            TransferTargetSelf = false;
            TransferScreen.SetActive(true);
            activateInputOldState = false;
            activateHeldSinceOpen = ActivateInputNewState;
            UpdateTransferScreen();
        }

        /// <summary>
        /// Only hides the screen; cached rows stay in rows and InventoryRows for the next open.
        /// </summary>
        public void CloseInventoryScreen()
        {
            int clickRandomIndex = UnityEngine.Random.Range(0, OpenMenuSounds.Length);
            Actor.AudioSource.clip = OpenMenuSounds[clickRandomIndex];
            Actor.AudioSource.Play();
            WorldHudWrapper.SetActive(true);
            MenuWrapper.SetActive(false);
            InventoryScreenOpen = false;
            InventoryScreen.SetActive(false);
        }

        public void CloseTransferScreen()
        {
            int clickRandomIndex = UnityEngine.Random.Range(0, OpenMenuSounds.Length);
            Actor.AudioSource.clip = OpenMenuSounds[clickRandomIndex];
            Actor.AudioSource.Play();
            WorldHudWrapper.SetActive(true);
            MenuWrapper.SetActive(false);
            // Restores TransferTargetSelf to true so a later inventory screen lights icons from
            // the player's apparel.
            TransferTargetSelf = true;
            TransferScreenOpen = false;
            TransferScreen.SetActive(false);
        }

        /// <summary>
        /// Refreshes the stat labels, hides every cached row, then walks Inventory by owned index.
        /// Each step takes the item's cached row or a new one, shows it and places it in slot i.
        /// Rows for items no longer owned stay hidden.
        /// </summary>
        public void UpdateInventoryScreen()
        {
            CurrentHealthLabel.text = Actor.Stats.Health.ToString();
            MaxHealthLabel.text = Actor.Stats.MaxHealth.ToString();
            HealthSlider.value = Actor.Stats.Health;
            CurrentStaminaLabel.text = Actor.Stats.Stamina.ToString();
            MaxStaminaLabel.text = Actor.Stats.MaxStamina.ToString();
            StaminaSlider.value = Actor.Stats.Stamina;
            CurrentMagicLabel.text = Actor.Stats.Magic.ToString();
            MaxMagicLabel.text = Actor.Stats.MaxMagic.ToString();
            MagicSlider.value = Actor.Stats.Magic;
            CurrentCarryWeightLabel.text = Actor.Stats.CarryWeight.ToString();
            MaxCarryWeightLabel.text = Actor.Stats.MaxCarryWeight.ToString();
            CurrentGoldLabel.text = Actor.Stats.Gold.ToString();
            foreach (GameObject row in InventoryRows)
            {
                if (row.activeSelf)
                {
                    row.SetActive(false);
                }
            }

            for (int i = 0; i < Inventory.Contents.Count; i++)
            {
                // A cached row is reused when one exists for this item ID; otherwise a new one
                // comes from the prefab.
                GameObject row = rows == null || !rows.ContainsKey(Inventory.GetIDByOwnedIndex(i)) ? GameObject.Instantiate(InventoryRowPrefab) : rows[Inventory.GetIDByOwnedIndex(i)];
                InventoryRow rowScript = row.GetComponent<InventoryRow>();
                RectTransform rectTransform = row.GetComponent<RectTransform>();
                row.SetActive(true);
                rowScript.InventoryManager = this;
                rowScript.ItemID = Inventory.GetIDByOwnedIndex(i);
                row.transform.parent = InventoryRowArea.transform;
                row.transform.localScale = Vector3.one;
                rectTransform.position = new Vector2(0, inventoryRowHeight * -(i + 1));
                rectTransform.offsetMin = new Vector2(0, inventoryRowHeight * -(i + 1));
                rectTransform.offsetMax = new Vector2(0, inventoryRowHeight * -i);
                rectTransform.sizeDelta = new Vector2(0, inventoryRowHeight);
                if (SelectedItemIndex == i)
                {
                    // The selected item's Effects are joined one per line.
                    DescriptionLabel.text = GetItemByID(Inventory.GetIDByOwnedIndex(i)).GetComponent<InventoryItem>().Description;
                    EffectsLabel.text = string.Join("\n", GetItemByID(Inventory.GetIDByOwnedIndex(i)).GetComponent<InventoryItem>().Effects);
                }
                GameObject itemBeingDisplayed = GetItemByID(rowScript.ItemID);
                // Columns are filled only when the item has an InventoryItem in ItemDictionary;
                // otherwise the row is destroyed below.
                if (Inventory != null && Inventory.Contents != null && Inventory.Contents.Count > 0 && InventoryRows != null && itemBeingDisplayed != null && itemBeingDisplayed.GetComponent<InventoryItem>() != null)
                {
                    foreach (Transform column in row.transform)
                    {
                        GameObject c = column.gameObject;
                        if (c.name == "icon")
                        {
                            if (TransferTargetSelf)
                            {
                               List<int> ids = new List<int>(ApparrelManager.CurrentlyActiveIDs);
                               c.GetComponent<Image>().enabled = ids.Contains(Inventory.GetIDByOwnedIndex(i));
                            }
                            else if (TransferOther != null && TransferOther.gameObject.GetComponentInChildren<ApparrelManager>() != null)
                            {
                                List<int> ids = new List<int>(TransferOther.gameObject.GetComponentInChildren<ApparrelManager>().CurrentlyActiveIDs);
                                c.GetComponent<Image>().enabled = ids.Contains(Inventory.GetIDByOwnedIndex(i));
                            }
                            else
                            {
                               c.GetComponent<Image>().enabled = false;
                            }
                        }
                        if (c.name == "highlight") 
                        { 
                            // Every Image under the highlight column is enabled only on the
                            // selected row.
                            foreach (Transform subcolumn in column)
                            {
                                subcolumn.gameObject.GetComponent<Image>().enabled = SelectedItemIndex == i;
                            }
                        }
                        if (c.name == "name") { c.GetComponent<Text>().text = GetItemByID(Inventory.GetIDByOwnedIndex(i)).GetComponent<InventoryItem>().FriendlyName; }
                        // A missing key shows a quantity of 1.
                        if (c.name == "quantity") { c.GetComponent<Text>().text = Inventory.Contents.ContainsKey(rowScript.ItemID) ? Inventory.Contents[rowScript.ItemID].ToString() : "1"; }
                        if (c.name == "weight") { c.GetComponent<Text>().text = GetItemByID(Inventory.GetIDByOwnedIndex(i)).GetComponent<InventoryItem>().PhysicalWeight.ToString(); }
                        if (c.name == "value") { c.GetComponent<Text>().text = GetItemByID(Inventory.GetIDByOwnedIndex(i)).GetComponent<InventoryItem>().MonetaryValue.ToString(); }
                        // Shows condition as current/max, for example "40/100".
                        if (c.name == "condition") { InventoryItem item = GetItemByID(Inventory.GetIDByOwnedIndex(i)).GetComponent<InventoryItem>(); c.GetComponent<Text>().text = item.PhysicalCondition.ToString() + "/" + item.MaxPhysicalCondition.ToString(); }
                    }
                    // A new row is cached under its item ID so later redraws reuse it and hide it
                    // when needed.
                    if (!rows.ContainsKey(Inventory.GetIDByOwnedIndex(i)))
                    {
                        InventoryRows.Add(row);
                        rows.Add(Inventory.GetIDByOwnedIndex(i), row);
                    }
                }
                else
                {
                    // A row made for an item with no entry in ItemDictionary is not kept
                    GameObject.Destroy(row);
                }
            }
        }

        /// <summary>
        /// Scans ItemDictionary's children in order and returns the first whose InventoryItem.ID
        /// matches, or null if none does. Every child must carry an InventoryItem, or reading .ID
        /// throws.
        /// </summary>
        public GameObject GetItemByID(int ID)
        {
            for (int i = 0; i < ItemDictionary.transform.childCount; i++)
            {
                if (ItemDictionary.transform.GetChild(i).GetComponent<InventoryItem>().ID == ID)
                {
                    return ItemDictionary.transform.GetChild(i).gameObject;
                }
            }
            return null;
        }

        /// <summary>
        /// Spawns SelectedAmount world objects, all at the same pose, then removes that many units
        /// with a single RemoveItem. An amount of 3 gives three WorldObjects and one removal of 3.
        /// SelectedItemID must resolve in ItemDictionary.
        /// </summary>
        public void DropItem()
        {
            for (int i = 0; i < SelectedAmount; i++)
            {
                InventoryItem itemDropped = GetItemByID(SelectedItemID).GetComponent<InventoryItem>();
                WorldObject worldObject = new WorldObject();
                worldObject.FriendlyName = itemDropped.FriendlyName;
                worldObject.PositionX = DroppedItemStartPosition.position.x;
                worldObject.PositionY = DroppedItemStartPosition.position.y;
                worldObject.PositionZ = DroppedItemStartPosition.position.z;
                worldObject.RotationX = DroppedItemStartPosition.eulerAngles.x;
                worldObject.RotationY = DroppedItemStartPosition.eulerAngles.y;
                worldObject.RotationZ = DroppedItemStartPosition.eulerAngles.z;
                worldObject.DroppableKey = itemDropped.DroppableKey;
                InstanceManager.InstantiateWorldObject(worldObject);
            }
            RemoveItem();
        }

        /// <summary>
        /// Adds SelectedAmount of SelectedItemID to Inventory and redraws whichever screen is open;
        /// pickups in Selectable call it.
        /// </summary>
        public void AddItem()
        {
            Inventory.AddItem(SelectedItemID, SelectedAmount);
            if (InventoryScreenOpen) { UpdateInventoryScreen(); }
            if (TransferScreenOpen) { UpdateTransferScreen(); }
        }

        /// <summary>
        /// Passes this manager as the third argument, where the transfer path passes null for the
        /// other container.
        /// </summary>
        public void RemoveItem()
        {
            Inventory.RemoveItem(SelectedItemID, SelectedAmount, this);
            if (InventoryScreenOpen) { UpdateInventoryScreen(); }
            if (TransferScreenOpen) { UpdateTransferScreen(); }
        }

        /// <summary>
        /// Calls Activate SelectedAmount times with the player's ApparrelManager. It skips the item
        /// silently if the ID has no entry or no InventoryItem, then redraws.
        /// </summary>
        public void ActivateItem()
        {
            for (int i = 0; i < SelectedAmount; i++)
            {
                GameObject item = GetItemByID(SelectedItemID);
                if (item)
                {
                    InventoryItem inventoryItem = item.GetComponent<InventoryItem>();
                    if (inventoryItem != null)
                    {
                        inventoryItem.Activate(ApparrelManager);
                    }
                }
            }
            if (InventoryScreenOpen) { UpdateInventoryScreen(); }
            if (TransferScreenOpen) { UpdateTransferScreen(); }
        }
    }
}
