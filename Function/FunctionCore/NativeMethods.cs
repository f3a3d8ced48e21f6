namespace FunctionCore
{
    public static class NativeMethods
    {
        /// <summary>
        /// The erase methods. Their overwrite passes are listed in Engine.Commands.ErasePasses.
        /// The settings page names the method chooser's six methods otherwise, in the same order:
        /// its names stand for the chooser's method at the same place.
        /// </summary>
        public enum ESafeEraseMethode
        {
            DoD251Ext,
            Gutmann,
            GermanBSI,
            DoDShort,
            HMGST4,
            Pseudorandom,
            Dod522022M = DoD251Ext,
            SchneierRandomPattern = GermanBSI,
            MediumSecRandomPattern = DoDShort,
            HighSecRandomPattern = HMGST4,
            StandardRandomPattern = Pseudorandom
        }
    }
}
