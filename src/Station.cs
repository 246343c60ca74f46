using UnityEngine;
using UnityEngine.Events;

namespace BrireLor
{
    /// <summary>
    /// Fixed seat or station: MountingAnchor is where the mounted actor is placed, and
    /// MountingAnimationID selects the mount animation.
    /// </summary>
    public class Station : MonoBehaviour
    {
        public Transform MountingAnchor;
        public int MountingAnimationID;
        public UnityEvent StartMounting;
        public UnityEvent EndMounting;
        public int CameraX;
        public int CameraY;

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
