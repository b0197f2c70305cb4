using System.Text.Json.Serialization;

namespace lorlaVel.Entities.Converters
{
  /// <summary>
  /// Enums as their member names; numbers are still read.
  /// </summary>
  public class StringEnumConverterFactory : JsonStringEnumConverter
  {
  }
}
