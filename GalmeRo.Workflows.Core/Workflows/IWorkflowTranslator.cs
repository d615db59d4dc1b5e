namespace GalmeRo.Workflows.Core.Workflows
{
    /// <summary>
    /// Converts a stored master process into another process representation; covariant, so it can
    /// be used as a translator to a base type.
    /// </summary>
    public interface IWorkflowTranslator<out TWorkflow>
    {
        /// <summary>
        /// По мастер-процессу из БД получает конвертируемый процесс.
        /// </summary>
        /// <param name="masterWorkflow">Мастер-процесс из БД.</param>
        TWorkflow Translate(MasterWorkflow masterWorkflow);
    }
}
