/*
 * Holds compile-time string constants about the assembly; const values are copied into each
 * assembly that references them.
 */
namespace QuavoDor
{
    public static class AssemblyGlobal
    {
        public const string Company = "UXDivers";
        public const string ProductLine = "Grial UIKit";
        public const string Year = "2017";
        public const string Copyright = "UXDivers - 2017";
        public const string Configuration = "Unkown";
    }
}
