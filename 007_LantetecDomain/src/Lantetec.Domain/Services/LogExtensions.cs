/*
 * Serilog helpers that tag a logger with the source type and calling member, used by
 * BaseLogService to build its contextual loggers.
 */
using System;
using System.Runtime.CompilerServices;
using Serilog;

namespace Lantetec.Domain.Services
{
    public static class LogExtensions
    {
        public static ILogger Here<T>(this ILogger logger, [CallerMemberName] string method = null)
        {
            return logger.Here(typeof(T), method);
        }

        public static ILogger Here(this ILogger logger, Type type, [CallerMemberName] string method = null)
        {
            // Uses the short type name, so a generic type appears as, for example,
            // "BaseBackgroundTask`1".
            return logger
                .ForContext("SourceContext", type.Name)
                .ForContext("MemberName", method);
        }
    }
}
