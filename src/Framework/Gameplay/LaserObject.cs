/*
 * Blocks movement onto the laser's grid node from initialization until the laser is disabled, when
 * the node is made moveable again.
 */
namespace Framework.Gameplay
{
    public class LaserObject : Actor
    {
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
    }
}
