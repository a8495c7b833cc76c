namespace CannonRun
{
    /// <summary>
    /// The visual object of a level object, set up for the object it shows.
    /// </summary>
    public interface IVisual
    {
        void Init(Moveable _moveable);
    }
}
