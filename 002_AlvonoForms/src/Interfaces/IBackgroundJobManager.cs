/*
 * Schedules named sync or async jobs with an interval in seconds, 60 by default, lets them be
 * triggered or started by name, and stops or resumes them.
 */
using System;
using System.Threading.Tasks;

namespace Alvono.Forms.Interfaces
{
    public interface IBackgroundJobManager : IDisposable
    {
        void ScheduleJob(string name, Action action, Action onFinished = null, int intervalSeconds = 60, bool start = true);
        void ScheduleAsyncJob(string name, Func<Task> asyncAction, Action onFinished = null, int intervalSeconds = 60, bool start = true);
        void TriggerJob(string name);
        void StartJob(string name);
        void Stop();
        void Resume();
    }
}
