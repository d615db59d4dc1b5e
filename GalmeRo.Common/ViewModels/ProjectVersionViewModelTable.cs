/*
 * Holds one project version row; EntryPoint is required and limited to 255 characters.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace GalmeRo.Common.ViewModels
{
    public sealed class ProjectVersionViewModelTable
    {
        public long Id { get; set; }

        /// <summary>
        /// Accepts only a whole string of one to four dot-separated numbers, such as 3 or 1.2.0.15.
        /// </summary>
        [Display(Name = "Version")]
        [RegularExpression(@"\d+(\.\d+){0,3}", ErrorMessage = "VersionRegularExpressionErrorMessage")]
        public string Version { get; set; }

        [Display(Name = "Description")]
        public string Description { get; set; }

        [MaxLength(255)]
        [Display(Name = "Project_EntryPoint")]
        [Required]
        public string EntryPoint { get; set; }

        public DateTime CreatedOn { get; set; }

        public string CreatedBy { get; set; }

        public bool IsActive { get; set; }
    }
}
