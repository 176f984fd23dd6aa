// Stand-in for the SoftwareKey licensing client: namespaces the program imports
// (DALVEREX/DORROTRA/LicenseSystem/Validations.cs, CNCLicenseModule/CNCLicense.cs) but calls
// nothing from; each holds one empty type so that the imports resolve.
namespace com.softwarekey.Client { public class ClientNamespace { } }
namespace com.softwarekey.Client.SystemValidations { public class SystemValidationsNamespace { } }
namespace com.softwarekey.Client.ProductManagement { public class ProductManagementNamespace { } }
namespace com.softwarekey.Client.Utils { public class UtilsNamespace { } }
