using Newtonsoft.Json;

namespace Belrovan.Enterprise.DashboardWorker.Controllers
{
    /// <summary>
    /// Error body of a failed export, in the { "error": … } shape the server's dashboard API
    /// returns for its own export errors (executionErr_… codes).
    /// </summary>
    public class ErrReturnModel<T>
    {
        public ErrReturnModel(T error)
        {
            Error = error;
        }

        [JsonProperty("error")]
        public T Error { get; }
    }
}
