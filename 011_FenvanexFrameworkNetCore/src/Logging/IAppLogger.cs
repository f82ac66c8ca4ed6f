/*
 * Logging contract with levels from Debug to Fatal; Error and Fatal take an optional exception and
 * message.
 */
using System;

namespace Fenvanex.Framework.Net.Core.Logging;

public interface IAppLogger
{
    void Debug(string message);
    void Info(string message);
    void Warn(string message);
    void Error(Exception ex = null, string message = null);
    void Fatal(Exception ex = null, string message = null);
}
