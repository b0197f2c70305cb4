using System.Dynamic;
using Newtonsoft.Json;
using lorlaVel.Entities.Converters;
using lorlaVel.Reporting;
using lorlaVel.Entities.Common;

namespace lorlaVel.Entities
{
}
