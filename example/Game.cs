/*
 * Turns text commands into engine input and reports the result as text. Execute splits a line into
 * a verb and an argument, handles input-level verbs itself through Input, Engine and Hold, and
 * passes any other verb to ExecutePlayerCommand, which needs a player and acts on its
 * InventoryManager and Motor. Each command runs its own number of frames, so Screen reports the
 * state after them. Screen walks the active objects, printing each inventory row on one line, then
 * lists the selectables, the player's pose and the Animator values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace BrireLor.Example
{
    /// <summary>
    /// Plays the engine's part for the scene: turns typed commands into input, runs frames and
    /// tells what the screen shows.
    /// </summary>
    public class Game
    {
        public Scene Scene = new Scene();
        public bool Quit;

        public Game()
        {
            // Quitting through the application sets the same flag as the quit command, so the next
            // Execute returns false.
            Application.quitting += () => Quit = true;
            // One frame runs before any command, so the first screen Program prints already shows
            // the scene after an update.
            Engine.RunFrame();
        }

        public GameObject Player
        {
            // Gives a plain null whenever the runtime's player instance tests false, so callers
            // can check with == null.
            get { return Scene.Runtime.PlayerActorInstance ? Scene.Runtime.PlayerActorInstance : null; }
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++) { Engine.RunFrame(); }
        }

        /// <summary>
        /// Carries out one command line; returns false once the game is to stop.
        /// </summary>
        public bool Execute(string line)
        {
            // Runs of spaces are dropped and the argument is rebuilt with single spaces, so "press
            // Jump  A" reaches Input as the button name "Jump A".
            string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) { return !Quit; }
            string argument = words.Length > 1 ? string.Join(" ", words.Skip(1)) : "";
            switch (words[0])
            {
                case "press": Hold(() => Input.SetButton(argument, true), () => Input.SetButton(argument, false)); break;
                case "up": Hold(() => Input.SetAxis("D-Pad Vertical", 1f), () => Input.SetAxis("D-Pad Vertical", 0f)); break;
                case "down": Hold(() => Input.SetAxis("D-Pad Vertical", -1f), () => Input.SetAxis("D-Pad Vertical", 0f)); break;
                case "right": Hold(() => Input.SetAxis("D-Pad Horizontal", 1f), () => Input.SetAxis("D-Pad Horizontal", 0f)); break;
                // A missing or non-numeric count makes int.Parse throw before any frame runs;
                // Program catches it and prints the message.
                case "wait": Frames(int.Parse(argument)); break;
                case "quit": Quit = true; break;
                default:
                    if (Player == null) { Console.WriteLine("There is no player yet: start a game first."); }
                    else if (!ExecutePlayerCommand(words[0], argument)) { Console.WriteLine("Unknown command: " + line); }
                    break;
            }
            return !Quit;
        }

        bool ExecutePlayerCommand(string command, string argument)
        {
            InventoryManager inventory = Player.GetComponent<InventoryManager>();
            Motor motor = Player.GetComponent<Motor>();
            string[] words = argument.Split(' ');
            switch (command)
            {
                case "inventory": inventory.OpenInventoryScreen(); break;
                case "close":
                    if (inventory.TransferScreenOpen) { inventory.CloseTransferScreen(); }
                    else { inventory.CloseInventoryScreen(); }
                    break;
                case "arrow":
                    if (argument == "up") { Hold(() => inventory.UpArrowInputNewState = true, () => inventory.UpArrowInputNewState = false); }
                    else { Hold(() => inventory.DownArrowInputNewState = true, () => inventory.DownArrowInputNewState = false); }
                    // Hold has already run two frames, so these cases return here and skip the
                    // extra frame that the break cases get at the end.
                    return true;
                case "use": Hold(() => inventory.ActivateInputNewState = true, () => inventory.ActivateInputNewState = false); return true;
                case "drop": Hold(() => inventory.DropInputNewState = true, () => inventory.DropInputNewState = false); return true;
                case "next": inventory.NextIndex(); break;
                case "previous": inventory.PreviousIndex(); break;
                // Index 0 is the top row, as InventoryRowsShown orders them; an index past the end
                // throws and Program prints the message.
                case "click": InventoryRowsShown(inventory)[int.Parse(argument)].Activate(); break;
                // activate hands the selectable the player's inventory, while interact below hands
                // it null; both throw through Find when no active object has that name.
                case "activate": Find<Selectable>(argument).Activate(inventory); break;
                case "interact": Find<Selectable>(argument).Activate(null); break;
                case "move":
                    // The first word picks the flag and the second the frame count: move left 10
                    // sets DriveLeft, runs 10 frames, clears it and stops the motor.
                    Action<bool> drive = DriveFlag(motor, words[0]);
                    drive(true);
                    Frames(int.Parse(words[1]));
                    drive(false);
                    motor.Stop();
                    return true;
                case "sprint": motor.StartSprint(); break;
                case "stop":
                    motor.Sprinting = false;
                    motor.Stop();
                    break;
                case "mount": motor.StartUsingStation(Find<Station>(argument)); break;
                case "dismount": motor.StopUsingStation(motor.TargetStation); break;
                // Only an exact left or right picks a hand; any other word or none picks the
                // ability method, so equip right calls NextRightEquip.
                case "equip": Side(words[0], motor.NextLeftEquip, motor.NextRightEquip, motor.NextAbilityEquip); break;
                case "technique": Side(words[0], motor.NextLeftTechnique, motor.NextRightTechnique, motor.NextAbilityTechnique); break;
                case "attack": Side(words[0], motor.UseLeft, motor.UseRight, motor.UseAbility); break;
                default: return false;
            }
            // Verbs that acted directly, not through Hold or move, get one frame here so their
            // effects reach the next Screen.
            Engine.RunFrame();
            return true;
        }

        // The input is held for one frame, then let go for one
        void Hold(Action press, Action release)
        {
            press();
            Engine.RunFrame();
            release();
            Engine.RunFrame();
        }

        static void Side(string side, Action left, Action right, Action ability)
        {
            (side == "left" ? left : side == "right" ? right : ability)();
        }

        static Action<bool> DriveFlag(Motor motor, string direction)
        {
            switch (direction)
            {
                case "forward": return on => motor.DriveForward = on;
                case "backward": return on => motor.DriveBackward = on;
                case "left": return on => motor.DriveLeft = on;
                case "right": return on => motor.DriveRight = on;
                case "rotateleft": return on => motor.DriveRotateLeft = on;
                default: return on => motor.DriveRotateRight = on;
            }
        }

        // Rows in the order they are shown, top first
        static List<InventoryRow> InventoryRowsShown(InventoryManager inventory)
        {
            // Inactive rows are skipped and a larger world y comes first, so of rows at y 200, 180
            // and 160 the one at 200 is index 0.
            return inventory.InventoryRowArea.transform.Cast<Transform>().Where(row => row.gameObject.activeSelf).OrderByDescending(row => row.position.y).Select(row => row.GetComponent<InventoryRow>()).ToList();
        }

        public T Find<T>(string name) where T : Component
        {
            // The first match in Engine.Objects wins; objects under an inactive parent, such as
            // templates under the inactive holders, never match.
            GameObject found = Engine.Objects.FirstOrDefault(o => o.activeInHierarchy && o.name == name && o.GetComponent<T>() != null);
            if (found == null) { throw new ArgumentException("Nothing named " + name + " is in the world."); }
            return found.GetComponent<T>();
        }

        /// <summary>
        /// The texts of the active Text components (a row's on one line), the bars and pictures
        /// shown, what can be selected, the player's position and the Animator's values.
        /// </summary>
        public string Screen()
        {
            StringBuilder screen = new StringBuilder();
            foreach (GameObject root in Engine.Objects.Where(o => o.transform.parent == null && o.activeSelf))
            {
                Describe(root, screen, null);
            }
            List<string> selectables = Engine.Objects.Where(o => o.activeInHierarchy && o.GetComponent<Selectable>() != null).Select(o => o.name).ToList();
            screen.AppendLine("World: " + string.Join(", ", selectables));
            if (Player != null)
            {
                Transform body = Player.transform;
                // Invariant culture fixes the decimal point; a facing of 90.456 prints as 90.46
                // and 90 as 90.
                screen.AppendLine(string.Format(CultureInfo.InvariantCulture, "Player: {0} facing {1:0.##}", body.position, body.eulerAngles.y));
                Animator animator = Player.GetComponent<Animator>();
                screen.AppendLine("Animator: " + string.Join(", ", animator.Values.Select(v => v.Key + "=" + Convert.ToString(v.Value, CultureInfo.InvariantCulture))));
            }
            return screen.ToString();
        }

        /// <summary>
        /// Outside a row, each enabled Text, Image or Slider becomes its own line; for an
        /// InventoryRow, row is the list being filled, and every part in the row's active subtree
        /// is gathered and written as one line after its children.
        /// </summary>
        static void Describe(GameObject shown, StringBuilder screen, List<string> row)
        {
            List<string> parts = row ?? new List<string>();
            Text text = shown.GetComponent<Text>();
            Image image = shown.GetComponent<Image>();
            Slider slider = shown.GetComponent<Slider>();
            // Inside a row, or when the text already holds the object's name or the object is a
            // clone, the bare text is used; otherwise Health showing 100 prints as Health: 100.
            if (text != null && text.enabled) { parts.Add(row != null || text.text.Contains(shown.name) || shown.name.EndsWith("(Clone)") ? text.text : shown.name + ": " + text.text); }
            if (image != null && image.enabled) { parts.Add("[" + shown.name + "]"); }
            if (slider != null && slider.enabled) { parts.Add(shown.name + " " + slider.value.ToString(CultureInfo.InvariantCulture)); }
            bool isRow = row == null && shown.GetComponent<InventoryRow>() != null;
            if (row == null && !isRow)
            {
                foreach (string part in parts) { screen.AppendLine(part); }
                // Outside rows the parts are written at once, and children get null so each starts
                // its own list.
                parts = null;
            }
            foreach (Transform child in shown.transform)
            {
                if (child.gameObject.activeSelf) { Describe(child.gameObject, screen, parts); }
            }
            // Parts are joined with two spaces in hierarchy order; for Scene's rows, that puts the
            // selected image before the name, quantity, weight, value and condition texts.
            if (isRow) { screen.AppendLine(string.Join("  ", parts)); }
        }
    }
}
