/*
 * Abstract base for all POS devices. It holds open and connection state, the last error text and a
 * parameter splitter, plus a process-wide logger. DeviceLoggerStatic timestamps each message into
 * a shared buffer and wakes a background thread, which waits half a second so more messages can
 * gather, then appends the batch to LogFilename. Each message also goes to the optional
 * DeviceLogEvent callback. Subclasses implement OpenDevice and CloseDevice.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;

namespace Lantetec.Domain.Utils
{
    public abstract class PosDevice
    {
        public enum DeviceStatus
        {
            Success,
            Disconnected
        }

        public enum DeviceError
        {
            Success = 0,
            Error = -1,
            DeviceNotInitialized = -10000,
            DeviceNotFound = -10001,
            FunctionNotSupported = -10002,
            InvalidParameter = -10003,
            PortInUse = -10004
        }

        protected DeviceStatus deviceStatus;
        protected bool isDeviceOpen;
        protected string LastErrorMessageProperty;

        public static bool FileLoggingEnabled = true;
        public static string LogFilename = "C:\\POS\\Devices.log";
        /// <summary>
        /// Shared by all devices and guarded by locking on itself; the logging thread empties it
        /// after each write.
        /// </summary>
        private static StringBuilder LogBuffer = new StringBuilder(8192);
        private static Thread LoggingThread = null;
        private static ManualResetEvent LoggingEvent;

        public bool IsWeposDevice { get; protected set; }

        public abstract DeviceError OpenDevice(string DeviceName, string LogicalName, string Parameters);
        public abstract void CloseDevice();

        public static DeviceLogEventHander DeviceLogEvent;

        public static void DeviceLoggerStatic(string Msg)
        {
            if (FileLoggingEnabled)
            {

                // The writer thread is created on the first message logged while file logging is
                // on. It is a background thread, so it does not keep the process alive.
                if (LoggingThread == null)
                {
                    LoggingThread = new Thread(LoggingThreadHandler);
                    LoggingThread.IsBackground = true;
                    LoggingThread.Name = "Logfile thread";
                    LoggingThread.Priority = ThreadPriority.BelowNormal;
                    LoggingEvent = new ManualResetEvent(false);
                    LoggingThread.Start();
                }
                lock (LogBuffer)
                {
                    string text = string.Format("{0:dd/MM HH:mm:ss.fff}> {1}\r\n", DateTime.Now, Msg);
                    LogBuffer.Append(text);
                    // Setting the event wakes the writer, and it stays set until the writer has
                    // taken the buffer.
                    LoggingEvent.Set();
                }
            }
            if (DeviceLogEvent != null)
            {
                // Callback exceptions are swallowed, so logging never fails the caller.
                try
                {
                    DeviceLogEvent(Msg);
                }
                catch
                {

                }
            }
        }

        private static void LoggingThreadHandler()
        {
            bool dirNotFoundError = false;
            while (true)
            {
                StreamWriter sw = null;
                FileStream fs = null;
                LoggingEvent.WaitOne();
                // Once the log directory has been found missing, buffered text is thrown away on
                // every wake-up for the life of the process instead of being written.
                if (dirNotFoundError)
                {
                    lock (LogBuffer)
                    {
                        LogBuffer.Length = 0;
                    }
                    LoggingEvent.Reset();
                    continue;
                }
                try
                {
                    fs = new FileStream(LogFilename, FileMode.Append, FileAccess.Write, FileShare.None);
                    sw = new StreamWriter(fs);

                    // The pause lets further messages collect so they go out in one write;
                    // FileShare.None keeps other writers out of the file meanwhile.
                    Thread.Sleep(500);

                    string text = string.Empty;

                    lock (LogBuffer)
                    {
                        text = LogBuffer.ToString();
                        LogBuffer.Length = 0;
                    }
                    LoggingEvent.Reset();

                    sw.Write(text);
                }
                catch (DirectoryNotFoundException)
                {
                    dirNotFoundError = true;
                }
                catch
                {
                    // On any other error the text stays buffered for the next attempt, unless more
                    // than 1,000,000 characters have piled up, in which case it is dropped. The
                    // one-second sleep spaces out retries.
                    lock (LogBuffer)
                    {
                        if (LogBuffer.Length > 1000000)
                        {
                            LogBuffer.Length = 0;
                            LoggingEvent.Reset();
                        }
                    }
                    Thread.Sleep(1000);
                }
                finally
                {
                    if (sw != null)
                    {
                        sw.Close();
                        sw.Dispose();
                    }
                    if (fs != null)
                    {
                        fs.Close();
                        fs.Dispose();
                    }
                }
            }
        }

        public void DeviceLogger(string Msg)
        {
            DeviceLoggerStatic(Msg);
        }

        public DeviceStatus GetDeviceStatus
        {
            get { return deviceStatus; }
        }

        public bool IsDeviceOpen
        {

            get { return isDeviceOpen; }
        }

        public virtual void Purge()
        {

        }

        public virtual string LastErrorMessage
        {
            get { return LastErrorMessageProperty; }
        }

        protected String[] SplitParameters(string Parameters)
        {
            string[] Params;
            // The separator is picked by finding '|' first, then ';', otherwise ','. A match only
            // counts after the first character. 'A|B;C' gives 'A' and 'B;C'. Each piece is then
            // trimmed, and null input throws.
            if (Parameters.IndexOf("|") > 0)
            {
                Params = Parameters.Split('|');
            }
            else if (Parameters.IndexOf(';') > 0)
            {
                Params = Parameters.Split(';');
            }
            else
            {
                Params = Parameters.Split(',');
            }
            for (int i = 0; i < Params.Length; i++)
                Params[i] = Params[i].Trim();
            return Params;
        }
    }
}
