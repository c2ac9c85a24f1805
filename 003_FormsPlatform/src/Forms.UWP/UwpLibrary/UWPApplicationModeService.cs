/*
 * Controls how the UWP window is presented and can hide the pointer. SetWindowMode(false) removes
 * the title bar, enters full screen, re-enters it on every resize and swallows close requests;
 * passing true leaves the window unchanged.
 */
using Windows.UI.Core.Preview;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Lantetec.Domain.Interfaces;

namespace Alvono.Forms.UWP
{
    public class UwpApplicationModeService : IApplicationModeService
    {
        private ApplicationView _view;

        public void HideCursor()
        {
            if (Window.Current?.CoreWindow != null)
            {
                Window.Current.CoreWindow.PointerCursor = null;
            }
        }

        public void SetWindowMode(bool runInWindow)
        {
            if (!runInWindow && Window.Current != null)
            {
                Window.Current.SetTitleBar(null);
                // Each call with false adds this handler and the close handler again, so repeated
                // calls run them several times.
                Window.Current.SizeChanged += Current_SizeChanged;

                _view = ApplicationView.GetForCurrentView();
                _view.TryEnterFullScreenMode();

                var currentView = SystemNavigationManagerPreview.GetForCurrentView();
                currentView.CloseRequested += OnCloseRequested;
            }
        }

       

        private void Current_SizeChanged(object sender, Windows.UI.Core.WindowSizeChangedEventArgs e)
        {
            if (_view != null)
            {
                // Any resize, such as leaving full screen, triggers another attempt to return to
                // full screen.
                _view.TryEnterFullScreenMode();
            }
        }

        private void OnCloseRequested(object sender, SystemNavigationCloseRequestedPreviewEventArgs e)
        {
            var deferral = e.GetDeferral();
            // Marking the request handled cancels the close, and the deferral is completed at once
            // because no async work follows.
            e.Handled = true;
            deferral.Complete();
        }       
    }
}
