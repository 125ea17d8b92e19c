using System;
using System.Collections.Generic;
using Telvorix.Core.Domain.Telemetry;
using Telvorix.Core.Domain.ValueObjects;

namespace Telvorix.Core.Domain.Interfaces.Telemetry
{
    /// <summary>
    /// The TrackDependency overloads drop trailing arguments in turn: first success, then result,
    /// then data. In every overload data comes after startTime and duration, even though the
    /// parameter notes list it before them. Positional callers must follow the signature order:
    /// link, myDependency, myCall, startTime, duration, data, result, success. data and result are
    /// both strings, so swapping them by position still compiles. link, myDependency and myCall are
    /// three strings in a row with the same risk, so named arguments are the safer choice.
    /// TrackException, TrackMessage and TrackWarning each have an overload that takes a dictionary
    /// of string key/value details. TrackMessage and TrackWarning can take a sequence of
    /// ErrorMessage instead. The four method families share their names with the TelemetryLevel
    /// members Dependency, Message, Warnings and Exception.
    /// </summary>
    public interface ITelemetryTracker
    {
        #region Public Methods

        //
        // Résumé :
        //     Sends an telemetry about an external dependency call (such as a REST endpoint
        //     or a database) along with data indicating whether the call succeeded or not on
        //     dedicated level.
        //
        // Paramètres :
        //   link:
        //     The link to the dependent resource.
        //
        //   myDependency:
        //     Name of the resource being used.
        //
        //   myCall:
        //     The call being made.
        //
        //   data:
        //     Data for the dependent tracking item.
        //
        //   startTime:
        //     The start time of the dependency call.
        //
        //   duration:
        //     The duration of the dependency call.
        //
        //   result:
        //     The result on the dependency call being tracked.
        //
        //   success:
        //     Indicates if the dependent call returned successfully.
        void TrackDependency(string link, string myDependency, string myCall, DateTimeOffset startTime, TimeSpan duration, string data, string result, bool success);
        //
        // Résumé :
        //     Sends an telemetry about an external dependency call (such as a REST endpoint
        //     or a database) along with data indicating whether the call succeeded or not on
        //     dedicated level.
        //
        // Paramètres :
        //   link:
        //     The link to the dependent resource.
        //
        //   myDependency:
        //     Name of the resource being used.
        //
        //   myCall:
        //     The call being made.
        //
        //   data:
        //     Data for the dependent tracking item.
        //
        //   startTime:
        //     The start time of the dependency call.
        //
        //   duration:
        //     The duration of the dependency call.
        //
        //   result:
        //     The result on the dependency call being tracked.
        void TrackDependency(string link, string myDependency, string myCall, DateTimeOffset startTime, TimeSpan duration, string data, string result);
        //
        // Résumé :
        //     Sends an telemetry about an external dependency call (such as a REST endpoint
        //     or a database) along with data indicating whether the call succeeded or not on
        //     dedicated level.
        //
        // Paramètres :
        //   link:
        //     The link to the dependent resource.
        //
        //   myDependency:
        //     Name of the resource being used.
        //
        //   myCall:
        //     The call being made.
        //
        //   data:
        //     Data for the dependent tracking item.
        //
        //   startTime:
        //     The start time of the dependency call.
        //
        //   duration:
        //     The duration of the dependency call.
        void TrackDependency(string link, string myDependency, string myCall, DateTimeOffset startTime, TimeSpan duration, string data);
        //
        // Résumé :
        //     Sends an telemetry about an external dependency call (such as a REST endpoint
        //     or a database) with data indicating whether the call succeeded or not on dedicated
        //     level.
        //
        // Paramètres :
        //   link:
        //     The link to the dependent resource.
        //
        //   myDependency:
        //     Name of the resource being used.
        //
        //   myCall:
        //     The call being made.
        //
        //   startTime:
        //     The start time of the dependency call.
        //
        //   duration:
        //     The duration of the dependency call.
        void TrackDependency(string link, string myDependency, string myCall, DateTimeOffset startTime, TimeSpan duration);

        //
        // Résumé :
        //     Sends an telemetry about an exception that occured in the application on dedicated
        //     level.
        //
        // Paramètres :
        //   exception:
        //     The exception to track.
        void TrackException(Exception exception);
        //
        // Résumé :
        //     Sends an telemetry about an exception that occured in the application on dedicated
        //     level.
        //
        // Paramètres :
        //   exception:
        //     The exception to track.
        //
        //   details:
        //     Dictionary of custom key/value pairs to send to Telvorix.Application alongside the
        //     tracked exception.
        void TrackException(Exception exception, Dictionary<string, string> details);

        //
        // Résumé :
        //     Sends an telemetry about a specific message on dedicated level.
        //
        // Paramètres :
        //   message:
        //     Message to send.
        void TrackMessage(string message);
        //
        // Résumé :
        //     Sends an telemetry about a specific message on dedicated level.
        //
        // Paramètres :
        //   message:
        //     Message to send.
        //
        //   details:
        //     Dictionary of custom key/value pairs to send to Telvorix.Application alongside the
        //     message.
        void TrackMessage(string message, Dictionary<string, string> details);
        //
        // Résumé :
        //     Sends an telemetry about a specific message on dedicated level.
        //
        // Paramètres :
        //   message:
        //     Message to send.
        //
        //   errors:
        //     Error messages to send alongside the message.
        void TrackMessage(string message, IEnumerable<ErrorMessage> errors);

        //
        // Résumé :
        //     Sends an telemetry about a warning message on dedicated level.
        //
        // Paramètres :
        //   message:
        //     Message to send.
        void TrackWarning(string message);
        //
        // Résumé :
        //     Sends an telemetry about a warning message on dedicated level.
        //
        // Paramètres :
        //   message:
        //     Message to send.
        //
        //   details:
        //     Dictionary of custom key/value pairs to send to Telvorix.Application alongside the
        //     warning.
        void TrackWarning(string message, Dictionary<string, string> details);
        //
        // Résumé :
        //     Sends an telemetry about a warning message on dedicated level.
        //
        // Paramètres :
        //   message:
        //     Message to send.
        //
        //   errors:
        //     Error messages to send alongside the warning.
        void TrackWarning(string message, IEnumerable<ErrorMessage> errors);

        #endregion
    }
}
