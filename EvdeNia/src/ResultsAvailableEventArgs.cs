/*
 * Pairs a TestResults object with an IO number. Results can only be set by the constructor, while
 * IONumber stays publicly settable.
 */
namespace EvdeNia
{
    public class ResultsAvailableEventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="results">Results object</param>
        public ResultsAvailableEventArgs(TestResults results, int ionumber)
        {
            this.Results = results;
            this.IONumber = ionumber;
        }
        public TestResults Results { get; private set; }
        public int IONumber { get; set; }
    }
}
