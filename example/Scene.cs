/*
 * Builds in code the objects the engine's managers expect, filling each manager's fields with
 * children it makes: an item dictionary, the instance registries with one drop template per item,
 * the runtime with its calendar, the save loader, a hidden human species template carrying
 * inventory, equipment, HUD, menu screens and camera, the main menu, and a world holding a chest,
 * an apple and a bench. The constructor's order matters: the inactive prefab holder comes before
 * the rows made into it, the items before their drop templates, Instances before the species
 * template, and the loader before the menu that points at it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BrireLor.Example
{
    /// <summary>
    /// The smallest scene that every job needs, built in code as a scene file would hold it.
    /// Blank placeholders stand for art and sound.
    /// </summary>
    public class Scene
    {
        public MenuManager Menu;
        public SaveFileLoader Loader;
        public InstanceManager Instances;
        public RuntimeManager Runtime;
        /// <summary>
        /// Each child is one InventoryItem named by its friendly name; the drop-template loop and
        /// the inventory read it.
        /// </summary>
        public GameObject ItemDictionary;
        /// <summary>
        /// The inactive _Human species object that InstanceManager.InstantiateActor clones by that
        /// name.
        /// </summary>
        public GameObject HumanTemplate;

        // Prefab assets are kept under an inactive holder, so they are neither shown nor run
        GameObject prefabs;
        /// <summary>
        /// One blank clip, shared by the inventory's open, click and activate sound arrays.
        /// </summary>
        AudioClip[] sounds = { new AudioClip() };

        public Scene()
        {
            Engine.Reset();
            prefabs = Make("Prefabs", null);
            // Deactivated before anything is parented to it, so the row templates and the
            // saved-game row built under it stay inactive.
            prefabs.SetActive(false);

            BuildItems();
            Instances = Make("InstanceManager", null).AddComponent<InstanceManager>();
            // Matches the rig child's name made in BuildHuman; InstantiateActor shows that child
            // only when the stats are a player's.
            Instances.PlayerAgentKey = "PlayerRig";
            // BuildHuman adds the _Human template here, the name InstantiateActor looks up through
            // FindChild.
            Instances.SpeciesDefinitionsContainer = Make("Species", Instances.gameObject);
            Instances.ActorInstanceContainer = Make("Actors", null);
            Instances.WorldObjectDefinitionsContainer = Make("WorldObjectDefinitions", Instances.gameObject);
            // Inactive so the templates neither run nor show and Game.Find and the World line skip
            // them; InstantiateWorldObject reparents each clone under the active WorldObjects
            // holder and activates it.
            Instances.WorldObjectDefinitionsContainer.SetActive(false);
            Instances.WorldObjectInstanceContainer = Make("WorldObjects", null);
            // One drop template per item, named by the item's DroppableKey, the key
            // InstantiateWorldObject looks up; Drop_Apple is the template a dropped apple comes
            // from.
            foreach (Transform item in ItemDictionary.transform)
            {
                InventoryItem inventoryItem = item.GetComponent<InventoryItem>();
                Selectable drop = Make(inventoryItem.DroppableKey, Instances.WorldObjectDefinitionsContainer).AddComponent<Selectable>();
                drop.DroppableKey = inventoryItem.DroppableKey;
                drop.ItemID = inventoryItem.ID;
                drop.ItemAmount = 1;
            }

            Runtime = Make("RuntimeManager", null).AddComponent<RuntimeManager>();
            Runtime.Calendar = Runtime.gameObject.AddComponent<Calendar>();
            Loader = Make("SaveFileLoader", null).AddComponent<SaveFileLoader>();
            Loader.InstanceManager = Instances;
            Loader.RuntimeManager = Runtime;
            Loader.PlayerTracker = Make("PlayerTracker", null);

            // BuildHuman needs Instances for its species container and BuildMenu needs Loader;
            // BuildWorld's bench listener reads Runtime only when invoked.
            BuildHuman();
            BuildMenu();
            BuildWorld();
        }

        public static GameObject Make(string name, GameObject parent, params Type[] components)
        {
            // Components given here are added at creation, which is how UI objects get their
            // RectTransform before any UI component; a null parent leaves the object at the root.
            GameObject gameObject = new GameObject(name, components);
            if (parent != null) { gameObject.transform.parent = parent.transform; }
            return gameObject;
        }

        public static Text MakeText(string name, GameObject parent, string text = "")
        {
            // The default text is empty, so Game.Screen prints such a top-level label as its name
            // and a colon until it is filled.
            Text label = Make(name, parent, typeof(RectTransform)).AddComponent<Text>();
            label.text = text;
            return label;
        }

        void BuildItems()
        {
            ItemDictionary = Make("ItemDictionary", null);
            AddItem(1, "Travel Cloak", "Keeps off the rain.", "Warmth", 1.5f, 5, "Drop_TravelCloak");
            AddItem(2, "Healing Potion", "Restores health.", "Health +25", 0.5f, 10, "Drop_HealingPotion");
            AddItem(3, "Iron Sword", "A plain blade, worn at the belt.", "Slashing", 3f, 25, "Drop_IronSword");
            // GetChild(2) is the third item added, the sword, so reordering the AddItem calls
            // changes which item becomes equipable.
            Equipable sword = ItemDictionary.transform.GetChild(2).gameObject.AddComponent<Equipable>();
            // Left and Right put it in both hand slots when AddEquipmentToSlots takes it; the
            // techniques are Animator trigger names that NextTechnique cycles through, Slash,
            // Thrust, then Slash again.
            sword.Left = true;
            sword.Right = true;
            sword.Techniques = new[] { "Slash", "Thrust" };
            AddItem(4, "Apple", "Fresh from the orchard.", "Stamina +5", 0.2f, 1, "Drop_Apple");
        }

        void AddItem(int id, string name, string description, string effect, float weight, int value, string droppableKey)
        {
            InventoryItem item = Make(name, ItemDictionary).AddComponent<InventoryItem>();
            item.ID = id;
            item.FriendlyName = name;
            item.Description = description;
            item.Effects = new[] { effect };
            item.PhysicalWeight = weight;
            item.MonetaryValue = value;
            item.PhysicalCondition = 100;
            item.MaxPhysicalCondition = 100;
            item.DroppableKey = droppableKey;
        }

        GameObject MakeRowPrefab(string name)
        {
            // Made under the inactive prefab holder, so the template row itself is never shown.
            GameObject row = Make(name, prefabs, typeof(RectTransform));
            row.AddComponent<InventoryRow>();
            // The icon starts hidden; a screen shows it on a worn item's row
            Make("icon", row, typeof(RectTransform)).AddComponent<Image>().enabled = false;
            GameObject highlight = Make("highlight", row, typeof(RectTransform));
            Make("selected", highlight, typeof(RectTransform)).AddComponent<Image>();
            // The columns come after the icon and highlight, which is the order Game.Describe
            // joins a row's parts in.
            foreach (string column in new[] { "name", "quantity", "weight", "value", "condition" })
            {
                MakeText(column, row);
            }
            return row;
        }

        void BuildHuman()
        {
            // Named to match InstanceManager's default species key and kept inactive so the
            // template's components do not run; InstantiateActor activates each clone.
            GameObject human = Make("_Human", Instances.SpeciesDefinitionsContainer);
            human.SetActive(false);
            HumanTemplate = human;
            StatisticsManager stats = human.AddComponent<StatisticsManager>();
            stats.AudioSource = human.AddComponent<AudioSource>();
            InventoryManager inventory = human.AddComponent<InventoryManager>();
            Container container = human.AddComponent<Container>();
            container.Name = "Inventory";
            EquipmentManager equipment = human.AddComponent<EquipmentManager>();
            Motor motor = human.AddComponent<Motor>();
            Animator animator = human.AddComponent<Animator>();
            stats.Inventory = inventory;
            equipment.Animator = animator;
            motor.Animator = animator;
            motor.EquipmentManager = equipment;
            motor.Actor = stats;

            // Named by PlayerAgentKey and inactive; InstantiateActor turns it on only for a
            // player.
            GameObject rig = Make("PlayerRig", human);
            rig.SetActive(false);
            ApparrelManager apparrel = Make("Apparrel", rig).AddComponent<ApparrelManager>();
            // Named after the sword's item ID 3; UpdateApparrel activates it while 3 is among the
            // worn IDs.
            Make("3", apparrel.gameObject).SetActive(false);

            GameObject hudObject = Make("HUD", human, typeof(RectTransform));
            HUDManager hud = hudObject.AddComponent<HUDManager>();
            hudObject.AddComponent<NotificationManager>().hudManager = hud;
            hud.UIWrapper = Make("UIWrapper", hudObject, typeof(RectTransform));
            hud.NotificationArea = Make("NotificationArea", hud.UIWrapper, typeof(RectTransform));
            // Both areas start hidden; DisplayUIGroup activates one and HUDManager.Update hides it
            // again once its seconds run out.
            hud.NotificationArea.SetActive(false);
            hud.NotificationLabel = MakeText("Notification", hud.NotificationArea);
            hud.BigNotificationArea = Make("BigNotificationArea", hud.UIWrapper, typeof(RectTransform));
            hud.BigNotificationArea.SetActive(false);
            // This text stays fixed here; DisplayUIGroup only writes NotificationLabel.
            MakeText("BigNotification", hud.BigNotificationArea, "!");

            inventory.InstanceManager = Instances;
            inventory.EquipmentManager = equipment;
            inventory.ApparrelManager = apparrel;
            inventory.OpenMenuSounds = sounds;
            inventory.MenuClickSounds = sounds;
            inventory.MenuActivateSounds = sounds;
            inventory.WorldHudWrapper = hud.UIWrapper;
            inventory.MenuWrapper = Make("Menus", human, typeof(RectTransform));
            // Hidden along with both screens under it, so Game.Screen prints none of their labels
            // until they are activated.
            inventory.MenuWrapper.SetActive(false);
            inventory.Actor = stats;
            inventory.Inventory = container;
            inventory.ItemDictionary = ItemDictionary;

            GameObject screen = Make("InventoryScreen", inventory.MenuWrapper, typeof(RectTransform));
            screen.SetActive(false);
            inventory.InventoryScreen = screen;
            inventory.CurrentHealthLabel = MakeText("Health", screen);
            inventory.MaxHealthLabel = MakeText("MaxHealth", screen);
            inventory.HealthSlider = Make("HealthBar", screen, typeof(RectTransform)).AddComponent<Slider>();
            inventory.CurrentStaminaLabel = MakeText("Stamina", screen);
            inventory.MaxStaminaLabel = MakeText("MaxStamina", screen);
            inventory.StaminaSlider = Make("StaminaBar", screen, typeof(RectTransform)).AddComponent<Slider>();
            inventory.CurrentMagicLabel = MakeText("Magic", screen);
            inventory.MaxMagicLabel = MakeText("MaxMagic", screen);
            inventory.MagicSlider = Make("MagicBar", screen, typeof(RectTransform)).AddComponent<Slider>();
            inventory.CurrentCarryWeightLabel = MakeText("CarryWeight", screen);
            inventory.MaxCarryWeightLabel = MakeText("MaxCarryWeight", screen);
            inventory.CurrentGoldLabel = MakeText("Gold", screen);
            inventory.InventoryRowArea = Make("InventoryRows", screen, typeof(RectTransform));
            // The row template comes from the prefab holder, while InventoryRows is the area
            // Game.InventoryRowsShown reads rows from.
            inventory.InventoryRowPrefab = MakeRowPrefab("InventoryRow");
            inventory.DescriptionLabel = MakeText("Description", screen);
            inventory.EffectsLabel = MakeText("Effects", screen);

            GameObject transfer = Make("TransferScreen", inventory.MenuWrapper, typeof(RectTransform));
            transfer.SetActive(false);
            inventory.TransferScreen = transfer;
            inventory.TransferSelfLabel = MakeText("TransferSelf", transfer);
            inventory.TransferSelfPointer = Make("SelfPointer", transfer, typeof(RectTransform));
            inventory.TransferSelfPointer.AddComponent<Image>();
            inventory.TransferOtherLabel = MakeText("TransferOther", transfer);
            inventory.TransferOtherPointer = Make("OtherPointer", transfer, typeof(RectTransform));
            inventory.TransferOtherPointer.AddComponent<Image>();
            inventory.TransferRowArea = Make("TransferRows", transfer, typeof(RectTransform));
            inventory.TransferRowPrefab = MakeRowPrefab("TransferRow");

            GameObject dropAnchor = Make("DropAnchor", human);
            // One unit ahead along the actor's local z, the point dropped items start from.
            dropAnchor.transform.localPosition = new Vector3(0, 0, 1);
            inventory.DroppedItemStartPosition = dropAnchor.transform;

            CameraManager cameraManager = Make("CameraRig", human).AddComponent<CameraManager>();
            cameraManager.ActiveCamera = Make("Camera", cameraManager.gameObject);
            cameraManager.ActiveCamera.AddComponent<Camera>();
        }

        void BuildMenu()
        {
            Menu = Make("Menu", null).AddComponent<MenuManager>();
            Menu.SaveFileLoader = Loader;
            Menu.MenuContainer = Make("MenuContainer", Menu.gameObject, typeof(RectTransform));
            // Each option is a Text named and labelled with the same words, so Game.Screen prints
            // it bare, such as New Game.
            Menu.StartMenuOptions = MakeOptions("StartMenuOptions", "New Game", "Load Game", "Credits", "Settings", "Exit");
            Menu.PauseMenuOptions = MakeOptions("PauseMenuOptions", "Resume", "Save Game", "Load Game", "Settings", "Exit");
            Menu.SettingsSubMenuOptions = MakeOptions("SettingsSubMenuOptions");
            Menu.SettingsSubMenuOptions.SetActive(false);
            Menu.FileMenu = Make("FileMenu", Menu.MenuContainer, typeof(RectTransform));
            Menu.FileListDisplay = Make("FileList", Menu.FileMenu, typeof(RectTransform));
            Menu.FileMetaDataDisplay = MakeText("FileDetails", Menu.FileMenu);
            Menu.FilePreviewImageDisplay = Make("FilePreview", Menu.FileMenu, typeof(RectTransform)).AddComponent<Image>();
            Menu.SavedGameListRowPrefab = MakeText("SavedGameRow", prefabs).gameObject;
            // A 1 by 1 texture with the pivot at bottom centre and one pixel per unit.
            Menu.DefaultImagePreview = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0f), 1f);
        }

        GameObject MakeOptions(string name, params string[] rows)
        {
            GameObject options = Make(name, Menu.MenuContainer, typeof(RectTransform));
            foreach (string row in rows) { MakeText(row, options, row); }
            return options;
        }

        void BuildWorld()
        {
            GameObject world = Make("World", null);
            // Three of item 2, the Healing Potion, and one of item 1, the Travel Cloak; AddItem
            // adds to the amount already held for a repeated ID.
            Container chest = Make("Chest", world).AddComponent<Container>();
            chest.Name = "Chest";
            chest.AddItem(2, 3);
            chest.AddItem(1, 1);
            chest.transform.position = new Vector3(110, 60.6f, 295);
            Selectable chestSelectable = chest.gameObject.AddComponent<Selectable>();
            chestSelectable.Name = "Chest";
            chestSelectable.Container = chest;

            // A loose pickup of two apples; its item ID and drop key match item 4 and the
            // Drop_Apple template.
            Selectable apple = Make("Apple", world).AddComponent<Selectable>();
            apple.Name = "Apple";
            apple.DroppableKey = "Drop_Apple";
            apple.ItemID = 4;
            apple.ItemAmount = 2;
            apple.transform.position = new Vector3(105, 60.6f, 290);

            Station bench = Make("Bench", world).AddComponent<Station>();
            bench.transform.position = new Vector3(100, 60.6f, 300);
            bench.MountingAnimationID = 2;
            bench.MountingAnchor = Make("Seat", bench.gameObject).transform;
            bench.MountingAnchor.localPosition = new Vector3(0, 0.5f, 0);
            // Both events are created empty, so code that invokes them has an object to call.
            bench.StartMounting = new UnityEngine.Events.UnityEvent();
            bench.EndMounting = new UnityEngine.Events.UnityEvent();
            Selectable benchSelectable = bench.gameObject.AddComponent<Selectable>();
            benchSelectable.Name = "Bench";
            benchSelectable.StationKey = "Bench";
            // Interacting with the bench sits the current player on it
            benchSelectable.OnInteract = new UnityEngine.Events.UnityEvent();
            // The lambda reads Runtime.PlayerActorInstance when invoked, not now, so it seats
            // whichever player exists at that moment.
            benchSelectable.OnInteract.AddListener(() => Runtime.PlayerActorInstance.GetComponent<Motor>().StartUsingStation(bench));
        }
    }
}
