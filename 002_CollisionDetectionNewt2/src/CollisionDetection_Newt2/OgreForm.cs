using System.Windows.Forms;
using Mogre;
using MogreNewt;
using MogreNewt.CollisionPrimitives;

namespace CollisionDetection_Newt2
{
    public partial class OgreForm : System.Windows.Forms.Form
    {

    }
}
