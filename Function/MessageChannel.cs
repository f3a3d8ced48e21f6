using System;

namespace QUALERIO.Function
{
    public delegate void QuestionEvent(object sender, MessageChannel.QuestionEventArgs e);

    /// <summary>
    /// Questions from the engine to the user and the answers back. The GUI shows a question with
    /// three buttons and sends the result string of the pressed one.
    /// </summary>
    public static class MessageChannel
    {
        public enum EIcon
        {
            None,
            Information,
            Question,
            Warning,
            Error
        }

        public class QuestionParameter
        {
            public string Caption { get; set; }

            public string MessageText { get; set; }

            public string SecondMessageText { get; set; }

            public string ButtonLeftText { get; set; }

            public string ButtonLeftResult { get; set; }

            public string ButtonMiddleText { get; set; }

            public string ButtonMiddleResult { get; set; }

            public string ButtonRightText { get; set; }

            public string ButtonRightResult { get; set; }

            public string DefaultDialogResult { get; set; }

            public EIcon MessageIcon { get; set; }

            /// <summary>
            /// Offers to remember the answer.
            /// </summary>
            public bool ShowRememberchk { get; set; }
        }

        public class QuestionEventArgs : EventArgs
        {
            public QuestionEventArgs(QuestionParameter questionParameters)
            {
                QuestionParameters = questionParameters;
            }

            public QuestionParameter QuestionParameters { get; }
        }

        /// <summary>
        /// Raised on the thread that asks; the listener answers with SendAnswer before it returns.
        /// </summary>
        public static event QuestionEvent QuestionEvent;

        public static bool QuestionEventListenersExist => QuestionEvent != null;

        /// <summary>
        /// The result string of the last answer.
        /// </summary>
        public static string PressedButtonResult { get; private set; }

        public static void SendAnswer(string result)
        {
            PressedButtonResult = result;
        }

        /// <summary>
        /// Asks the user and returns the answer; the default answer when nobody listens or the
        /// question is closed without one.
        /// </summary>
        internal static string Ask(QuestionParameter question)
        {
            PressedButtonResult = question.DefaultDialogResult;
            QuestionEvent?.Invoke(null, new QuestionEventArgs(question));
            return PressedButtonResult;
        }
    }
}
