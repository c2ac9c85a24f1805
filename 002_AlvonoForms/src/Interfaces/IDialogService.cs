using Alvono.Forms.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alvono.Base.Base.Enums;

namespace Alvono.Forms.Interfaces
{
    /// <summary>
    /// Interface for dialogs
    /// </summary>
    public interface IDialogService
    {
        /// <summary>
        /// Show detail with monospace font
        /// </summary>
        /// <param name="message"></param>
        /// <param name="dialogTitle"></param>
        /// <returns></returns>
        Task Detail(string message, string dialogTitle = "");

        /// <summary>
        /// Show message yes/no. If 'Yes' press return True otherwise False
        /// </summary>
        /// <param name="message"></param>
        /// <param name="fontIconEnum"></param>
        /// <param name="dialogTitle"></param>
        /// <returns></returns>
        Task<bool> Show(string message, FontIconEnum fontIconEnum = FontIconEnum.exclamation_triangle, string dialogTitle = "");

        /// <summary>
        /// Takes the same arguments and defaults as ShowOk: a triangle icon and an empty title
        /// unless given.
        /// </summary>
        Task<bool> ShowOkWithMainThread(string message, FontIconEnum fontIconEnum = FontIconEnum.exclamation_triangle, string dialogTitle = "");
        Task<bool> ShowOk(string message, FontIconEnum fontIconEnum = FontIconEnum.exclamation_triangle, string dialogTitle = "");
        /// <summary>
        /// Show simple message
        /// </summary>
        /// <param name="message"></param>
        /// <param name="title"></param>
        /// <param name="buttonText"></param>
        /// <returns></returns>
        Task Message(string message, string title = "", string buttonText = "");
        /// <summary>
        /// Show a message translated 
        /// </summary>
        /// <param name="messageKey"></param>
        /// <param name="titleKey"></param>
        /// <param name="buttonTextKey"></param>
        /// <returns></returns>
        Task MessageTranslated(string messageKey, string titleKey = "Message", string buttonTextKey = "OK");
        /// <summary>
        /// Show yes/no with return result
        /// </summary>
        /// <param name="message"></param>
        /// <param name="title"></param>
        /// <param name="yesText"></param>
        /// <param name="noText"></param>
        /// <returns></returns>
        Task<bool> Confirm(string message, string title = "", string yesText = "", string noText = "");

        /// <summary>
        /// Show exception detail, if full stack is used -> complete stack will be displayed
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="fullStack"></param>
        /// <returns></returns>
        Task Exception(Exception ex, bool fullStack = false);
        /// <summary>
        /// Toast (use only for Android)
        /// </summary>
        /// <param name="message"></param>
        void ToastLong(string message);
        /// <summary>
        /// Toast (use only for Android)
        /// </summary>
        /// <param name="message"></param>
        void ToastShort(string message);

        /// <summary>
        /// Get simple string input
        /// </summary>
        /// <param name="title"></param>
        /// <param name="placeHolder"></param>
        /// <param name="dialogTitle"></param>
        /// <param name="defaultValue"></param>
        /// <param name="okText"></param>
        /// <param name="cancelText"></param>
        /// <returns></returns>
        Task<DialogResult<string>> GetStringInput(
            string title,
            string placeHolder = "",
            string dialogTitle = null,
            string defaultValue= "",
            string okText = "OK",
            string cancelText = "Cancel");
        /// <summary>
        /// Get simple int input
        /// </summary>
        /// <param name="title"></param>
        /// <param name="placeHolder"></param>
        /// <param name="dialogTitle"></param>
        /// <param name="defaultValue"></param>
        /// <param name="minValue"></param>
        /// <param name="maxValue"></param>
        /// <param name="okText"></param>
        /// <param name="cancelText"></param>
        /// <returns></returns>
        Task<DialogResult<int>> GetIntInput(
            string title,
            string placeHolder = "",
            string dialogTitle = null,
            int defaultValue = 0,
            int minValue = 0,
            int maxValue = 9999,
            string okText = "OK",
            string cancelText = "Cancel");
        /// <summary>
        /// Get simple decimal input
        /// </summary>
        /// <param name="title"></param>
        /// <param name="placeHolder"></param>
        /// <param name="dialogTitle"></param>
        /// <param name="defaultValue"></param>
        /// <param name="minValue"></param>
        /// <param name="maxValue"></param>
        /// <param name="decimalPlaces"></param>
        /// <param name="okText"></param>
        /// <param name="cancelText"></param>
        /// <returns></returns>
        Task<DialogResult<decimal>> GetDecimalInput(
            string title,
            string placeHolder = "",
            string dialogTitle = null,
            decimal defaultValue = 0,
            decimal minValue = 0,
            decimal maxValue = 9999,
            int decimalPlaces = 2,
            string okText = "OK",
            string cancelText = "Cancel");

        /// <summary>
        /// Select with object without filter template
        /// </summary>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="list"></param>
        /// <param name="displayMapping"></param>
        /// <param name="defaultSelectedItem"></param>
        /// <param name="title"></param>
        /// <returns></returns>
        Task<DialogResult<TResult>> Select<TResult>(
            IList<TResult> list,
            Func<TResult, string> displayMapping = null,
            TResult defaultSelectedItem = default(TResult),
            string title = null);
        /// <summary>
        /// Select with object with filter template
        /// </summary>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="list"></param>
        /// <param name="itemTemplate"></param>
        /// <param name="displayMapping"></param>
        /// <param name="defaultSelectedItem"></param>
        /// <param name="title"></param>
        /// <param name="searchFunc"></param>
        /// <param name="refreshFunc"></param>
        /// <param name="placeHolder"></param>
        /// <param name="showOkButton"></param>
        /// <returns></returns>
        Task<DialogResult<TResult>> Select<TResult>(
            IList<TResult> list,
            object itemTemplate,
            Func<TResult, string> displayMapping = null,
            TResult defaultSelectedItem = default(TResult),
            string title = null,
            Func<string, IList<TResult>> searchFunc = null, Func<Task<IList<TResult>>> refreshFunc = null,
            string placeHolder = null, bool showOkButton = true);
        /// <summary>
        /// Select with object shown by the item template made for its type, or by its display text; searchFunc looks objects up by the text entered
        /// </summary>
        Task<DialogResult<TResult>> SelectByObjectType<TResult>(
            IList<TResult> list,
            Func<TResult, string> displayMapping = null,
            string title = null,
            Func<string, Task<IList<TResult>>> searchFunc = null, Func<Task<IList<TResult>>> refreshFunc = null,
            string placeHolder = null);
        /// <summary>
        /// Show modal with view type
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="viewModel"></param>
        /// <param name="openDialogAction"></param>
        /// <param name="closeDialogAction"></param>
        /// <param name="pushAnimation"></param>
        /// <param name="popAnimation"></param>
        /// <returns></returns>
        Task<T> ShowModalPage<T>(T viewModel, Action openDialogAction = null, Action closeDialogAction = null, bool pushAnimation = false, bool popAnimation = false) where T : class, IInputDialogViewModel, IViewModelBase;

        /// <summary>
        /// ShowProgress and HideProgress are separate calls. Every ShowProgress needs a matching
        /// HideProgress on every path, including when the work throws. The default "Processing" is
        /// passed as msgToTranslate.
        /// </summary>
        Task ShowProgress(FontIconEnum icon = FontIconEnum.Clock, string msgToTranslate = "Processing");
        Task HideProgress();
        /// <summary>
        /// Awaited work, with the same icon and message defaults as ShowProgress.
        /// </summary>
        Task WithProgress(Func<Task> action, FontIconEnum icon = FontIconEnum.Clock, string msgToTranslate = "Processing");
        /// <summary>
        /// Takes a popup view model in place of an icon and message.
        /// </summary>
        Task WithProgress(Func<Task> action, IMessagePopupDialogViewModel  viewModel);
        /// <summary>
        /// Synchronous work, with the same icon and message defaults as ShowProgress.
        /// </summary>
        Task WithProgress(Action action, FontIconEnum icon = FontIconEnum.Clock, string msgToTranslate = "Processing");
        /// <summary>
        /// Returns the value produced by the action.
        /// </summary>
        Task<T> WithProgress<T>(Func<Task<T>> action, FontIconEnum icon = FontIconEnum.Clock, string msgToTranslate = "Processing");
        /// <summary>
        /// Returns the action's value and takes a popup view model in place of an icon and message.
        /// </summary>
        Task<T> WithProgress<T>(Func<Task<T>> action, IMessagePopupDialogViewModel viewModel);
    }
}
