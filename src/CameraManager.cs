using UnityEngine;

namespace BrireLor
{
    /// <summary>
    /// Points at the player's camera object, the view that the pause screen capture renders.
    /// </summary>
    public class CameraManager : MonoBehaviour
    {
        public GameObject ActiveCamera;
    }
}
