// Stand-in for the outside message bus library, which no registry serves: an in-process bus
// and the error, configuration and tracing types around it, with only the members that the
// file fetcher utilities call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Threading.Tasks;
using NationalInstruments.Skyline.MessageBus.Interfaces;
using NationalInstruments.Skyline.SkylineMessageLibrary.ConfigurationMessages;

namespace NationalInstruments.Skyline.MessageBus
{
    /// <summary>
    /// Header that every message carries.
    /// </summary>
    public class MessageHeader
    {
        /// <summary>
        /// Api key of the sender, or null.
        /// </summary>
        public string ApiKey { get; set; }
    }

    /// <summary>
    /// Base of every message on the bus.
    /// </summary>
    public class Message
    {
        /// <summary>
        /// Header of the message.
        /// </summary>
        public MessageHeader Header { get; } = new MessageHeader();

        /// <summary>
        /// Error of a reply, or null.
        /// </summary>
        public Error Error { get; set; }

        /// <summary>
        /// True when Error is set.
        /// </summary>
        public bool HasError
        {
            get { return Error != null; }
        }
    }

    /// <summary>
    /// In-process message bus: messages go by type to the handlers registered on this instance.
    /// </summary>
    public class MessageService
    {
        private readonly Dictionary<Type, List<Func<Message, Message>>> _handlers = new Dictionary<Type, List<Func<Message, Message>>>();

        /// <summary>
        /// Registers a handler for messages of type T. Its reply answers a synchronous request;
        /// a broadcast ignores it.
        /// </summary>
        /// <param name="handler">Handler that gets each message of type T</param>
        public void RegisterHandler<T>(Func<T, Message> handler) where T : Message
        {
            lock (_handlers)
            {
                if (!_handlers.TryGetValue(typeof(T), out var handlers))
                {
                    handlers = new List<Func<Message, Message>>();
                    _handlers[typeof(T)] = handlers;
                }
                handlers.Add(message => handler((T)message));
            }
        }

        /// <summary>
        /// Calls each handler of the message's type.
        /// </summary>
        /// <param name="message">Message to broadcast</param>
        public void PublishBroadcast(Message message)
        {
            foreach (var handler in HandlersOf(message))
            {
                try
                {
                    handler(message);
                }
                catch (Exception)
                {
                    // A broadcast has no reply, so a handler's failure does not reach the publisher.
                }
            }
        }

        /// <summary>
        /// Runs the request's handler and returns its reply.
        /// </summary>
        /// <param name="request">Request to send</param>
        /// <param name="timeoutMS">Time to wait for the reply in milliseconds</param>
        /// <returns>The reply, or null when no handler is registered or none answered in time</returns>
        public Message PublishSynchronousMessage(Message request, int timeoutMS)
        {
            var handlers = HandlersOf(request);
            if (handlers.Length == 0)
            {
                return null;
            }
            var reply = Task.Run(() => handlers[0](request));
            return reply.Wait(timeoutMS) ? reply.Result : null;
        }

        private Func<Message, Message>[] HandlersOf(Message message)
        {
            lock (_handlers)
            {
                return _handlers.TryGetValue(message.GetType(), out var handlers) ? handlers.ToArray() : Array.Empty<Func<Message, Message>>();
            }
        }
    }

    /// <summary>
    /// A registered error: category, name, message format, HTTP status and number.
    /// </summary>
    public class ErrorCode
    {
        /// <summary>
        /// Registers an error code.
        /// </summary>
        public static ErrorCode Register(string category, string name, string message, HttpStatusCode httpStatusCode, int code)
        {
            return new ErrorCode { Category = category, Name = name, Message = message, HttpStatusCode = httpStatusCode, Code = code };
        }

        /// <summary>
        /// Category of the error.
        /// </summary>
        public string Category { get; private set; }

        /// <summary>
        /// Name of the error.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Message format, with {0}... for the arguments.
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// HTTP status of the error.
        /// </summary>
        public HttpStatusCode HttpStatusCode { get; private set; }

        /// <summary>
        /// Number of the error.
        /// </summary>
        public int Code { get; private set; }
    }

    /// <summary>
    /// An error of a registered code, its message formatted with the arguments.
    /// </summary>
    public class Error
    {
        /// <summary>
        /// Constructor for Error.
        /// </summary>
        /// <param name="code">Registered error code</param>
        /// <param name="args">Arguments of the code's message format</param>
        public Error(ErrorCode code, params object[] args)
        {
            Code = code;
            Message = string.Format(CultureInfo.InvariantCulture, code.Message, args);
        }

        /// <summary>
        /// Error code.
        /// </summary>
        public ErrorCode Code { get; }

        /// <summary>
        /// Formatted message.
        /// </summary>
        public string Message { get; }
    }

    /// <summary>
    /// Exception that carries an Error.
    /// </summary>
    public class SkylineException : Exception
    {
        /// <summary>
        /// Constructor for SkylineException.
        /// </summary>
        /// <param name="error">The error, whose message becomes the exception's</param>
        public SkylineException(Error error) : base(error.Message)
        {
            Error = error;
        }

        /// <summary>
        /// The error.
        /// </summary>
        public Error Error { get; }
    }

    /// <summary>
    /// Reads configuration sections.
    /// </summary>
    public static class ConfigurationManagerService
    {
        /// <summary>
        /// Gives the named section's key/values, empty when there is none.
        /// </summary>
        public static Dictionary<string, string> GetSection(List<SectionKeyValues> sections, string sectionName)
        {
            var section = sections.Find(s => s.Section == sectionName);
            return section != null ? section.KeyValues : new Dictionary<string, string>();
        }

        /// <summary>
        /// Gives the key's value converted to the default's type, or the default when the key is missing.
        /// </summary>
        public static T GetValue<T>(Dictionary<string, string> section, string key, T defaultValue)
        {
            return section.TryGetValue(key, out var value) ? (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture) : defaultValue;
        }
    }

    /// <summary>
    /// A named trace point.
    /// </summary>
    public class TracePoint
    {
        /// <summary>
        /// Constructor for TracePoint.
        /// </summary>
        /// <param name="name">Name of the trace point</param>
        public TracePoint(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Name of the trace point.
        /// </summary>
        public string Name { get; }
    }

    /// <summary>
    /// Plain trace logger that makes named trace points.
    /// </summary>
    public class TraceLogger : ITraceLogger
    {
        /// <inheritdoc />
        public TracePoint MakeTracePoint(string name)
        {
            return new TracePoint(name);
        }
    }
}

namespace NationalInstruments.Skyline.MessageBus.Interfaces
{
    /// <summary>
    /// Makes trace points.
    /// </summary>
    public interface ITraceLogger
    {
        /// <summary>
        /// Makes a named trace point.
        /// </summary>
        /// <param name="name">Name of the trace point</param>
        TracePoint MakeTracePoint(string name);
    }
}
