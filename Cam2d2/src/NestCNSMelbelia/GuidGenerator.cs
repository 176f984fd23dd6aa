namespace NestCNSMelbelia
{
    /// <summary>
    /// The unique ids the nesting commands register under.
    /// </summary>
    internal static class GuidGenerator
    {
        public const string CNSNest = "NestCNSMelbelia.CNSNest";
        public const string CNS_NestPart = "NestCNSMelbelia.CNS_NestPart";
    }
}
