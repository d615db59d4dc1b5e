/*
 * Holds one project template version row, with validation attributes on its editable fields.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace GalmeRo.Common.ViewModels
{
    public sealed class ProjectTemplateVersionViewModelTable
    {
        public long Id { get; set; }

        /// <summary>
        /// The attribute must match the whole string: one to four dot-separated number groups, such
        /// as 2 or 1.0.3.7.
        /// </summary>
        [Display(Name = "Version")]
        [RegularExpression(@"\d+(\.\d+){0,3}", ErrorMessage = "VersionRegularExpressionErrorMessage")]
        public string Version { get; set; }

        [Display(Name = "Description")]
        public string Description { get; set; }

        [MaxLength(255)]
        [Display(Name = "ProjectTemplate_FileName")]
        [Required]
        public string FileName { get; set; }

        public DateTime CreatedOn { get; set; }

        public string CreatedBy { get; set; }

        public bool IsActive { get; set; }
    }
}
