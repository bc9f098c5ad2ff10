namespace GrapeCity.Enterprise.Identity.Database.Models
{
    /// <summary>
    /// Base of every stored model: each one tells its business form.
    /// </summary>
    /// <typeparam name="TBizModel">Business model type.</typeparam>
    public abstract class BaseStorageModel<TBizModel> where TBizModel : class
    {
        /// <summary>
        /// Converts the stored model to its business model.
        /// </summary>
        public abstract TBizModel ToBizModel();
    }
}
