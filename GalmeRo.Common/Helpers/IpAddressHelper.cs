using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.SignalR;

namespace GalmeRo.Common.Helpers;

public static class IpAddressHelper
{

    /// <summary>
    /// Возвращает удаленный IP-адрес для заданного запроса.
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    public static string Get(HttpRequest request)
    {
        // Unlike the SignalR variant, a null request throws instead of returning an empty string.
        ArgumentNullException.ThrowIfNull(request);

        return Get(request.HttpContext.Connection.RemoteIpAddress);
    }

    /// <summary>
    /// Возвращает удаленный IP-адрес для заданного SignalR-контекста
    /// </summary>
    /// <param name="context"></param>
    /// <returns></returns>
    public static string GetFromSignalR(HubCallerContext context)
    { 
        // A null context, or any failure while reading the connection feature, gives an empty
        // string instead of an exception.
        try
        {
            if (context is null)
            {
                return string.Empty;
            }

            var connectionFeature = context.Features.Get<IHttpConnectionFeature>();

            return Get(connectionFeature?.RemoteIpAddress);
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Возвращает строковое представление IP-адреса в формате IPv4 из указанного IpAddress объекта.
    /// </summary>
    public static string Get(IPAddress ip)
    {
        // A missing address, including a missing connection feature, gives an empty string.
        if (ip == null)
        {
            return "";
        }
        
        // A pure IPv6 address goes through a DNS lookup to find an IPv4 address. If the lookup
        // fails or finds none, the catch keeps the original IPv6 address.
        try
        {
            if (ip.AddressFamily == AddressFamily.InterNetworkV6)
            {
                if (ip.IsIPv4MappedToIPv6)
                {
                    // An IPv4 address carried as IPv6 is unwrapped locally, without a DNS lookup.
                    ip = ip.MapToIPv4();
                }
                else
                {
                    //Note: Resolving AddressFamily = InterNetworkv6 isn't supported, if address is an IPv4 address,
                    //that is mapped to IPv6, better don't resolve it !

                    //Still our IP to resolve hasn't be converted into IPv4, yet !
                    //Then resolve an IPv4 from Dns.GetHostEntry for it
                    ip = Dns.GetHostEntry(ip).AddressList.First(f => f.AddressFamily == AddressFamily.InterNetwork);
                }
            }
        }
        catch
        {
            //never mind...
        }

        return ip.ToString();
    }
}
