namespace CannonRun
{
    /// <summary>
    /// An object of a level part that LevelPart.Reset restores: Reset puts it back to its start,
    /// Init sets it up again.
    /// </summary>
    public interface ILevelObject
    {
        void Init();
        void Reset();
    }
}
