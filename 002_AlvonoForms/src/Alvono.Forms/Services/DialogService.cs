using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alvono.Base.Base.Enums;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.Forms.Models;
using Alvono.Forms.ViewModels.Modal;
using Xamarin.Forms;

namespace Alvono.Forms.Services
{
    /// <summary>
    /// Alerts, toasts, input and select modals, and progress dialogs. Platform alerts and toasts
    /// are sent to the main thread through IMainThreadService.
    /// </summary>
    public class DialogService : IDialogService
    {
        readonly IMainThreadService _mainThreadService;
        readonly ILocalizer _localizer;
        readonly ILogService _logService;
        readonly INavigationService _navigationService;
        readonly CommandFactory _commandFactory;

        public DialogService(IMainThreadService mainThreadService,
            ILocalizer localizer,
            ILogService logService,
            INavigationService navigationService,
            CommandFactory commandFactory)
        {
            _mainThreadService = mainThreadService;
            _localizer = localizer;
            _logService = logService;
            _navigationService = navigationService;
            _commandFactory = commandFactory;
        }

        /// <summary>
        /// Shows a modal detail page with a close button
        /// </summary>
        /// <param name="message">Detail content</param>
        /// <param name="title">Dialog Title</param>
        public Task Detail(string message, string title)
        {
            return _navigationService.ShowModalPage<DetailViewModel>(x =>
            {
                x.Message = message;
                x.DialogTitle = title;
            });
        }

        /// <summary>
        /// Shows a short alert, does not wait for the user to press "OK"
        /// </summary>
        /// <returns>The task.</returns>
        /// <param name="message">Message.</param>
        /// <param name="title">Title.</param>
        /// <param name="buttonText">Button text.</param>
        public Task Message(string message, string title = "", string buttonText = "")
        {
            // This is logged before defaults are filled in, so an empty title still appears empty
            // in the log.
            _logService.Information(this, $"msg: {message}, title: {title}", nameof(Message));
            // Only the empty string selects the localized default. A null title or button text is
            // passed on to DisplayAlert unchanged.
            if (title == "")
            {
                title = _localizer.Translate("Message");
            }
            if (buttonText == "")
            {
                buttonText = _localizer.Translate("OK");
            }
            return _mainThreadService.BeginInvokeOnMainThreadAsync(() => Application.Current.MainPage.DisplayAlert(title, message, buttonText));
        }

        /// <summary>
        /// Shows a short alert, does not wait for the user to press "OK"
        /// </summary>
        /// <returns>The task.</returns>
        /// <param name="messageKey">Message.</param>
        /// <param name="titleKey">Title.</param>
        /// <param name="buttonTextKey">Button text.</param>
        public Task MessageTranslated(string messageKey, string titleKey = "Message", string buttonTextKey = "OK")
        {
            // All keys are translated here. If a translation comes back empty, Message falls back
            // to its own localized defaults.
            return Message(_localizer.Translate(messageKey), _localizer.Translate(titleKey), _localizer.Translate(buttonTextKey));
        }

        /// <summary>
        /// Shows a question
        /// </summary>
        /// <returns>The confirm.</returns>
        /// <param name="message">Message.</param>
        /// <param name="title">Title.</param>
        /// <param name="yesText">Yes text.</param>
        /// <param name="noText">No text.</param>
        public Task<bool> Confirm(string message, string title = "", string yesText = "", string noText = "")
        {
            // As in Message, only the empty string selects the localized Confirmation/Yes/No
            // texts.
            if (title == "")
            {
                title = _localizer.Translate("Confirmation");
            }
            if (yesText == "")
            {
                yesText = _localizer.Translate("Yes");
            }
            if (noText == "")
            {
                noText = _localizer.Translate("No");
            }
            // The awaiting invoke makes the returned task carry the user's answer. The result is
            // logged only after the user answers.
            return _mainThreadService.InvokeOnMainThreadAsync(async () =>
            {
                bool result = await Application.Current.MainPage.DisplayAlert(title, message, yesText, noText);
                _logService.Information(this, $"msg: {message}, title: {title}, result: {result}", nameof(Confirm));
                return result;
            });
        }

        /// <summary>
        /// Shows a long notification
        /// </summary>
        /// <param name="message">Message.</param>
        public void ToastLong(string message)
        {
            // IMessage is resolved through DependencyService on every call, on the main thread.
            // The method returns before the toast is shown.
            _logService.Information(this, $"msg: {message}", $"{nameof(ToastLong)}");
            _mainThreadService.BeginInvokeOnMainThread(() => DependencyService.Get<IMessage>().ShowToastLong(message));
        }

        /// <summary>
        /// Shows a short notification
        /// </summary>
        /// <param name="message">Message.</param>
        public void ToastShort(string message)
        {
            _logService.Information(this, $"msg: {message}", $"{nameof(ToastShort)}");
            _mainThreadService.BeginInvokeOnMainThread(() => DependencyService.Get<IMessage>().ShowToastShort(message));
        }

        /// <summary>
        /// Prompts the user to enter a string.
        /// </summary>
        /// <returns>The value entered by the user, or null</returns>
        /// <param name="title">Title.</param>
        /// <param name="placeHolder">Place holder.</param>
        /// <param name="dialogTitle"></param>
        /// <param name="defaultValue">Default value.</param>
        /// <param name="okText">Use <paramref name="okText"/> as OK button text</param>
        /// <param name="cancelText">Use <paramref name="cancelText"/> as Cancel button text</param>
        public async Task<DialogResult<string>> GetStringInput(string title, string placeHolder = "", string dialogTitle = null, string defaultValue = "", string okText = "", string cancelText = "")
        {
            var defaultVm = new StringInputDialogViewModel(_localizer)
            {
                Title = title,
                Placeholder = placeHolder,
                DefaultValue = defaultValue,
            };
            // Custom button texts are treated as localization keys and translated. An empty string
            // selects the "OK" and "Cancel" keys.
            if (okText == "")
            {
                defaultVm.OkText = _localizer.Translate("OK");
            }
            else
            {
                defaultVm.OkText = _localizer.Translate(okText);
            }
            if (cancelText == "")
            {
                defaultVm.CancelText = _localizer.Translate("Cancel");
            }
            else
            {
                defaultVm.CancelText = _localizer.Translate(cancelText);
            }
            // Result is cast directly, so a null Result becomes a null Value.
            var viewModelResult = await ShowModalPage(defaultVm);
            return new DialogResult<string>
            {
                Success = viewModelResult.DialogResultSuccess,
                Value = (string)viewModelResult.Result,
            };
        }

        /// <summary>
        /// Prompts the user to enter an int.
        /// </summary>
        /// <returns>The value entered by the user, or nil</returns>
        /// <param name="title">Title.</param>
        /// <param name="placeHolder">Place holder.</param>
        /// <param name="dialogTitle"></param>
        /// <param name="defaultValue">Default value.</param>
        /// <param name="minValue">Minimum acceptable value</param>
        /// <param name="maxValue">Maximum acceptable value</param>
        /// <param name="okText">Use <paramref name="okText"/> as OK button text</param>
        /// <param name="cancelText">Use <paramref name="cancelText"/> as Cancel button text</param>
        public async Task<DialogResult<Int32>> GetIntInput(string title, string placeHolder = "", string dialogTitle = null, Int32 defaultValue = 0,
            Int32 minValue = 0, Int32 maxValue = 9999, string okText = "", string cancelText = "")
        {
            // With the defaults, the accepted range is 0 to 9999. Min and max go to the view model
            // unchecked.
            var defaultVm = new Int32InputDialogViewModel(_localizer)
            {
                Title = title,
                Placeholder = placeHolder,
                DefaultValue = defaultValue,
                MinValue = minValue,
                MaxValue = maxValue,
            };
            if (okText == "")
            {
                defaultVm.OkText = _localizer.Translate("OK");
            }
            else
            {
                defaultVm.OkText = _localizer.Translate(okText);
            }
            if (cancelText == "")
            {
                defaultVm.CancelText = _localizer.Translate("Cancel");
            }
            else
            {
                defaultVm.CancelText = _localizer.Translate(cancelText);
            }
            var viewModelResult = await ShowModalPage(defaultVm);
            return new DialogResult<Int32>
            {
                Success = viewModelResult.DialogResultSuccess,
                Value = (Int32)viewModelResult.Result,
            };
        }

        /// <summary>
        /// Prompts the user to enter a decimal.
        /// </summary>
        /// <returns>The value entered by the user, or null</returns>
        /// <param name="title">Title.</param>
        /// <param name="placeHolder">Placeholder.</param>
        /// <param name="dialogTitle"></param>
        /// <param name="defaultValue">Default value.</param>
        /// <param name="minValue">Minimum acceptable value</param>
        /// <param name="maxValue">Maximum acceptable value</param>
        /// <param name="decimalPlaces">How many decimal places should the decimal contain.</param>
        /// <param name="okText">Use <paramref name="okText"/> as OK button text</param>
        /// <param name="cancelText">Use <paramref name="cancelText"/> as Cancel button text</param>

        public async Task<DialogResult<decimal>> GetDecimalInput(string title, string placeHolder = "", string dialogTitle = null, decimal defaultValue = 0,
            decimal minValue = 0, decimal maxValue = 9999, int decimalPlaces = 2, string okText = "", string cancelText = "")
        {
            // With the defaults, values run from 0 to 9999 with 2 decimal places, e.g. 12.34.
            var defaultVm = new DecimalInputDialogViewModel(_localizer)
            {
                Title = title,
                Placeholder = placeHolder,
                DefaultValue = defaultValue,
                MinValue = minValue,
                MaxValue = maxValue,
                DecimalPlaces = decimalPlaces
            };
            if (okText == "")
            {
                defaultVm.OkText = _localizer.Translate("OK");
            }
            else
            {
                defaultVm.OkText = _localizer.Translate(okText);
            }
            if (cancelText == "")
            {
                defaultVm.CancelText = _localizer.Translate("Cancel");
            }
            else
            {
                defaultVm.CancelText = _localizer.Translate(cancelText);
            }
            var viewModelResult = await ShowModalPage(defaultVm);
            return new DialogResult<decimal>
            {
                Success = viewModelResult.DialogResultSuccess,
                Value = (decimal)viewModelResult.Result,
            };

        }

        /// <summary>
        /// Prompts the user to select from a list of options
        /// </summary>
        /// <returns>An awaitable Task that returns the user selected value.</returns>
        /// <param name="list">The values to select from</param>
        /// <param name="displayMapping">Function to map the value to be displayed</param>
        /// <param name="defaultSelectedItem">Mark this item as selected by default</param>
        /// <param name="title">Override the default list title</param>
        public async Task<DialogResult<TResult>> Select<TResult>(
            IList<TResult> list,
            Func<TResult, string> displayMapping = null,
            TResult defaultSelectedItem = default,
            string title = null)
        {
            try
            {
                // displayMapping may be null. It is handed to the view model as is.
                var viewModel = new SelectDialogViewModel<TResult>(displayMapping, _localizer);
                viewModel.SetItems(list);
                // For reference types, a null default leaves the selection unset. For value types
                // the check is always true, so default(TResult), e.g. 0, is assigned as the
                // selection.
                if (defaultSelectedItem != null)
                {
                    viewModel.Selected = defaultSelectedItem;
                }

                if (!string.IsNullOrEmpty(title))
                {
                    viewModel.DialogTitle = title;
                }
                // Picking an item closes the dialog with success, so a single tap is the answer.
                viewModel.ItemSelectedCommand = new Command(() => viewModel.Close(true));
                // This call goes straight to the navigation service and skips the logging done in
                // ShowModalPage.
                var viewModelResult = await _navigationService.ShowModalPage(viewModel);
                // A Result that is not a TResult, e.g. null, becomes default(TResult). Check
                // Success to tell a cancel from a chosen default value.
                return new DialogResult<TResult>
                {
                    Success = viewModelResult.DialogResultSuccess,
                    Value = viewModelResult.Result is TResult item ? item : default,
                };
            }
            catch (Exception ex)
            {
                // Errors are logged, then rethrown to the caller.
                _logService.Exception(this, ex, false, nameof(Select));
                throw ex;
            }
        }

        /// <summary>
        /// Prompts the user to select from a list of options with a template
        /// </summary>
        /// <returns>An awaitable Task that returns the user selected value.</returns>
        /// <param name="list">The values to select from</param>
        /// <param name="itemTemplate">Data template of the list</param>
        /// <param name="displayMapping">Function to map the value to be displayed</param>
        /// <param name="defaultSelectedItem">Mark this item as selected by default</param>
        /// <param name="title">If provided it will be shown. Otherwise no title</param>
        public async Task<DialogResult<TResult>> Select<TResult>(
            IList<TResult> list,
            object itemTemplate,
            Func<TResult, string> displayMapping = null,
            TResult defaultSelectedItem = default,
            string title = null,
            Func<string, IList<TResult>> searchFunc = null,
            Func<Task<IList<TResult>>> refreshFunc = null,
            string placeHolder = null, bool showOkButon = true)
        {
            try
            {
                var viewModel = new SelectTemplatedDialogViewModel<TResult>(itemTemplate, _localizer);
                viewModel.Placeholder = placeHolder;
                viewModel.ShowOkButton = showOkButon;
                viewModel.SetItems(list);

                if (!string.IsNullOrEmpty(title))
                {
                    viewModel.DialogTitle = title;
                }

                viewModel.ItemSelectedCommand = new Command(() =>
                {
                    viewModel.Close(true);
                });
                // Search runs synchronously and is ignored while a refresh is busy, so the two
                // never both replace the items.
                if (searchFunc != null)
                {
                    viewModel.SearchCommand = new Command(() =>
                    {
                        if (viewModel.IsBusy)
                        {
                            return;
                        }
                        viewModel.SetItems(searchFunc.Invoke(viewModel.SearchText));
                    });
                }
                if (refreshFunc != null)
                {
                    // IsBusy covers the whole refresh and is reset in finally, so a failed refresh
                    // never leaves search blocked.
                    viewModel.RefreshCommand = new Command(async () =>
                    {
                        viewModel.IsBusy = true;
                        try
                        {
                            // The list and search text are cleared first, so the loading state
                            // shows an empty, unfiltered list.
                            viewModel.SetItems(new List<TResult>()); //clear screen
                            viewModel.SearchText = null;
                            var refreshedList = await refreshFunc.Invoke();
                            viewModel.SetItems(refreshedList);
                        }
                        catch (Exception ex)
                        {
                            // Refresh errors are only logged. The list stays empty because it was
                            // cleared before the await.
                            _logService.Exception(this, ex, false, nameof(Select));
                        }
                        finally
                        {
                            viewModel.IsBusy = false;
                        }
                    });
                }
                // Going through ShowModalPage logs the dialog type.
                var viewModelResult = await ShowModalPage(viewModel);

                return new DialogResult<TResult>
                {
                    Success = viewModelResult.DialogResultSuccess,
                    Value = viewModelResult.Result is TResult item ? item : default,
                };
            }
            catch (Exception ex)
            {
                _logService.Exception(this, ex, false, nameof(Select));
                throw ex;
            }
        }

        /// <summary>
        /// Prompts the user to select from a list shown with the item template made for the items' type (the view cell of
        /// Alvono.Forms.Dialogs.ItemTemplates named after it, e.g. PiggyRewardItemTemplate for Reward), else by their display text
        /// </summary>
        public async Task<DialogResult<TResult>> SelectByObjectType<TResult>(
            IList<TResult> list,
            Func<TResult, string> displayMapping = null,
            string title = null,
            Func<string, Task<IList<TResult>>> searchFunc = null, Func<Task<IList<TResult>>> refreshFunc = null,
            string placeHolder = null)
        {
            // The assembly's types are scanned on every call. The template name only has to end
            // with "<TResult name>ItemTemplate", so for Reward both RewardItemTemplate and
            // PiggyRewardItemTemplate qualify, and the first one GetTypes yields is used.
            var templateType = typeof(DialogService).Assembly.GetTypes()
                .FirstOrDefault(t => t.Namespace == "Alvono.Forms.Dialogs.ItemTemplates" && t.Name.EndsWith(typeof(TResult).Name + "ItemTemplate"));
            // With no matching template, each item is shown as a label with displayMapping(item),
            // or ToString() when no mapping is given.
            var itemTemplate = templateType != null ? new DataTemplate(templateType) : new DataTemplate(() =>
            {
                var label = new Label();
                // The text is recomputed whenever the cell gets a new binding context. A context
                // that is not a TResult clears it.
                label.BindingContextChanged += (s, e) => label.Text = label.BindingContext is TResult item ? (displayMapping ?? (x => x?.ToString()))(item) : null;
                return new ViewCell { View = label };
            });
            var viewModel = new SelectTemplatedDialogViewModel<TResult>(itemTemplate, _localizer) { Placeholder = placeHolder };
            viewModel.SetItems(list);
            if (!string.IsNullOrEmpty(title))
            {
                viewModel.DialogTitle = title;
            }
            viewModel.ItemSelectedCommand = new Command(() => viewModel.Close(true));
            if (searchFunc != null)
            {
                // Search failures are logged and leave the current items in place.
                viewModel.SearchCommand = new Command(async () =>
                {
                    try
                    {
                        viewModel.SetItems(await searchFunc(viewModel.SearchText));
                    }
                    catch (Exception ex)
                    {
                        _logService.Exception(this, ex, false, nameof(SelectByObjectType));
                    }
                });
            }
            if (refreshFunc != null)
            {
                // Refresh does not clear the list first, so on failure the previous items stay
                // visible.
                viewModel.RefreshCommand = new Command(async () =>
                {
                    try
                    {
                        viewModel.SetItems(await refreshFunc());
                    }
                    catch (Exception ex)
                    {
                        _logService.Exception(this, ex, false, nameof(SelectByObjectType));
                    }
                });
            }
            var viewModelResult = await ShowModalPage(viewModel);
            return new DialogResult<TResult>
            {
                Success = viewModelResult.DialogResultSuccess,
                Value = viewModelResult.Result is TResult item ? item : default,
            };
        }

        /// <summary>
        /// openDialogAction runs before the page is shown. closeDialogAction runs in finally, so it
        /// runs even when navigation throws.
        /// </summary>
        public async Task<T> ShowModalPage<T>(T viewModel, Action openDialogAction = null, Action closeDialogAction = null, bool pushAnimation = false, bool popAnimation = false) where T : class, IInputDialogViewModel, IViewModelBase
        {
            try
            {
                _logService.Information(this, $"{typeof(T).Name}", nameof(ShowModalPage));
                openDialogAction?.Invoke();
                return await _navigationService.ShowModalPage(viewModel);
            }
            finally
            {
                closeDialogAction?.Invoke();
            }
        }

        /// <summary>
        /// Shows the exception.
        /// </summary>
        /// <returns>The exception.</returns>
        /// <param name="ex">Ex.</param>
        /// <param name="fullStack">If set to <c>true</c> full stack.</param>
        public Task Exception(Exception ex, bool fullStack = false)
        {
            // fullStack shows ex.ToString(), which includes the type, stack trace and inner
            // exceptions. Otherwise only ex.Message is shown.
            var message = fullStack ? ex.ToString() : ex.Message;
            _logService.Information(this, $"{message}", $"{nameof(Exception)}");
            // This uses the App_Error and App_Ok keys, not the Message and OK keys used by
            // Message.
            return _mainThreadService.BeginInvokeOnMainThreadAsync(() => Application.Current.MainPage.DisplayAlert(_localizer.Translate("App_Error"), message, _localizer.Translate("App_Ok")));
        }

        public async Task<bool> Show(string message, FontIconEnum fontIconEnum = FontIconEnum.IosCloseCircleOutline, string dialogTitle = "")
        {
            _logService.Information(this, $"{message}", $"{nameof(Show)}");
            // This is the same as ShowOkWithMainThread except that ShowButton is off. Both run the
            // navigation call on the main thread.
            var initialViewModel = new MessageDialogViewModel(_localizer)
            {
                Message = message,
                DialogTitle = dialogTitle,
                Icon = fontIconEnum,
                ShowButton = false,
            };
            var result = await _mainThreadService.InvokeOnMainThreadAsync(async () => await _navigationService.ShowModalPage(initialViewModel));
            return result.DialogResultSuccess;
        }

        public async Task<bool> ShowOkWithMainThread(string message, FontIconEnum fontIconEnum = FontIconEnum.IosCloseCircleOutline, string dialogTitle = "")
        {
            _logService.Information(this, $"{message}", $"{nameof(ShowOkWithMainThread)}");
            var initialViewModel = new MessageDialogOkViewModel(_localizer)
            {
                Message = message,
                DialogTitle = dialogTitle,
                Icon = fontIconEnum,
            };
            var result = await _mainThreadService.InvokeOnMainThreadAsync(async () => await _navigationService.ShowModalPage(initialViewModel));
            return result.DialogResultSuccess;
        }

        public async Task<bool> ShowOk(string message, FontIconEnum fontIconEnum = FontIconEnum.IosCloseCircleOutline, string dialogTitle = "")
        {
            _logService.Information(this, $"{message}", $"{nameof(ShowOk)}");
            var initialViewModel = new MessageDialogOkViewModel(_localizer)
            {
                Message = message,
                DialogTitle = dialogTitle,
                Icon = fontIconEnum,
            };
            // The navigation service is called on the caller's thread. ShowOkWithMainThread is the
            // variant that marshals to the main thread.
            var result = await _navigationService.ShowModalPage(initialViewModel);
            return result.DialogResultSuccess;
        }

        /// <summary>
        /// Shows a progress dialog
        /// </summary>
        /// <param name="icon">Icon to be shown</param>
        /// <param name="msgToTranslate">Message to be translated and added to the default "Processing" iotextted</param>
        /// <returns></returns>
        public Task ShowProgress(FontIconEnum icon = FontIconEnum.IosSync, string msgToTranslate = "Processing")
        {
            // Only failures thrown while scheduling reach this catch. They are logged and returned
            // as a faulted task, not thrown.
            try
            {
                // The translated message and the translated "InProgressDot" text are passed to the
                // dialog separately.
                return _mainThreadService.BeginInvokeOnMainThreadAsync(async () => await _navigationService.ShowProgressDialog(_localizer.Translate(msgToTranslate), _localizer.Translate("InProgressDot"), icon, _localizer, false));
            }
            catch (Exception ex)
            {
                _logService.Exception(this, ex, false, nameof(ShowProgress));
                return Task.FromException(ex);
            }
        }

        public Task ShowProgressWithButton(IMessagePopupDialogViewModel viewModel)
        {
            try
            {
                return _mainThreadService.BeginInvokeOnMainThreadAsync(async () => await _navigationService.ShowProgressDialog(false, viewModel));
            }
            catch (Exception ex)
            {
                _logService.Exception(this, ex, false, nameof(ShowProgressWithButton));
                return Task.FromException(ex);
            }
        }

        /// <summary>
        /// Hides the progress modal.
        /// </summary>
        /// <returns>The task.</returns>
        public Task HideProgress()
        {
            // Error handling is the same as in ShowProgress.
            try
            {
                return _mainThreadService.BeginInvokeOnMainThreadAsync(() => _navigationService.HideProgressDialog());
            }
            catch (Exception ex)
            {
                _logService.Exception(this, ex, false, nameof(HideProgress));
                return Task.FromException(ex);
            }
        }

        /// <summary>
        /// Executes an action while showing a progress modal
        /// </summary>
        /// <returns>Task of the action to await while showing modal</returns>
        /// <param name="action">Task to execute</param>
        /// <param name="icon">Icon to be shown</param>
        /// <param name="msgToTranslate">Message to be translated and added to the default "Processing" iotextted</param>
        public async Task WithProgress(Func<Task> action, FontIconEnum icon = FontIconEnum.IosSync, string msgToTranslate = "Processing")
        {
            // Failures from showing the dialog or from the action are logged and swallowed, so the
            // returned task still completes successfully. HideProgress runs in finally either way.
            try
            {
                // Because of ConfigureAwait(false), the action may start off the caller's context,
                // e.g. on a thread-pool thread.
                await ShowProgress(icon, msgToTranslate).ConfigureAwait(false);
                await action.Invoke();
            }
            catch (Exception ex)
            {
                _logService.Exception(this, ex, false, nameof(WithProgress));
            }
            finally
            {
                await HideProgress();
            }
        }

        /// <summary>
        /// Executes an action while showing a progress modal
        /// </summary>
        /// <returns>Task of the action to await while showing modal</returns>
        /// <param name="action">Task to execute</param>
        /// <param name="viewModel">View model of the progress dialog</param>
        public async Task WithProgress(Func<Task> action, IMessagePopupDialogViewModel viewModel)
        {
            // This works like the icon overload with a caller-supplied dialog view model. Errors
            // are logged and swallowed.
            try
            {
                await ShowProgressWithButton(viewModel).ConfigureAwait(false);
                await action.Invoke();
            }
            catch (Exception ex)
            {
                _logService.Exception(this, ex, false, nameof(WithProgress));
            }
            finally
            {
                await HideProgress();
            }
        }

        /// <summary>
        /// Executes an action while showing a progress modal
        /// </summary>
        /// <returns>Task of the action to await while showing modal</returns>
        /// <param name="action">Task to execute</param>
        /// <param name="viewModel">View model of the progress dialog</param>
        public async Task<T> WithProgress<T>(Func<Task<T>> action, IMessagePopupDialogViewModel viewModel)
        {
            // On failure the error is logged and default(T) is returned, so null or 0 can mean
            // either a failure or a real result.
            try
            {
                await ShowProgressWithButton(viewModel).ConfigureAwait(false);
                return await action.Invoke();
            }
            catch (Exception ex)
            {
                _logService.Exception(this, ex, false, nameof(WithProgress));
            }
            finally
            {
                await HideProgress();
            }
            return default(T);
        }

        /// <summary>
        /// Executes an action while showing a progress modal
        /// </summary>
        /// <returns>Task with the return value</returns>
        /// <param name="action">Task function to execute</param>
        /// <param name="icon">Icon to be shown</param>
        /// <param name="msgToTranslate">Message to be translated and added to the default "Processing" iotextted</param>
        public async Task<T> WithProgress<T>(Func<Task<T>> action, FontIconEnum icon = FontIconEnum.IosSync, string msgToTranslate = "Processing")
        {
            // Unlike the overload taking a view model, exceptions reach the caller after the
            // dialog is hidden.
            try
            {
                await ShowProgress(icon, msgToTranslate).ConfigureAwait(false);
                return await action.Invoke();
            }
            finally
            {
                await HideProgress();
            }
        }

        /// <summary>
        /// Executes an action while showing a progress modal
        /// </summary>
        /// <returns>Task of the action to await while showing modal</returns>
        /// <param name="action">Action to execute</param>
        /// <param name="icon">Icon to be shown</param>
        /// <param name="msgToTranslate">Message to be translated and added to the default "Processing" iotextted</param>
        public async Task WithProgress(Action action, FontIconEnum icon = FontIconEnum.IosSync, string msgToTranslate = "Processing")
        {
            // The action runs synchronously once the dialog is shown, possibly off the UI thread
            // because of ConfigureAwait(false). Exceptions reach the caller after the dialog is
            // hidden.
            try
            {
                await ShowProgress(icon, msgToTranslate).ConfigureAwait(false);
                action.Invoke();
            }
            finally
            {
                await HideProgress();
            }
        }
    }
}
