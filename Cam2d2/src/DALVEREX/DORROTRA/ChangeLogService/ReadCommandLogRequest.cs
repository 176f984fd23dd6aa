namespace DALVEREX.DORROTRA.ChangeLogService
{
    // The request and response messages of the change-log web service (ChangeLogSoap in cad.cs).
    // The program calls none of its operations, so the messages carry nothing more.

    [System.ServiceModel.MessageContract] public class ReadCommandLogRequest { }
}
