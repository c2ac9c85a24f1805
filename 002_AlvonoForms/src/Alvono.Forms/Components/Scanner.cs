using System;
using Alvono.Forms.Interfaces;

namespace Alvono.Forms.Components
{
    /// <summary>The app's own scanner service (scans that the app is handed instead of reading a keyboard wedge): a scan is
    /// activated with what to do with its result, and the scan that finishes it is handed to that action once.</summary>
    public class Scanner : IScannerService
    {
        private Action<string> _resultAction;

        public string ResultAttributeName => "ScanResult";

        public void ActivateScan(string scanInfo, Action<string> resultAction, string closeButtonText)
        {
            _resultAction = resultAction;
        }

        public void ScanFinished(string response)
        {
            var action = _resultAction;
            _resultAction = null;
            action?.Invoke(response);
        }
    }
}
