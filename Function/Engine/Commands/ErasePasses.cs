using System.Collections.Generic;
using FunctionCore;

namespace QUALERIO.Function.Engine.Commands
{
    /// <summary>
    /// The overwrite passes of each erase method. A pass is a byte pattern repeated over the whole
    /// target, or null for a pass of random data.
    /// </summary>
    public static class ErasePasses
    {
        private static readonly byte[] Random = null;

        private static byte[] P(params byte[] pattern) => pattern;

        private static readonly Dictionary<NativeMethods.ESafeEraseMethode, byte[][]> _passes = new Dictionary<NativeMethods.ESafeEraseMethode, byte[][]>
        {
            [NativeMethods.ESafeEraseMethode.Pseudorandom] = new[] { Random },
            [NativeMethods.ESafeEraseMethode.StandardRandomPattern] = new[] { Random },
            [NativeMethods.ESafeEraseMethode.MediumSecRandomPattern] = new[] { Random, Random, Random },
            [NativeMethods.ESafeEraseMethode.HighSecRandomPattern] = new[] { Random, Random, Random, Random, Random, Random, Random },
            // US DoD 5220.22-M: a character, its complement, random data.
            [NativeMethods.ESafeEraseMethode.Dod522022M] = new[] { P(0x00), P(0xFF), Random },
            // The short form of DoD 5220.22-M ECE: its passes 1, 2 and 7.
            [NativeMethods.ESafeEraseMethode.DoDShort] = new[] { P(0x00), P(0xFF), Random },
            // DoD 5220.22-M ECE: the three passes of (E), one of (C), the three of (E) again.
            [NativeMethods.ESafeEraseMethode.DoD251Ext] = new[] { P(0x00), P(0xFF), Random, P(0x96), P(0x00), P(0xFF), Random },
            // BSI VSITR: six passes of alternating 0x00 and 0xFF, then 0xAA.
            [NativeMethods.ESafeEraseMethode.GermanBSI] = new[] { P(0x00), P(0xFF), P(0x00), P(0xFF), P(0x00), P(0xFF), P(0xAA) },
            // HMG Infosec Standard 5, enhanced: zeros, ones, random data.
            [NativeMethods.ESafeEraseMethode.HMGST4] = new[] { P(0x00), P(0xFF), Random },
            // Bruce Schneier: ones, zeros, five passes of random data.
            [NativeMethods.ESafeEraseMethode.SchneierRandomPattern] = new[] { P(0xFF), P(0x00), Random, Random, Random, Random, Random },
            // Peter Gutmann: four random passes, the 27 patterns, four random passes.
            [NativeMethods.ESafeEraseMethode.Gutmann] = new[]
            {
                Random, Random, Random, Random,
                P(0x55), P(0xAA), P(0x92, 0x49, 0x24), P(0x49, 0x24, 0x92), P(0x24, 0x92, 0x49),
                P(0x00), P(0x11), P(0x22), P(0x33), P(0x44), P(0x55), P(0x66), P(0x77),
                P(0x88), P(0x99), P(0xAA), P(0xBB), P(0xCC), P(0xDD), P(0xEE), P(0xFF),
                P(0x92, 0x49, 0x24), P(0x49, 0x24, 0x92), P(0x24, 0x92, 0x49),
                P(0x6D, 0xB6, 0xDB), P(0xB6, 0xDB, 0x6D), P(0xDB, 0x6D, 0xB6),
                Random, Random, Random, Random
            }
        };

        public static IReadOnlyList<byte[]> For(NativeMethods.ESafeEraseMethode method) => _passes[method];
    }
}
