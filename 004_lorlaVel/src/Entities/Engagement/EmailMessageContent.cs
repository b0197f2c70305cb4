/*
 * Holds one email message's subject, HTML body, plain-text body and a JSON form as settable
 * properties, with no logic of its own.
 */
using lorlaVel.Entities.ModelFramework;
using Newtonsoft.Json;
using System.Text.Json.Serialization;
using lorlaVel.Entities.Engagement.Protos;
using lorlaVel.Utilities;

namespace lorlaVel.Entities.Engagement
{
  public class EmailMessageContent : IEmailMessageContent
  {
    public string Subject { get; set; }
    public string HtmlContent { get; set; }
    public string EmailJson { get; set; }
    public string TextContent { get; set; }
  }
}
