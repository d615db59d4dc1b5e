/*
 * Builds a Master host on a PostgreSQL database of its own and tears it down again. The
 * constructor derives the database name, the connection strings and the host arguments from
 * Database:ConnectionString in appsettings.json. InitializeAsync must run first: it creates the
 * database, builds the host, initialises it and starts it when asked. DisposeAsync stops and
 * disposes the host, then drops the database. MasterCollection shares one fixture among the test
 * classes tagged with its name.
 */
using Master;
using Microsoft.AspNetCore.Builder;
using Npgsql;

namespace GalmeRo.Tests;

/// <summary>
/// The start on a fresh PostgreSQL database made for this test run (dropped at the end): the same
/// container and initialisation as Master's Program.
/// </summary>
public class MasterFixture : IAsyncLifetime
{
    private readonly string _adminConnectionString;
    private readonly bool _start;

    public MasterFixture() : this(true, "--FeatureManagement:Idp=true") { }

    /// <param name="start">Whether the host starts after its initialisation.</param>
    /// <param name="args">The start's arguments beside the database and the address.</param>
    protected MasterFixture(bool start, params string[] args)
    {
        _start = start;
        var settings = new NpgsqlConnectionStringBuilder(
            new ConfigurationBuilder().AddJsonFile("appsettings.json").Build()["Database:ConnectionString"]);
        // Twelve hex digits of a GUID keep the name unique per run. The name is double-quoted in
        // both the CREATE and DROP statements, so its lowercase form is kept exactly.
        DatabaseName = "galmero_test_" + Guid.NewGuid().ToString("N")[..12];
        // Creating and dropping go through the server's postgres database, because PostgreSQL
        // cannot drop the database a session is connected to.
        _adminConnectionString = new NpgsqlConnectionStringBuilder(settings.ConnectionString) { Database = "postgres" }.ConnectionString;
        ConnectionString = new NpgsqlConnectionStringBuilder(settings.ConnectionString) { Database = DatabaseName }.ConnectionString;
        // Port 0 lets the operating system pick a free port, so concurrent runs do not collide;
        // the caller's arguments follow the fixture's two.
        Args = [$"--Database:ConnectionString={ConnectionString}", "--Urls=http://127.0.0.1:0", .. args];
    }

    public string DatabaseName { get; }
    public string ConnectionString { get; }
    public string[] Args { get; }
    public WebApplication App { get; private set; } = null!;
    public IServiceProvider Services => App.Services;

    public async Task InitializeAsync()
    {
        await ExecuteAdminAsync($"CREATE DATABASE \"{DatabaseName}\"");
        App = MasterStartup.BuildMaster(Args);
        await App.Services.InitializeMasterAsync();
        if (_start)
            await App.StartAsync();
    }

    public async Task DisposeAsync()
    {
        if (_start)
            await App.StopAsync();
        await App.DisposeAsync();
        // Pooled idle connections to the test database are closed before the drop; WITH (FORCE)
        // ends any sessions that are still open.
        NpgsqlConnection.ClearAllPools();
        await ExecuteAdminAsync($"DROP DATABASE IF EXISTS \"{DatabaseName}\" WITH (FORCE)");
    }

    private async Task ExecuteAdminAsync(string sql)
    {
        await using var connection = new NpgsqlConnection(_adminConnectionString);
        await connection.OpenAsync();
        await using var command = new NpgsqlCommand(sql, connection);
        await command.ExecuteNonQueryAsync();
    }
}

[CollectionDefinition(nameof(MasterCollection))]
public sealed class MasterCollection : ICollectionFixture<MasterFixture>;
