// Plain stand-in for the Mogre renderer so the project's code runs here; nothing is drawn.
using System.Collections.Generic;

namespace Mogre
{
    /// <summary>String options passed to Ogre (for example miscParams of a render window).</summary>
    public class NameValuePairList : Dictionary<string, string>
    {
    }
}
