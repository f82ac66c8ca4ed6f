// Stand-in for DevExpress.XtraReports.Security (not served): the script permission manager the
// designer sets at start. The stand-in runs no report scripts; it only keeps the mode it is given.
namespace DevExpress.XtraReports.Security
{
    public enum ExecutionMode
    {
        Unrestricted
    }

    public class ScriptPermissionManager
    {
        public static ScriptPermissionManager GlobalInstance { get; set; }

        public ExecutionMode ExecutionMode { get; }

        public ScriptPermissionManager(ExecutionMode executionMode)
        {
            ExecutionMode = executionMode;
        }
    }
}
