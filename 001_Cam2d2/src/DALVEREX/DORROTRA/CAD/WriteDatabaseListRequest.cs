namespace DALVEREX.DORROTRA.ServiceReference1
{
    [System.ServiceModel.MessageContract] public class WriteDatabaseListRequest { }
}
