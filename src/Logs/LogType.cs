/*
 * Selects where log output goes. As the zero value, None is also what an unset field of this type
 * holds.
 */
namespace CarTracking.Logs
{
    public enum LogType
    {
        // Specifies that no output should appear
        None,

        // Specifies that the output should appear in output window as internal event
        Output,

        // Specifies that the output should appear in message box
        MessageBox,

        // Specifies that the output should appear in output window as internal event and as message box
        Both
    }
}
