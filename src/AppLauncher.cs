/*
 * Starts a single-instance Windows Forms application. Main builds an event name from a looked-up
 * prefix and the assembly's GUID attribute, and only the process that creates that named event
 * goes on to set culture, exception handlers and visual styles before running MainForm; any later
 * process shows a warning box instead. Both exception handlers pass to LogException, which appends
 * a formatted entry to a file beside the executable.
 */
using System;
using System.Runtime.InteropServices;

internal static class AppLauncher
{
    [STAThread]
    private static void Main()
    {
        AssemblyResolver.RegisterResolver();
        // GetValue(0) throws if the assembly has no GuidAttribute.
        string guidStr = ((System.Runtime.InteropServices.GuidAttribute)System.Reflection.Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(System.Runtime.InteropServices.GuidAttribute), false).GetValue(0)).Value.ToString();

        string mutex_id = StringLookup.LookupString(-1523886838) + guidStr;

        // Named kernel objects have a length limit, so a 300-character name keeps only its first
        // 250 characters.
        mutex_id = mutex_id.Substring(0, Math.Min(250, mutex_id.Length));
        MutexName = mutex_id;

        // createdNew is false when another process already holds an event with this name, which is
        // what keeps a second instance from starting.
        var mutex = new System.Threading.EventWaitHandle(false, System.Threading.EventResetMode.ManualReset, mutex_id, out bool createdNew);
        try
        {
            if (createdNew)
            {
                // The culture is cloned so that its number format can be changed.
                var culture = (System.Globalization.CultureInfo)System.Threading.Thread.CurrentThread.CurrentCulture.Clone();
                culture.NumberFormat.NumberDecimalSeparator = StringLookup.LookupString(-1523882293);
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;

                // This must run before any form is created, so that UI-thread exceptions reach
                // OnThreadException.
                System.Windows.Forms.Application.SetUnhandledExceptionMode(System.Windows.Forms.UnhandledExceptionMode.CatchException);
                System.Windows.Forms.Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(OnThreadException);

                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(OnUnhandledException);

                System.Windows.Forms.Application.EnableVisualStyles();
                System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
                AppLocation.ResolveExecutablePath();

                System.Windows.Forms.Application.Run(new MainForm());
            }
            else
                System.Windows.Forms.MessageBox.Show(StringLookup.LookupString(-1523886796), StringLookup.LookupString(-1523876560), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
        }
        finally
        {
            mutex.Dispose();
        }
    }

    private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e) =>
        LogException(new Exception(e.ExceptionObject.ToString()));

    private static void OnThreadException(object sender, System.Threading.ThreadExceptionEventArgs e) =>
        LogException(e.Exception);

    public static void LogException(Exception exception)
    {
        try
        {
            if (exception != null)
            {
                // The entry carries the UTC time, message, inner exception and stack trace.
                var message = string.Format(StringLookup.LookupString(-1523886598), DateTime.UtcNow, exception.Message, exception.InnerException, exception.StackTrace);

                System.IO.File.AppendAllText(System.IO.Path.Combine(AppContext.BaseDirectory, StringLookup.LookupString(-1523886677)), message);
            }
        }
        catch
        {
        }
    }

    public static string MutexName = string.Empty;
}
