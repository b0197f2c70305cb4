// Stands in for the lorlaVel cloud services: the reply envelope RestClient (004) unwraps.
public static class Api
{
    public static IResult Ok(object data = null) =>
        Results.Json(new { status = "success", code = (string)null, message = (string)null, context = (string)null, data });

    // RestClient reads the envelope's code only on a 2xx reply; other statuses surface as "HttpError".
    public static IResult Error(string code, string message, string context = null, int httpStatus = 200) =>
        Results.Json(new { status = "error", code, message, context, data = (object)null }, statusCode: httpStatus);

    // The stand-in's own base URL as the caller reached it.
    public static string BaseUrl(HttpRequest req) => $"{req.Scheme}://{req.Host}{req.PathBase}";
}
