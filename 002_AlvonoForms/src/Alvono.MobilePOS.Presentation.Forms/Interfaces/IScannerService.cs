/*
 * Starts a scan with prompt and close-button text and a callback for the string result;
 * ScanFinished passes a response back.
 */
using System;

namespace Alvono.Forms.Interfaces
{
    public interface IScannerService
    {
        string ResultAttributeName { get; }
        void ActivateScan(string scanInfo, Action<string> resultAction, string closeButtonText);
        void ScanFinished(string response);
    }
}
