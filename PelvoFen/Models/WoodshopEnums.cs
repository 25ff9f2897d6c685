namespace PelvoFen.Models
{
    /// <summary>
    /// The woodshop stage work centers, by work center id.
    /// </summary>
    public enum WoodshopWorkCenters
    {
        WoodCutting = 36,
        Assembly = 37,
        Packaging = 38,
        CardCustomization = 41
    }

    /// <summary>
    /// The status of a woodshop stage on a detail record.
    /// </summary>
    public enum WSStatus
    {
        Assigned = 1
    }

    /// <summary>
    /// A study's state as the save flag sends it: 1 saves, 2 completes.
    /// </summary>
    public enum New_Active_Complete
    {
        New = 0,
        Active = 1,
        Complete = 2
    }
}
