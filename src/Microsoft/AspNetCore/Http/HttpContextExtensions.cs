/*
 * Resolves a request's client IP address, preferring proxy headers over the socket peer address.
 * Header names are tried in order and the first present header's first value is parsed. On a
 * missing or unparseable value the connection's remote address is used instead, and both paths
 * turn an IPv4-mapped IPv6 address into plain IPv4.
 */
using System.Net;

// ReSharper disable once CheckNamespace
namespace Microsoft.AspNetCore.Http;

/// <summary>
/// Extension Library for the HTTPContext class.
/// </summary>
internal static class HttpContextExtensions
{
    private static readonly string[] _defaultIpHeaderNames = ["Cf-Connecting-Ip", "X-Real-IP", "X-Forwarded-For"];

    /// <summary> 
    /// Get Remote IP
    /// </summary>
    public static IPAddress? GetRemoteIpAddress(this HttpContext httpContext, string? ipHeaderName = null)
    {
        string? value = null;

        // A caller-supplied header name is tried first, ahead of the default names.
        IEnumerable<string> names = !string.IsNullOrWhiteSpace(ipHeaderName)
            ? [ipHeaderName, .._defaultIpHeaderNames]
            : _defaultIpHeaderNames;

        foreach (string headerName in names)
        {
            if (httpContext.Request.Headers.ContainsKey(headerName))
            {
                value =
                    httpContext.Request.Headers[headerName]
                        .ToString()
                        .Split(',',
                            StringSplitOptions.TrimEntries)
                        .First();
                break;
            }
        }

        if (!string.IsNullOrWhiteSpace(value) && IPAddress.TryParse(value, out var ipAddress))
        {
            return ipAddress.IsIPv4MappedToIPv6
                ? ipAddress.MapToIPv4()
                : ipAddress;
        }

        return httpContext.Connection.RemoteIpAddress?.IsIPv4MappedToIPv6 == true
            ? httpContext.Connection.RemoteIpAddress.MapToIPv4()
            : httpContext.Connection.RemoteIpAddress;
    }
}
