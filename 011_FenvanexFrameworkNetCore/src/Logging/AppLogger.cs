using NLog;
using NLog.Config;
using NLog.Targets;

namespace Fenvanex.Framework.Net.Core.Logging;

/// <summary>
/// A logger named after the class that asks for it.
/// </summary>
public interface IAppLogger<T> : IAppLogger { }

/// <summary>
/// IAppLogger on an NLog logger of the given name.
/// </summary>
public class NLogAdapter : IAppLogger
{
    private readonly Logger _logger;

    public NLogAdapter(string name) => _logger = LogManager.GetLogger(name);

    public void Debug(string message) => _logger.Debug(message);
    public void Info(string message) => _logger.Info(message);
    public void Warn(string message) => _logger.Warn(message);
    public void Error(Exception ex = null, string message = null) => _logger.Error(ex, message);
    public void Fatal(Exception ex = null, string message = null) => _logger.Fatal(ex, message);
}

/// <summary>
/// IAppLogger&lt;T&gt; on the NLog logger named after T.
/// </summary>
public class AppLogger<T> : NLogAdapter, IAppLogger<T>
{
    public AppLogger() : base(typeof(T).FullName) { }
}

/// <summary>
/// Loggers matching NamePattern write from MinLevel up.
/// </summary>
public record LogRule(string NamePattern, LogLevel MinLevel);

public static class NLogConfigurationBuilder
{
    /// <summary>
    /// Logs of the given rules go to the console and to a daily file logs/{appName}-{date}.log beside the program.
    /// </summary>
    public static LoggingConfiguration CreateConfig(string appName, LogRule[] rules)
    {
        var config = new LoggingConfiguration();
        var file = new FileTarget("file")
        {
            FileName = $"${{basedir}}/logs/{appName}-${{shortdate}}.log",
            Layout = "${longdate}|${level:uppercase=true}|${logger}|${message} ${exception:format=tostring}"
        };
        var console = new ConsoleTarget("console");
        foreach (var rule in rules)
        {
            config.AddRule(rule.MinLevel, LogLevel.Fatal, file, rule.NamePattern);
            config.AddRule(rule.MinLevel, LogLevel.Fatal, console, rule.NamePattern);
        }
        return config;
    }
}
