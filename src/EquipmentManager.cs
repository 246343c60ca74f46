using System.Collections.Generic;
using UnityEngine;

namespace BrireLor
{
    /// <summary>
    /// Left, right and ability slots (0, 1, 2), each a list of equipment with one item current and
    /// one of that item's techniques chosen; using a slot plays the technique on the actor's
    /// Animator.
    /// </summary>
    public class EquipmentManager : MonoBehaviour
    {
        public Animator Animator;

        List<Equipable>[] slots = { new List<Equipable>(), new List<Equipable>(), new List<Equipable>() };
        int[] equipIndices = new int[3];
        int[] techniqueIndices = new int[3];

        public void AddEquipmentToSlots(GameObject item)
        {
            Equipable equipable = item.GetComponent<Equipable>();
            if (equipable.Left) { slots[0].Add(equipable); }
            if (equipable.Right) { slots[1].Add(equipable); }
            if (equipable.Ability) { slots[2].Add(equipable); }
        }

        public void NextLeftEquip() { NextEquip(0); }
        public void NextRightEquip() { NextEquip(1); }
        public void NextAbilityEquip() { NextEquip(2); }
        public void NextLeftTechnique() { NextTechnique(0); }
        public void NextRightTechnique() { NextTechnique(1); }
        public void NextAbilityTechnique() { NextTechnique(2); }
        public void UseLeft() { Use(0); }
        public void UseRight() { Use(1); }
        public void UseAbility() { Use(2); }

        // Cycles to the slot's next item, wrapping to the first; the new item starts on its first
        // technique.
        void NextEquip(int slot)
        {
            if (slots[slot].Count == 0) { return; }
            equipIndices[slot] = (equipIndices[slot] + 1) % slots[slot].Count;
            techniqueIndices[slot] = 0;
        }

        void NextTechnique(int slot)
        {
            if (slots[slot].Count == 0) { return; }
            techniqueIndices[slot] = (techniqueIndices[slot] + 1) % slots[slot][equipIndices[slot]].Techniques.Length;
        }

        // An empty slot does nothing.
        void Use(int slot)
        {
            if (slots[slot].Count == 0) { return; }
            Animator.SetTrigger(slots[slot][equipIndices[slot]].Techniques[techniqueIndices[slot]]);
        }
    }
}
