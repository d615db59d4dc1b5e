/*
 * Exposes subjects that both publish and deliver activity and workflow state changes.
 */
using GalmeRo.Workflows.Contracts.Models.Presentation;
using System.Reactive.Subjects;

namespace GalmeRo.Workflows.Services.Contracts;

public interface IWorkflowNotificationService
{
    ISubject<ActivityStateChangedArgs> ActivityNotificationsStream { get; }
    
    ISubject<WorkflowStateChangedArgs> WorkflowStateChangedStream { get; }
}
