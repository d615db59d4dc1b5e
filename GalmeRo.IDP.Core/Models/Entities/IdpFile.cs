using GalmeRo.Common.Models.Interfaces;
using System;
using System.ComponentModel.DataAnnotations;

namespace GalmeRo.IDP.Core.Models.Entities
{
    /// <summary>
    /// Представляет сущность файла в базе данных
    /// </summary>
    public class IdpFile: IGuidEntity
    {
        /// <summary>
        /// Первичный ключ сущности
        /// </summary>
        [Key]
        public long Id { get; set;}

        /// <summary>
        /// Уникальный идентификатор сущности
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// Название файла
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Пусть до файла
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// Расширение файла
        /// </summary>
        public string FileExtension { get; set; }

        /// <summary>
        /// Размер файла
        /// </summary>
        public int Size { get; set; }

        /// <summary>
        /// Дата и время сохранения файла
        /// </summary>
        public DateTime CreatedDate { get; set; }
    }
}
