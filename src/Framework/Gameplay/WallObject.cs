/*
 * Blocks movement onto the wall's grid node from initialization until the wall is disabled, and
 * lets callers choose the wall's sprite and vertical offset with an integer code.
 */
namespace Framework.Gameplay
{
    using UnityEngine;

    public class WallObject : Actor
    {
        [SerializeField] private Sprite sptWall;
        [SerializeField] private Sprite sptHorizontalWall;
        [SerializeField] private Sprite sptVerticalNormalWall;
        [SerializeField] private Sprite sptVerticalEndWall, sptVerticalHalfWall;

        protected override void OnDisable()
        {
            base.OnDisable();

            NodeTransform.CurrentNode.Moveable = true;
        }

        public override void Initialize()
        {
            base.Initialize();

            NodeTransform.CurrentNode.Moveable = false;
        }

        /// <summary>
        /// Codes map to sprites and local heights: 0 is horizontal at 0.23, 1 is vertical end at
        /// 0.32, -1 is vertical normal at 0.32 and 2 is vertical half at 0.12. Any other code
        /// leaves the sprite and position unchanged.
        /// </summary>
        public void SetRenderer(int type)
        {
            if (type == 0)
            {
                Renderer.sprite = sptHorizontalWall;
                Renderer.transform.localPosition = new Vector3(0, 0.23f, 0);
            }
            else if (type == 1)
            {
                Renderer.sprite = sptVerticalEndWall;
                Renderer.transform.localPosition = new Vector3(0, 0.32f, 0);
            }
            else if (type == -1)
            {
                Renderer.sprite = sptVerticalNormalWall;
                Renderer.transform.localPosition = new Vector3(0, 0.32f, 0);
            }
            else if (type == 2)
            {
                Renderer.sprite = sptVerticalHalfWall;
                Renderer.transform.localPosition = new Vector3(0, 0.12f, 0);
            }
        }
    }
}
