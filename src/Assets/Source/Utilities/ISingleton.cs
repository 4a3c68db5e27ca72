namespace Assets.Source.Utilities
{
    /// <summary>
    /// A master that keeps one instance of itself.
    /// </summary>
    public interface ISingleton
    {
        void singleton();
    }
}
