namespace FunctionCore
{
    public static class NativeMethods
    {
        /// <summary>
        /// The erase methods. Their overwrite passes are listed in Engine.Commands.ErasePasses.
        /// </summary>
        public enum ESafeEraseMethode
        {
            Pseudorandom,
            StandardRandomPattern,
            MediumSecRandomPattern,
            HighSecRandomPattern,
            Dod522022M,
            DoDShort,
            DoD251Ext,
            GermanBSI,
            HMGST4,
            SchneierRandomPattern,
            Gutmann
        }
    }
}
