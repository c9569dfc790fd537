/*
 * Exception that carries only a message string, handed to the base Exception.
 */
using System;

namespace Zalverex.QClick.Logging
{
    public class LogConfigurationException : System.Exception
    {
        public LogConfigurationException(string sMessage) : base(sMessage) {}
    }
}
