/*
 * Accepts HTTP calls on four API routes and turns their parameters into requests for a
 * TetraControlServer. Each action reads parameters from the query string if one is present,
 * otherwise from a POST body as JSON or form-encoded text. It then lowercases the keys and
 * percent-decodes the values with ParamDecode, using the server's Encoding. The SDS and CONTROL
 * routes build event arguments and pass them to the server's SendMessage or ChangeGroup, while
 * STATUS and LIP only log the parsed parameters. Each handled request is answered with the text
 * "OK", and a non-POST call without a query string gets a 400 response.
 */
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace ALVOTO.ZENMERA.TetraConnector.TetraControl.Controllers;

/// <summary>
///     Controller Interface to Transfer Messages from the Cosygate to the TetraControl.
/// </summary>
public partial class SendController : ControllerBase
{
    private readonly ILogger _logger;
    /// <summary>
    /// Receives the built requests and supplies the Encoding that ParamDecode uses to turn escaped
    /// bytes into text.
    /// </summary>
    private readonly TetraControlServer _server;

    /// <summary>
    ///     Controller Interface to Transfer Messages from the Cosygate to the TetraControl.
    /// </summary>
    public SendController(ILogger logger, TetraControlServer server)
    {
        _logger = logger;
        _server = server;
    }

    /// <summary>
    /// No HTTP method attribute is given, so the route matches any verb; the verb only matters
    /// below, when there is no query string.
    /// </summary>
    [Route("/API/SDS")]
    public async Task<IActionResult> Message(CancellationToken cancellationToken)
    {
        Dictionary<string, string> extracted;

        // A non-empty query string takes precedence even on a POST, and in that case the body is
        // not read.
        if (Request.QueryString.HasValue)
        {
            var data = Microsoft.AspNetCore.WebUtilities.QueryHelpers.ParseQuery(Request.QueryString.Value);
            // StringValues.ToString joins repeated keys with commas, so "a=1&a=2" gives "1,2".
            extracted = data.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.ToString());
        }
        else if (Request.Method.Equals("Post", StringComparison.OrdinalIgnoreCase))
        {
            using (var reader = new StreamReader(Request.Body))
            {
                var body = await reader.ReadToEndAsync(cancellationToken);

                if (Request.ContentType?.Contains("application/json", StringComparison.OrdinalIgnoreCase) == true)
                {
                    // A JSON body must be a flat object whose values fit into strings; a body of
                    // null or empty text yields an empty dictionary instead of null.
                    extracted = JsonConvert.DeserializeObject<Dictionary<string, string>>(body) ?? new Dictionary<string, string>();
                }
                else
                {
                    // Any other content type is parsed as form-encoded key=value pairs.
                    var data = Microsoft.AspNetCore.WebUtilities.QueryHelpers.ParseQuery(body);
                    extracted = data.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.ToString());
                }
            }
        }
        else
        {
            return BadRequest();
        }

        // Keys are lowercased so the lookups below ignore case; two keys that differ only by case,
        // such as "Text" and "text", make ToDictionary throw.
        var processed = extracted.ToDictionary(kvp => kvp.Key.ToLower(), kvp => ParamDecode(kvp.Value));

        // Missing or unparseable numbers fall back to defaults: no radio id, priority 0, and flash
        // and confirmation off unless the value is exactly 1. Encryption stays on unless encr
        // parses to something other than 1, so encr=0 turns it off but encr=x keeps it on.
        var message = new SendMessageEventArgs
        {
            RadioId = processed.ContainsKey("gerid") && int.TryParse(processed["gerid"], out var radioId)
                ? radioId
                : null,
            DestinationId = processed.ContainsKey("ziel") ? processed["ziel"] : null,
            Flash = processed.ContainsKey("flash") && int.TryParse(processed["flash"], out var flash) && flash == 1,
            Encrypted = !processed.ContainsKey("encr") || !int.TryParse(processed["encr"], out var encrypted) || encrypted == 1,
            Priority = processed.ContainsKey("prio") && int.TryParse(processed["prio"], out var priority) ? priority : 0,
            Confirmation = processed.ContainsKey("best") && int.TryParse(processed["best"], out var confirmation) && confirmation == 1,
            Message = processed.ContainsKey("text") ? processed["text"] : null
        };


        _logger.LogTrace("TETRAcontrol send SDS" + Environment.NewLine + "\t{Data}",
            JsonConvert.SerializeObject(message));

        // The response is "OK" once SendMessage returns without throwing.
        _server.SendMessage(message);

        return Ok("OK");
    }

    [Route("/API/STATUS")]
    public async Task<IActionResult> Status(CancellationToken cancellationToken)
    {
        Dictionary<string, string> extracted;

        if (Request.QueryString.HasValue)
        {
            var data = Microsoft.AspNetCore.WebUtilities.QueryHelpers.ParseQuery(Request.QueryString.Value);
            extracted = data.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.ToString());
        }
        else if (Request.Method.Equals("Post", StringComparison.OrdinalIgnoreCase))
        {
            using (var reader = new StreamReader(Request.Body))
            {
                var body = await reader.ReadToEndAsync(cancellationToken);

                if (Request.ContentType?.Contains("application/json", StringComparison.OrdinalIgnoreCase) == true)
                {
                    extracted = JsonConvert.DeserializeObject<Dictionary<string, string>>(body) ?? new Dictionary<string, string>();
                }
                else
                {
                    var data = Microsoft.AspNetCore.WebUtilities.QueryHelpers.ParseQuery(body);
                    extracted = data.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.ToString());
                }
            }
        }
        else
        {
            return BadRequest();
        }

        var processed = extracted.ToDictionary(kvp => kvp.Key.ToLower(), kvp => ParamDecode(kvp.Value));


        _logger.LogWarning("TETRAcontrol SendStatus not implemented yet." + Environment.NewLine + "\t{Data}",
            JsonConvert.SerializeObject(processed));

        return Ok("OK");
    }

    [Route("/API/LIP")]
    public async Task<IActionResult> Position(CancellationToken cancellationToken)
    {
        Dictionary<string, string> extracted;

        if (Request.QueryString.HasValue)
        {
            var data = Microsoft.AspNetCore.WebUtilities.QueryHelpers.ParseQuery(Request.QueryString.Value);
            extracted = data.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.ToString());
        }
        else if (Request.Method.Equals("Post", StringComparison.OrdinalIgnoreCase))
        {
            using (var reader = new StreamReader(Request.Body))
            {
                var body = await reader.ReadToEndAsync(cancellationToken);

                if (Request.ContentType?.Contains("application/json", StringComparison.OrdinalIgnoreCase) == true)
                {
                    extracted = JsonConvert.DeserializeObject<Dictionary<string, string>>(body) ?? new Dictionary<string, string>();
                }
                else
                {
                    var data = Microsoft.AspNetCore.WebUtilities.QueryHelpers.ParseQuery(body);
                    extracted = data.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.ToString());
                }
            }
        }
        else
        {
            return BadRequest();
        }

        var processed = extracted.ToDictionary(kvp => kvp.Key.ToLower(), kvp => ParamDecode(kvp.Value));

        var message = new RequestLocationEventArgs
        {
            RadioId = processed.ContainsKey("gerid") && int.TryParse(processed["gerid"], out var radioId)
                ? radioId
                : null,
            DestinationId = processed.ContainsKey("ziel") ? processed["ziel"] : null,
            Encrypted = !processed.ContainsKey("encr") || !int.TryParse(processed["encr"], out var encrypted) ||
                        encrypted == 1
        };


        _logger.LogWarning("TETRAcontrol SendStatus not implemented yet." + Environment.NewLine + "\t{Data}",
            JsonConvert.SerializeObject(processed));

        return Ok("OK");
    }

    [Route("/API/CONTROL")]
    public async Task<IActionResult> Control(CancellationToken cancellationToken)
    {
        Dictionary<string, string> extracted;

        if (Request.QueryString.HasValue)
        {
            var data = Microsoft.AspNetCore.WebUtilities.QueryHelpers.ParseQuery(Request.QueryString.Value);
            extracted = data.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.ToString());
        }
        else if (Request.Method.Equals("Post", StringComparison.OrdinalIgnoreCase))
        {
            using (var reader = new StreamReader(Request.Body))
            {
                var body = await reader.ReadToEndAsync(cancellationToken);

                if (Request.ContentType?.Contains("application/json", StringComparison.OrdinalIgnoreCase) == true)
                {
                    extracted = JsonConvert.DeserializeObject<Dictionary<string, string>>(body) ?? new Dictionary<string, string>();
                }
                else
                {
                    var data = Microsoft.AspNetCore.WebUtilities.QueryHelpers.ParseQuery(body);
                    extracted = data.ToDictionary(kvp => kvp.Key, kvp => kvp.Value.ToString());
                }
            }
        }
        else
        {
            return BadRequest();
        }

        var processed = extracted.ToDictionary(kvp => kvp.Key.ToLower(), kvp => ParamDecode(kvp.Value));

        // Only cmd=tgs, compared case-sensitively after decoding, leads to a group change; a
        // missing or different command is still acknowledged with "OK".
        if (!processed.TryGetValue("cmd", out var command) || command != "tgs")
        {
            return Ok("OK");
        }

        // param1 is passed through unchanged as the GSSI string, and a missing or non-numeric
        // gerid leaves RadioId null.
        var request = new ChangeGroupEventArgs
        {
            RadioId = processed.ContainsKey("gerid") && int.TryParse(processed["gerid"], out var radioId)
                ? radioId
                : null,
            GSSI = processed.ContainsKey("param1") ? processed["param1"] : null
        };
        _logger.LogTrace("TETRAcontrol send change group" + Environment.NewLine + "\t{Data}",
            JsonConvert.SerializeObject(request));

        _server.ChangeGroup(request);

        return Ok("OK");
    }

    /// <summary>
    /// Replaces each %XX escape with the text that the server's Encoding gives for that single
    /// byte, and leaves everything else as it is.
    /// </summary>
    private string ParamDecode(string value)
    {
        // Null, empty and whitespace-only values are returned unchanged, as is any value without a
        // percent sign.
        if (string.IsNullOrWhiteSpace(value))
        {
            return value;
        }

        if (!value.Contains('%'))
        {
            return value;
        }

        var result = value;
        // Matches are found once, on the original value, before any replacement.
        var matches = SpecialCharsRegex().Matches(result);

        foreach (Match item in matches)
        {
            // Groups[1] is the whole escape, such as "%41". Dropping the '%' leaves "41", which
            // FromHexString turns into the byte 0x41, decoded as "A" under an ASCII-compatible
            // encoding.
            var replacement = _server.Encoding.GetString(Convert.FromHexString(item.Groups[1].Value[1..]));
            // Replace substitutes every occurrence of that escape, so a repeated escape is decoded
            // at its first match and later matches find nothing left to replace.
            result = result.Replace(item.Groups[1].Value, replacement);
        }

        return result;
    }

    /// <summary>
    /// The pattern needs exactly two hex digits after '%', in either case; a lone "%" or "%G1" is
    /// not matched and stays in the text.
    /// </summary>
    [GeneratedRegex(@"(%[0-9a-fA-F]{2})", RegexOptions.Compiled)]
    private static partial Regex SpecialCharsRegex();
}
