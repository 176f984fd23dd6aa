// Stand-in for TX Text Control: namespaces the program imports (MainForm.2.cs,
// NestCNSMelbelia.cs, Report3Form.cs) but calls nothing from; each holds one empty type so that
// the imports resolve.
namespace TXTextControl.Document { public class DocumentNamespace { } }
namespace TXTextControl.DocumentServer.Windows.Forms { public class FormsNamespace { } }
namespace TXDocumentServer { public class DocumentServerNamespace { } }
