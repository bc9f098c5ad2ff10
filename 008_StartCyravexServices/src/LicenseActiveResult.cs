/*
 * Carries an integer result code together with an error message string.
 */
namespace StartCyravexServices
{
    internal class LicenseActiveResult
    {
        public int Result { get; set; }

        public string ErrorMessage { get; set; }
    }
}
