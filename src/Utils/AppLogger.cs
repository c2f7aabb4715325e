using System;
using Microsoft.Extensions.Logging;

namespace PELDEBEX.Utils.Common
{
    /// <summary>Loggers that write to the console.</summary>
    public static class AppLogger
    {
        private static readonly ILoggerFactory factory = LoggerFactory.Create(builder => builder.AddConsole());

        public static ILogger CreateLogger(Type type) => factory.CreateLogger(type);
    }
}

// FrmAddGadget imports this namespace; nothing in it is used yet.
namespace PELDEBEX.View.Utils
{
}
