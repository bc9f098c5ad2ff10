namespace GrapeCity.Enterprise.Identity.Database.Initializer
{
    /// <summary>
    /// Storage reviser
    /// </summary>
    public interface IStorageReviser
    {
        /// <summary>
        /// Revise storage data.
        /// </summary>
        void Revise();
    }
}
