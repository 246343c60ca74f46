/*
 * Drives the game through typed commands, one scenario per test, and checks the results on the
 * rendered screen text, on the player's components and in the save folder. Each test begins on the
 * title menu that SceneTest builds, and most call NewGame first. Later commands depend on the
 * state that earlier ones leave, such as which row is selected or which side of a transfer is
 * shown. Rows are the screen lines that contain a double space, so row assertions compare the full
 * text of each item row.
 */
using System.IO;
using System.Linq;
using BrireLor.Example;
using UnityEngine;
using Xunit;

namespace BrireLor.Tests
{
    /// <summary>
    /// One short test a job, by the start's commands through the scene.
    /// </summary>
    public class JobTests : SceneTest
    {
        [Fact]
        public void NewGameStartsThePlayerAtTheStartWithItsItemWorn()
        {
            // The title menu is on screen before any command, and it must be gone once the game
            // has started.
            Assert.Contains("- New Game -", ScreenLines);
            NewGame();
            Assert.Equal("Player Character", Game.Player.name);
            Assert.Equal("(106.98, 60.60, 292.30)", Game.Player.transform.position.ToString());
            // The player starts with one of item 3 and wears it, and the worn item also exists as
            // an active object named "3".
            Assert.Equal(1, Inventory.Inventory.Contents[3]);
            Assert.Equal(new[] { 3 }, Inventory.ApparrelManager.CurrentlyActiveIDs);
            Assert.True(Game.Find<Transform>("3").gameObject.activeInHierarchy);
            Calendar calendar = Game.Scene.Runtime.Calendar;
            // The calendar starts at 09:30 on day 1 of year 1136, the same time the load preview
            // shows after saving.
            Assert.Equal(new[] { 30, 9, 1, 1136 }, new[] { calendar.Minute, calendar.Hour, calendar.Day, calendar.Year });
            Assert.DoesNotContain("- New Game -", ScreenLines);
        }

        [Fact]
        public void InventoryScreenShowsTheStatsAndARowPerItem()
        {
            NewGame();
            // Adding four of item 2 gives the list a second row, whose first number is the count
            // 4. The worn sword stays first and carries [icon], and because it is row 0 it is also
            // [selected].
            Inventory.Inventory.AddItem(2, 4);
            Run("inventory");
            Assert.Contains("Health: 100", ScreenLines);
            Assert.Contains("StaminaBar 100", ScreenLines);
            Assert.Contains("Description: A plain blade, worn at the belt.", ScreenLines);
            Assert.Equal(new[] { "[icon]  [selected]  Iron Sword  1  3  25  100/100", "Healing Potion  4  0.5  10  100/100" }, Rows);
            Run("close");
            // Closing the screen leaves no line with a double space, so Rows is empty.
            Assert.Empty(Rows);
        }

        [Fact]
        public void ArrowsAndNextPreviousMoveTheSelectionAndWrap()
        {
            NewGame();
            Inventory.Inventory.AddItem(2, 1);
            // With two rows, "arrow down" moves the selection from row 0 to row 1, and a second
            // press wraps back to row 0.
            Run("inventory", "arrow down");
            Assert.StartsWith("[selected]  Healing Potion", Rows[1]);
            Run("arrow down");
            Assert.StartsWith("[icon]  [selected]  Iron Sword", Rows[0]);
            // "arrow up" from row 0 wraps to index 1. Next and previous then step and wrap the
            // same way: 1 to 0, 0 to 1, then 1 to 0.
            Run("arrow up");
            Assert.Equal(1, Inventory.SelectedItemIndex);
            Run("next");
            Assert.Equal(0, Inventory.SelectedItemIndex);
            Run("previous");
            Assert.Equal(1, Inventory.SelectedItemIndex);
            Run("next");
            Assert.Equal(0, Inventory.SelectedItemIndex);
        }

        [Fact]
        public void UsingAnItemTakesItOffAndPutsItOn()
        {
            NewGame();
            // "use" on the worn sword takes it off. It leaves the worn list and loses its [icon],
            // and its object named "3" can no longer be found, which Game.Find reports by throwing
            // ArgumentException.
            Run("inventory", "use");
            Assert.Empty(Inventory.ApparrelManager.CurrentlyActiveIDs);
            Assert.StartsWith("[selected]  Iron Sword", Rows[0]);
            Assert.Throws<System.ArgumentException>(() => Game.Find<Transform>("3"));
            // Clicking row 0 uses the sword again and puts it back on.
            Run("click 0");
            Assert.Equal(new[] { 3 }, Inventory.ApparrelManager.CurrentlyActiveIDs);
            Assert.StartsWith("[icon]", Rows[0]);
        }

        [Fact]
        public void DroppingPutsTheItemInTheWorldAtTheDropAnchor()
        {
            NewGame();
            // Turning right by 90 first makes the drop land along x instead of z. The sword
            // appears at x 107.98, one unit from the start at 106.98, with y and z unchanged.
            Run("move rotateright 90", "inventory", "drop");
            Assert.Empty(Inventory.Inventory.Contents);
            Assert.Empty(Rows);
            // The dropped item becomes a world object found by its item name, carries ItemID 3,
            // and is the only spawned world object. Chest, Apple and Bench appear on the World
            // line but are not in that list.
            GameObject dropped = Game.Find<Selectable>("Iron Sword").gameObject;
            Assert.Equal("(107.98, 60.60, 292.30)", dropped.transform.position.ToString());
            Assert.Equal(3, dropped.GetComponent<Selectable>().ItemID);
            Assert.Equal(new[] { dropped }, Game.Scene.Instances.WorldObjectInstances);
            Assert.Contains("World: Chest, Apple, Bench, Iron Sword", ScreenLines);
            // Dropping again with an empty inventory must print no error and spawn nothing.
            Run("drop");
            Assert.Equal("", Errors.ToString());
            Assert.Single(Game.Scene.Instances.WorldObjectInstances);
        }

        [Fact]
        public void ActivatingPicksItemsUpAndInteractingRunsTheirEvent()
        {
            NewGame();
            // The sword is dropped and then picked up again by activating it, and activating the
            // Apple brings item 4 to a count of 2.
            Run("inventory", "drop", "close", "activate Iron Sword", "activate Apple");
            Assert.Equal(1, Inventory.Inventory.Contents[3]);
            Assert.Equal(2, Inventory.Inventory.Contents[4]);
            // Picked-up objects leave both registries and the World line.
            Assert.Empty(Game.Scene.Instances.WorldObjectInstances);
            Assert.Empty(Game.Scene.Instances.WorldObjectInstanceIDs);
            Assert.Contains("World: Chest, Bench", ScreenLines);
            Run("inventory", "drop", "close");
            Assert.Contains("World: Chest, Bench, Iron Sword", ScreenLines);
            // Interacting with the Bench, rather than activating it, puts the motor into station
            // use.
            Run("interact Bench");
            Assert.True(Motor.UsingStation);
        }

        [Fact]
        public void TransferScreenTakesSwitchesSidesAndGives()
        {
            NewGame();
            // The transfer screen is opened by activating the Chest while ActivateInputNewState is
            // true, and the flag is reset before the one-second wait.
            Inventory.ActivateInputNewState = true;
            Run("activate Chest");
            Inventory.ActivateInputNewState = false;
            Run("wait 1");
            Assert.Contains("TransferOther: Chest", ScreenLines);
            // Transfer rows list the Chest's items, with blank fields where inventory rows print
            // the count and the last column.
            Assert.Equal(new[] { "[selected]  Healing Potion    0.5  10  ", "Travel Cloak    1.5  5  " }, Rows);
            // "use" takes one Healing Potion, so the Chest's count drops to 2 and the player now
            // holds 1.
            Run("use");
            Assert.Equal(2, Game.Find<Container>("Chest").Contents[2]);
            Assert.Equal(1, Inventory.Inventory.Contents[2]);
            // On this screen "drop" switches to the player's side, marked by [OtherPointer], where
            // the worn sword is listed first.
            Run("drop");
            Assert.Equal(new[] { "[icon]  [selected]  Iron Sword    3  25  ", "Healing Potion    0.5  10  " }, Rows);
            Assert.Contains("[OtherPointer]", ScreenLines);
            // "use" on that side gives the sword to the Chest, and handing it over also takes it
            // off the player.
            Run("use");
            Assert.True(Inventory.TransferTargetSelf);
            Assert.Equal(1, Game.Find<Container>("Chest").Contents[3]);
            Assert.False(Inventory.Inventory.Contents.ContainsKey(3));
            Assert.Empty(Inventory.ApparrelManager.CurrentlyActiveIDs);
            Assert.Equal(new[] { "[selected]  Healing Potion    0.5  10  " }, Rows);
            Run("close");
            Assert.False(Inventory.TransferScreenOpen);
        }

        [Fact]
        public void MovingSprintingAndStations()
        {
            NewGame();
            // "move forward 50" raises z by exactly 1.00, from 292.30 to 293.30.
            Run("move forward 50");
            Assert.Equal("(106.98, 60.60, 293.30)", Game.Player.transform.position.ToString());
            // Sprinting through "wait 9" brings stamina from 100 to 94.9 and shows
            // InputMagnitude=1.5. Stopping through "wait 10" then brings it to 96, a gain of 1.1.
            Run("sprint", "wait 9");
            Assert.Equal(94.9f, Stats.Stamina, 3);
            Assert.Contains("InputMagnitude=1.5", Game.Screen());
            Run("stop", "wait 10");
            Assert.Equal(96f, Stats.Stamina, 3);
            // A sprint held through "wait 200" ends by itself, and after that "wait 10" adds
            // exactly 1 to whatever stamina is left.
            Run("sprint", "wait 200");
            Assert.False(Motor.Sprinting);
            float spent = Stats.Stamina;
            Run("wait 10");
            Assert.Equal(spent + 1f, Stats.Stamina, 3);
            // Mounting the Bench places the player at (100.00, 61.10, 300.00), and "move backward
            // 10" while mounted leaves that position unchanged.
            Run("mount Bench", "move backward 10");
            Assert.Equal("(100.00, 61.10, 300.00)", Game.Player.transform.position.ToString());
            Assert.Contains("MountType=2, MountingStart=True, Mounted=True", Game.Screen());
            // After dismounting, "move backward 50" lowers z by 1.00, the same distance that
            // forward movement covers.
            Run("dismount", "move backward 50");
            Assert.Equal("(100.00, 61.10, 299.00)", Game.Player.transform.position.ToString());
        }

        [Fact]
        public void EquipmentCyclesAndIsUsed()
        {
            NewGame();
            // A left attack shows Slash, and after the longer sequence Thrust is shown as well
            // while Slash stays.
            Run("attack left");
            Assert.Contains("Slash=True", Game.Screen());
            Run("technique left", "attack right", "attack left", "equip left", "attack ability");
            Assert.Contains("Slash=True, Thrust=True", Game.Screen());
        }

        [Fact]
        public void PausingCapturesTheScreenAndResuming()
        {
            NewGame();
            // Start pauses the game. The Resume menu shows, a capture named _Temp.png is written
            // to the save folder, the HUD wrapper is active and timeScale is 0. Pressing A resumes
            // and restores timeScale to 1.
            Run("press Start");
            Assert.Contains("- Resume -", ScreenLines);
            Assert.True(File.Exists(Path.Combine(SaveFolder, "_Temp.png")));
            Assert.True(Game.Player.GetComponentInChildren<HUDManager>().UIWrapper.activeSelf);
            Assert.Equal(0f, Time.timeScale);
            Run("press A");
            Assert.DoesNotContain("- Resume -", ScreenLines);
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void SavingMakesNumberedSavesAndOverwrites()
        {
            NewGame();
            // From the pause menu, "down" and two A presses save to a new slot, and doing it again
            // makes a second numbered save instead of overwriting the first.
            Run("press Start", "down", "press A", "press A");
            Assert.Contains("Notification: Game Saved!", ScreenLines);
            Run("press Start", "down", "press A", "press A");
            Stats.Gold = 7;
            // The third save picks the existing "Save Game 1" row, so with Gold set to 7 it
            // overwrites suffix 00001 and no third set of files appears.
            Run("press Start", "down", "press A", "down");
            ChooseRow("Player Character - Save Game 1");
            Run("press A");
            string[] files = Directory.GetFiles(SaveFolder).Select(Path.GetFileName).OrderBy(name => name).ToArray();
            // Each save writes three files with the same stem: the player's name with spaces
            // turned into underscores, then a five-digit number.
            Assert.Equal(new[] { "Player_Character_00001.png", "Player_Character_00001.sngm", "Player_Character_00001.ssng", "Player_Character_00002.png", "Player_Character_00002.sngm", "Player_Character_00002.ssng" }, files);
            // The .sngm file holds the save's title and its own file suffix as text.
            Assert.Contains("Player Character - Save Game 2", File.ReadAllText(Path.Combine(SaveFolder, "Player_Character_00002.sngm")));
            Assert.Contains("\"FileNameSuffix\":\"00001\"", File.ReadAllText(Path.Combine(SaveFolder, "Player_Character_00001.sngm")));
            // "down", "down" and A open the load list, and loading Save Game 1 brings back the
            // Gold of 7 that the overwrite stored.
            Run("press Start", "down", "down", "press A");
            Assert.Contains(ScreenLines, line => line.Contains("Player Character - Save Game 2"));
            ChooseRow("Player Character - Save Game 1");
            Run("press A", "wait 1");
            Assert.Equal(7, Stats.Gold);
        }

        // Chooses the title on the open list of two saves, whose order the folder sets
        void ChooseRow(string title)
        {
            // With exactly two saves, one "down" reaches the other row whenever the wanted title
            // is not already the row framed by tildes.
            if (!ScreenLines.Contains("~ " + title + " ~")) { Run("down"); }
            Assert.Contains("~ " + title + " ~", ScreenLines);
        }

        [Fact]
        public void LoadingBringsThePlayerItemsAndCalendarBack()
        {
            NewGame();
            // Opening and then leaving the load list before any save exists must print no error
            // and must leave the pause menu closed.
            Run("press Start", "down", "down", "press A", "press A", "press B", "press B");
            Assert.Equal("", Errors.ToString());
            Assert.DoesNotContain("- Resume -", ScreenLines);
            // The game is saved with the sword dropped and Gold at 7. After that, everything the
            // load should undo is changed: the sword is picked up, the calendar moves to 1137, and
            // the current player is kept so its replacement can be checked.
            Run("inventory", "drop", "close");
            Stats.Gold = 7;
            Run("press Start", "down", "press A", "press A");
            Run("activate Iron Sword");
            Game.Scene.Runtime.Calendar.SetDateTime(0, 20, 5, 1137);
            GameObject oldPlayer = Game.Player;

            Run("press Start", "down", "down", "press A");
            // The load preview shows the save's title and player, the time 09:30AM 1/01/1136 from
            // before the calendar change, and an image 1280 wide.
            Assert.Contains("~ Player Character - Save Game 1 ~", ScreenLines);
            Assert.Contains("FileDetails: Player Character", ScreenLines);
            Assert.Contains("09:30AM 1/01/1136", ScreenLines);
            Assert.Equal(1280, Game.Scene.Menu.FilePreviewImageDisplay.sprite.texture.width);
            Run("press A", "wait 1");

            Assert.Contains("Notification: Game Loaded!", ScreenLines);
            // Loading destroys the old player object, which Unity's object test then reads as
            // false, and builds exactly one new actor, to which the loader's PlayerTracker is
            // parented.
            Assert.False(oldPlayer);
            Assert.Equal(7, Stats.Gold);
            Assert.Same(Game.Player.transform, Game.Scene.Loader.PlayerTracker.transform.parent);
            Assert.Single(Game.Scene.Instances.ActorInstances);
            // The sword is back at z 293.30, one unit ahead of the unturned start at 292.30, where
            // the drop put it.
            Assert.Equal("(106.98, 60.60, 293.30)", Game.Find<Selectable>("Iron Sword").transform.position.ToString());
            Calendar calendar = Game.Scene.Runtime.Calendar;
            Assert.Equal(new[] { 30, 9, 1, 1136 }, new[] { calendar.Minute, calendar.Hour, calendar.Day, calendar.Year });
        }

        [Fact]
        public void NotificationsShowForTwoSeconds()
        {
            NewGame();
            // A notification made directly is still shown after "wait 99" and is gone after a
            // further "wait 2".
            Game.Player.GetComponentInChildren<NotificationManager>().Notify("Hello");
            Run("wait 99");
            Assert.Contains("Notification: Hello", ScreenLines);
            Run("wait 2");
            Assert.DoesNotContain("Notification: Hello", ScreenLines);
        }

        [Fact]
        public void ExitSwitchesThenQuitsAndBLeavesSettings()
        {
            // Without starting a game, "up" from the title menu selects Exit. Its screen offers
            // Resume, and a second A sets Game.Quit.
            Run("up", "press A");
            Assert.Contains("- Exit -", ScreenLines);
            Assert.Contains("Resume", ScreenLines);
            Assert.False(Game.Quit);
            Run("press A");
            Assert.True(Game.Quit);

            // A fresh Game gives a new title menu. The later presses reach Credits and then
            // Settings, where B returns to the active menu that still offers New Game.
            Game = new Game();
            Run("down", "down", "press A");
            Assert.Contains("- Credits -", ScreenLines);
            Run("down", "press A", "press B", "press A");
            Assert.Contains("- Settings -", ScreenLines);
            Assert.Contains("New Game", ScreenLines);
            Assert.True(Game.Scene.Menu.MenuActive);
            Run("press B", "down", "press A");
            Assert.Contains("Resume", ScreenLines);
        }
    }
}
