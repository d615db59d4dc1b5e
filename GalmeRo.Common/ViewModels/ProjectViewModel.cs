/*
 * Holds a project entity with display values: description, actual version and its creation date,
 * author, and the names and ids of its groups.
 */
using System;

using GalmeRo.Common.Filters;
using GalmeRo.Common.Models.Entities;

namespace GalmeRo.Common.ViewModels
{
    public class ProjectViewModel
    {
        public RpaProject Project { get; set; }
        public string Description { get; set; }
        public string ActualVersion { get; set; }
        public UserModel Author { get; set; }
        public DateTime? ActualVersionCreationDate { get; set; }
        public string ProjectAuthor { get; set; }
        public string[] GroupNames { get; set; }
        public long[] GroupIds { get; set; }
    }
}
