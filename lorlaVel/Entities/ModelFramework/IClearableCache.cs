namespace lorlaVel.Entities.ModelFramework
{
    /// <summary>
    /// A component that holds a cache which can be emptied.
    /// </summary>
    public interface IClearableCache
    {
        void ClearCache();
    }
}
