using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace GalviTia.IEHelper
{
    [ComVisible(true), Guid("FC4801A3-2BA9-11CF-A229-00AA003D7352"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IObjectWithSite
    {
        [PreserveSig]
        int SetSite([MarshalAs(UnmanagedType.IUnknown)] object site);

        [PreserveSig, MethodImpl(MethodImplOptions.PreserveSig)]
        int GetSite(ref System.Guid guid, out System.IntPtr ppvSite);
    }
}
