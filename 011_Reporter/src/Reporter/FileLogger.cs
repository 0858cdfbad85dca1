/*
 * Logs to the console and to a text file. Create builds a factory with a simple console provider
 * and a FileLoggerProvider, which hands each category its own FileLogger writing to the same path.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Console;

namespace Reporter;
public class FileLoggerProvider : ILoggerProvider
{
    private readonly string _logFilePath;

    public FileLoggerProvider(string logFilePath)
    {
        if(string.IsNullOrEmpty(logFilePath))
        {
            // A null or empty path is rejected here, before any logger tries to open it.
            throw new ArgumentNullException(nameof(logFilePath));
        }

        _logFilePath = logFilePath;
    }

    public ILogger CreateLogger(string categoryName)
    {
        return new FileLogger(categoryName, _logFilePath);
    }

    public void Dispose()
    {

    }
}

public class FileLogger : ILogger
{
    private readonly string _categoryName;
    private readonly string _logFilePath;

    public FileLogger(string categoryName, string logFilePath)
    {
        _categoryName = categoryName;
        _logFilePath = logFilePath;
    }

    public IDisposable BeginScope<TState>(TState state)
    {
        return null;
    }

    /// <summary>
    /// Every level is accepted here, so filtering comes from the minimum level that Create sets on
    /// the factory.
    /// </summary>
    public bool IsEnabled(LogLevel logLevel)
    {
        return true;
    }

    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
    {
        string message = formatter(state, exception);

        // The file is opened in append mode and closed on each call, so no handle is held between
        // entries. Each entry is one line: local time, level, category and message.
        using(StreamWriter writer = new(_logFilePath, true)){
            writer.WriteLine($"[{DateTime.Now}] [{logLevel}] [{_categoryName}] {message}");
            writer.Flush();
        }
    }

    public static ILogger<Program> Create<Program>(string logFilePath, LogLevel logLevel = LogLevel.Information)
    {
        ILoggerFactory logFactory = LoggerFactory.Create(builder =>
        {
            builder
                .AddSimpleConsole(options =>
                {
                    options.IncludeScopes = true;
                    options.TimestampFormat = "HH:mm:ss ";
                }).SetMinimumLevel(logLevel)
                .AddProvider(new FileLoggerProvider(logFilePath));
        });

        return logFactory.CreateLogger<Program>();
    }
}
