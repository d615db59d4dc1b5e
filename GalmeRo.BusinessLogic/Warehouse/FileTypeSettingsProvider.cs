using GalmeRo.Common.Enums;
using GalmeRo.Common.Extensions;
using GalmeRo.Common.Models.Interfaces;

namespace GalmeRo.BusinessLogic.Warehouse
{
    /// <summary>
    /// Gives the storage layout of each file type for file system providers.
    /// </summary>
    public static class FileTypeSettingsProvider
    {
        public static FileTypeSettings Get(FileType fileType) => new(fileType);
    }

    /// <summary>
    /// Files of one type go into a directory named after the type, each under its FileId, so two
    /// entities never share a file.
    /// </summary>
    public sealed class FileTypeSettings
    {
        private readonly FileType _fileType;

        public FileTypeSettings(FileType fileType)
        {
            _fileType = fileType;
        }

        /// <summary>
        /// The directory relative to the storage root.
        /// </summary>
        public string GetDirectory(IStoredEntity model) => _fileType.ToString();

        /// <summary>
        /// Entities with their own extension (attachments) keep it; packages get the extension of
        /// their file type.
        /// </summary>
        public string GetFileNameInStorage(IStoredEntity model) => model is IStoredEntityWithExtension withExtension
            ? string.IsNullOrEmpty(withExtension.FileExtension)
                ? $"{model.FileId}"
                : $"{model.FileId}.{withExtension.FileExtension}"
            : $"{model.FileId}{_fileType.ToExtensionString()}";
    }
}
