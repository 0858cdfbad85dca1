/*
 * Turns an exception tree into a list of text lines and writes them to a logger at Critical level.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Logging;

namespace Reporter;
[ExcludeFromCodeCoverage]
public static class Extensions
{
    public static List<string> FormatException(this Exception e)
    {
        List<string> output = new();

        // Show this level's error message.
        if (!string.IsNullOrEmpty(e.Message))
        {
            output.Add($"Message: " + e.Message);
        }

        // Example: an AggregateException A holding X and Y, each with a stack trace and no inner
        // exception, gives "Message: A", "Message: X", X's stack trace, "Message: Y", Y's stack
        // trace. A stack trace is added only at a level with no inner exceptions.
        if((e as AggregateException) is AggregateException ae)
        {
            foreach(Exception inner in ae.InnerExceptions)
            {
                // Flatten out all inner exceptions.
                output.AddRange(inner.FormatException());
            }
        }
        else if(e.InnerException is not null)
        {
            // Single layer of inner exception, go deeper.
            output.AddRange(e.InnerException.FormatException());
        }
        else if(!string.IsNullOrEmpty(e.StackTrace))
        {
            output.Add($"Stack trace: " + e.StackTrace);
        }

        return output;
    }

    public static void LogException(this ILogger logger, Exception e)
    {
        foreach(string message in e.FormatException()) {
            if(logger is not null)
            {
                logger.LogCritical(message);
            }
        }
    }
}
