/*
 * Logging service contract: an optional configuration file, then messages at error, warning, info
 * and trace levels.
 */
using System;

namespace Zalverex.JalteVio.Core.Services
{
    public interface ILogService: IBaseService
    {
        void Configure(string configFile);
        void Error(Exception ex);
        void Error(string data);
        void Info(string data);
        void Trace(string data);
        void Warning(string data);
    }
}
