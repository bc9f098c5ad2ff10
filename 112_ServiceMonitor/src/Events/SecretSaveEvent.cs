namespace ServiceMonitor.Events
{
    public class SecretSavedEventArgs : EventArgs
    {
        /// <summary>
        /// "primary" for this node's cluster secret, "client" for the server's.
        /// </summary>
        public string Type { get; set; }

        public string Secret { get; set; }
    }

    /// <summary>
    /// Announces a secret that was made for a node, so its owner can write it to the settings.
    /// </summary>
    public class SecretSaveEvent
    {
        private static readonly SecretSaveEvent _singleton = new SecretSaveEvent();

        public static SecretSaveEvent GetSingleton() => _singleton;

        public event EventHandler<SecretSavedEventArgs> SecretSavedEvent;

        public void Raise(string type, string secret)
        {
            SecretSavedEvent?.Invoke(this, new SecretSavedEventArgs { Type = type, Secret = secret });
        }
    }
}
