namespace Grapecity.Enterprise.WorkerApp
{
    /// <summary>
    /// Holds, per request scope, the caller's bearer token that the worker passes on to the server.
    /// </summary>
    public interface ITokenCache
    {
        void SetToken(string token);

        string GetToken();
    }

    internal class TokenCache : ITokenCache
    {
        private string _token;

        public void SetToken(string token)
        {
            _token = token;
        }

        public string GetToken()
        {
            return _token;
        }
    }
}
