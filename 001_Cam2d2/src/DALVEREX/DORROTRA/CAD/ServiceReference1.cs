namespace DALVEREX.DORROTRA.ServiceReference1
{
    // The request and response messages of the change-log web service (ChangeLogSoap in cad.cs).
    // The program calls none of its operations, so the messages carry nothing more.

    [System.ServiceModel.MessageContract] public class ReadCommandLogRequest { }
    [System.ServiceModel.MessageContract] public class ReadCommandLogResponse { }
    [System.ServiceModel.MessageContract] public class ReadDatabaseRequest { }
    [System.ServiceModel.MessageContract] public class ReadDatabaseResponse { }
    [System.ServiceModel.MessageContract] public class ReadDatabaseSubRequest { }
    [System.ServiceModel.MessageContract] public class ReadDatabaseSubResponse { }
    [System.ServiceModel.MessageContract] public class ReadLTFRequest { }
    [System.ServiceModel.MessageContract] public class ReadLTFResponse { }
    [System.ServiceModel.MessageContract] public class WriteDatabaseRequest { }
    [System.ServiceModel.MessageContract] public class WriteDatabaseResponse { }
    [System.ServiceModel.MessageContract] public class WriteDatabaseListRequest { }
    [System.ServiceModel.MessageContract] public class WriteDatabaseListResponse { }
    [System.ServiceModel.MessageContract] public class LastIDRequest { }
    [System.ServiceModel.MessageContract] public class LastIDResponse { }
}
