/*
 * Drives the project, project-template, NuGet dependency and file-storage services of the shared
 * Master host through their whole workflows. Each test resolves services from its own DI scope and
 * adds a random suffix to its names, because every test in the collection shares one database.
 * Package builds small .nupkg archives in memory whose bytes depend only on id, version and the
 * dependency flag, so a download can be compared byte for byte with a fresh call. The storage test
 * switches where template versions are stored and restores the database setting in a finally
 * block.
 */
using System.Formats.Tar;
using System.IO.Compression;
using System.Text;
using GalmeRo.BusinessLogic.Abstractions.Models;
using GalmeRo.BusinessLogic.Abstractions.Models.Dependencies;
using GalmeRo.BusinessLogic.Abstractions.Models.RpaProjects;
using GalmeRo.BusinessLogic.Abstractions.Models.RpaProjectTemplates;
using GalmeRo.BusinessLogic.Abstractions.Models.StoredEntity;
using GalmeRo.BusinessLogic.Abstractions.Services;
using GalmeRo.BusinessLogic.Exceptions.Project;
using GalmeRo.BusinessLogic.Exceptions.ProjectTemplate;
using GalmeRo.BusinessLogic.Services;
using GalmeRo.BusinessLogic.Warehouse;
using GalmeRo.Common.Enums;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Infrastructure;
using GalmeRo.Common.Infrastructure.Exceptions;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;
using GalmeRo.NuGetServer.Core.Entities;
using GalmeRo.NuGetServer.Core.Services.Content;
using Microsoft.Extensions.DependencyInjection;
using Npgsql;
using NuGet.Packaging;

namespace GalmeRo.Tests;

[Collection(nameof(MasterCollection))]
public class ProjectJobsTests(MasterFixture master)
{
    /// <summary>
    /// Entry-point content that declares two parameters; the tests expect GetParametersAsync to
    /// return their names in declaration order, Inbox then Limit.
    /// </summary>
    private const string EntryPoint = """
        <Project><Params xmlns="http://schemas.datacontract.org/2004/07/BR.Logic">
          <Parameter><Name>Inbox</Name></Parameter><Parameter><Name>Limit</Name></Parameter>
        </Params></Project>
        """;

    /// <summary>A .nupkg made in memory: its .nuspec, an entry point and a project file (with a dependency when asked).</summary>
    private static byte[] Package(string id, string version, bool withDependency = false)
    {
        using var memory = new MemoryStream();
        // leaveOpen keeps the MemoryStream usable after the archive is disposed. Disposal writes
        // the zip's central directory, so ToArray has to run after this block or the bytes are not
        // a complete zip.
        using (var zip = new ZipArchive(memory, ZipArchiveMode.Create, leaveOpen: true))
        {
            void Add(string name, string text)
            {
                var entry = zip.CreateEntry(name);
                // A fixed timestamp replaces the creation time that would otherwise be stamped on
                // each entry, so two calls with the same arguments give identical bytes; the byte
                // comparisons of downloads depend on this.
                entry.LastWriteTime = new DateTimeOffset(2026, 1, 1, 0, 0, 0, TimeSpan.Zero);
                using var writer = new StreamWriter(entry.Open(), Encoding.UTF8);
                writer.Write(text);
            }

            // The nuspec always declares Base.Lib, whatever withDependency is. The authors text
            // uses a comma and a double space as separators, and the upload test expects three
            // names back, joined by a comma and a space.
            Add($"{id}.nuspec", $"""
                <?xml version="1.0" encoding="utf-8"?>
                <package xmlns="http://schemas.microsoft.com/packaging/2013/05/nuspec.xsd">
                  <metadata>
                    <id>{id}</id><version>{version}</version><authors>Ann,Bob  Cid</authors>
                    <description>{id} package</description><tags>mail ocr</tags>
                    <dependencies><dependency id="Base.Lib" version="2.1.0" /></dependencies>
                  </metadata>
                </package>
                """);
            Add("content/Main.evvivio", EntryPoint);
            // Only this file changes with withDependency. The tests expect HasDependenciesAsync to
            // be true only when the project file holds a ProjectDependency element, even though
            // every nuspec lists a dependency.
            Add($"{id}.pixproj", withDependency ? "<Project><ProjectDependency Name=\"Base.Lib\" /></Project>" : "<Project />");
        }

        return memory.ToArray();
    }

    /// <summary>
    /// Copies from the stream's current position to its end; callers pass freshly opened or rewound
    /// streams.
    /// </summary>
    private static async Task<byte[]> ReadAllAsync(Stream stream)
    {
        using var copy = new MemoryStream();
        await stream.CopyToAsync(copy);
        return copy.ToArray();
    }

    [Fact]
    public async Task J10_projects_upload_versions_activate_list_and_download()
    {
        // Scoped services need a scope; disposing it at the end of the test releases them.
        using var scope = master.Services.CreateScope();
        var provider = scope.ServiceProvider;
        var zip = provider.GetRequiredService<IZipService>();
        var evvivio = provider.GetRequiredService<IEvvivioProjectService>();
        var projects = provider.GetRequiredService<IProjectListService>();
        // A random six-character suffix keeps project names apart from rows that other tests or
        // earlier runs left in the shared database.
        var name = "Invoices" + Guid.NewGuid().ToString("N")[..6];
        var first = Package(name, "1.0.0", withDependency: true);

        // The upload reads the package as the controller would: type, nuspec, entry point, dependencies, parameters.
        var stream = new MemoryStream(first);
        // The same stream is used for the type check, the entry-point lookup and the dependency
        // check without rewinding. It is rewound only before the parameter read.
        var type = zip.GetArchiveType(stream);
        Assert.Equal(FileType.Zip, zip.GetFileType(type));
        // ReadNuspec gets its own stream over the same bytes, so the position of the shared stream
        // is left alone.
        var nuspec = NugetReader.ReadNuspec(new MemoryStream(first));
        // Worked example: the authors text with a comma and a double space comes back as three
        // names separated by a comma and a space.
        Assert.Equal((name, "1.0.0", "Ann, Bob, Cid"), (nuspec.Name, nuspec.Version, nuspec.Authors));
        var entryPoint = await zip.GetMainEntryPoint(stream);
        Assert.Equal("content/Main.evvivio", entryPoint);
        Assert.True(await evvivio.HasDependenciesAsync(stream, type));
        // Version 1.1.0 is built without the project dependency, and the call is given
        // ArchiveType.Unknown instead of a detected type, yet it is expected to answer false.
        Assert.False(await evvivio.HasDependenciesAsync(new MemoryStream(Package(name, "1.1.0")), ArchiveType.Unknown));
        stream.Position = 0;
        Assert.Equal(["Inbox", "Limit"], (await evvivio.GetParametersAsync(stream, entryPoint)).Parameters.Select(p => p.Name));
        using (var reader = zip.GetArchiveReader(new MemoryStream(first), false, type))
            Assert.Equal(3, (await reader.AllEntriesAsync()).Count);

        // A broken package (not an archive) is refused before anything is stored.
        var broken = new MemoryStream(Encoding.UTF8.GetBytes("this is no package"));
        // The type check is expected to fail with InvalidDataException; the nuspec read of the
        // same bytes may throw any exception type.
        Assert.Throws<InvalidDataException>(() => zip.GetFileType(broken));
        Assert.ThrowsAny<Exception>(() => NugetReader.ReadNuspec(broken));

        // CreateAsync returns a nullable id; the test assumes creation succeeded and unwraps it.
        var projectId = (await projects.CreateAsync(new ProjectModelNew
        {
            ProjectName = name, Description = "invoices", Version = "1.0.0", EntryPoint = entryPoint,
            HasDependencies = true, FileType = FileType.Zip, FileStream = new MemoryStream(first)
        }))!.Value;
        // The proposal bumps the minor part of the only version: 1.0.0 becomes 1.1.0.
        var proposal = await projects.CreateVersionAsync(projectId);
        Assert.Equal("1.1.0", proposal.Version.ToString());
        var v11 = await projects.UploadVersionAsync(new ProjectVersionModel
        {
            ProjectId = projectId, Version = "1.1.0", EntryPoint = entryPoint, FileType = FileType.Zip,
            FileStream = new MemoryStream(Package(name, "1.1.0"))
        });
        // Version 1.10.0 is accepted after 1.1.0 because versions compare part by part as numbers
        // (10 > 1), not as text. IsActive makes this upload the active version.
        var v110 = await provider.GetRequiredService<IProjectService>().UploadVersionAsync(new ProjectVersionModel
        {
            ProjectId = projectId, Version = "1.10.0", EntryPoint = entryPoint, FileType = FileType.Zip, IsActive = true,
            FileStream = new MemoryStream(Package(name, "1.10.0"))
        });
        // The harmless mistake: a version not higher than the latest is refused.
        await Assert.ThrowsAsync<VersionMustBeHigherException>(() => projects.UploadVersionAsync(new ProjectVersionModel
        {
            ProjectId = projectId, Version = "1.9.0", FileType = FileType.Zip, FileStream = new MemoryStream(first)
        }));

        // Version 1.10.0 is active because of IsActive on its upload; the next call moves the
        // active version to 1.1.0.
        Assert.Equal("1.10.0", (await projects.GetActiveVersionByProjectIdAsync(projectId))!.Version);
        await projects.SetActiveVersionAsync(projectId, v11.Id);
        // The project list service and the version service are expected to agree on which version
        // is active.
        Assert.Equal("1.1.0", (await provider.GetRequiredService<IProjectVersionService>().GetActiveVersionAsync(projectId))!.Version);

        // Expected highest first: 1.10.0 comes before 1.1.0, which again shows numeric ordering.
        var versions = await projects.ListVersionsAsync(new ProjectVersionListFilter { ProjectId = projectId }, null, 0, 10);
        Assert.Equal(["1.10.0", "1.1.0", "1.0.0"], versions.Items.Select(v => v.Version));
        // Single also fails if no version, or more than one, is flagged active.
        Assert.Equal("1.1.0", versions.Items.Single(v => v.ActiveVersion).Version);
        var listed = await projects.ListAsync(new ProjectListFilter(), null, 0, 100);
        Assert.Contains(listed.Items, p => p.Id == projectId && p.Name == name);
        // readEntries: true fills PackageEntries with the archive's entry names.
        var version = await projects.GetVersionByIdAsync(v110.Id, readEntries: true, CancellationToken.None);
        Assert.Contains("content/Main.evvivio", version!.PackageEntries!);

        // Download: a given version, and the highest one when none is named.
        Assert.Equal(first, await ReadAllAsync(await provider.GetRequiredService<IProjectVersionService>().GetFileStreamAsync(projectId, "1.0.0")));
        // With no version named, the highest version (1.10.0) is served, not the active one
        // (1.1.0).
        var latest = NugetReader.ReadNuspec(new MemoryStream(await ReadAllAsync(await provider.GetRequiredService<IProjectService>().GetFileAsync(projectId, null!))));
        Assert.Equal("1.10.0", latest.Version);
    }

    [Fact]
    public async Task Packages_packed_as_tar_gz_or_with_code_page_866_names_are_read_like_utf8_zips()
    {
        using var scope = master.Services.CreateScope();
        var zip = scope.ServiceProvider.GetRequiredService<IZipService>();
        var evvivio = scope.ServiceProvider.GetRequiredService<IEvvivioProjectService>();
        (string Name, string Text)[] files = [("Проект/Главный.evvivio", EntryPoint), ("Проект/app.pixproj", "<Project><ProjectDependency /></Project>")];

        // A gzip-compressed tar holding the same two entries with Cyrillic folder and file names,
        // written in PAX format so the names keep their UTF-8 form.
        var tar = new MemoryStream();
        // The nested usings dispose the TarWriter first and then the GZipStream, which flushes the
        // compressed data; leaveOpen keeps tar readable afterwards.
        await using (var gzip = new GZipStream(tar, CompressionLevel.Fastest, leaveOpen: true))
        await using (var writer = new TarWriter(gzip))
            foreach (var (name, text) in files)
                await writer.WriteEntryAsync(new PaxTarEntry(TarEntryType.RegularFile, name) { DataStream = new MemoryStream(Encoding.UTF8.GetBytes(text)) });
        // On .NET Core, Encoding.GetEncoding(866) throws unless the code-pages provider is
        // registered.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        var dos = new MemoryStream();
        // The entry names are encoded in code page 866 instead of UTF-8, which is the case
        // ArchiveType.Zip866 stands for.
        using (var archive = new ZipArchive(dos, ZipArchiveMode.Create, leaveOpen: true, Encoding.GetEncoding(866)))
            foreach (var (name, text) in files)
                await using (var writer = new StreamWriter(archive.CreateEntry(name).Open()))
                    await writer.WriteAsync(text);

        // Each archive is expected to be recognised with its own type and extension and then read
        // exactly like the UTF-8 zip.
        foreach (var (stream, type, extension) in new[] { (tar, ArchiveType.TarGZip, ".tar.gz"), (dos, ArchiveType.Zip866, ".zip") })
        {
            // Rewinding before each reader that is handed the stream, because the previous call
            // may have left it at the end.
            stream.Position = 0;
            Assert.Equal(type, zip.GetArchiveType(stream));
            Assert.Equal(extension, zip.GetArchiveExtension(stream));
            // The entry point comes back as the full path, folder included.
            Assert.Equal("Проект/Главный.evvivio", await zip.GetMainEntryPoint(stream));
            stream.Position = 0;
            // A ProjectDependency element without a Name still counts as a dependency.
            Assert.True(await evvivio.HasDependenciesAsync(stream, ArchiveType.Unknown));
            stream.Position = 0;
            // Only the file name, without its folder, is passed here, whereas the first test
            // passes the full entry path; both give the same parameters.
            Assert.Equal(["Inbox", "Limit"], (await evvivio.GetParametersAsync(stream, "Главный.evvivio")).Parameters.Select(p => p.Name));
        }
    }

    [Fact]
    public async Task J11_project_templates_and_their_versions()
    {
        using var scope = master.Services.CreateScope();
        var provider = scope.ServiceProvider;
        var templates = provider.GetRequiredService<IProjectTemplateListService>();
        var templateService = provider.GetRequiredService<IProjectTemplateService>();
        var versionService = provider.GetRequiredService<IProjectTemplateVersionService>();
        var name = "Template" + Guid.NewGuid().ToString("N")[..6];

        // CreateAsync makes the template together with its first version, 1.0.0, marked active,
        // and returns the template's id.
        var templateId = (await templates.CreateAsync(new ProjectTemplateVersionModel
        {
            TemplateName = name, TemplateType = ProjectTemplateType.Project, FileName = "mail.zip", Version = "1.0.0",
            FileType = FileType.Zip, IsActive = true, FileStream = new MemoryStream(Package(name, "1.0.0"))
        }))!.Value;
        // The returned version's Id is used later to activate it and to try to delete it.
        var second = await templates.UploadVersionAsync(new ProjectTemplateVersionModel
        {
            TemplateId = templateId, FileName = "mail2.zip", Version = "2.0.0", FileType = FileType.Zip,
            FileStream = new MemoryStream(Package(name, "2.0.0"))
        });
        await templates.UploadVersionAsync(new ProjectTemplateVersionModel
        {
            TemplateId = templateId, FileName = "mail3.zip", Version = "2.1.0", FileType = FileType.Zip,
            FileStream = new MemoryStream(Package(name, "2.1.0"))
        });
        // Version 2.0.0 already exists and is below the latest version, 2.1.0, so it is refused.
        await Assert.ThrowsAsync<VersionMustBeHigherException>(() => templates.UploadVersionAsync(new ProjectTemplateVersionModel
        {
            TemplateId = templateId, Version = "2.0.0", FileType = FileType.Zip, FileStream = new MemoryStream(Package(name, "2.0.0"))
        }));

        // The proposal bumps the minor part of the highest version, not the active one: the
        // highest is 2.1.0 and the active is still 1.0.0, so the proposal is 2.2.0.
        Assert.Equal("2.2.0", (await templates.CreateVersionAsync(templateId)).Version.ToString());
        // Version 2.0.0 becomes active from here on; this matters for the delete checks below.
        await versionService.SetActiveVersionAsync(templateId, second.Id);
        Assert.Equal("2.0.0", (await versionService.GetActiveVersionAsync(templateId))!.Version);
        var versions = await templates.ListVersionsAsync(new ProjectTemplateVersionListFilter { TemplateId = templateId }, null, 0, 10);
        // The list is sorted by the test because only its contents are checked here, not the order
        // the service returns.
        Assert.Equal(["2.1.0", "2.0.0", "1.0.0"], versions.Items.Select(v => v.Version).OrderDescending());
        // The active row still carries the file name given at its upload, mail2.zip.
        Assert.Equal("mail2.zip", versions.Items.Single(v => v.ActiveVersion).FileName);
        Assert.Contains((await templates.ListAsync(new ProjectTemplateListFilter(), null, 0, 100)).Items, t => t.Id == templateId && t.Name == name);
        // The existence check looks the template up by name.
        Assert.True(await templateService.TemplateExistsAsync(name));

        // Download: the highest version when none is named, or the named one; the active version cannot be deleted.
        Assert.Equal("2.1.0", NugetReader.ReadNuspec(await templateService.GetFileAsync(templateId, null!)).Version);
        // Version 2.9.0 and then 2.10.0 are accepted, because 10 > 9 when the minor parts are
        // compared as numbers.
        foreach (var version in new[] { "2.9.0", "2.10.0" })
            await templates.UploadVersionAsync(new ProjectTemplateVersionModel
            {
                TemplateId = templateId, Version = version, FileType = FileType.Zip, FileStream = new MemoryStream(Package(name, version))
            });
        // By numbers 2.10.0 is the highest version; a text comparison would have picked 2.9.0.
        Assert.Equal("2.10.0", NugetReader.ReadNuspec(await templateService.GetFileAsync(templateId, null!)).Version);
        // The bytes are expected to be identical to a fresh Package call, which relies on the
        // fixed entry timestamps.
        Assert.Equal(Package(name, "2.0.0"), await versionService.GetFileAsync(templateId, "2.0.0"));
        // Version 2.0.0 is the active version, so deleting it is refused.
        await Assert.ThrowsAsync<ActiveTemplateVersionDeleteException>(() => templateService.DeleteVersionByIdAsync(second.Id));
        // Deleting keeps the row, flagged deleted; a deleted version cannot be made active.
        Assert.True(await versionService.DeleteAsync(templateId, "1.0.0"));
        var deleted = await versionService.GetAsync(templateId, "1.0.0");
        Assert.True(deleted!.IsDeleted);
        // The deleted version can still be read by number, but activating it by id reports it as
        // not found.
        await Assert.ThrowsAsync<ItemNotFoundException>(() => templates.SetActiveVersionAsync(templateId, deleted.Id));
        await templates.DeleteByIdAsync(templateId);
        // Deleting the template also keeps its row: GetByIdAsync still returns it, flagged
        // deleted.
        Assert.True((await templateService.GetByIdAsync(templateId))!.IsDeleted);
    }

    [Fact]
    public async Task J12_nuget_dependencies_read_list_and_delete()
    {
        using var scope = master.Services.CreateScope();
        var provider = scope.ServiceProvider;
        var dependencies = provider.GetRequiredService<IDependenciesService>();
        var nuget = provider.GetRequiredService<INugetDependencyListService>();
        var content = provider.GetRequiredService<IPackageContentService>();
        var name = "Mail.Tools" + Guid.NewGuid().ToString("N")[..6];

        // The package files are stored as dependency versions; the feed's package rows name them.
        var dependency = await dependencies.CreateAsync(new DependencyModelNew
        {
            Name = name, FileType = FileType.Zip, Tags = ["mail"],
            Version = new DependencyVersionModelNew { Version = "1.0.0", Authors = ["Ann"], License = "MIT", FileStream = new MemoryStream(Package(name, "1.0.0")) }
        });
        // A second version, with two authors, uploaded under the id returned by CreateAsync.
        await dependencies.UploadVersionAsync(dependency.Id, new DependencyVersionModelNew
        {
            Version = "1.2.0", Authors = ["Ann", "Bob"], License = "MIT", FileStream = new MemoryStream(Package(name, "1.2.0"))
        });
        // The stored order is not asserted, so the versions and authors are sorted before
        // comparison.
        var stored = await dependencies.VersionsListAsync(dependency.Id);
        Assert.Equal(["1.0.0", "1.2.0"], stored.Select(v => v.Version).Order());
        Assert.Equal(["Ann", "Bob"], stored.Single(v => v.Version == "1.2.0").Authors!.Order());
        // With no version named, the highest stored version is returned.
        Assert.Equal("1.2.0", (await dependencies.FindVersionAsync(dependency.Id))!.Version);
        // Feed package rows are inserted directly, one for each stored version with the same name.
        // Their dependency range "[2.1.0, )" is NuGet notation for version 2.1.0 or higher.
        await provider.GetRequiredService<IMasterDatabaseFactory>().RunInTransactionAsync(async db =>
        {
            foreach (var version in new[] { "1.0.0", "1.2.0" })
                db.Insert(new NugetPackage
                {
                    Name = name, NormalizedName = name.ToLowerInvariant(), Version = version, NormalizedVersionString = version,
                    Description = $"{name} {version}", CreatedOn = DateTime.UtcNow,
                    Dependencies = [new NugetPackageDependency { Name = "Base.Lib", VersionRange = "[2.1.0, )" }]
                });
            await db.CommitAsync();
        });

        // Read: "1.2" is the same NuGet version as "1.2.0"; the stored package lists its dependencies.
        await using (var package = await content.GetPackageContentStreamOrNullAsync(name.ToUpperInvariant(), "1.2", CancellationToken.None))
        {
            // The stream is opened as a real .nupkg; the lookup above used the upper-cased name
            // and the short form "1.2".
            using var reader = new PackageArchiveReader(package!);
            Assert.Equal("1.2.0", reader.NuspecReader.GetVersion().ToString());
            Assert.Equal(["Base.Lib"], reader.GetPackageDependencies().SelectMany(g => g.Packages).Select(p => p.Id));
        }
        // An unparsable version gives null instead of an exception.
        Assert.Null(await content.GetPackageContentStreamOrNullAsync(name, "not-a-version", CancellationToken.None));

        // Info lists the versions highest first, with the highest as LastVersion.
        var info = await nuget.GetNugetDependencyInfoModel(name);
        Assert.Equal("1.2.0", info!.LastVersion);
        Assert.Equal(["1.2.0", "1.0.0"], info.Versions);
        var listed = await nuget.ListAsync(new NugetDependencyListFilter(), null, 0, 100);
        Assert.Equal("1.2.0", listed.Items.Single(i => i.Name == name).LastVersion);
        // Total counts both versions even though the page could hold ten.
        var versionItems = await nuget.VersionsListAsync(info.Id, new NugetDependencyVersionListFilter(), null, 0, 10);
        Assert.Equal(2, versionItems.Total);
        // The download serves the latest version under the name form name.version.nupkg.
        var (download, fileName) = await nuget.DownloadNugetDependencyAsync(info.Id);
        Assert.Equal($"{name}.1.2.0.nupkg", fileName);
        // The feed serves the stored dependency file itself, byte for byte the uploaded package.
        Assert.Equal(Package(name, "1.2.0"), await ReadAllAsync(download));

        // An unparsable version deletes nothing; then one version, then all.
        await nuget.DeleteNugetDependencyVersionAsync(name, "one.two");
        // After the call with the unparsable version, both versions are still listed.
        Assert.Equal(2, (await nuget.GetNugetDependencyInfoModel(name))!.Versions.Length);
        await nuget.DeleteNugetDependencyVersionAsync(name, "1.2.0");
        Assert.Equal(["1.0.0"], (await nuget.GetNugetDependencyInfoModel(name))!.Versions);
        await nuget.DeleteAllVersionsOfNugetDependencyAsync(name);
        Assert.Null(await nuget.GetNugetDependencyInfoModel(name));
        // The dependency id is cast to int for DeleteAsync.
        await dependencies.DeleteAsync((int)dependency.Id);
        Assert.Null(await dependencies.GetAsync(name));
        // Once the dependency is deleted, the feed no longer serves even the version whose package
        // row was never removed.
        Assert.Null(await content.GetPackageContentStreamOrNullAsync(name, "1.0.0", CancellationToken.None));
    }

    [Fact]
    public async Task J13_stored_files_on_database_and_local_disk_and_moved_between_them()
    {
        // A fresh temporary folder serves as the disk storage; the finally block deletes it with
        // everything in it.
        var folder = Directory.CreateTempSubdirectory("galmero-warehouse-");
        using var scope = master.Services.CreateScope();
        var provider = scope.ServiceProvider;
        var settings = provider.GetRequiredService<IWarehouseSettingsProvider>();
        var mapping = provider.GetRequiredService<IWarehouseSettingsToEntityService>();
        var stored = provider.GetRequiredService<IStoredEntityService>();
        var templates = provider.GetRequiredService<IProjectTemplateService>();
        var templateList = provider.GetRequiredService<IProjectTemplateListService>();
        var name = "Stored" + Guid.NewGuid().ToString("N")[..6];
        // Storage settings are encrypted with the credential key the initialiser makes (a clean-up may have removed it).
        await provider.GetRequiredService<ICredentialManager>().EnsureCredentialInfoExistAsync();
        // The try/finally points template versions back at setting 1, the database, because later
        // tests in the shared database expect that storage.
        try
        {
            // Two template versions stored in the database (the default provider).
            var templateId = (await templateList.CreateAsync(new ProjectTemplateVersionModel
            {
                TemplateName = name, Version = "1.0.0", FileType = FileType.Zip, IsActive = true, FileStream = new MemoryStream(Package(name, "1.0.0"))
            }))!.Value;
            await templateList.UploadVersionAsync(new ProjectTemplateVersionModel
            {
                TemplateId = templateId, Version = "1.1.0", FileType = FileType.Zip, FileStream = new MemoryStream(Package(name, "1.1.0"))
            });
            var inDatabase = await templates.FindVersionAsync(templateId, "1.1.0");
            // Setting 1 is the database storage that template versions use before any mapping
            // change.
            Assert.Equal(1, inDatabase!.SettingId);
            Assert.Equal(Package(name, "1.1.0"), await ReadAllAsync(await stored.GetFileAsync(inDatabase)));

            // A local-disk storage under the temp folder becomes the templates' storage; the files move there.
            var disk = await settings.CreateAsync(new WarehouseSettingsModel
            {
                Name = "Disk " + name, Type = WarehouseStatic.WarehouseProviderType.LocalFileSystem, Path = folder.FullName
            });
            // After this mapping change, new template versions are stored on the disk setting, and
            // the migrator moves existing ones there.
            await mapping.UpdateAsync(WarehouseStatic.WarehouseEntities.ProjectTemplateVersions, (int)disk.Id);
            Assert.Equal(disk.Id, (await mapping.GetAsync(m => m.Entity == WarehouseStatic.WarehouseEntities.ProjectTemplateVersions)).Single().SettingId);
            var migration = provider.GetRequiredService<IStorableEntitiesMigrationService>();
            Assert.True(await migration.MigrationIsAvailableAsync());
            // The test expects the move to be finished when this call returns, since the checks
            // that follow read the new locations at once.
            Assert.True(await migration.TryStartMigrationAsync(new StorableEntitiesMigratorSettings
            {
                WarehouseEntity = WarehouseStatic.WarehouseEntities.ProjectTemplateVersions
            }));

            foreach (var version in new[] { "1.0.0", "1.1.0" })
            {
                var onDisk = await templates.FindVersionAsync(templateId, version);
                Assert.Equal(disk.Id, onDisk!.SettingId);
                // Files are laid out as folder/Zip/{FileId}.zip, where nameof(FileType.Zip) gives
                // the folder name.
                Assert.True(File.Exists(Path.Combine(folder.FullName, nameof(FileType.Zip), $"{onDisk.FileId}.zip")));
                Assert.Equal(Package(name, version), await ReadAllAsync(await templates.GetFileAsync(templateId, version)));
            }

            // A version added now is stored on disk straight away; the harmless mistake: a file missing
            // from its storage reads as an empty stream, and the migrator skips it instead of failing.
            await templateList.UploadVersionAsync(new ProjectTemplateVersionModel
            {
                TemplateId = templateId, Version = "1.2.0", FileType = FileType.Zip, FileStream = new MemoryStream(Package(name, "1.2.0"))
            });
            var newest = await templates.FindVersionAsync(templateId, "1.2.0");
            Assert.Equal(disk.Id, newest!.SettingId);
            // Pointing the mapping back at setting 1 makes the next migration move files from disk
            // back into the database.
            await mapping.UpdateAsync(WarehouseStatic.WarehouseEntities.ProjectTemplateVersions, 1);
            // Deleting the newest version's file leaves a row whose file is missing from its
            // storage.
            File.Delete(Path.Combine(folder.FullName, nameof(FileType.Zip), $"{newest.FileId}.zip"));
            // Assert.Same requires the very Stream.Null instance, not just an empty stream.
            Assert.Same(Stream.Null, await stored.GetFileAsync(newest));
            // The migration still completes: 1.2.0 keeps its disk setting because its file was
            // skipped, while 1.0.0 and 1.1.0 move back to setting 1.
            Assert.Equal(BackgroundProcessState.Completed,
                await provider.GetRequiredService<IStorableEntitiesMigrator>().MigrateAsync<RpaProjectTemplateVersion>(CancellationToken.None));
            Assert.Equal(disk.Id, (await templates.FindVersionAsync(templateId, "1.2.0"))!.SettingId);
            Assert.Equal(1, (await templates.FindVersionAsync(templateId, "1.1.0"))!.SettingId);
            Assert.Equal(Package(name, "1.1.0"), await ReadAllAsync(await templates.GetFileAsync(templateId, "1.1.0")));
            // The folder ends up empty because the moved files are removed from the disk and the
            // file of 1.2.0 had already been deleted.
            Assert.Empty(Directory.EnumerateFiles(folder.FullName, "*", SearchOption.AllDirectories));

            // A migration started in one request is stopped from another while it runs: some files have moved, not all.
            for (var minor = 0; minor < 30; minor++)
                await templateList.UploadVersionAsync(new ProjectTemplateVersionModel
                {
                    TemplateId = templateId, Version = $"2.{minor}.0", FileType = FileType.Zip, FileStream = new MemoryStream(Package(name, $"2.{minor}.0"))
                });
            // Pointing the mapping at the disk again leaves 32 versions in the database to move:
            // 1.0.0, 1.1.0 and the thirty 2.x versions.
            await mapping.UpdateAsync(WarehouseStatic.WarehouseEntities.ProjectTemplateVersions, (int)disk.Id);
            // Declared outside the using block so the task is awaited only after the lock has been
            // released.
            Task<bool> running;
            // The versions' table is locked against writes, so the first move, its file written, waits to record
            // its new storage until the stop has written Cancelled; the migrator then stops before the next move.
            await using (var versionsLock = new NpgsqlConnection(master.ConnectionString))
            {
                // The lock is held in this test's own transaction, outside the host's connections.
                await versionsLock.OpenAsync();
                await using var transaction = await versionsLock.BeginTransactionAsync();
                // SHARE MODE lets other sessions read the table but blocks their updates until
                // this transaction ends.
                await new NpgsqlCommand("LOCK TABLE \"RpaProjectTemplateVersion\" IN SHARE MODE", versionsLock, transaction).ExecuteNonQueryAsync();
                // Task.Run starts the migration on another thread so this method can keep polling
                // while it runs.
                running = Task.Run(() => migration.TryStartMigrationAsync(new StorableEntitiesMigratorSettings
                {
                    WarehouseEntity = WarehouseStatic.WarehouseEntities.ProjectTemplateVersions
                }));
                // The loop polls every 10 ms until a first file appears on disk or the migration
                // task ends.
                while (!running.IsCompleted && !Directory.EnumerateFiles(folder.FullName, "*", SearchOption.AllDirectories).Any())
                    await Task.Delay(10);
                // The stop is resolved from a new scope of the root provider, not from the scope
                // whose service runs the migration. Leaving the using block after this disposes
                // the uncommitted transaction, which releases the lock.
                using (var stopping = master.Services.CreateScope())
                    await stopping.ServiceProvider.GetRequiredService<IStorableEntitiesMigrationService>().StopMigrationAsync();
            }
            // A stopped migration reports false.
            Assert.False(await running);
            // At least the first file was written and not all 32 moved, so the count lies between
            // 1 and 31.
            Assert.InRange(Directory.EnumerateFiles(folder.FullName, "*", SearchOption.AllDirectories).Count(), 1, 31);
        }
        finally
        {
            // This runs even when an assertion fails, so the mapping is always restored to the
            // database setting.
            await mapping.UpdateAsync(WarehouseStatic.WarehouseEntities.ProjectTemplateVersions, 1);
            folder.Delete(recursive: true);
        }
    }
}
