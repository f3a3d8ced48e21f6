using System;
using FunctionCore;

namespace QUALERIO.Function.Engine.Controller
{
    /// <summary>
    /// A step of a run, as one row of the log; with an empty message only the progress moves.
    /// </summary>
    public class EngineProgressEventArgs : EventArgs
    {
        public EngineProgressEventArgs(EngineProgress progress)
        {
            Progress = progress;
        }

        public EngineProgress Progress { get; }

        public class EngineProgress
        {
            public string DataGridLogMessage { get; internal set; }

            /// <summary>
            /// True when this row is finished and the next one starts a new row.
            /// </summary>
            public bool DataGridNextRowIsNewRow { get; internal set; }

            /// <summary>
            /// The errors of the run so far.
            /// </summary>
            public int ErrorCount { get; internal set; }

            public bool Result { get; internal set; }

            public BaseTask Task { get; internal set; }

            /// <summary>
            /// How much of the run is done.
            /// </summary>
            public int ProgressInPercent { get; internal set; }
        }
    }
}
