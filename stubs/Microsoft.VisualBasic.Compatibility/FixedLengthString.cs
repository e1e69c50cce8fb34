// Plain stand-in for the VB6 compatibility library's FixedLengthString so the project's code runs here;
// only the constructor the code calls (its result is not used).
namespace Microsoft.VisualBasic.Compatibility.VB6
{
    public class FixedLengthString
    {
        public FixedLengthString(int MaxChars)
        {
        }
    }
}
