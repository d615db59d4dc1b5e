/*
 * Reads the IDP settings from configuration: the storage path from Idp:Storage:Path, wrapped in
 * StorageConfiguration, and the GPT server from Idp:GPT_Server.
 */
using Microsoft.Extensions.Configuration;
using GalmeRo.Common.Extensions;
using GalmeRo.IDP.Core.Constants;

namespace GalmeRo.IDP.Core.Models.Configuration;

public class IdpConfiguration
{
    public IdpConfiguration(IConfiguration configuration)
    {
        Storage = new StorageConfiguration(configuration.GetValueSafe<string>("Idp:Storage:Path"));
        Gpt = configuration.GetValueSafe<string>("Idp:GPT_Server");
    }

    public StorageConfiguration Storage {get; init;}

    public string Gpt {get; init;}
}

public record StorageConfiguration
{
    private readonly string _dir;

    public StorageConfiguration(string dir)
    {
        // A null or empty path becomes IdpStorage. Any other value is kept as given.
        Dir= string.IsNullOrEmpty(dir) ? IdpConstants.STORAGE_DEFAULT_FOLDER : dir;
    }

    public string Dir 
    { 
        get 
        {
            return _dir;
        } 
        init
        {
            _dir = value;
        }
    }
}
