namespace DALVEREX.DORROTRA.Organizer
{
    /// <summary>
    /// The organizer's fixed names: command ids, the columns of its Drawings table (one row per
    /// registered part, keyed by ID), the files a part is kept in, and its queries' text (the id
    /// is appended by the caller).
    /// </summary>
    internal static class Strings
    {
        public const string OrganizerCommand = "DORROTRA.Organizer";
        public const string RegisterCommand = "DORROTRA.Organizer.Register";
        public const string PartsOrganizer = "PARTS_ORGANIZER";

        public const string idString = "SELECT * FROM Drawings WHERE ID = ";
        public const string SelectVariables = "SELECT * FROM VariableNames WHERE VariableRowId = ";
        /// <summary>
        /// By number: a MySQL server keeps Pos as text.
        /// </summary>
        public const string OrderVariablePos = " ORDER BY Pos + 0";

        public const string Id = "ID";
        public const string PartDBID = "PartDBID";
        public const string PartName = "PartName";
        public const string Customer = "Customer";
        public const string Date = "Date";
        public const string Quantity = "Quantity";
        public const string Material = "Material";
        public const string Quality = "Quality";
        public const string Thickness = "Thickness";
        public const string Machine = "Machine";
        public const string Type = "Type";
        public const string VariableRowId = "VariableRowId";
        public const string Pos = "Pos";

        /// <summary>
        /// A registered part's geometry as a file in the organizer folder: ID + extension.
        /// </summary>
        public const string Part = ".dig";
        public const string ActiveCad = ".acd";

        public const string NoValue = "";
        public const string AutomaticQuality = "Automatic";
        /// <summary>
        /// The key the CAM module's variables are kept under in a drawing (Cam2d2.ModuleBoot).
        /// </summary>
        public const string CAMVariables = "mul.camvariables";

        public const string AddVariable = "Add variable";
        public const string RegisterReplaceTitle = "Replace registered part";
        public const string OK = "OK";
        public const string Cancel = "Cancel";
    }
}
