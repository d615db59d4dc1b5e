/*
 * A flat carrier for one work queue: id, name, description, type, licenses, an optional access
 * group, counts of new and processing elements, and timestamps. Licenses has no initializer, so it
 * stays null until assigned.
 */
using System;
using System.Collections.Generic;
using GalmeRo.Common.Filters.Models.Filters;
using GalmeRo.Common.Models.Entities;
using GalmeRo.Common.Models.Enums;

namespace GalmeRo.Common.ViewModels;

public class WorkQueueViewModel
{
    public long Id { get; set; }

    public string Name { get; set; }
    
    public string WorkQueueDescription { get; set; }

    public WorkQueueType WorkQueueType { get; set; }
        
    public List<RobotLicense> Licenses { get; set; }
    
    public long? AccessGroupId { get; set; }

    public string AccessGroupName { get; set; }

    public int NewElementsCount { get; set; }

    public int ProcessingElementsCount { get; set; }
    
    public DateTime CreatedOn { get; set; }

    public DateTime? ModifiedOn { get; set; }
}
