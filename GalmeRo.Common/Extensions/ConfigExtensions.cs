/*
 * Reads application settings from IConfiguration: cluster mode, database provider, connection
 * string, schema name, command timeout, and the Redis and RTSP streaming addresses. Several
 * readers go through GetValueSafe, which turns a conversion failure into the type's default, so a
 * missing or malformed key yields false, null or zero instead of an exception.
 * GetDbConnectionString prefers an encrypted connection string and falls back to the plain one
 * when the encrypted key is empty or decrypting it throws.
 */
using System;
using Microsoft.Extensions.Configuration;
using GalmeRo.Common.Common;
using GalmeRo.Common.Services;
using GalmeRo.Common.Constants;

namespace GalmeRo.Common.Extensions;

public static class ConfigExtensions
{
    public static bool IsCluster(this IConfiguration configuration)
    {
        return configuration.GetValueSafe<bool>("IsCluster");
    }

    public static SqlProvider GetSqlProvider(this IConfiguration configuration)
    {
        // Enum.Parse throws when the key is missing (null) or names no SqlProvider member;
        // ignoreCase lets a lowercase spelling of a member name still match.
        return Enum.Parse<SqlProvider>(configuration[Database.Provider], ignoreCase: true);
    }

    public static string GetDbConnectionString(this IConfiguration configuration)
    {
        // Any exception from reading or decrypting the secure value is swallowed here, so the
        // plain connection string is used instead.
        try
        {
            var secureConnection = configuration.GetValueSafe<string>(Database.SecureConnection);

            if (!string.IsNullOrEmpty(secureConnection))
            {
                return SecurityService.DecryptString(secureConnection);
            }
        }
        catch (Exception)
        {
        }

        // Reached when no secure value is set or decryption failed; this is null if the plain key
        // is absent too.
        return configuration.GetValueSafe<string>(Database.ConnectionString);
    }


    public static string GetSchemaName(this IConfiguration configuration)
    {
        var schemaName = configuration.GetValueSafe<string>(Database.Schema);
        // An empty string becomes null, so callers have one value meaning no schema.
        if (!string.IsNullOrEmpty(schemaName))
        {
            return schemaName;
        }

        return null;
    }


    public static int GetCommandTimeout(this IConfiguration configuration)
    {
        var timeout = configuration.GetValueSafe<int>(Database.CommandTimeout);
        // Zero counts as unset, whether missing, unparsable or written as 0; a configured 30 is
        // returned as is.
        if (timeout != 0)
        {
            return timeout;
        }

        return Database.DEFAULT_COMMAND_TIMEOUT;
    }

    /// <summary>
    /// A value that cannot convert to T, such as "abc" for int, yields default(T) instead of
    /// throwing.
    /// </summary>
    public static T GetValueSafe<T>(this IConfiguration configuration, string key)
    {
        try
        {
            return configuration.GetValue<T>(key);
        }
        catch (Exception)
        {
        }

        return default;
    }

    public static string GetRedisConnectionString(this IConfiguration configuration) =>
        configuration.GetValue<string>("RedisConnection");

    //for liveview
    public static string GetRtspConnectionString(this IConfiguration configuration)
    {
        //If agent is streaming to master
        var masterRtspAddress = configuration.GetValue<string>("Streaming:MasterRtsp");

        // A blank or whitespace-only master address counts as unset, so the agents address is read
        // instead.
        if (!string.IsNullOrWhiteSpace(masterRtspAddress))
        {
            return masterRtspAddress;
        }

        //If forwarding
        return configuration.GetValue<string>("Streaming:AgentsRtsp");
    }
}
