namespace Framework.Gameplay
{
    // Doors and goals: opened by the floor buttons linked to them.
    public interface IRequireButton
    {
        void AddRequiredButton(ButtonObject button);
    }
}
