namespace ZenLibrary.RuleBase
{
    /// <summary>
    /// Outcome of one RunTest call. TestPassed starts false, so a result counts as failed until a
    /// rule sets it.
    /// </summary>
    public class RuleTestResult
    {
        /// <summary>
        /// Stays null unless the rule sets it.
        /// </summary>
        private string resultPath;
        private string ruleTestFailedString;
        private bool testPassed;

        public RuleTestResult()
        {
        }


        /// <summary>
        /// The comprehensive string that gets printed when this rule fails
        /// </summary>
        public string RuleTestFailedString
        {
            get
            {
                return ruleTestFailedString;
            }
            set
            {
                ruleTestFailedString = value;
            }
        }


        /// <summary>
        /// True if the rule test passed, false if not
        /// </summary>
        public bool TestPassed
        {
            get
            {
                return testPassed;
            }
            set
            {
                testPassed = value;
            }
        }


        /// <summary>
        /// If the rule performs a rename of delete, use this Property to 
        /// return the path to the folder or file that was acted upon
        /// </summary>
        public string ResultPath
        {
            get
            {
                return resultPath;
            }
            set
            {
                resultPath = value;
            }
        }
    }
}
