/*
 * Lets a view model carry a nullable chosen access group id together with the select list items
 * offered for choosing it.
 */
using GalmeRo.Common.UserAuth;

using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using Microsoft.AspNetCore.Mvc.Rendering;
using GalmeRo.Common.Models;

namespace GalmeRo.Common.ViewModels.Abstractions;

public interface IHasAccessGroupChoice
{
    public long? AccessGroupId { get; set; }
    public List<SelectListItem> AccessGroupsList { get; set; }
}
