/*
 * Carries a project's selected active version id with its entry point, version string, creation
 * date and author.
 */
using System;

namespace GalmeRo.Common.ViewModels
{
    public class ProjectSummaryModel
    {
        public int SelectedActiveVersionId { get; set; }
        public string EntryPoint { get; set; }
        public string Version { get; set; }
        public DateTime VersionCreationDate { get; set; }
        public string Author { get; set; }
    }
}
