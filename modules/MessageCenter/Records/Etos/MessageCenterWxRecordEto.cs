namespace Zalvotia.Ics.MessageCenter.Records.Etos;

/// <summary>
/// Asks the message center to send a notice to the members of a group.
/// </summary>
[Serializable]
public class MessageCenterWxRecordEto
{
    public Guid? TenantId { get; set; }

    /// <summary>
    /// The module that raised the notice, e.g. "Production".
    /// </summary>
    public string Module { get; set; }

    public string SourceData { get; set; }

    public string ProjectName { get; set; }

    public string ClientName { get; set; }

    public string AlarmType { get; set; }

    public DateTime AlarmTime { get; set; }

    public Guid GroupId { get; set; }
}
