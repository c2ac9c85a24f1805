/*
 * Base for a job that runs a subclass's DoWork and then DoFinish on a thread-pool task, exposing
 * InProgress as a bindable property. Start refuses while InProgress is set, and it turns any
 * exception into a failed BaseResult instead of throwing. Stop calls DoFinish and clears
 * InProgress, and reports that nothing is running when the flag is clear. Subclasses report
 * progress through OnProgress, which appends to a list on the main thread; callers read that list
 * with GetProgressEvents.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alvono.Base;
using Alvono.Forms.Interfaces;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Mobile.Base;


namespace Lantetec.Domain.Services
{
    public abstract class BaseBackgroundTask<TEventArgs> : BindableBase, IBaseBackgroundTask
         
	{

        protected ILogService _logService;

        protected IMainThreadService _mainThreadService;

        private bool _inProgress;

        private int _intervalInSecond;

        /// <summary>
        /// This list is only appended to from the main thread through OnProgress, so bound UI sees
        /// the changes on its own thread.
        /// </summary>
        private IList<TEventArgs> _progressEvents = new List<TEventArgs>();

        private bool _startImmediately = true;

        private bool _isCanceled;

        private Action<object> _finishedAction;

		public BaseBackgroundTask(ILogService logService, IMainThreadService mainThreadService)
		{
            _logService = logService;
            _mainThreadService = mainThreadService;
		}

		private IList<TEventArgs> ProgressEvents
		{
			get => _progressEvents;
			set
			{
				// Reference equality: assigning the same list instance raises no notification.
				if (Equals(ProgressEvents, value))
				{
					return;
				}

				_progressEvents = value;
				RaisePropertyChanged(nameof(ProgressEvents));
			}
		}

        /// <summary>
        /// This is a direct cast, so T must be TEventArgs; IList is invariant, so any other T
        /// throws InvalidCastException.
        /// </summary>
        public IList<T> GetProgressEvents<T>()
        {
            return (IList<T>)ProgressEvents;
        }

		public bool InProgress
		{
			get => _inProgress;
			private set
			{
				if (_inProgress == value)
				{
					return;
				}

				_inProgress = value;
				RaisePropertyChanged(nameof(InProgress));
			}
		}

		public int IntervalInSecond
		{
			get => _intervalInSecond;
			set
			{
				if (_intervalInSecond == value)
				{
					return;
				}

				_intervalInSecond = value;
				RaisePropertyChanged(nameof(IntervalInSecond));
			}
		}

		public bool StartImmediately
		{
			get => _startImmediately;
			set
			{
				if (_startImmediately == value)
				{
					return;
				}

				_startImmediately = value;
				RaisePropertyChanged(nameof(StartImmediately));
			}
		}

		public bool IsCanceled
		{
			get => _isCanceled;
			set
			{
				if (_isCanceled == value)
				{
					return;
				}

				_isCanceled = value;
				RaisePropertyChanged(nameof(IsCanceled));
			}
		}

		protected Action<object> FinishedAction
		{
			get => _finishedAction;
			private set
			{
				if (Equals(FinishedAction, value))
				{
					return;
				}

				_finishedAction = value;
				RaisePropertyChanged(nameof(FinishedAction));
			}
		}

        protected virtual void OnProgress(TEventArgs e)
        {
            // The add is only queued, so an event reported just before the work ends may appear in
            // the list after Start has returned.
            _mainThreadService.BeginInvokeOnMainThread(() =>
            {
                ProgressEvents.Add(e);
            });
            
        }
  
		public abstract Task DoWork();

        public async Task<BaseResult> Start()
        {
            var result = new BaseResult();
            try
            {
                // A second Start during a run returns Success false with a message instead of
                // starting another run.
                if (InProgress)
                {
                    result.Success = false;
                    result.Message = $"Task is running";
                }
                else
                {
                    InProgress = true;
                    // Awaiting the Task.Run makes sure result is filled in by the inner block
                    // before it is returned.
                    await Task.Run(async () =>
                    {
                        try
                        {
                            await DoWork();
                            // DoFinish runs only when DoWork completes without throwing.
                            await DoFinish();
                            result.Success = true;
                        }
                        catch (Exception e)
                        {
                            _logService?.Exception<BaseBackgroundTask<TEventArgs>>(this, e);
                            result.Success = false;
                            result.Message = e.Message;
                        }
                        finally
                        {
                            // The flag is cleared in finally, so a failed run can be started
                            // again.
                            InProgress = false;
                        }
                    });         
                }
            }
            catch (Exception e)
            {
                // This catches failures outside the inner block, such as property-change handlers
                // throwing when InProgress is set.
                _logService?.Exception<BaseBackgroundTask<TEventArgs>>(this, e);
                result.Success = false;
                result.Message = e.Message;
            }

            return result;
        }

		public abstract Task DoFinish();

		public async Task<BaseResult> Stop()
		{
			var result = new BaseResult();
			try
			{
                if (InProgress)
                {
					// DoFinish is called here while the work started by Start may still be
					// running; the two can overlap.
					await DoFinish();

                    result.Success = true;
					InProgress = false;
                }
                else
                {
                    // Success is not set on this path and keeps whatever value BaseResult starts
                    // with.
                    result.Message = "Task is not running.";
                }
			}
			catch (Exception e)
			{
                _logService?.Exception<BaseBackgroundTask<TEventArgs>>(this, e);
				result.Success = false;
				result.Message = e.Message;
			}

			return result;
		}
	}
}
