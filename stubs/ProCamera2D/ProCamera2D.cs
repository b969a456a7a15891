// Stand-in for the ProCamera2D camera package, written for this project: follow flags and a
// camera size that Zoom changes at once.
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    public enum EaseType { EaseInOut, EaseOut, EaseIn, Linear }

    public class ProCamera2D : MonoBehaviour
    {
        public bool FollowHorizontal = true;
        public bool FollowVertical = true;
        [SerializeField] private float _size = 5f;

        public static ProCamera2D Instance { get { return FindObjectOfType<ProCamera2D>(); } }

        public void Zoom(float amount, float duration = 1f, EaseType easeType = EaseType.EaseInOut)
        {
            _size += amount;
        }
    }
}
