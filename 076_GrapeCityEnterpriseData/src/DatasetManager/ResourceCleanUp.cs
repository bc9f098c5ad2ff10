/*
 * Gathers cleanup callbacks and runs them on Release, and Dispose throws unless a Release has
 * completed, so owners must call Release before disposing.
 */
namespace GrapeCity.Enterprise.Data.DatasetManager;

public sealed class ResourceCleanUp : IDisposable
{
    private bool _released;
    private object _lock = new object();
    private List<Action> cleanUps = new List<Action>();

    public ResourceCleanUp()
    {
    }

    public void Add(Action cleanUp)
    {
        if (cleanUp != null)
        {
            lock (_lock)
            {
                cleanUps.Add(cleanUp);
            }
        }
    }

    /// <summary>
    /// Runs callbacks in the order they were added. If one throws, the rest are skipped, the error
    /// is wrapped, and _released stays false, so a later Release reruns every callback from the
    /// start.
    /// </summary>
    public void Release()
    {
        if (_released)
        {
            return;
        }

        try
        {
            foreach (var action in cleanUps)
            {
                action();
            }
        }
        catch (Exception e)
        {
            throw new Exception("Failed to clean up reference resources.",e);
        }
        _released = true;
    }

    public void Dispose()
    {
        if (!_released)
        {
            throw new Exception("Reference resources not manually released.");
        }
    }
}
