/*
 * Asks the native library to build a default data object from a meta description: the meta is
 * serialized, and the returned buffer and length are parsed into a new CDDObject, or null is
 * returned when the library gives no buffer.
 */
using System.Runtime.InteropServices;
using SyriTec;

namespace MetaControls
{
    public class MetaHelper
    {
        [DllImport("GDIMetaLib.dll")]
        extern static unsafe public void* CreateDefaultsFromMeta(void* pMeta, int iMetaSize, int* pData);

        public static unsafe CDDObject CreateDefaultsFromMeta(CDDObject meta)
        {
            CDataStream ds = new CDataStream();

            meta.ToDataStream(ds);

            int iLength;

            void* pMem = CreateDefaultsFromMeta(ds.GetBaseData(), ds.GetPosition(), &iLength);

            if (pMem == null)
            {
                return null;
            }

            CDataStream ds2 = new CDataStream(pMem, iLength);

            CDDObject obj = new CDDObject();

            obj.FromDataStream(ds2);

            return obj;
        }
    }
}
