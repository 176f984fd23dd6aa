namespace DALVEREX.DORROTRA.ChangeLogService
{
    /// <summary>
    /// WCF message contract for the change log service's list-write request.
    /// </summary>
    [System.ServiceModel.MessageContract] public class WriteDatabaseListRequest { }
}
