/*
 * Keeps named recurring jobs, each driven by its own System.Threading.Timer. StartJob runs a job
 * at once and then every interval, and TriggerJob runs it once more on the thread pool. Stop and
 * Resume switch all timers off and back on through the shared _stopped flag. Every run goes
 * through Run, whose per-job Running flag drops a run that overlaps one still in progress, so a
 * slow job skips ticks instead of piling them up.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Alvono.Forms.Interfaces;

namespace Alvono.Forms.Services
{
    /// <summary>
    /// The app's background jobs by name: each runs every interval once started, at once when triggered,
    /// never twice at the same time; Stop pauses all of them until Resume.
    /// </summary>
    public class BackgroundJobManager : IBackgroundJobManager
    {
        private readonly ConcurrentDictionary<string, Job> _jobs = new ConcurrentDictionary<string, Job>();
        private readonly ILogService _logService;
        private bool _stopped;

        public BackgroundJobManager(ILogService logService)
        {
            _logService = logService;
        }

        public void ScheduleJob(string name, Action action, Action onFinished = null, int intervalSeconds = 60, bool start = true)
        {
            // Task.Run moves the synchronous action onto the thread pool so it follows the same
            // async path as other jobs.
            ScheduleAsyncJob(name, () => Task.Run(action), onFinished, intervalSeconds, start);
        }

        public void ScheduleAsyncJob(string name, Func<Task> asyncAction, Action onFinished = null, int intervalSeconds = 60, bool start = true)
        {
            var job = new Job { Action = asyncAction, OnFinished = onFinished, Interval = TimeSpan.FromSeconds(intervalSeconds) };
            // The single-argument Timer constructor creates the timer idle, so nothing runs until
            // StartJob sets its due time and period. The task that Run returns is discarded by the
            // callback.
            job.Timer = new Timer(_ => Run(name, job));
            // Scheduling an existing name replaces the job and disposes the old timer. A run of
            // the old job already in progress still finishes, and the new job is not marked
            // started until StartJob runs.
            _jobs.AddOrUpdate(name, job, (_, old) => { old.Timer.Dispose(); return job; });
            if (start)
            {
                StartJob(name);
            }
        }

        public void StartJob(string name)
        {
            if (_jobs.TryGetValue(name, out var job))
            {
                // Started is set even while stopped, so Resume will start this job later. A due
                // time of zero runs it immediately; with intervalSeconds 0 the period is zero and
                // the timer fires only that once.
                job.Started = true;
                if (!_stopped)
                {
                    job.Timer.Change(TimeSpan.Zero, job.Interval);
                }
            }
        }

        public void TriggerJob(string name)
        {
            // Triggers are dropped for an unknown name or while stopped. A trigger that arrives
            // during a run is skipped by Run's guard.
            if (_jobs.TryGetValue(name, out var job) && !_stopped)
            {
                Task.Run(() => Run(name, job));
            }
        }

        public void Stop()
        {
            _stopped = true;
            foreach (var job in _jobs.Values)
            {
                // Stop does not wait for runs already under way.
                job.Timer.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        public void Resume()
        {
            _stopped = false;
            foreach (var job in _jobs.Values)
            {
                if (job.Started)
                {
                    job.Timer.Change(TimeSpan.Zero, job.Interval);
                }
            }
        }

        public void Dispose()
        {
            // After Dispose the timers are gone, so StartJob, Resume or TriggerJob-driven restarts
            // can no longer use them.
            Stop();
            foreach (var job in _jobs.Values)
            {
                job.Timer.Dispose();
            }
        }

        private async Task Run(string name, Job job)
        {
            // Sets Running from 0 to 1 atomically. If it was already 1, another run of this job is
            // active and this call returns at once.
            if (Interlocked.CompareExchange(ref job.Running, 1, 0) != 0)
            {
                return;
            }

            try
            {
                await job.Action();
                // OnFinished runs only when the action completed without an exception. Failures
                // are logged, not rethrown, because no caller awaits timer runs.
                job.OnFinished?.Invoke();
            }
            catch (Exception ex)
            {
                _logService?.Exception<BackgroundJobManager>($"Background job {name} failed", ex);
            }
            finally
            {
                // Cleared in finally so a failed run does not block all later runs.
                Interlocked.Exchange(ref job.Running, 0);
            }
        }

        /// <summary>
        /// Running is an int rather than a bool so Interlocked can switch it; 1 means a run is
        /// active.
        /// </summary>
        private class Job
        {
            public Func<Task> Action;
            public Action OnFinished;
            public TimeSpan Interval;
            public Timer Timer;
            public bool Started;
            public int Running;
        }
    }
}
