// Stand-in for the DistributedLock.SqlServer package (not served by any registry here): exclusive
// named locks held in SQL Server through sp_getapplock / sp_releaseapplock over
// Microsoft.Data.SqlClient. Each held lock keeps its own session (connection) open until released.

using System.Data;
using Microsoft.Data.SqlClient;

namespace Medallion.Threading.SqlServer;

public sealed class SqlDistributedSynchronizationProvider : IDistributedLockProvider
{
    private readonly string _connectionString;

    public SqlDistributedSynchronizationProvider(string connectionString)
    {
        _connectionString = connectionString;
    }

    public IDistributedLock CreateLock(string name) => new SqlDistributedLock(name, _connectionString);
}

public sealed class SqlDistributedLock : IDistributedLock
{
    // sp_getapplock results: 0 and 1 mean granted, -1 timed out; the rest are failures.
    private const int TimedOut = -1;

    private readonly string _connectionString;

    public SqlDistributedLock(string name, string connectionString)
    {
        Name = name;
        _connectionString = connectionString;
    }

    public string Name { get; }

    public IDistributedSynchronizationHandle? TryAcquire(TimeSpan timeout = default, CancellationToken cancellationToken = default)
    {
        var connection = new SqlConnection(_connectionString);
        try
        {
            // The cancellation token is not used on this synchronous path, unlike DistributedLock,
            // whose synchronous acquire stops waiting when the token is signalled.
            connection.Open();
            using var command = CreateGetAppLockCommand(connection, timeout);
            command.ExecuteNonQuery();
            return ToHandle(connection, command);
        }
        catch
        {
            connection.Dispose();
            throw;
        }
    }

    public IDistributedSynchronizationHandle Acquire(TimeSpan? timeout = null, CancellationToken cancellationToken = default)
        => TryAcquire(timeout ?? Timeout.InfiniteTimeSpan, cancellationToken)
           ?? throw new TimeoutException($"Timed out waiting for the lock '{Name}'.");

    public async ValueTask<IDistributedSynchronizationHandle?> TryAcquireAsync(TimeSpan timeout = default,
        CancellationToken cancellationToken = default)
    {
        var connection = new SqlConnection(_connectionString);
        try
        {
            await connection.OpenAsync(cancellationToken);
            await using var command = CreateGetAppLockCommand(connection, timeout);
            await command.ExecuteNonQueryAsync(cancellationToken);
            return ToHandle(connection, command);
        }
        catch
        {
            await connection.DisposeAsync();
            throw;
        }
    }

    public async ValueTask<IDistributedSynchronizationHandle> AcquireAsync(TimeSpan? timeout = null,
        CancellationToken cancellationToken = default)
        => await TryAcquireAsync(timeout ?? Timeout.InfiniteTimeSpan, cancellationToken)
           ?? throw new TimeoutException($"Timed out waiting for the lock '{Name}'.");

    private SqlCommand CreateGetAppLockCommand(SqlConnection connection, TimeSpan timeout)
    {
        var command = new SqlCommand("sp_getapplock", connection)
        {
            CommandType = CommandType.StoredProcedure,
            // The wait happens inside the procedure, so the command itself never times out.
            CommandTimeout = 0
        };
        // The name goes to sp_getapplock exactly as given, whereas DistributedLock by default
        // turns a name that sp_getapplock cannot take, such as one over 255 characters, into a
        // hashed name.
        command.Parameters.AddWithValue("@Resource", Name);
        command.Parameters.AddWithValue("@LockMode", "Exclusive");
        command.Parameters.AddWithValue("@LockOwner", "Session");
        command.Parameters.AddWithValue("@LockTimeout",
            timeout == Timeout.InfiniteTimeSpan ? -1 : (int)timeout.TotalMilliseconds);
        command.Parameters.Add(new SqlParameter("@Result", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue });
        return command;
    }

    private IDistributedSynchronizationHandle? ToHandle(SqlConnection connection, SqlCommand command)
    {
        var result = (int)command.Parameters["@Result"].Value;
        if (result >= 0)
        {
            return new SqlDistributedLockHandle(Name, connection);
        }

        connection.Dispose();
        if (result == TimedOut)
        {
            return null;
        }

        throw new InvalidOperationException($"sp_getapplock failed for the lock '{Name}' with result {result}.");
    }
}

/// <summary>
/// Releases the lock and closes its session when disposed.
/// </summary>
public sealed class SqlDistributedLockHandle : IDistributedSynchronizationHandle
{
    private readonly string _name;
    private SqlConnection? _connection;

    internal SqlDistributedLockHandle(string name, SqlConnection connection)
    {
        _name = name;
        _connection = connection;
    }

    /// <summary>
    /// Always CancellationToken.None, so losing the session is never signalled, whereas
    /// DistributedLock's SQL Server handle watches the connection and cancels this token when the
    /// lock is lost.
    /// </summary>
    public CancellationToken HandleLostToken => CancellationToken.None;

    public void Dispose()
    {
        var connection = Interlocked.Exchange(ref _connection, null);
        if (connection == null)
        {
            return;
        }

        using (connection)
        {
            using var command = CreateReleaseCommand(connection);
            command.ExecuteNonQuery();
        }
    }

    public async ValueTask DisposeAsync()
    {
        var connection = Interlocked.Exchange(ref _connection, null);
        if (connection == null)
        {
            return;
        }

        await using (connection)
        {
            await using var command = CreateReleaseCommand(connection);
            await command.ExecuteNonQueryAsync();
        }
    }

    private SqlCommand CreateReleaseCommand(SqlConnection connection)
    {
        var command = new SqlCommand("sp_releaseapplock", connection) { CommandType = CommandType.StoredProcedure };
        command.Parameters.AddWithValue("@Resource", _name);
        command.Parameters.AddWithValue("@LockOwner", "Session");
        return command;
    }
}
