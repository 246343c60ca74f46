using UnityEngine;

namespace BrireLor
{
    /// <summary>
    /// Marks an item that goes into equipment slots: which slots take it, and the techniques it
    /// can be used with, each the name of an Animator trigger.
    /// </summary>
    public class Equipable : MonoBehaviour
    {
        public bool Left;
        public bool Right;
        public bool Ability;
        public string[] Techniques = new string[0];
    }
}
