namespace MShared.Common
{
    /// <summary>
    /// Appends one line per call (time, level, the sender's type name, the text) to MManager.log in
    /// the program's folder. A failed write is dropped, so logging never throws at its caller.
    /// </summary>
    public static class Logger
    {
        private static readonly string file = Path.Combine(AppContext.BaseDirectory, "MManager.log");
        private static readonly object locker = new();

        public static void Info(object sender, string text) => Write("INFO", sender, text);

        public static void Warning(object sender, string text) => Write("WARN", sender, text);

        public static void Error(object sender, Exception e) => Write("ERROR", sender, e.ToString());

        private static void Write(string level, object sender, string text)
        {
            try
            {
                lock (locker)
                {
                    File.AppendAllText(file, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}\t{level}\t{sender?.GetType().Name}\t{text}{Environment.NewLine}");
                }
            }
            catch { }
        }
    }
}
