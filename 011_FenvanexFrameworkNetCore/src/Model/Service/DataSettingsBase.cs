/*
 * Base settings holding a secret string plus execution-time tracing and limit values.
 */
namespace Fenvanex.Framework.Net.Core.Model.Service
{
    public abstract class DataSettingsBase
    {
        public string Secret { get; set; } = string.Empty;
        public bool TraceExecutionTime { get; set; }
        public int ExecutionMaxTimeMs { get; set; }
    }
}
