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
        /// <summary>
        /// A pass of random data.
        /// </summary>
        private static readonly byte[] _randomPass = null;

        private static byte[] Pattern(params byte[] pattern) => pattern;

        private static readonly Dictionary<NativeMethods.ESafeEraseMethode, byte[][]> _passes = new Dictionary<NativeMethods.ESafeEraseMethode, byte[][]>
        {
            [NativeMethods.ESafeEraseMethode.Pseudorandom] = new[] { _randomPass },
            // The short form of DoD 5220.22-M ECE: its passes 1, 2 and 7.
            [NativeMethods.ESafeEraseMethode.DoDShort] = new[] { Pattern(0x00), Pattern(0xFF), _randomPass },
            // DoD 5220.22-M ECE: the three passes of (E), one of (C), the three of (E) again.
            [NativeMethods.ESafeEraseMethode.DoD251Ext] = new[] { Pattern(0x00), Pattern(0xFF), _randomPass, Pattern(0x96), Pattern(0x00), Pattern(0xFF), _randomPass },
            // BSI VSITR: six passes of alternating 0x00 and 0xFF, then 0xAA.
            [NativeMethods.ESafeEraseMethode.GermanBSI] = new[] { Pattern(0x00), Pattern(0xFF), Pattern(0x00), Pattern(0xFF), Pattern(0x00), Pattern(0xFF), Pattern(0xAA) },
            // HMG Infosec Standard 5, enhanced: zeros, ones, random data.
            [NativeMethods.ESafeEraseMethode.HMGST4] = new[] { Pattern(0x00), Pattern(0xFF), _randomPass },
            // Peter Gutmann: four random passes, the 27 patterns, four random passes.
            [NativeMethods.ESafeEraseMethode.Gutmann] = new[]
            {
                _randomPass, _randomPass, _randomPass, _randomPass,
                Pattern(0x55), Pattern(0xAA), Pattern(0x92, 0x49, 0x24), Pattern(0x49, 0x24, 0x92), Pattern(0x24, 0x92, 0x49),
                Pattern(0x00), Pattern(0x11), Pattern(0x22), Pattern(0x33), Pattern(0x44), Pattern(0x55), Pattern(0x66), Pattern(0x77),
                Pattern(0x88), Pattern(0x99), Pattern(0xAA), Pattern(0xBB), Pattern(0xCC), Pattern(0xDD), Pattern(0xEE), Pattern(0xFF),
                Pattern(0x92, 0x49, 0x24), Pattern(0x49, 0x24, 0x92), Pattern(0x24, 0x92, 0x49),
                Pattern(0x6D, 0xB6, 0xDB), Pattern(0xB6, 0xDB, 0x6D), Pattern(0xDB, 0x6D, 0xB6),
                _randomPass, _randomPass, _randomPass, _randomPass
            }
        };

        public static IReadOnlyList<byte[]> For(NativeMethods.ESafeEraseMethode method) => _passes[method];
    }
}
