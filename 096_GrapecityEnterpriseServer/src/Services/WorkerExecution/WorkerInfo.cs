/*
 * Tracks a worker's URL, specializations, last-seen time and in-progress task count. The time and
 * the count are updated atomically through Interlocked. WorkerInfoForJson is a settable mirror of
 * the same data, and Convert turns it back into a WorkerInfo. The last-seen time is held as UTC
 * ticks in a long so that Interlocked.Exchange can replace it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading;
using Grapecity.Enterprise.Server.Services;
using Grapecity.Enterprise.WorkerApp;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Grapecity.Enterprise.Server.Services.WorkerExecution
{
  public class WorkerInfo
  {
    public static WorkerInfo New(Uri uri, IEnumerable<string> specializations, string displayName = "anonymous-worker")
    {
      // Null specializations throw. Duplicate names collapse into one set entry.
      var specs = ImmutableHashSet<string>.Empty.Union(specializations ?? throw new ArgumentNullException(nameof(specializations)));
      // A new worker starts as seen now, with zero tasks.
      return new WorkerInfo(uri, DateTime.UtcNow, 0, displayName, specs);
    }

    internal static WorkerInfo Convert(WorkerInfoForJson worker)
    {
      // The constructor still throws if the JSON mirror lacks a URL or specializations.
      return new WorkerInfo(worker.Url, worker.LastSeen, worker.TasksInProgress, worker.DisplayName, worker.Specializations);
    }

    private WorkerInfo(Uri url, DateTime lastSeen, int tasksInProgress, string displayName, ImmutableHashSet<string> specializations)
    {
      Url = url ?? throw new ArgumentNullException(nameof(url));
      _lastSeen = lastSeen.Ticks;
      _tasksInProgress = tasksInProgress;
      // The URL text is used only when the display name is null. New passes "anonymous-worker"
      // unless told otherwise.
      DisplayName = displayName ?? url.ToString();
      Specializations = specializations ?? throw new ArgumentNullException(nameof(specializations));
    }

    public Uri Url { get; }

    private long _lastSeen;
    public DateTime LastSeen => new DateTime(_lastSeen, DateTimeKind.Utc);

    public void SetAlive()
    {
      Interlocked.Exchange(ref _lastSeen, DateTime.UtcNow.Ticks);
    }

    private int _tasksInProgress;
    public int TasksInProgress => _tasksInProgress;

    /// <summary>
    /// The delta is added atomically, so a negative value lowers the count.
    /// </summary>
    public void UpdateTasks(int delta)
    {
      Interlocked.Add(ref _tasksInProgress, delta);
    }

    public string DisplayName { get; set; }

    public ImmutableHashSet<string> Specializations { get; }
  }

  internal class WorkerInfoForJson
  {
    public Uri Url { get; set; }

    private long _lastSeen;
    public DateTime LastSeen { get => new DateTime(_lastSeen, DateTimeKind.Utc); set => _lastSeen = value.Ticks; }

    public int TasksInProgress { get; set; }

    public string DisplayName { get; set; }

    public ImmutableHashSet<string> Specializations { get; set; }
  }
}
