using UnityEngine;
using UnityEngine.UI;

namespace Framework.Gameplay
{
    public class DropControlObject : Actor 
    {
        // reference to the drop button
        public Button Button { get; set; }

        // reference to the pick up button
        public Button PickButton { get; set; }

        public Sprite Sprite
        {
            // Reads and writes the renderer's sprite directly; no separate value is kept.
            get { return Renderer.sprite; } 
            set { Renderer.sprite = value; }
        }
    }
}
