namespace KitchenScreen.Tests
{
    /// <summary>Input lines for the text host; "wait &lt;text&gt;" waits until the last screen shows the text, "gone &lt;text&gt;"
    /// until it no longer does (each for at most the milliseconds given); an action runs in between. SelfCheckout.Tests links this file.</summary>
    class Script : TextReader
    {
        readonly Queue<object> _steps;
        readonly StringWriter _screen;
        readonly int _waitMilliseconds;
        public Script(StringWriter screen, int waitMilliseconds, params object[] steps) { _screen = screen; _waitMilliseconds = waitMilliseconds; _steps = new Queue<object>(steps); }

        public override string ReadLine()
        {
            while (_steps.Count > 0)
            {
                var step = _steps.Dequeue();
                // A throwing action drops all remaining steps and records the failure, so the next
                // read returns "quit".
                if (step is Action action) { try { action(); } catch (Exception e) { _steps.Clear(); Failed = e.ToString(); } continue; }
                var line = (string)step;
                if (!line.StartsWith("wait ") && !line.StartsWith("gone ")) return line;
                var (text, shown) = (line.Substring(5), line.StartsWith("wait "));
                // Polls every 100 ms; with 20000 ms that is at most 200 polls.
                for (var waited = 0; waited < _waitMilliseconds && Screen.Contains(text) != shown; waited += 100) Thread.Sleep(100);
                if (Screen.Contains(text) != shown) { _steps.Clear(); Failed = $"{line}: not so"; return "quit"; }
            }
            return "quit";
        }

        /// <summary>
        /// Only the text after the last "=== " header counts, so earlier pages cannot satisfy a
        /// wait. With no header, the whole output counts.
        /// </summary>
        string Screen { get { var all = _screen.ToString(); return all.Substring(Math.Max(0, all.LastIndexOf("=== "))); } }
        public string Failed;
    }
}
