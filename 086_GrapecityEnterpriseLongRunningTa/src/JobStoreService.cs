/*
 * Keeps live jobs in a dictionary keyed by access key, and gives each job a disposal deadline 120
 * seconds after its last access. Register adds a job together with its deadline, and every lookup
 * through PeekJob renews that deadline. A loop started in the constructor sweeps expired keys
 * every 60 seconds and cancels the jobs it removes. Both collections are only changed under _lock,
 * and every stored key is expected to have a disposal entry.
 */
using Microsoft.AspNetCore.Http;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;


namespace Grapecity.Enterprise.LongRunningTask {
    internal class JobStoreService : IJobStore, IDisposable {
        private readonly Task _jobDisposalTask;
        private readonly object _lock = new object();
        private readonly IDictionary<string, UserJob> _jobs = new Dictionary<string, UserJob>();
        private long _taskGenSeq = 20000L;
        private readonly ConcurrentDictionary<string, DateTime> _disposalQueue = new ConcurrentDictionary<string, DateTime>();
        private readonly CancellationTokenSource _cts = new CancellationTokenSource();

        public static readonly TimeSpan DisposeIfNotAccessedAfter = TimeSpan.FromSeconds(120);
        private static readonly TimeSpan DisposeInterval = TimeSpan.FromSeconds(60);

        public JobStoreService() {
            // Once Dispose cancels _cts, either the check at the top of the loop or the delay
            // throws, and the loop ends.
            _jobDisposalTask = Task.Run(async () => {
                while(true) {
                    var token = _cts.Token;
                    token.ThrowIfCancellationRequested();

                    ProcessDisposalQueue();

                    await Task.Delay(DisposeInterval, token);
                }
            });
        }
        public async Task RespondOrQueue<T>(LRTSettings settings, Func<string, CancellationToken, Action<string, bool>, Task<T>> taskBody, Func<T, HttpResponse, Task> respondResult, Func<Exception, HttpResponse, Task> respondError, HttpResponse response) {
            if (taskBody == null) throw new ArgumentException("taskBody");
            if (respondResult == null) throw new ArgumentException("respondResult");

            var job = UserJob.CreateUserJob(settings, taskBody, respondResult, respondError);

            await response.RespondOrQueue(job, this);
        }

        private string newJobId() {
            return Guid.NewGuid().ToString();
        }
        public string Register(UserJob job) {
            lock(_lock) {
                var id = job.Id;
                _jobs.Add(id, job);
                // Keys are fresh GUIDs, so an existing disposal entry for a new key means the
                // state is broken. A duplicate key would already have thrown in Dictionary.Add.
                _disposalQueue.AddOrUpdate(id, DateTime.Now.Add(DisposeIfNotAccessedAfter), (i, value) => throw new InvalidOperationException("Unexpected disposal ticket update"));
                return id;
            }
        }
        public UserJob PeekJob(string jobKey) {
            lock(_lock) {
                if(_jobs.TryGetValue(jobKey, out var job)) {
                    // A found job's deadline is reset to now plus 120 seconds. An unknown key
                    // returns null and leaves the queue unchanged.
                    _disposalQueue.AddOrUpdate(jobKey, DateTime.Now.Add(DisposeIfNotAccessedAfter), (id, value) => DateTime.Now.Add(DisposeIfNotAccessedAfter));
                }
                return job;
            }
        }

        public void TryUpdateJobDisposeTime(string jobKey) {
            PeekJob(jobKey);
        }

        public string UpdateAccessKey(string previousJobKey) {
            lock(_lock) {
                // The job is moved under a new GUID key with a fresh deadline, and the old key
                // stops resolving. The job's own Id does not change.
                if(_jobs.TryGetValue(previousJobKey, out var job) && _jobs.Remove(previousJobKey)) {
                    var newJobKey = newJobId();
                    _jobs.Add(newJobKey, job);

                    if(!_disposalQueue.TryRemove(previousJobKey, out var _)) {
                        throw new InvalidOperationException("Invalid state: tried to remove job, but it is not registered for disposal.");
                    }

                    _disposalQueue.AddOrUpdate(newJobKey, DateTime.Now.Add(DisposeIfNotAccessedAfter), (id, value) => DateTime.Now.Add(DisposeIfNotAccessedAfter));
                    return newJobKey;
                }
                throw new InvalidOperationException("Trying to update job key but it doesn't exist.");
            }
        }

        public UserJob RemoveJob(string jobKey) {
            lock(_lock) {
                if(_jobs.TryGetValue(jobKey, out var job)) {
                    _jobs.Remove(jobKey);
                    // Returns null for an unknown key. The job is not cancelled here.
                    if(!_disposalQueue.TryRemove(jobKey, out var _)) {
                        throw new InvalidOperationException("Invalid state: tried to remove job, but it is not registered for disposal.");
                    }
                }
                return job;
            }
        }

        public UserJob[] GetAllJobs() {
            return _jobs.Values.ToArray();
        }

        private void ProcessDisposalQueue() {
            lock(_lock)
            {
                // The expired keys are copied into a list first because the loop removes queue
                // entries. PeekJob and RemoveJob re-enter _lock, which C# locks allow on the same
                // thread.
                foreach(var pair in _disposalQueue.Where(kvp => kvp.Value < DateTime.Now).Select(kvp=>kvp.Key).ToList()) {
                    // This lookup renews the deadline, so a job that is kept below is only checked
                    // again 120 seconds or more later.
                    var job = PeekJob(pair);
                    // The sweep never removes a job that is still sending its result, or one whose
                    // Meta contains 'JobType=CotCalculation'. An untouched job last read at 0 s is
                    // removed by the first sweep after 120 s, which falls between 120 and 180 s.
                    if(job.Status != LRTJobStatus.TransmittingResult) {
                        if(string.IsNullOrEmpty(job.Settings.Meta) || !job.Settings.Meta.Contains("JobType=CotCalculation")) {
                            RemoveJob(pair);
                            job.CancelIfRunning();
                        }
                    }
                }
            }
        }

        public void Dispose() {
            _cts.Cancel();
        }
    }
}
