using UnityEngine;

namespace Framework.Gameplay
{
    // The icon over the player that fills while a control is being dropped.
    public class DropProgress : MonoBehaviour
    {
        [SerializeField] private GameObject _root;
        [SerializeField] private SpriteRenderer _icon;
        [SerializeField] private Transform _fill;

        private void Awake()
        {
            _root.SetActive(false);
        }

        public void SetProgress(Sprite sprite)
        {
            _icon.sprite = sprite;
        }

        // Shown only while the hold is under way.
        public void UpdateProgress(float value)
        {
            _fill.localScale = new Vector3(value, 1f, 1f);
            _root.SetActive(value > 0f && value < 1f);
        }
    }
}
