// Plain stand-in for the VB6 compatibility library's FixedLengthString so the project's code runs here;
// only the constructor the code calls.
namespace Microsoft.VisualBasic.Compatibility.VB6
{
    public class FixedLengthString
    {
        public string Value;

        public FixedLengthString(int MaxChars)
        {
            this.Value = new string(' ', MaxChars);
        }
    }
}
