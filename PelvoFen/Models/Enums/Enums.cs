namespace PelvoFen.Models.Enums
{
    /// <summary>
    /// Which attendance report an alert tile opens.
    /// </summary>
    public enum AlertControlType
    {
        NoClockIn,
        NoClockOut,
        OverTransactions,
        AbsentReport
    }

    /// <summary>
    /// Which time-study editor a list opens.
    /// </summary>
    public enum TimeStudyEditScreen
    {
        Default,
        UseOld,
        UseNew
    }

    /// <summary>
    /// How a study is saved: Save sends flag 1, Complete flag 2.
    /// </summary>
    public enum TimeStudySave
    {
        Save = 1,
        Complete = 2
    }

    /// <summary>
    /// Whether a study's timers were started or stopped.
    /// </summary>
    public enum TimeStudyState
    {
        Started,
        Stopped
    }

    public enum MediaType
    {
        Photo,
        Video
    }

    public enum WorkChartTimeRecordType
    {
        OnJob,
        OffJob
    }
}
