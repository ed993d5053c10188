namespace Builder
{
    public enum MessageSeverity
    {
        Information,
        Warning,
        Error
    }

    /// <summary>
    /// Where a build reports what it does.
    /// </summary>
    public interface IBuildOutput
    {
        void ClearMessages();

        void AddMessage(MessageSeverity Severity, string strMessage);
    }
}
