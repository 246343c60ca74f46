using System;
using UnityEngine;

namespace BrireLor
{
    /// <summary>
    /// Each child of this object is a piece of the actor's apparrel, named by the item ID that
    /// wears it.
    /// </summary>
    public class ApparrelManager : MonoBehaviour
    {
        public int[] CurrentlyActiveIDs = new int[0];

        public void UpdateApparrel()
        {
            foreach (Transform piece in transform)
            {
                piece.gameObject.SetActive(Array.Exists(CurrentlyActiveIDs, id => id.ToString() == piece.name));
            }
        }
    }
}
