namespace QuavoDor
{
    /// <summary>
    /// Glyphs of the shapes icon font the themes name; the font itself is not shipped, so these
    /// are placeholder private-use characters.
    /// </summary>
    public static class GrialShapesFont
    {
        public const string ArrowLeft = "\ue900";
        public const string ArrowRight = "\ue901";
        public const string BoldArrowLeft = "\ue902";
        public const string BoldArrowRight = "\ue903";
    }
}
