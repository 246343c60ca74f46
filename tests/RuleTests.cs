/*
 * Checks single rules, often by calling components directly instead of typing commands. The rules
 * covered are container counts, the starting worn items, transfer icons, stamina limits, a dead
 * actor, pausing, notification kinds, world object registries and scrolling through the save list.
 * Each test starts from the same fresh title scene as the command scenarios.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace BrireLor.Tests
{
    /// <summary>
    /// The rules, branches and error paths that the jobs rest on.
    /// </summary>
    public class RuleTests : SceneTest
    {
        [Fact]
        public void ContainerCountsItemsAndDropsTheEntryAtZero()
        {
            // Removing 5 of an item held twice drops its entry instead of going negative. Removing
            // item 7, which the Chest does not hold, changes nothing, so only item 1 is left.
            Container chest = Game.Find<Container>("Chest");
            chest.AddItem(2, 2);
            chest.RemoveItem(2, 5, null);
            chest.RemoveItem(7, 1, null);
            Assert.Equal(new[] { 1 }, chest.Contents.Keys.ToArray());
            // An owned index counts the held entries in order, and an index past the end gives 0.
            Assert.Equal(1, chest.GetIDByOwnedIndex(0));
            Assert.Equal(0, chest.GetIDByOwnedIndex(1));
        }

        [Fact]
        public void TakingAnItemOffLeavesTheNewGameStartingItemsAsTheyAre()
        {
            NewGame();
            // Taking the sword off must not change the starting list that the new-game setup
            // reads, so running the setup again wears item 3 once more.
            Run("inventory", "use");
            Game.Scene.Loader.RunNewGameSetup();
            Assert.Equal(new[] { 3 }, Inventory.ApparrelManager.CurrentlyActiveIDs);
        }

        [Fact]
        public void TransferIconsShowWhatTheOtherSideWears()
        {
            NewGame();
            // A second actor is built from Statistics. Its PlayerRig child is switched on so that
            // GetComponentInChildren reaches its ApparrelManager, which is then set to wear item
            // 1.
            GameObject merchant = Game.Scene.Instances.InstantiateActor(new Statistics { FirstName = "Merchant" }).Value;
            merchant.transform.Cast<Transform>().First(child => child.name == "PlayerRig").gameObject.SetActive(true);
            merchant.GetComponentInChildren<ApparrelManager>().CurrentlyActiveIDs = new[] { 1 };
            Container goods = merchant.GetComponent<Container>();
            goods.AddItem(2, 1);
            goods.AddItem(1, 1);
            Inventory.OpenTransferMenu(goods);
            // Travel Cloak, item 1, gets [icon] because the merchant wears it, so transfer icons
            // follow the other side's worn list.
            Assert.Equal(new[] { "[selected]  Healing Potion    0.5  10  ", "[icon]  Travel Cloak    1.5  5  " }, Rows);
        }

        [Fact]
        public void TransferWithNothingOnTheSideShownMovesNothing()
        {
            NewGame();
            // With the Chest emptied, "use" after activating it must move nothing: the Chest stays
            // empty and the player keeps only item 3.
            Game.Find<Container>("Chest").Contents.Clear();
            Run("activate Chest", "use");
            Assert.Empty(Game.Find<Container>("Chest").Contents);
            Assert.Equal(new[] { 3 }, Inventory.Inventory.Contents.Keys.ToArray());
        }

        [Fact]
        public void StaminaStopsAtItsMaxAndSpentItStaggersAndStopsASprint()
        {
            NewGame();
            // Stamina that is already full stays at exactly 100 through "wait 5", and spending 100
            // brings it to exactly 0.
            Run("wait 5");
            Assert.Equal(100f, Stats.Stamina);
            Game.Player.GetComponent<StatisticsManager>().ExpendStamina(100f, true);
            Assert.Equal(0f, Stats.Stamina);
            // With no stamina a sprint does not start. The screen shows Stagger=True while the
            // Staggered stat stays false.
            Run("sprint");
            Assert.False(Motor.Sprinting);
            Assert.False(Stats.Staggered);
            Assert.Contains("Stagger=True", Game.Screen());
        }

        [Fact]
        public void ADeadActorIsNotAnimatedYetStillMoves()
        {
            NewGame();
            // With Alive false, the Animator is disabled and the screen has no InputVertical, yet
            // "move forward 10" still raises z by 0.20.
            Stats.Alive = false;
            Run("move forward 10");
            Assert.False(Game.Player.GetComponent<Animator>().enabled);
            Assert.Equal("(106.98, 60.60, 292.50)", Game.Player.transform.position.ToString());
            Assert.DoesNotContain("InputVertical", Game.Screen());
        }

        [Fact]
        public void AnOpenMenuDisconnectsThePlayerUntilResumed()
        {
            NewGame();
            // While the game is paused, stamina set to 50 stays at 50 through "wait 10" and the
            // Motor is disabled. After A resumes, "wait 9" adds 1.
            Run("press Start");
            Stats.Stamina = 50f;
            Run("wait 10");
            Assert.Equal(50f, Stats.Stamina);
            Assert.False(Motor.enabled);
            Run("press A", "wait 9");
            Assert.Equal(51f, Stats.Stamina, 3);
        }

        [Fact]
        public void BigAndDebugNotificationsShowNoText()
        {
            NewGame();
            NotificationManager notifications = Game.Player.GetComponentInChildren<NotificationManager>();
            // A debug notification puts no line on screen. Passing true as the third argument
            // shows a BigNotification line instead of the normal one.
            notifications.Notify("Quiet", debug: true);
            Assert.DoesNotContain("Notification: Quiet", ScreenLines);
            notifications.Notify("Loud", "", true);
            Assert.Contains("BigNotification: !", ScreenLines);
            Assert.DoesNotContain("Notification: Loud", ScreenLines);
        }

        [Fact]
        public void WorldObjectsKeepTheirSavedIDAndClearingEmptiesTheRegistries()
        {
            NewGame();
            InstanceManager instances = Game.Scene.Instances;
            // A world object made from saved data keeps its WorldObjectInstanceID, takes its name
            // from FriendlyName and its yaw from RotationY, while an unknown ID gives null.
            instances.InstantiateWorldObject(new WorldObject { WorldObjectInstanceID = "saved-1", FriendlyName = "Old Apple", DroppableKey = "Drop_Apple", PositionX = 1f, RotationY = 90f });
            GameObject apple = instances.GetWorldObjectInstanceByID("saved-1");
            Assert.Equal("Old Apple", apple.GetComponent<Selectable>().Name);
            Assert.Equal(90f, apple.transform.eulerAngles.y, 3);
            Assert.Null(instances.GetWorldObjectInstanceByID("missing"));

            GameObject player = Game.Player;
            // ClearAndUnload is checked only after "wait 1". By then the player and the apple read
            // as destroyed, and all four registries are empty.
            instances.ClearAndUnload();
            Run("wait 1");
            Assert.False(player);
            Assert.False(apple);
            Assert.Empty(instances.ActorInstances.Concat(instances.WorldObjectInstances));
            Assert.Empty(instances.ActorInstanceIDs.Concat(instances.WorldObjectInstanceIDs));
        }

        [Fact]
        public void TheSaveListScrollsRoundAndBLeavesIt()
        {
            NewGame();
            // After two saves the load list is opened. "up" from the first row wraps to the other
            // save, "down" comes back, and B returns to the Load Game menu with no save row shown.
            Run("press Start", "down", "press A", "press A");
            Run("press Start", "down", "press A", "press A");
            Run("press Start", "down", "down", "press A");
            string first = ScreenLines.Single(line => line.StartsWith("~"));
            Run("up");
            string last = ScreenLines.Single(line => line.StartsWith("~"));
            Assert.NotEqual(first, last);
            Run("down");
            Assert.Equal(first, ScreenLines.Single(line => line.StartsWith("~")));
            Run("press B");
            Assert.DoesNotContain(ScreenLines, line => line.Contains("Save Game 1"));
            Assert.Contains("- Load Game -", ScreenLines);
        }
    }
}
