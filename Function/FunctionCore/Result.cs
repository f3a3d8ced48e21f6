namespace FunctionCore
{
    /// <summary>
    /// The answer of a check: whether it passed and, when it did not, the reason shown to the user.
    /// </summary>
    public class Result
    {
        public Result(bool checkResult, string message = "")
        {
            CheckResult = checkResult;
            Message = message;
        }

        public bool CheckResult { get; }

        public string Message { get; }
    }

    /// <summary>
    /// The licence state of this copy as the licence server reported it.
    /// </summary>
    public class RegistrationInfo
    {
        public bool pbCanContinue;
        public bool pbIsTrial;
        public int lbTrialDaysLeft;
    }
}
