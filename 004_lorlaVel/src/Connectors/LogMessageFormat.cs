/*
 * Tells how a log message's content is encoded, from plain text to binary.
 */
namespace lorlaVel.Connectors;

public enum LogMessageFormat
{
    Text = 0,
    HTML = 1,
    XML = 2,
    Json = 3,
    Binary = 4,

}
